namespace Encore.ReportTemplateManagement.Contract.Enumerations
{
    /// <summary>
    /// The elements a template can hold. An element with Summary and Daily forms is one member
    /// here; the component's type tells the two apart.
    /// </summary>
    public enum ReportElement
    {
        HoursOfUse,
        Histogram,
        ModeSummary,
        ComplianceSummary,
        DeviceRxSettings,
        SummaryPressureGraph,
        PatternsOfUse,
        AHI,
        PatientBreaths,
        ClearAndObstructedAirwayIndicies,
        DeviceHumidificationSettings,
        FlowLimitationAndVibratorySnoreIndices,
        HypopneaAndRERAIndices,
        Leak,
        TidalVolumeAndMinuteVentilation,
        PeakFlow,
        PercentOfNightInLargeLeak,
        PercentOfNightInPeriodicBreathing,
        PressureSupport,
        VibratorySnoreIndex,
        ApneaEventFlags,
        SleepTherapyFlags,
        Oximetry,
        VentilatorAlarms,
        VentilatorStats,
        SummaryPageBreak,
        Pareto,
        PatientAHI,
        PatientHOU,
        PatientMaskFit,
        Header,
        PatientHeader,
        QRCode,
        PatientReportFooter,
        GenericReportFooter,
        VentComplianceSummary
    }
}
