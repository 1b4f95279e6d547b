/*
 * The operations a report template service offers the signed-in user: reading templates and
 * components, saving and deleting, and asking which template types and whether the details report
 * are open to them. Saves and deletes report success as a bool.
 */
using System.Collections.Generic;
using Encore.ReportTemplateManagement.Contract.DataContainers;
using Encore.ReportTemplateManagement.Contract.Enumerations;

namespace Encore.ReportTemplateManagement.Contract.Interfaces
{
    public interface IReportTemplateManagement
    {
        bool SaveTemplate(ReportTemplateDC template);
        bool DeleteTemplate(ReportTemplateDC template);
        bool UserHasAccessToDetails();
        ReportTemplateDC GetTemplateByID(int templateId);
        IList<ReportTemplateDC> GetCurrentUserTemplates();
        IList<ReportComponentDC> GetTemplateComponents(int templateId);
        IList<ReportComponentDC> GetAllReportComponents();
        IList<ReportTemplateType> GetUserTemplateTypeAccess();
        IList<ReportTemplateDC> GetTemplatesAccessibleToEntireCompany();
    }
}
