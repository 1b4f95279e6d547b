using System.Threading;
using Encore.DataContainers.Security;

namespace Encore.BL.Facades
{
    public static class SecurityFacade
    {
        /// <summary>
        /// The signed-in user of this thread.
        /// </summary>
        public static EncorePrincipal CurrentPrincipal
        {
            get { return (EncorePrincipal)Thread.CurrentPrincipal; }
        }
    }
}
