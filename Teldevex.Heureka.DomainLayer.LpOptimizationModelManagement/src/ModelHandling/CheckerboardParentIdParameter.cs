using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.DomainLayer.Forest;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;


namespace Teldevex.Heureka.DomainLayer.LpOptimizationModelManagement.ModelHandling
{
    /// <summary>
    /// Parameter "originalTreatmentUnitId"
    /// Used to store treatment unit id of the original treatment unit (from checkerboard analysis)
    /// Only used for checkerboard analysis
    /// </summary>
    [Serializable]
    public class CheckerboardParentIdParameter : HeurekaParameter
    {
        #region Constructor
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="model">parent model</param>
        public CheckerboardParentIdParameter(Model model)
            : base(model, null, ParameterName, ParameterName, Desc, true, -1, false, 0)
        {
            // -1 matches the default passed to the base constructor and the placeholder parent
            // written when no mapping is found.
            DefaultValue = -1;

            // If the model has no set with SpecialName "TreatmentUnits", the "as" cast yields null
            // and reading DefaultIndex throws.
            DatabaseSet set = getTreatmentUnitsSet();
            Sets.Add(set.DefaultIndex);

            // create resultProperty - we know this already as it is not so easy to change
            ResultProperty = new ResultProperty(typeof(TreatmentUnit).GetProperty("OriginalTreatmentUnitGuid"), TreatmentUnitResultType.Treatment, new SpeciesGroupCode[] { });
        }

        /// <summary>
        /// Constructor used for de-serialization
        /// </summary>
        /// <param name="info"></param>
        /// <param name="context"></param>
        public CheckerboardParentIdParameter(SerializationInfo info, StreamingContext context)
            : base(info, context)
        { }
        #endregion

        #region Methods

        private DatabaseSet getTreatmentUnitsSet()
        {
            // The set lookups need the parent model, so a missing model fails here straight away.
            if (null == ParentModel) throw new NullReferenceException();

            return ParentModel.Sets.Find("SpecialName", "TreatmentUnits") as DatabaseSet;
        }

        private DatabaseSet getOriginalTreatmentUnitsSet()
        {
            if (null == ParentModel) throw new NullReferenceException();

            return ParentModel.Sets.Find("SpecialName", "OriginalTreatmentUnits") as DatabaseSet;
        }
        /// <summary>
        /// Method exports parameter values to file, depends on chosen solver
        /// </summary>
        /// <param name="tw">active stream writer</param>
        /// <param name="ml">modeling language</param>
        public override void ToParameterFile(TextWriter tw, ModelingLanguage ml)
        {
            // we never have single values, parse Datatable
            // AMPL and GAMS might differ, in AMPL we need management to make the display statement
            // currently treated identically
            parseParameterDatatable(tw);
        }

        /// <summary>
        /// Method parses parameter data and writes to file
        /// </summary>
        /// <param name="tw">active file stream</param>
        private void parseParameterDatatable(TextWriter tw)
        {
            bool foundOne = false; // did we find any treatmentUnit in originalTreatmentUnit ?

            // unfortunately we have to parse all data up front to replace our own guid's
            // with the local identifiers (could not find a better construction),
            // can lead to huge dictionaries if there are many treatment units
            Dictionary<Guid, string> allTreatmentUnits = getTreatmentUnitsSet().Data.ToDictionary(d => new Guid(d.Name), d => d.TruncatedName);
            Dictionary<Guid, string> allOriginalTreatmentUnits = getOriginalTreatmentUnitsSet().Data.ToDictionary(d => new Guid(d.Name), d => d.TruncatedName);

            // In each row, index 1 holds the child treatment unit GUID and index 2 holds the
            // original (parent) GUID. Rows missing either one are skipped.
            foreach (object[] o in this)
            {
                if (null == o[1] || o[1] is System.DBNull ||
                   (null == o[2] || o[2] is System.DBNull)) continue;

                Guid childGuid = (Guid)o[1];
                Guid parentGuid = (Guid)o[2];

                // An empty parent GUID marks a unit with no original, so nothing is written for
                // it.
                if(parentGuid.Equals(Guid.Empty)) continue;

                string childName, parentName;

                // if both exist in our local dictionary, write to file
                if(allTreatmentUnits.TryGetValue(childGuid, out childName) &&
                   allOriginalTreatmentUnits.TryGetValue(parentGuid, out parentName))
                {
                    // Each output line has the form "child;parent" using truncated names. Rows
                    // whose GUIDs are absent from either set are dropped without notice.
                    tw.WriteLine( $"{childName};{parentName}" );
                    foundOne = true;
                }                
            }

            // AMPL is crashing if no data is defined to the parameter set, we can put anything 
            // in the set, write first one to a mapping between them selves (i.e. -1 (defined above in constructor for parameter))
            if (!foundOne)
            {
                // First() throws InvalidOperationException if the treatment unit set holds no
                // data.
                DatabaseSet set = getTreatmentUnitsSet();
                tw.WriteLine($"{set.Data.First().TruncatedName};-1");
            }
        }

        /// <summary>
        /// Scans the whole set and returns the last matching truncated name, or null when nothing
        /// matches.
        /// </summary>
        private string getTruncatedName( Guid thisGuid )
        {
            string name = null;

            foreach (Data d in getTreatmentUnitsSet().Data)
            {
                if (d.Name == thisGuid.ToString() )
                {
                    name = d.TruncatedName;
                }
            }
            return name;
        }
        #endregion

        #region Properties
        /// <summary>
        /// Default value for parameter
        /// 
        /// As we have not changed the functionality of the already autogenerated part of HeurekaParameter,
        /// we have to hide from user.
        /// </summary>
        [Browsable(false)]
        public override double? DefaultValue { get => base.DefaultValue; set => base.DefaultValue = value; }

        /// <summary>
        /// Property responsible for fetching parameter data from heureka database
        /// Property is set in constructor
        /// </summary>
        [Browsable(false)]
        public override ResultProperty ResultProperty { get => base.ResultProperty; set => base.ResultProperty = value; }

        /// <summary>
        /// Override from heureka parameter to facilitate returning a single integer type for checkerboard parent id (originalTreatmentUnitId)
        /// </summary>
        [Browsable(false)]
        public override DataType DataType => DataType.Integer;

        /// <summary>
        /// Method overrides from HeurekaParameter to avoid showing in Options of parameter
        /// </summary>
        [Browsable(false)]
        public override bool IncludeNumberOfDecimals { get => base.IncludeNumberOfDecimals; set => base.IncludeNumberOfDecimals = value; }

        /// <summary>
        /// Method overrides from HeurekaParameter to avoid showing in Options of parameter
        /// </summary>
        [Browsable(false)]
        public override bool IncludeDefaultValue { get => base.IncludeDefaultValue; set => base.IncludeDefaultValue = value; }
        #endregion

        #region Fields
        /// <summary>
        /// parameter name in system (also used as a global id, not changable)
        /// </summary>
        public const string ParameterName = "originalTreatmentUnitId";

        /// <summary>
        /// Description of the parameter
        /// </summary>
        private const string Desc = "Id of original treatment unit used locally in optimization model";
        #endregion

    }
}
