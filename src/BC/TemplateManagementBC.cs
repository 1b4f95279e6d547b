/*
 * Applies per-user access rules to report templates and their components, on top of the
 * data-access layer. Each public method reads the caller from the current thread principal (or
 * from SecurityFacade for template-type access) and fetches rows through the lazily resolved
 * data-access object. It then filters those rows or fills in each template's Permissions via
 * LoadPermissions. Reads drop what the caller may not see, including the detail template and
 * detail-generator sections when the DetailsReport feature is off. Writes stamp the caller's
 * identity onto the template and re-check Write against the stored copy before updating or
 * deleting.
 */
using Encore.DataContainers;
using Encore.DataContainers.Security;
using Encore.DI;
using Encore.Logger;
using Encore.ReportTemplateManagement.Contract.DataContainers;
using Encore.ReportTemplateManagement.Contract.Enumerations;
using Encore.ReportTemplateManagement.SQLDA;
using Encore.BL.Facades;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Encore.ReportTemplateManagement.BC
{
    class TemplateManagementBC
    {
        /// <summary>
        /// Template with this ID is removed from the caller's template list when the DetailsReport
        /// feature is off.
        /// </summary>
        const int DETAILTEMPLATEID = 2;
        private IReportTemplateManagementDA _templateManagementDA;
        /// <summary>
        /// Resolved from the DI container by name on first access and reused afterwards by this
        /// instance.
        /// </summary>
        private IReportTemplateManagementDA TemplateManagementDA
        {
            get
            {
                if (_templateManagementDA == null)
                {
                    _templateManagementDA = (IReportTemplateManagementDA)DIContext.GetObject("ReportTemplateManagementDA");
                }
                return _templateManagementDA;
            }
        }
        /// <summary>
        /// Returns the templates the data layer lists for the caller's user, office and company,
        /// each with Permissions filled in; the result is built with ToList, so it is a List.
        /// </summary>
        public IList<ReportTemplateDC> GetCurrentUserTemplates()
        {
            // These casts throw if the thread principal or its identity is of a different type.
            var principal = (EncorePrincipal)System.Threading.Thread.CurrentPrincipal;
            var encoreIdentity = (EncoreIdentity)principal.Identity;
            List<ReportTemplateDC> templates = TemplateManagementDA.GetTemplatesByUser(encoreIdentity.UserId, encoreIdentity.OfficeId, encoreIdentity.CompanyId).ToList();

            if (!UserHasAccessToDetails())
            {
                templates.RemoveAll(x=>x.TemplateID == DETAILTEMPLATEID);
            }
            foreach (var template in templates)
            {
                LoadPermissions(template,principal);
            }

            return templates;
        }
        /// <summary>
        /// Keeps the caller's templates except Office and User ones; e.g. a list holding System,
        /// Company, Office and User templates comes back with only System and Company.
        /// </summary>
        public IList<ReportTemplateDC> GetTemplatesAccessibleToEntireCompany()
        {
            var principal = (EncorePrincipal)System.Threading.Thread.CurrentPrincipal;
            // This cast succeeds only because GetCurrentUserTemplates builds its result with
            // ToList; any other IList implementation there would make it throw.
            List<ReportTemplateDC> templates = (List<ReportTemplateDC>)GetCurrentUserTemplates();
            templates.RemoveAll(x => x.TemplateType == ReportTemplateType.Office || x.TemplateType == ReportTemplateType.User);

            // These templates already went through LoadPermissions inside GetCurrentUserTemplates,
            // and this pass runs it again on the same objects.
            foreach (var template in templates)
            {
                LoadPermissions(template, principal);
            }

            return templates;
        }

        /// <summary>
        /// Returns null both when no row exists and when the caller lacks Read, so callers cannot
        /// tell the two cases apart.
        /// </summary>
        public ReportTemplateDC GetTemplateByID(int templateId)
        {
            var principal = (EncorePrincipal)System.Threading.Thread.CurrentPrincipal;
            ReportTemplateDC template = TemplateManagementDA.GetTemplateByID(templateId);
            if (template == null) return null;
            LoadPermissions(template, principal);
            return template.Permissions.Contains(Contract.Enumerations.TemplateAccess.Read) ? template : null;
        }
        /// <summary>
        /// Creates the template when TemplateID is null and updates it otherwise; any refusal or
        /// failed insert throws EncoreNetException.
        /// </summary>
        public void SaveTemplate(ReportTemplateDC template)
        {
            var principal = (EncorePrincipal)System.Threading.Thread.CurrentPrincipal;
            // The ownership fields are overwritten with the caller's identity before any check, so
            // the update check must read the stored row rather than this object.
            template.CreatedBy = principal.EncoreIdentity.UserId;
            template.CompanyID = principal.EncoreIdentity.CompanyId;
            template.OfficeID = principal.EncoreIdentity.OfficeId;

            if (template.TemplateID != null)
            {
                // An update needs Write on the stored template, and the submitted type must be one
                // the caller may manage; e.g. an office manager who can write the stored template
                // is still refused when the submitted type is Company.
                if (HasStoredWriteAccess(template.TemplateID.Value, principal) && GetUserTemplateTypesAccess().Contains(template.TemplateType))
                {
                    TemplateManagementDA.UpdateTemplate(template);
                }
                else
                {
                    throw new Exception.EncoreNetException("Access Denied, Dont have write permission on this template, TemplateId : " + template.TemplateID);
                }
            }
            else 
            {
                // Any user may create User templates, while Company and Office templates need the
                // matching manager role; System templates match no branch, so creating one always
                // throws.
                if ((template.TemplateType == ReportTemplateType.Company && principal.IsInRole(EncoreRoleType.CompanyManager))
                    || (template.TemplateType == ReportTemplateType.Office && principal.IsInRole(EncoreRoleType.OfficeManager))
                    || (template.TemplateType == ReportTemplateType.User))
                {
                    // InsertTemplate reports failure by returning false, which is turned into an
                    // exception here.
                    if (!TemplateManagementDA.InsertTemplate(template))
                    {
                        throw new Exception.EncoreNetException("Could not insert template : " + template.TemplateName);
                    }
                }
                else
                {
                    throw new Exception.EncoreNetException(string.Format("Access Denied, {0} can not create new template of {1}",
                                             ((EncoreIdentity)principal.Identity).Name, template.TemplateType.ToString()));
                }
            }
        }

        /// <summary>
        /// Requires a TemplateID and Write on the stored row; the delete call also passes the
        /// caller's user and company IDs to the data layer.
        /// </summary>
        public void DeleteTemplate(ReportTemplateDC template)
        {
            var principal = (EncorePrincipal)System.Threading.Thread.CurrentPrincipal;
            var encoreIdentity = (EncoreIdentity)principal.Identity;
            if (template.TemplateID != null)
            {
                if (HasStoredWriteAccess(template.TemplateID.Value, principal))
                {
                    TemplateManagementDA.DeleteTemplate(template.TemplateID.Value, encoreIdentity.UserId, encoreIdentity.CompanyId);
                }
                else
                {
                    throw new Exception.EncoreNetException("Access Denied, Dont have write permission on this template, TemplateId : " + template.TemplateID);
                }
            }
            else
            {
                throw new Exception.EncoreNetException("Invalid Object, TemplateId is null");
            }
        }

        /// <summary>
        /// Component catalogue with every Details-type component removed, whatever the feature flag
        /// says.
        /// </summary>
        public IList<ReportComponentDC> GetAllReportComponents()
        {
            List<ReportComponentDC> reportComponents = TemplateManagementDA.GetAllReportComponents().ToList();
            reportComponents.RemoveAll(x => x.Type == ReportComponentType.Details);
            return reportComponents;
        }

        /// <summary>
        /// Returns an empty list when the template is missing or unreadable, since GetTemplateByID
        /// returns null in both cases.
        /// </summary>
        public IList<ReportComponentDC> GetTemplateComponents(int templateId)
        {
            if (GetTemplateByID(templateId) == null) return new List<ReportComponentDC>();
            List<ReportComponentDC> components = TemplateManagementDA.GetTemplateComponents(templateId).ToList();
            // Filters by section type here, unlike GetAllReportComponents, which filters by
            // component type.
            if (!UserHasAccessToDetails())
            {
                components.RemoveAll(x => x.SectionType == ReportSectionType.DetailsGenerator);
            }
            return components;
        }

        /// <summary>
        /// User is always included, and manager roles add Company and Office; e.g. an office
        /// manager without the company role gets [Office, User].
        /// </summary>
        public IList<Contract.Enumerations.ReportTemplateType> GetUserTemplateTypesAccess()
        {
            IList<Contract.Enumerations.ReportTemplateType> templateTypes = new List<Contract.Enumerations.ReportTemplateType>();
            // Unlike the other methods, this reads the principal from SecurityFacade rather than
            // from the thread principal.
            var principal = SecurityFacade.CurrentPrincipal;

            if (principal.IsInRole(EncoreRoleType.CompanyManager))
            {
                templateTypes.Add(ReportTemplateType.Company);
            }
            if (principal.IsInRole(EncoreRoleType.OfficeManager))
            {
                templateTypes.Add(ReportTemplateType.Office);
            }
            templateTypes.Add(ReportTemplateType.User);

            return templateTypes;
        }

        /// <summary>
        /// Adds entries to the template's existing Permissions collection and never removes any.
        /// </summary>
        private void LoadPermissions(ReportTemplateDC template, EncorePrincipal principal)
        {
            var encoreIdentity = (EncoreIdentity)principal.Identity;

            // Read and Clone go to System templates and to templates in the caller's own scope:
            // the same company for Company, the same office for Office, and the creator for User.
            if (template.TemplateType == ReportTemplateType.System
                || ((template.TemplateType == ReportTemplateType.Company
                        && template.CompanyID == encoreIdentity.CompanyId)
                        || (template.TemplateType == ReportTemplateType.Office
                             && template.OfficeID == encoreIdentity.OfficeId)
                        || (template.TemplateType == ReportTemplateType.User
                             && template.CreatedBy == encoreIdentity.UserId)))
            {
                template.Permissions.Add(Contract.Enumerations.TemplateAccess.Read);
                template.Permissions.Add(Contract.Enumerations.TemplateAccess.Clone);
            }
            // Write on Office and Company templates needs both the scope match and the manager
            // role; e.g. an Office template in the caller's office, without the OfficeManager
            // role, ends with only Read and Clone. System templates never get Write.
            switch (template.TemplateType)
            {
                case ReportTemplateType.User:
                    if (encoreIdentity.UserId == template.CreatedBy)
                    {
                        template.Permissions.Add(Contract.Enumerations.TemplateAccess.Write);
                    }
                    break;
                case ReportTemplateType.Office:
                    if (principal.IsInRole(EncoreRoleType.OfficeManager) && template.OfficeID == encoreIdentity.OfficeId)
                    {
                        template.Permissions.Add(Contract.Enumerations.TemplateAccess.Write);
                    }
                    break;
                case ReportTemplateType.Company:
                    if (principal.IsInRole(EncoreRoleType.CompanyManager) && template.CompanyID == encoreIdentity.CompanyId)
                    {
                        template.Permissions.Add(Contract.Enumerations.TemplateAccess.Write);
                    }
                    break;
            }
        }

        /// <summary>
        /// Queries the DetailsReport feature flag through the data layer on every call.
        /// </summary>
        public bool UserHasAccessToDetails()
        {
            return TemplateManagementDA.GetFeatureEnabled("DetailsReport");
        }

        /// <summary>
        /// Reloads the template by ID so the check uses the stored ownership fields; a missing row
        /// counts as no access.
        /// </summary>
        private bool HasStoredWriteAccess(int templateId, EncorePrincipal principal)
        {
            ReportTemplateDC stored = TemplateManagementDA.GetTemplateByID(templateId);
            if (stored == null)
            {
                return false;
            }
            LoadPermissions(stored, principal);
            return stored.Permissions.Contains(Contract.Enumerations.TemplateAccess.Write);
        }
    }
}
