/*
 * The scope a template belongs to, from system-wide down to a single user.
 */
namespace Encore.ReportTemplateManagement.Contract.Enumerations
{
    public enum ReportTemplateType
    {
        System,
        Company,
        Office,
        User
    }
}
