/*
 * Drives each library operation once through the public class and checks both what it returns and
 * what it stores. Tests often save a colleague's template first and then sign in as the user under
 * test, so the last SignIn decides who acts. Templates 1, 2 and 3 are expected to exist before any
 * test runs, and 2 is listed only when the details feature is on.
 */
using System.Linq;
using Encore.DataContainers;
using Encore.ReportTemplateManagement.Contract.DataContainers;
using Encore.ReportTemplateManagement.Contract.Enumerations;
using Xunit;
using static Encore.ReportTemplateManagement.Tests.Host;

namespace Encore.ReportTemplateManagement.Tests
{
    /// <summary>
    /// One test a job, through ReportTemplateManagementBW on the trm database. Each test has users,
    /// offices and companies of its own.
    /// </summary>
    public class JobTests
    {
        /// <summary>
        /// Expected permissions: read and clone where the user cannot edit, all three where they
        /// can.
        /// </summary>
        static readonly TemplateAccess[] ReadClone = { TemplateAccess.Read, TemplateAccess.Clone };
        static readonly TemplateAccess[] ReadCloneWrite = { TemplateAccess.Read, TemplateAccess.Clone, TemplateAccess.Write };
        static readonly (ReportElement, ReportComponentType, ReportSectionType) Header = (ReportElement.Header, ReportComponentType.Internal, ReportSectionType.Header);

        [Fact]
        public void CurrentUserTemplates_AreSystemAndOwnWithPermissions()
        {
            // The feature is switched off first so that template 2 is left out, whatever an
            // earlier test set.
            DetailsReport(false);
            var other = SignIn(12, 110, 1100);
            // A colleague in the same office and company saves a User template, which the list
            // below must leave out.
            ReportTemplateDC theirs = Template("theirs", ReportTemplateType.User, Leak);
            Assert.True(other.SaveTemplate(theirs));
            var bw = SignIn(11, 110, 1100);
            ReportTemplateDC mine = Template("mine", ReportTemplateType.User, Leak);
            Assert.True(bw.SaveTemplate(mine));

            var templates = bw.GetCurrentUserTemplates();

            Assert.Contains(1, templates.Ids());
            Assert.Contains(mine.TemplateID.Value, templates.Ids());
            Assert.DoesNotContain(theirs.TemplateID.Value, templates.Ids());
            Assert.DoesNotContain(2, templates.Ids());
            // The system template gives only read and clone, while the user's own template adds
            // write.
            Assert.Equal(ReadClone, templates.Single(t => t.TemplateID == 1).Permissions);
            Assert.Equal(ReadCloneWrite, templates.Single(t => t.TemplateID == mine.TemplateID).Permissions);
        }

        [Fact]
        public void TemplatesAccessibleToEntireCompany_AreSystemAndCompanyOnes()
        {
            // A company manager, so the Company template can be saved and comes back writable.
            var bw = SignIn(21, 210, 2100, EncoreRoleType.CompanyManager);
            ReportTemplateDC company = Template("company", ReportTemplateType.Company, Leak);
            ReportTemplateDC user = Template("user", ReportTemplateType.User, Leak);
            Assert.True(bw.SaveTemplate(company) && bw.SaveTemplate(user));

            var templates = bw.GetTemplatesAccessibleToEntireCompany();

            Assert.Contains(1, templates.Ids());
            Assert.DoesNotContain(user.TemplateID.Value, templates.Ids());
            // Every entry must be System or Company scoped. The User template saved above is the
            // case that must be filtered out.
            Assert.All(templates, t => Assert.Contains(t.TemplateType, new[] { ReportTemplateType.System, ReportTemplateType.Company }));
            Assert.Equal(ReadCloneWrite, templates.Single(t => t.TemplateID == company.TemplateID).Permissions);
        }

        [Fact]
        public void TemplateByID_HasItsRowAndMyPermissions()
        {
            // A colleague's User template, which the current user must not be able to open.
            ReportTemplateDC theirs = Template("theirs", ReportTemplateType.User, Leak);
            Assert.True(SignIn(32, 310, 3100).SaveTemplate(theirs));
            var bw = SignIn(31, 310, 3100);
            var template = bw.GetTemplateByID(3);

            Assert.Equal(3, template.TemplateID);
            // A non-ASCII name, which must be read back with every character intact.
            Assert.Equal("Thérapie – aperçu", template.TemplateName);
            Assert.Equal(ReportTemplateType.System, template.TemplateType);
            Assert.False(template.Deleted);
            Assert.Equal(ReadClone, template.Permissions);
            // A template the user may not see comes back as null, not as an exception.
            Assert.Null(bw.GetTemplateByID(theirs.TemplateID.Value));
        }

        [Fact]
        public void TemplateComponents_AreReadInStoredOrder()
        {
            ReportTemplateDC theirs = Template("theirs", ReportTemplateType.User, Leak);
            Assert.True(SignIn(42, 410, 4100).SaveTemplate(theirs));
            var bw = SignIn(41, 410, 4100);
            // The components of system template 1 must come back in their stored Order, 1 to 5.
            var components = bw.GetTemplateComponents(1);

            Assert.Equal(new[] { ReportElement.Header, ReportElement.ComplianceSummary, ReportElement.HoursOfUse, ReportElement.PatternsOfUse, ReportElement.GenericReportFooter },
                components.Select(c => c.Component));
            Assert.Equal(new[] { ReportComponentType.Internal, ReportComponentType.Summary, ReportComponentType.Summary, ReportComponentType.Summary, ReportComponentType.Internal },
                components.Select(c => c.Type));
            Assert.Equal(new[] { ReportSectionType.Header, ReportSectionType.Detail, ReportSectionType.Detail, ReportSectionType.Detail, ReportSectionType.Footer },
                components.Select(c => c.SectionType));
            Assert.Equal(new[] { 1, 2, 3, 4, 5 }, components.Select(c => c.Order));
            // Only the three Summary components here support dates; the Internal header and footer
            // do not.
            Assert.Equal(new[] { false, true, true, true, false }, components.Select(c => c.DateSupported));
            // The name read back here equals the element's member name.
            Assert.Equal("ComplianceSummary", components[1].TranslatedComponentName);
            // A template the user cannot see gives an empty list, not null.
            Assert.Empty(bw.GetTemplateComponents(theirs.TemplateID.Value));
        }

        [Fact]
        public void AllReportComponents_AreTheCatalogueNumberedFromOne()
        {
            var components = SignIn(51, 510, 5100).GetAllReportComponents();

            // There are 43 entries numbered 1 to 43 against 36 ReportElement members, so some
            // elements occur more than once and are told apart by Type.
            Assert.Equal(Enumerable.Range(1, 43), components.Select(c => c.Order));
            Assert.Equal((ReportElement.HoursOfUse, ReportComponentType.Summary), (components[0].Component, components[0].Type));
            // Index 29 is Order 30, the Daily form of Histogram.
            Assert.Equal((ReportElement.Histogram, ReportComponentType.Daily), (components[29].Component, components[29].Type));
            // Single also proves that QRCode occurs exactly once.
            Assert.Equal(ReportComponentType.Internal, components.Single(c => c.Component == ReportElement.QRCode).Type);
        }

        [Fact]
        public void SaveTemplate_CreatesTemplateWithComponents()
        {
            var bw = SignIn(61, 610, 6100);
            // Header gets Order 1 and Leak Order 2, and the name holds non-ASCII text.
            ReportTemplateDC template = Template("Mon modèle ✓", ReportTemplateType.User, Header, Leak);
            // Cloned from a colleague's company template, it still carries that template's creator and office.
            template.CreatedBy = 60; template.OfficeID = 600;

            Assert.True(bw.SaveTemplate(template));

            // The save writes the new ID back into the object, and the test expects it to be above
            // 3.
            Assert.True(template.TemplateID > 3);
            // The owner IDs come from the signed-in user and replace the 60 and 600 set above. The
            // tuple lists company before office, the reverse of SignIn.
            Assert.Equal((61, 6100, 610), (template.CreatedBy, template.CompanyID, template.OfficeID));
            ReportTemplateDC stored = bw.GetTemplateByID(template.TemplateID.Value);
            Assert.Equal(("Mon modèle ✓", ReportTemplateType.User), (stored.TemplateName, stored.TemplateType));
            Assert.Equal((61, 6100, 610), (stored.CreatedBy, stored.CompanyID, stored.OfficeID));
            Assert.Equal(new[] { ReportElement.Header, ReportElement.Leak }, bw.GetTemplateComponents(template.TemplateID.Value).Select(c => c.Component));
        }

        [Fact]
        public void SaveTemplate_ChangesNameTypeAndComponents()
        {
            var bw = SignIn(71, 710, 7100, EncoreRoleType.OfficeManager);
            // An office manager may save both User and Office templates, which the change below
            // relies on.
            ReportTemplateDC template = Template("before", ReportTemplateType.User, Header, Leak);
            Assert.True(bw.SaveTemplate(template));
            ReportTemplateDC change = Template("after", ReportTemplateType.Office, (ReportElement.Oximetry, ReportComponentType.Summary, ReportSectionType.Detail));
            // The ID is the same, so this save updates the template rather than creating a new
            // one.
            change.TemplateID = template.TemplateID;

            Assert.True(bw.SaveTemplate(change));
            change.TemplateType = ReportTemplateType.Company;
            // Changing Office to Company is refused for an office manager, and the values stored
            // earlier must stay.
            Assert.False(bw.SaveTemplate(change));

            ReportTemplateDC stored = bw.GetTemplateByID(template.TemplateID.Value);
            Assert.Equal(("after", ReportTemplateType.Office), (stored.TemplateName, stored.TemplateType));
            // Only Oximetry remains, so a save replaces the component list instead of adding to
            // it.
            Assert.Equal(new[] { ReportElement.Oximetry }, bw.GetTemplateComponents(template.TemplateID.Value).Select(c => c.Component));
        }

        [Fact]
        public void DeleteTemplate_MarksItDeletedAndOutOfTheLists()
        {
            var bw = SignIn(81, 810, 8100, EncoreRoleType.CompanyManager);
            ReportTemplateDC template = Template("doomed", ReportTemplateType.Company, Leak);
            Assert.True(bw.SaveTemplate(template));

            Assert.True(bw.DeleteTemplate(template));

            // Deleting only marks the template: it can still be opened with Deleted set, but it
            // drops out of both lists.
            Assert.True(bw.GetTemplateByID(template.TemplateID.Value).Deleted);
            Assert.DoesNotContain(template.TemplateID.Value, bw.GetCurrentUserTemplates().Ids());
            Assert.DoesNotContain(template.TemplateID.Value, bw.GetTemplatesAccessibleToEntireCompany().Ids());
        }

        [Fact]
        public void UserTemplateTypeAccess_FollowsRoles()
        {
            Assert.Equal(new[] { ReportTemplateType.User }, SignIn(91, 910, 9100).GetUserTemplateTypeAccess());
            // The roles are given office first, yet the result is ordered Company, Office, User.
            Assert.Equal(new[] { ReportTemplateType.Company, ReportTemplateType.Office, ReportTemplateType.User },
                SignIn(92, 910, 9100, EncoreRoleType.OfficeManager, EncoreRoleType.CompanyManager).GetUserTemplateTypeAccess());
        }

        [Fact]
        public void UserHasAccessToDetails_FollowsTheFeature()
        {
            var bw = SignIn(101, 1010, 10100);
            // The same instance answers differently after the switch, so the feature is checked at
            // call time. The test ends with the feature off.
            DetailsReport(true);
            Assert.True(bw.UserHasAccessToDetails());
            DetailsReport(false);
            Assert.False(bw.UserHasAccessToDetails());
        }
    }
}
