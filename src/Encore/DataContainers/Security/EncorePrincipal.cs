/*
 * Pairs the identity with a role list that IsInRole checks by membership, so the order of roles
 * and any duplicates make no difference.
 */
using System;
using System.Collections.Generic;
using System.Security.Principal;

namespace Encore.DataContainers.Security
{
    /// <summary>
    /// The signed-in user with their roles, as sign-in puts it on Thread.CurrentPrincipal.
    /// </summary>
    public class EncorePrincipal : IPrincipal
    {
        private readonly ICollection<EncoreRoleType> _roles;

        public EncorePrincipal(EncoreIdentity identity, params EncoreRoleType[] roles)
        {
            EncoreIdentity = identity;
            _roles = roles;
        }

        public EncoreIdentity EncoreIdentity { get; private set; }
        public IIdentity Identity { get { return EncoreIdentity; } }

        public bool IsInRole(EncoreRoleType role)
        {
            return _roles.Contains(role);
        }

        public bool IsInRole(string role)
        {
            // The name is parsed case-sensitively first. Null or an unknown name gives false,
            // while a numeric string such as "1" parses to OfficeManager and is then checked like
            // any other role.
            return Enum.TryParse(role, out EncoreRoleType roleType) && IsInRole(roleType);
        }
    }
}
