using System;
using System.Collections.Generic;

using Encore.ReportTemplateManagement.Contract.DataContainers;

namespace Encore.ReportTemplateManagement.SQLDA
{
    /// <summary>
    /// Data access contract for report templates. Template rows are scoped to a user, office or
    /// company, so callers pass all three ids where the signature asks for them.
    /// </summary>
    public interface IReportTemplateManagementDA
    {
        /// <summary>
        /// Retrieves all report components
        /// </summary>
        /// <returns>List of ReportComponentDCs</returns>
        IList<ReportComponentDC> GetAllReportComponents();

        /// <summary>
        /// Retrieves templates for a given user, office, and company
        /// </summary>
        /// <param name="userId"></param>
        /// <param name="officeId"></param>
        /// <param name="companyId"></param>
        /// <returns>List of ReportTemplateDCs</returns>
        IList<ReportTemplateDC> GetTemplatesByUser(int userId, int officeId, int companyId);

        /// <summary>
        /// Retrieves a report template by its ID
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        ReportTemplateDC GetTemplateByID(int id);

        /// <summary>
        /// Inserts a new report template
        /// </summary>
        /// <param name="template"></param>
        /// <returns>boolean value indicating whether insert was successful</returns>
        bool InsertTemplate(ReportTemplateDC template);

        /// <summary>
        /// Updates an existing report template
        /// </summary>
        /// <param name="template"></param>
        void UpdateTemplate(ReportTemplateDC template);

        /// <summary>
        /// Deletes a report template
        /// </summary>
        /// <param name="templateID"></param>
        /// <param name="userID"></param>
        /// <param name="companyID"></param>
        void DeleteTemplate(int templateID, int userID, int companyID);

        /// <summary>
        /// Use this method to get component details of the  given template
        /// </summary>
        /// <param name="templateId"></param>
        /// <returns></returns>
        IList<ReportComponentDC> GetTemplateComponents(int templateId);

        /// <summary>
        /// Gets a feature status (on/off) from the feature framework
        /// </summary>
        /// <param name="feature"></param>
        /// <returns>Boolean value whether feature is enabled or not</returns>
        bool GetFeatureEnabled(String feature);
    }
}
