using System;
using Teldevex.Heureka.DomainLayer.CommonForestModels;

namespace Teldevex.Heureka.DomainLayer.Inventory {
    /// <summary>
    /// A read-mostly view over one dead-tree row. Every nullable column comes back as null instead
    /// of throwing on DBNull.
    /// </summary>
    public class InventoryDeadTree {
        private InventoryDataSet.InvTreeDeadRow _row;

        public InventoryDeadTree(InventoryDataSet.InvTreeDeadRow row) {
            _row = row;
        }

        /// <summary>The length in cm of part 0.5-1.5.</summary>
        public Int32? PartLength1 {
            get {
                // The generated typed accessor throws StrongTypingException on a null column, so
                // the null check has to come first.
                if (_row.IsPartLength1Null()) { return null; }
                return _row.PartLength1;
            }
        }
        /// <summary>The length in cm of part 1.5-3.0.</summary>
        public Int32? PartLength2 {
            get {
                if (_row.IsPartLength2Null()) { return null; }
                return _row.PartLength2;
            }
        }
        /// <summary>The length in cm of part 3.0-4.5.</summary>
        public Int32? PartLength3 {
            get {
                if (_row.IsPartLength3Null()) { return null; }
                return _row.PartLength3;
            }
        }
        /// <summary>The length in cm of part >4.5.</summary>
        public Int32? PartLength4 {
            get {
                if (_row.IsPartLength4Null()) { return null; }
                return _row.PartLength4;
            }
        }
        /// <summary>The top diameter in mm, of the 0.5-1.5 length part.</summary>
        public Int32? TopDiameter1 {
            get {
                if (_row.IsTopDiameter1Null()) { return null; }
                return _row.TopDiameter1;
            }
        }
        /// <summary>The top diameter in mm, of the 1.5-3.0 length part.</summary>
        public Int32? TopDiameter2 {
            get {
                if (_row.IsTopDiameter2Null()) { return null; }
                return _row.TopDiameter2;
            }
        }
        /// <summary>The top diameter in mm, of the 3.0-4.5 length part.</summary>
        public Int32? TopDiameter3 {
            get {
                if (_row.IsTopDiameter3Null()) { return null; }
                return _row.TopDiameter3;
            }
        }
        /// <summary>The top diameter in mm, of the >4.5 length part.</summary>
        public Int32? TopDiameter4 {
            get {
                if (_row.IsTopDiameter4Null()) { return null; }
                return _row.TopDiameter4;
            }
        }
        /// <summary>The length of the pile is the length to wich all parts have been stacked-up.</summary>
        public Int32? PileLength {
            get {
                if (_row.IsPileLengthNull()) { return null; }
                return _row.PileLength;
            }
        }
        /// <summary>The number of stems in the treated unit.</summary>
        public Int32? Stems {
            get {
                if (_row.IsStemsNull()) { return null; }
                return _row.Stems;
            }
        }

        /// <summary>The tree height in dezimeters to the break point.</summary>
        public Int32? HeightToBreak {
            get {
                if (_row.IsHeightToBreakNull()) { return null; }
                return _row.HeightToBreak;
            }
        }
        /// <summary>The diameter at breast height in centimeters.</summary>
        public Single? Diameter {
            get {
                if (_row.IsDiameterNull()) { return null; }
                return _row.Diameter;
            }
        }
        /// <summary>The integer value of the decay class as in <see cref="Teldevex.Heureka.DomainLayer.CommonForestModels.DecayClassType"/>.</summary>
        public DecayClassType DecayClass {
            // This is not nullable, so the getter throws if the column holds DBNull. The same
            // applies to Species, Position and TreeId.
            get { return (DecayClassType)_row.DecayClass; }
        }
        /// <summary>The tree species integer value as in <see cref="Teldevex.Heureka.DomainLayer.CommonForestModels.SpeciesCode"/>.</summary>
        public SpeciesCode Species {
            get { return (SpeciesCode)_row.SpeciesCode; }
            // Species is the only field that can be written. All other measurements are read-only
            // through this type.
            set {
                // The enum's integer value is stored unchecked, so any cast integer reaches the
                // row.
                _row.SpeciesCode = (int)value;
            }
        }
        /// <summary>The tree number unique for the treated unit.</summary>
        public Int32 Position {
            get { return _row.Position; }
        }
        /// <summary>The tree number unique for the inventory.</summary>
        public Int32 TreeId {
            get { return _row.TreeId; }
        }
    }
}
