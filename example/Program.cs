/*
 * Signs in the user named on the command line and makes each library call once as that user,
 * printing what comes back. The arguments are user ID, office ID, company ID, then any role names,
 * and the principal is set before the library object is made. A new template is then built, saved,
 * reopened, renamed and deleted, and each step reads back what the step before it stored.
 */
using System;
using System.Linq;
using System.Threading;
using Encore.DataContainers;
using Encore.DataContainers.Security;
using Encore.ReportTemplateManagement.BW;
using Encore.ReportTemplateManagement.Contract.DataContainers;
using Encore.ReportTemplateManagement.Contract.Enumerations;

namespace Encore.ReportTemplateManagement.Example
{
    /// <summary>
    /// Plays the host: signs in the user given on the command line (user office company [roles...])
    /// and uses the library as that user.
    /// </summary>
    static class Program
    {
        static void Main(string[] args)
        {
            // Role names are taken from the fourth argument on and parsed case-sensitively by
            // Enum.Parse. An unknown name throws, and giving no names signs in a user without
            // roles.
            EncoreRoleType[] roles = args.Skip(3).Select(Enum.Parse<EncoreRoleType>).ToArray();
            Thread.CurrentPrincipal = new EncorePrincipal(new EncoreIdentity(int.Parse(args[0]), int.Parse(args[1]), int.Parse(args[2]), "user " + args[0]), roles);
            ReportTemplateManagementBW templates = new ReportTemplateManagementBW();

            Console.WriteLine("My templates:");
            foreach (ReportTemplateDC template in templates.GetCurrentUserTemplates())
            {
                Console.WriteLine("  {0} {1} ({2}): {3}", template.TemplateID, template.TemplateName, template.TemplateType, string.Join(", ", template.Permissions));
            }
            Console.WriteLine("Template types I may create: {0}", string.Join(", ", templates.GetUserTemplateTypeAccess()));
            Console.WriteLine("Details report on: {0}", templates.UserHasAccessToDetails());
            Console.WriteLine("All components: {0}", string.Join(", ", templates.GetAllReportComponents().Select(c => c.Order + " " + c.Component + "/" + c.Type)));

            ReportTemplateDC mine = new ReportTemplateDC { TemplateName = "My report", TemplateType = ReportTemplateType.User };
            mine.ReportComponents.Add(new ReportComponentDC { Component = ReportElement.Header, Type = ReportComponentType.Internal, SectionType = ReportSectionType.Header, Order = 1 });
            mine.ReportComponents.Add(new ReportComponentDC { Component = ReportElement.Histogram, Type = ReportComponentType.Daily, SectionType = ReportSectionType.Detail, Order = 2 });
            // Console arguments are evaluated left to right, so SaveTemplate runs and fills in
            // TemplateID before the ID is printed. If no ID was set, Value on the next line throws
            // InvalidOperationException.
            Console.WriteLine("Created: {0}, id {1}", templates.SaveTemplate(mine), mine.TemplateID);
            ReportTemplateDC opened = templates.GetTemplateByID(mine.TemplateID.Value);
            Console.WriteLine("Opened: {0} ({1}): {2}", opened.TemplateName, opened.TemplateType, string.Join(", ", opened.Permissions));
            Console.WriteLine("Its components: {0}", string.Join(", ", templates.GetTemplateComponents(mine.TemplateID.Value).Select(c => c.Order + " " + c.Component + "/" + c.Type + "/" + c.SectionType)));
            mine.TemplateName = "My renamed report";
            // TemplateID is now set, so this save changes the stored template. The read runs after
            // it and shows the new name.
            Console.WriteLine("Renamed: {0}, now {1}", templates.SaveTemplate(mine), templates.GetTemplateByID(mine.TemplateID.Value).TemplateName);
            Console.WriteLine("Deleted: {0}, marked {1}", templates.DeleteTemplate(mine), templates.GetTemplateByID(mine.TemplateID.Value).Deleted);
        }
    }
}
