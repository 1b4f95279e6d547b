/*
 * Defines four internal enumerations, visible only inside this assembly, that give fixed integer
 * codes to report elements, component types, section types and template types. Every member has an
 * explicit value starting at 1, so the default value 0 matches no member.
 */
namespace Encore.ReportTemplateManagement.SQLDA
{
    /// <summary>
    /// Values run without gaps from 1 to 43, so changing an existing number changes which element a
    /// cast integer maps to.
    /// </summary>
    enum ReportDBElement
    {
        HoursOfUse = 1,
        Histogram = 2, 
        ModeSummary = 3, 
        ComplianceSummary = 4, 
        DeviceRxSettings = 5, 
        SummaryPressureGraph = 6, 
        PatternsOfUse = 7,
        AHI = 8,
        PatientBreaths = 9,
        ClearAndObstructedAirwayIndicies = 10,
        DeviceHumidificationSettings = 11,
        FlowLimitationAndVibratorySnoreIndices = 12,
        HypopneaAndRERAIndices = 13,
        Leak = 14,
        TidalVolumeAndMinuteVentilation = 15,
        PeakFlow = 16,
        PercentOfNightInLargeLeak = 17,
        PercentOfNightInPeriodicBreathing = 18,
        PressureSupport = 19,
        VibratorySnoreIndex = 20,
        ApneaEventFlags = 21,
        SleepTherapyFlags = 22,
        Oximetry = 23,
        VentilatorAlarms = 24,
        VentilatorStats = 25,
        SummaryPageBreak = 26,
        DetailPageBreak = 27,
        DetailPressureGraph = 28,
        DetailLeak = 29,
        DetailHistogram = 30,
        Pareto = 31,
        DetailPeakFlow = 32,
        DetailPatientBreaths = 33,
        PatientAHI = 34,
        PatientHOU = 35,
        PatientMaskFit = 36,
        DetailTidalVolumeAndMinuteVentilation = 37,
        Header = 38,
        PatientHeader = 39,
        QRCode = 40,
        PatientReportFooter = 41,
		GenericReportFooter = 42,
        /// <summary>
        /// This is the highest value; casting 44 yields an unnamed value that Enum.IsDefined
        /// reports as false.
        /// </summary>
        VentComplianceSummary = 43     
    }

    enum ReportDBComponentType
    {
        Summary = 1,
        Daily = 2,
        Internal = 3
    }

    enum ReportDBSectionType
    {
        Header = 1,
        Detail = 2,
        Footer = 3
    }

    enum ReportDBTemplateType
    {
        System = 1,
        Company = 2,
        Office = 3,
        User = 4
    }
}
