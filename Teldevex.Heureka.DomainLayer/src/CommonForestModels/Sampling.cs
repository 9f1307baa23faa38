/*
 * Enums that classify sampling, corrections, data origin and plot types; only PlotTypes is a bit
 * set.
 */
using System;
using System.ComponentModel;

namespace Teldevex.Heureka.DomainLayer.CommonForestModels
{
    public enum CorrectionSamplingType
    {
        Automatic,
        TreatmentUnit,
        Strata,
        Area
    }

    /// <summary>
    /// Values pair up by tree layer: each odd number is a height and the following even number its
    /// form height, e.g. 3 and 4 for overstorey.
    /// </summary>
    public enum CorrectionType
    {
        TreeHeight = 1,
        TreeFormHeight = 2,
        OverstoreyHeight = 3,
        OverstoreyFormHeight = 4,
        RetentionHeight = 5,
        RetentionFormHeight = 6
    }

    public enum DataOrigin
    {
        NotDefined,
        NFI
    }

    public enum DataType
    {
        TreeData = 1,
        PlotData = 2
    }

    /// <summary>
    /// Combine with |: Trees|Saplings is 3; Unknown (0) means no bit is set.
    /// </summary>
    [Flags]
    [TypeConverter(typeof(PlotTypesConverter))]
    public enum PlotTypes
    {
        Unknown = 0,
        Trees = 1,
        Saplings = 2,
        Impediment = 4
    }

    public enum ResultType
    {
        Simulation,
        Optimization
    }

    public enum SampleType
    {
        SampleTree = 1,
        CaliperTree = 2
    }

    public enum SamplingType
    {
        Undefined,
        Strata,
        Stand
    }
}
