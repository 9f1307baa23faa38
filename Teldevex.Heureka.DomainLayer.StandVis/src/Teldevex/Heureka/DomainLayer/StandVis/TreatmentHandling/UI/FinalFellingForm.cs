/*
 * The stand viewer's final felling dialog: the type of final felling (ordinary, seed trees,
 * shelterwood), the retained trees of a seed-tree or shelterwood felling (from the treatment
 * model's settings), the least diameter felled, and whether forest fuel is taken out; shown in a
 * property grid.
 */
using System.ComponentModel;
using Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.DomainLayer.TreatmentModel;
using Teldevex.Heureka.DomainLayer.TreatmentModel.NatureConservation;
using Teldevex.Heureka.DomainLayer.TreatmentModel.UI;

namespace Teldevex.Heureka.DomainLayer.StandVis.TreatmentHandling.UI
{
    public class FinalFellingForm : SettingsCopyDialog<FinalFellingForm.Settings>
    {
        public class Settings
        {
            internal TreatmentModelControlTable Table;
            public TypeOfFinalFelling FinalFellingType { get; set; }
            [Description("Retained seed trees or shelter trees (not used by an ordinary final felling)")]
            [TypeConverter(typeof(ExpandableObjectConverter))]
            public TreeRetention TreeRetention => FinalFellingType == TypeOfFinalFelling.Shelterwood ? Table.FinalFellingShelterWood : Table.FinalFellingSeedTrees;
            [Description("Least diameter of a felled tree (cm)")]
            public double MinDiameter { get; set; }
            public bool ExtractForestFuel { get; set; }
        }

        public FinalFellingForm(TreatmentModelControlTable table, TreatmentUnit treatmentUnit, bool extractForestFuel)
            : base(new Settings { Table = table.Clone(), MinDiameter = table.MinDiameterFinalFelling, ExtractForestFuel = extractForestFuel }, "Final felling")
        {
        }

        public TypeOfFinalFelling FinalFellingType => Copy.FinalFellingType;
        public double MinDiameter => Copy.MinDiameter;
        public bool ExtractForestFuel => Copy.ExtractForestFuel;

        /// <summary>
        /// The retained trees, of the chosen type of final felling.
        /// </summary>
        public TreeRetention TreeRetention
        {
            get
            {
                TreeRetention retention = Copy.TreeRetention.Clone();
                retention.TypeOfFinalFelling = Copy.FinalFellingType;
                return retention;
            }
        }
    }
}
