/*
 * Marks which part of a report a component is placed in.
 */
namespace Encore.ReportTemplateManagement.Contract.Enumerations
{
    public enum ReportSectionType
    {
        Header,
        Detail,
        Footer,
        DetailsGenerator
    }
}
