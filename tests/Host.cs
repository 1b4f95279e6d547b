/*
 * Test helpers that sign a user in, switch the details feature and build templates. Each SignIn
 * replaces Thread.CurrentPrincipal, which SecurityFacade reads, so the latest sign-in is the user
 * in effect.
 */
using System;
using System.Linq;
using System.Threading;
using Encore.DataContainers;
using Encore.DataContainers.Security;
using Encore.ReportTemplateManagement.BW;
using Encore.ReportTemplateManagement.Contract.DataContainers;
using Encore.ReportTemplateManagement.Contract.Enumerations;
using Xunit;

// The tests change the signed-in user and the feature setting, so they run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Encore.ReportTemplateManagement.Tests
{
    /// <summary>
    /// Plays the host: signs a user in the way sign-in does and hands back the library's public face.
    /// </summary>
    static class Host
    {
        public static readonly (ReportElement, ReportComponentType, ReportSectionType) Leak = (ReportElement.Leak, ReportComponentType.Summary, ReportSectionType.Detail);

        /// <summary>
        /// Takes the office before the company: SignIn(61, 610, 6100) is user 61 of office 610 in
        /// company 6100.
        /// </summary>
        public static ReportTemplateManagementBW SignIn(int userId, int officeId, int companyId, params EncoreRoleType[] roles)
        {
            Thread.CurrentPrincipal = new EncorePrincipal(new EncoreIdentity(userId, officeId, companyId, "user " + userId), roles);
            return new ReportTemplateManagementBW();
        }

        public static void DetailsReport(bool on)
        {
            // Null removes the variable, so Feature.IsEnabled sees an empty list. Because it reads
            // the variable on every call, the change shows at the next check.
            Environment.SetEnvironmentVariable("ENCORE_FEATURES", on ? "DetailsReport" : null);
        }

        public static ReportTemplateDC Template(string name, ReportTemplateType type, params (ReportElement, ReportComponentType, ReportSectionType)[] components)
        {
            ReportTemplateDC template = new ReportTemplateDC { TemplateName = name, TemplateType = type };
            foreach (var (element, componentType, section) in components)
            {
                // Order is computed before the Add, so components are numbered 1, 2 and onward in
                // argument order.
                template.ReportComponents.Add(new ReportComponentDC { Component = element, Type = componentType, SectionType = section, Order = template.ReportComponents.Count + 1 });
            }
            return template;
        }

        /// <summary>
        /// Every template must already have an ID; an unsaved one makes Value throw.
        /// </summary>
        public static int[] Ids(this System.Collections.Generic.IEnumerable<ReportTemplateDC> templates)
        {
            return templates.Select(t => t.TemplateID.Value).ToArray();
        }
    }
}
