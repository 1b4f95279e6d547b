/*
 * Tells a component's forms apart, so one element can appear both as Summary and as Daily.
 */
namespace Encore.ReportTemplateManagement.Contract.Enumerations
{
    public enum ReportComponentType
    {
        Summary,
        Daily,
        Internal,
        Details
    }
}
