namespace Teldevex.Heureka.DomainLayer.Inventory
{
    /// <summary>
    /// How the correction factors dialog calibrates an inventory's sample trees: the choices it
    /// lists, CalibrationFunction first. SampleTreeCalibrator assigns factors for the last four:
    /// October2007 falls back from the treatment unit to its stratum, the whole area and 1.0;
    /// TreatmentUnitOnly uses the unit's own trees; the hybrids weight the unit's trees with its
    /// stratum's or the area's.
    /// </summary>
    public enum CorrectionSamplingType
    {
        CalibrationFunction,
        MinimumSDSample,
        October2007,
        TreatmentUnitOnly,
        TreatmentUnitStratumHybrid,
        TreatmentUnitAreaHybrid
    }
}
