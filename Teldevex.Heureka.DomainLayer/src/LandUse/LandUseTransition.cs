/*
 * Describes one planned land-use change: stands in any class of the Before set move to After,
 * optionally over a number of years. The change is limited by a share or an area, and optionally
 * by a start and end period. It round-trips through .NET serialization under fixed keys and can be
 * copied with Clone.
 */
using Teldevex.Heureka.BaseLayer.Utilities.Extensions;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Teldevex.Heureka.DomainLayer.LandUse;

[Serializable()]
public class LandUseTransition : ICloneable, ISerializable {
    public ISet<LandUseCode> Before { get; set; }

    public LandUseCode After { get; set; }

    public int? YearsInTransition { get; set; }

    public float PercentToTransition { get; set; }

    public float AreaToTransition { get; set; }

    public int? StartPeriod { get; set; }

    public int? EndPeriod { get; set; }

    public LandUseTransition() { }

    /// <summary>
    /// Reads the keys that GetObjectData writes. StartPeriod and EndPeriod are checked with
    /// ContainsKey, so stored data without them still loads and leaves both null, while the other
    /// keys must be present. The area is stored under Hectare and the share under Percent.
    /// </summary>
    public LandUseTransition(SerializationInfo info, StreamingContext context) {
        this.Before = new HashSet<LandUseCode>(info.GetCollection<LandUseCode>("Before"));
        // After is stored as its integer value, so the enum's numeric values must stay stable for
        // stored data to load into the same class.
        this.After = (LandUseCode)info.GetInt32("After");
        this.AreaToTransition = info.GetSingle("Hectare");
        this.PercentToTransition = info.GetSingle("Percent");
        this.YearsInTransition = (int?)info.GetValue("Years", typeof(int?));

        if (info.ContainsKey("StartPeriod")) {
            this.StartPeriod = (int?)info.GetValue("StartPeriod", typeof(int?));
        }
        if (info.ContainsKey("EndPeriod")) {
            this.EndPeriod = (int?)info.GetValue("EndPeriod", typeof(int?));
        }
    }

    public LandUseTransition(IEnumerable<LandUseCode> before, LandUseCode after, int? numYears,
        float percentToTransition = 0, float areaToTransition = 0,
        int? startPeriod = null, int? endPeriod = null) {
        // Copying into a new HashSet drops duplicate codes and keeps the set independent of the
        // caller's collection.
        this.Before = new HashSet<LandUseCode>(before);
        this.After = after;
        this.YearsInTransition = numYears;
        this.PercentToTransition = percentToTransition;
        this.AreaToTransition = areaToTransition;
        this.StartPeriod = startPeriod;
        this.EndPeriod = endPeriod;
    }

    /// <summary>
    /// Goes through the full constructor, so the copy gets its own Before set rather than sharing
    /// the original's.
    /// </summary>
    public LandUseTransition Clone() {
        return new LandUseTransition(this.Before, this.After, this.YearsInTransition, this.PercentToTransition,
            this.AreaToTransition, this.StartPeriod, this.EndPeriod);
    }

    object ICloneable.Clone() {
        return this.Clone();
    }

    public void GetObjectData(SerializationInfo info, StreamingContext context) {
        info.AddCollection("Before", this.Before);
        info.AddValue("After", (int)this.After);
        info.AddValue("Hectare", this.AreaToTransition);
        info.AddValue("Percent", this.PercentToTransition);
        info.AddValue("Years", this.YearsInTransition);
        info.AddValue("StartPeriod", this.StartPeriod);
        info.AddValue("EndPeriod", this.EndPeriod);
    }
}
