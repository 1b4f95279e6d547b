/*
 * Manager roles a signed-in principal may hold; a user can hold none, one or both.
 */
namespace Encore.DataContainers
{
    public enum EncoreRoleType
    {
        CompanyManager,
        OfficeManager
    }
}
