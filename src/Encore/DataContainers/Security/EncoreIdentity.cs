using System.Security.Principal;

namespace Encore.DataContainers.Security
{
    /// <summary>
    /// The signed-in user: who they are and the office and company they work for.
    /// </summary>
    public class EncoreIdentity : IIdentity
    {
        public EncoreIdentity(int userId, int officeId, int companyId, string name)
        {
            UserId = userId;
            OfficeId = officeId;
            CompanyId = companyId;
            Name = name;
        }

        public int UserId { get; private set; }
        public int OfficeId { get; private set; }
        public int CompanyId { get; private set; }
        public string Name { get; private set; }
        public string AuthenticationType { get { return "Encore"; } }
        public bool IsAuthenticated { get { return true; } }
    }
}
