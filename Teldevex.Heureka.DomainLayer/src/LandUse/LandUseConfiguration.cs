/*
 * The land-use changes of the land use control table: the planned transitions (LandUseTransition)
 * and the years a stand stays in a transition class when a transition gives none. Round-trips
 * through .NET serialization under fixed keys, as LandUseTransition does.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using Teldevex.Heureka.BaseLayer.Utilities.Extensions;

namespace Teldevex.Heureka.DomainLayer.LandUse;

[Serializable()]
public class LandUseConfiguration : ICloneable, ISerializable {
    public const int DefaultYears = 20;

    public LandUseConfiguration() {
        this.Transitions = new List<LandUseTransition>();
        this.DefaultYearsInTransition = DefaultYears;
    }

    public LandUseConfiguration(SerializationInfo info, StreamingContext context) {
        this.Transitions = info.GetCollection<LandUseTransition>("Transitions").ToList();
        this.DefaultYearsInTransition = info.GetInt32("DefaultYears");
    }

    public IList<LandUseTransition> Transitions { get; set; }

    public int DefaultYearsInTransition { get; set; }

    public LandUseConfiguration Clone() {
        return new LandUseConfiguration() {
            Transitions = this.Transitions.Select(t => t.Clone()).ToList(),
            DefaultYearsInTransition = this.DefaultYearsInTransition
        };
    }

    object ICloneable.Clone() {
        return this.Clone();
    }

    public void GetObjectData(SerializationInfo info, StreamingContext context) {
        info.AddCollection("Transitions", this.Transitions);
        info.AddValue("DefaultYears", this.DefaultYearsInTransition);
    }
}
