/*
 * A template as it passes to and from the service: scope type, owner IDs, soft-delete flag, the
 * current user's permissions and its ordered components. Both collections start empty. The tests
 * show that a save fills in a null TemplateID and the owner IDs from the signed-in user.
 */
using System.Collections.Generic;
using Encore.ReportTemplateManagement.Contract.Enumerations;

namespace Encore.ReportTemplateManagement.Contract.DataContainers
{
    public class ReportTemplateDC
    {
        public int? TemplateID { get; set; }
        public int? CompanyID { get; set; }
        public int? OfficeID { get; set; }
        public int? CreatedBy { get; set; }
        public string TemplateName { get; set; }
        public ReportTemplateType TemplateType { get; set; }
        public bool Deleted { get; set; }
        public ISet<TemplateAccess> Permissions { get; set; } = new HashSet<TemplateAccess>();
        public IList<ReportComponentDC> ReportComponents { get; set; } = new List<ReportComponentDC>();
    }
}
