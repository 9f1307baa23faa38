/*
 * Model parameter that maps each treatment unit to its parent treatment unit and writes the pairs
 * as truncated names to a parameter file. It is indexed by the model's set whose SpecialName is
 * "TreatmentUnits". It is bound to TreatmentUnit.ParentTreatmentUnitGuid, and it defaults to -1.
 * On writing, columns 1 and 2 of each row are read as the unit guid and the parent guid, and a
 * pair is kept only when both guids belong to the treatment-unit set. DataType is fixed to
 * Integer, and several inherited properties are hidden from the property browser.
 */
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
    [Serializable()]
    public class ParentIdParameter : HeurekaParameter
    {
        private const string Desc = "Id of parent treatment unit used locally in optimization model";

        /// <summary>
        /// Needs a model with a set whose SpecialName is "TreatmentUnits". It is indexed by that
        /// set and reads the treatment unit's ParentTreatmentUnitGuid.
        /// </summary>
        public ParentIdParameter(Model model)
            : base(model: model, resultProperty: null,
            name: "parentId", specialName: "parentId", description: Desc,
            includeDefaultValue: true, defaultValue: -1, includeNumberOfDecimals: false, numberOfDecimals: 0, indices: new string[0])
        {
            this.DefaultValue = -1;
            // ParentModel must be set here, or getTreatmentUnitsSet throws NullReferenceException.
            DatabaseSet setTreatmentUnits = getTreatmentUnitsSet();
            Sets.Add(setTreatmentUnits.DefaultIndex);
            ResultProperty = ResultProperty.CreateResultProperty(typeof(TreatmentUnit), "ParentTreatmentUnitGuid");
        }

        public ParentIdParameter(SerializationInfo info,
           StreamingContext context)
            : base(info, context)
        {
        }

        private DatabaseSet getTreatmentUnitsSet()
        {
            if (this.ParentModel == null)
            {
                throw new NullReferenceException();
            }

            // A match that is not a DatabaseSet makes this cast throw InvalidCastException.
            return (DatabaseSet)this.ParentModel.Sets.Find("SpecialName", "TreatmentUnits");
        }

        public override void ToParameterFile(TextWriter tw, ModelingLanguage l)
        {
            parseParameterDatatable(tw, l);
        }

        private void parseParameterDatatable(TextWriter tw, ModelingLanguage lang)
        {
            bool valueWritten = false;

            // Zimpl separates the two names with ";", other languages with a space: "A;B" or "A
            // B".
            string lineEndChar = ModelingLanguage.Zimpl == lang ? ";" : " ";

            // Each set member's Name is parsed as a Guid, so a name that is not a guid throws
            // FormatException, and a repeated guid throws ArgumentException.
            Dictionary<Guid, string> tuGuidNameDictionary = getTreatmentUnitsSet().Data.ToDictionary(d => new Guid(d.Name), d => d.TruncatedName);

            //Only write lines where both GUIDs of the tus are included in treatmentUnitData
            foreach (object[] row in this)
            {
                // A row whose unit or parent column is null or DBNull is skipped.
                if (row[1] != null && row[2] != null && row[1] is DBNull == false && row[2] is DBNull == false)
                {
                    Guid thisGuid = (Guid)row[1];
                    Guid parentGuid = (Guid)row[2];

                    // An empty parent guid means the unit has no parent, so that row is skipped;
                    // so is a row where either guid is missing from the set.
                    if (!Guid.Equals(parentGuid, Guid.Empty) && tuGuidNameDictionary.TryGetValue(thisGuid, out string thisGuidName) &&
                        tuGuidNameDictionary.TryGetValue(parentGuid, out string parentGuidName))
                    {
                        tw.WriteLine("{0}" + lineEndChar + "{1}", thisGuidName, parentGuidName);
                        valueWritten = true;
                    }
                }
            }

            // With no pair written, one line pairs the first unit with -1, the default value;
            // First throws if the set holds no data.
            if (!valueWritten)
            {
                DatabaseSet setTreatmentUnits = getTreatmentUnitsSet();

                tw.WriteLine("{0}" + lineEndChar + "{1}", setTreatmentUnits.Data.First().TruncatedName, "-1");
            }
        }

        /// <summary>
        /// Scans the whole set and returns the TruncatedName of the last member whose Name equals
        /// the guid string, or null when none matches.
        /// </summary>
        private string getTruncatedName(Guid thisGuid)
        {
            string ret = null;

            foreach (Teldevex.Heureka.DomainLayer.LpOptimizationModelManagement.ModelHandling.Data datum in this.getTreatmentUnitsSet().Data)
            {
                if (datum.Name == thisGuid.ToString())
                {
                    ret = datum.TruncatedName;
                }
            }

            return ret;
        }

        [Browsable(false)]
        public override double? DefaultValue
        {
            get
            {
                return base.DefaultValue;
            }
            set
            {
                base.DefaultValue = value;
            }
        }

        [Browsable(false)]
        public override ResultProperty ResultProperty
        {
            get
            {
                return base.ResultProperty;
            }
            set
            {
                base.ResultProperty = value;
            }
        }

        [Browsable(false)]
        public override DataType DataType
        {
            get
            {
                // Always reports Integer, whatever the base class holds.
                return ModelHandling.DataType.Integer;
            }
        }

        [Browsable(false)]
        public override bool IncludeNumberOfDecimals
        {
            get
            {
                return base.IncludeNumberOfDecimals;
            }
            set
            {
                base.IncludeNumberOfDecimals = value;
            }
        }

        [Browsable(false)]
        public override bool IncludeDefaultValue
        {
            get
            {
                return base.IncludeDefaultValue;
            }
            set
            {
                base.IncludeDefaultValue = value;
            }
        }
    }
}
