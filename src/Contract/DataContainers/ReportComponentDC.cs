/*
 * One component of a template: its element, form, section and Order position, plus the display
 * name and the date-support flag seen on components read back.
 */
using Encore.ReportTemplateManagement.Contract.Enumerations;

namespace Encore.ReportTemplateManagement.Contract.DataContainers
{
    public class ReportComponentDC
    {
        public int Order { get; set; }
        public bool DateSupported { get; set; }
        public ReportComponentType Type { get; set; }
        public ReportSectionType SectionType { get; set; }
        public ReportElement Component { get; set; }
        public string TranslatedComponentName { get; set; }
    }
}
