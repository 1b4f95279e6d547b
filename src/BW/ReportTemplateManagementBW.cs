/*
 * Exposes the template business rules through IReportTemplateManagement by delegating each call to
 * a lazily created TemplateManagementBC. Save and delete turn any exception, including access
 * refusals, into a logged error and a false result. The read methods pass their results and
 * exceptions through unchanged.
 */
using System;
namespace Encore.ReportTemplateManagement.BW
{
    using BC;
    using Contract.DataContainers;
    using Contract.Interfaces;
    using Encore.Logger;
    using System.Collections.Generic;

    public class ReportTemplateManagementBW : IReportTemplateManagement
    {
        /// <summary>
        /// One business component per wrapper instance, created on first use.
        /// </summary>
        private TemplateManagementBC _templateManagementBC;
        private TemplateManagementBC TemplateManagementBC
        {
            get
            {
                if (_templateManagementBC == null)
                {
                    _templateManagementBC = new TemplateManagementBC();
                }
                return _templateManagementBC;
            }
        }
        /// <summary>
        /// Returns true on success; any exception from the permission check, insert or update is
        /// logged and reported as false.
        /// </summary>
        public bool SaveTemplate(ReportTemplateDC template)
        {
            try
            {
                TemplateManagementBC.SaveTemplate(template);
                return true;
            }
            catch (System.Exception e)
            {
                Log.LogError("Error occured while saving template", e, GetType());
                return false;
            }
        }

        /// <summary>
        /// Follows the same convention as SaveTemplate: a null TemplateID or missing Write
        /// permission is logged and yields false.
        /// </summary>
        public bool DeleteTemplate(ReportTemplateDC template)
        {
            try
            {
                TemplateManagementBC.DeleteTemplate(template);
                return true;
            }
            catch (System.Exception e)
            {
                Log.LogError("Error occured while marking template deleted", e, GetType());
                return false;
            }
        }

        public bool UserHasAccessToDetails()
        {
            return TemplateManagementBC.UserHasAccessToDetails();
        }

        /// <summary>
        /// Null when the template is missing or unreadable by the caller.
        /// </summary>
        public ReportTemplateDC GetTemplateByID(int templateId)
        {
            return TemplateManagementBC.GetTemplateByID(templateId);
        }

        public IList<ReportTemplateDC> GetCurrentUserTemplates()
        {
            return TemplateManagementBC.GetCurrentUserTemplates();
        }

        public IList<ReportComponentDC> GetTemplateComponents(int templateId)
        {
            return TemplateManagementBC.GetTemplateComponents(templateId);
        }

        public IList<ReportComponentDC> GetAllReportComponents()
        {
            return TemplateManagementBC.GetAllReportComponents();
        }

        /// <summary>
        /// User is always present in the returned list.
        /// </summary>
        public IList<Contract.Enumerations.ReportTemplateType> GetUserTemplateTypeAccess()
        {
            return TemplateManagementBC.GetUserTemplateTypesAccess();
        }

        public IList<ReportTemplateDC> GetTemplatesAccessibleToEntireCompany()
        {
            return TemplateManagementBC.GetTemplatesAccessibleToEntireCompany();
        }
    }
}
