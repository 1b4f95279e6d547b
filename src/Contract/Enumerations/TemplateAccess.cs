/*
 * Actions a user may take on a template, held as a set on each template.
 */
namespace Encore.ReportTemplateManagement.Contract.Enumerations
{
    public enum TemplateAccess
    {
        Read,
        Clone,
        Write
    }
}
