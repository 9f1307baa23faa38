using Teldevex.Heureka.BaseLayer.Utilities;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace Teldevex.Heureka.DomainLayer.LandUse
{
    /// <summary>
    /// Landuse transition.
    /// </summary>
    [Serializable]
    public class LandUseTransition : ICloneable, ISerializable
    {
        /// <summary>
        /// landuses before transition
        /// </summary>
        public ISet<LandUseCode> Before { get; set; }

        /// <summary>
        /// landuse after transition
        /// </summary>
        public LandUseCode After { get; set; }

        /// <summary>
        /// Get or set number of years this transition takes
        /// </summary>
        public int? YearsInTransition { get; set; }

        /// <summary>
        /// Percent to transition
        /// </summary>
        public float PercentToTransition { get; set; }

        /// <summary>
        /// Area to transition
        /// </summary>
        public float AreaToTransition { get; set; }


        /// <summary>
        /// Start point when transition should occure (period number when happens since it can be many during run from different NFI cathegories)
        /// </summary>
        public int? StartPeriod { get; set; }

        /// <summary>
        /// End point when transition should occure (period number when transition is done)
        /// </summary>
        public int? EndPeriod { get; set; }

        public LandUseTransition()
        {
        }

        /// <summary>
        /// Start and end periods are checked before reading so data saved without them still loads,
        /// leaving them null.
        /// </summary>
        public LandUseTransition(SerializationInfo info, StreamingContext context)
        {
            // Copied into a new set so duplicate source codes collapse.
            Before = new HashSet<LandUseCode>(info.GetCollection<LandUseCode>("Before"));
            After = (LandUseCode)info.GetInt32("After");
            // Serialized under the names Hectare, Percent and Years; these keys must match
            // GetObjectData or saved data will not load.
            AreaToTransition = info.GetSingle("Hectare");
            PercentToTransition = info.GetSingle("Percent");
            YearsInTransition = (int?)info.GetValue("Years", typeof(int?));
            if (info.ContainsKey("StartPeriod")) {
                StartPeriod = (int?)info.GetValue("StartPeriod", typeof(int?));
            }
            if (info.ContainsKey("EndPeriod")) {
                EndPeriod = (int?)info.GetValue("EndPeriod", typeof(int?));
            }
        }

        /// <summary>
        /// Source codes are copied into a new set, so later changes to the passed sequence do not
        /// affect this transition.
        /// </summary>
        public LandUseTransition(IEnumerable<LandUseCode> before, LandUseCode after, int? numYears, float percentToTransition = 0, float areaToTransition = 0, int? startPeriod = null, int? endPeriod = null)
        {
            Before = new HashSet<LandUseCode>(before);
            After = after;
            YearsInTransition = numYears;
            PercentToTransition = percentToTransition;
            AreaToTransition = areaToTransition;
            StartPeriod = startPeriod;
            EndPeriod = endPeriod;
        }

        /// <summary>
        /// Shares no set with the original, since the constructor copies Before.
        /// </summary>
        public LandUseTransition Clone()
        {
            return new LandUseTransition(Before, After, YearsInTransition, PercentToTransition, AreaToTransition, StartPeriod, EndPeriod);
        }

        object ICloneable.Clone()
        {
            return Clone();
        }

        /// <summary>
        /// Key names and the int form of After must stay in step with the deserializing
        /// constructor.
        /// </summary>
        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddCollection("Before", Before);
            info.AddValue("After", (int)After);
            info.AddValue("Hectare", AreaToTransition);
            info.AddValue("Percent", PercentToTransition);
            info.AddValue("Years", YearsInTransition);
            info.AddValue("StartPeriod", StartPeriod);
            info.AddValue("EndPeriod", EndPeriod);
        }
    }
}
