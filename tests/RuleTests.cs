/*
 * Each rule is checked from several signed-in users in turn. A refusal is checked both by the
 * false result and by reading back that nothing was stored or changed.
 */
using System.Linq;
using Encore.DataContainers;
using Encore.ReportTemplateManagement.BW;
using Encore.ReportTemplateManagement.Contract.DataContainers;
using Encore.ReportTemplateManagement.Contract.Enumerations;
using Xunit;
using static Encore.ReportTemplateManagement.Tests.Host;

namespace Encore.ReportTemplateManagement.Tests
{
    /// <summary>
    /// The rules the jobs rest on: permissions, refusals, the details feature and the Summary and
    /// Daily forms of an element.
    /// </summary>
    public class RuleTests
    {
        /// <summary>
        /// Short names, so expected permission lists read as R, C, W.
        /// </summary>
        const TemplateAccess R = TemplateAccess.Read, C = TemplateAccess.Clone, W = TemplateAccess.Write;

        [Fact]
        public void Permissions_FollowTypeCompanyOfficeAndRole()
        {
            // One template of each shared scope plus a User template, each saved by a user whose
            // role allows that scope, all in office 2010 of company 20100.
            ReportTemplateDC company = Template("company", ReportTemplateType.Company, Leak);
            ReportTemplateDC office = Template("office", ReportTemplateType.Office, Leak);
            ReportTemplateDC user = Template("user", ReportTemplateType.User, Leak);
            Assert.True(SignIn(201, 2010, 20100, EncoreRoleType.CompanyManager).SaveTemplate(company));
            Assert.True(SignIn(202, 2010, 20100, EncoreRoleType.OfficeManager).SaveTemplate(office));
            Assert.True(SignIn(203, 2010, 20100).SaveTemplate(user));

            // Reads with a fresh instance as whoever signed in last. No access is expected as an
            // empty list, and sorting by enum value makes the set's order irrelevant.
            void Expect(ReportTemplateDC template, params TemplateAccess[] expected)
            {
                ReportTemplateDC read = new ReportTemplateManagementBW().GetTemplateByID(template.TemplateID.Value);
                Assert.Equal(expected, read == null ? new TemplateAccess[0] : read.Permissions.OrderBy(a => a));
            }

            // A plain user in the same office can read and clone the shared templates but can
            // write only their own.
            SignIn(203, 2010, 20100);
            Expect(company, R, C);
            Expect(office, R, C);
            Expect(user, R, C, W);
            // Both roles, but in office 2011: write on the company template, nothing on another
            // office's template or on another user's.
            SignIn(204, 2011, 20100, EncoreRoleType.CompanyManager, EncoreRoleType.OfficeManager);
            Expect(company, R, C, W);
            Expect(office);
            Expect(user);
            // An office manager of office 2010 writes the office template but only reads and
            // clones the company one.
            SignIn(205, 2010, 20100, EncoreRoleType.OfficeManager);
            Expect(company, R, C);
            Expect(office, R, C, W);
            // A company manager of another company sees nothing.
            SignIn(206, 2012, 20101, EncoreRoleType.CompanyManager);
            Expect(company);
        }

        [Fact]
        public void SaveAndDelete_AreRefusedWithoutTheRightAndStoreNothing()
        {
            var owner = SignIn(301, 3010, 30100);
            ReportTemplateDC mine = Template("mine", ReportTemplateType.User, Leak);
            Assert.True(owner.SaveTemplate(mine));

            // An office manager may not save Company, a company manager may not save Office, and
            // holding both roles still does not allow System.
            Assert.False(SignIn(302, 3010, 30100, EncoreRoleType.OfficeManager).SaveTemplate(Template("refused", ReportTemplateType.Company, Leak)));
            Assert.False(SignIn(303, 3010, 30100, EncoreRoleType.CompanyManager).SaveTemplate(Template("refused", ReportTemplateType.Office, Leak)));
            Assert.False(SignIn(304, 3010, 30100, EncoreRoleType.CompanyManager, EncoreRoleType.OfficeManager).SaveTemplate(Template("refused", ReportTemplateType.System, Leak)));
            var other = SignIn(305, 3010, 30100, EncoreRoleType.CompanyManager, EncoreRoleType.OfficeManager);
            Assert.DoesNotContain(other.GetCurrentUserTemplates(), t => t.TemplateName == "refused");
            ReportTemplateDC change = Template("changed", ReportTemplateType.User, Leak);
            change.TemplateID = mine.TemplateID;
            Assert.False(other.SaveTemplate(change));
            Assert.False(other.DeleteTemplate(mine));
            // A template that was never saved has no ID, and deleting it gives false rather than
            // throwing.
            Assert.False(other.DeleteTemplate(Template("unsaved", ReportTemplateType.User)));

            // The owner reads back the original name, and the template is not deleted.
            ReportTemplateDC stored = SignIn(301, 3010, 30100).GetTemplateByID(mine.TemplateID.Value);
            Assert.Equal(("mine", false), (stored.TemplateName, stored.Deleted));
        }

        [Fact]
        public void DetailsTemplate_IsListedOnlyWithTheFeatureOn()
        {
            var bw = SignIn(401, 4010, 40100);
            DetailsReport(false);
            // Template 2 is hidden with the feature off and listed with it on; the feature is
            // switched off again for later tests.
            Assert.DoesNotContain(2, bw.GetCurrentUserTemplates().Ids());
            DetailsReport(true);
            Assert.Contains(2, bw.GetCurrentUserTemplates().Ids());
            DetailsReport(false);
        }

        [Fact]
        public void SummaryAndDailyForms_AreStoredApartAndReadBackAsOneElement()
        {
            var bw = SignIn(501, 5010, 50100);
            ReportTemplateDC template = Template("forms", ReportTemplateType.User,
                (ReportElement.Histogram, ReportComponentType.Summary, ReportSectionType.Detail),
                (ReportElement.Histogram, ReportComponentType.Daily, ReportSectionType.Detail));
            Assert.True(bw.SaveTemplate(template));

            var components = bw.GetTemplateComponents(template.TemplateID.Value);
            // The Summary and Daily forms of Histogram come back as two components with the same
            // element, in the order saved.
            Assert.Equal(new[] { (ReportElement.Histogram, ReportComponentType.Summary), (ReportElement.Histogram, ReportComponentType.Daily) },
                components.Select(c => (c.Component, c.Type)));

            // Histogram in its Internal form is refused, and no template named internal may be
            // stored.
            Assert.False(bw.SaveTemplate(Template("internal", ReportTemplateType.User, (ReportElement.Histogram, ReportComponentType.Internal, ReportSectionType.Detail))));
            Assert.DoesNotContain(bw.GetCurrentUserTemplates(), t => t.TemplateName == "internal");
        }
    }
}
