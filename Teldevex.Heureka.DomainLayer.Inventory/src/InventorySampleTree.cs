/*
 * Wraps one sample-tree row and combines its stored measurements with in-memory computed values
 * (age, height, two volumes, inclusion probability). Those computed values are filled in by
 * whatever sets them and are never written back to the row. The wrapper also finds the matching
 * tree in a prediction unit by GUID, derives basal area from diameter, and reports whether the row
 * is new or edited. Species and coordinates can be written back to the row; all other measurements
 * are read-only.
 */
using System;
using System.Data;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.DomainLayer.Forest;

namespace Teldevex.Heureka.DomainLayer.Inventory
{
    public class InventorySampleTree
    {
        private InventoryDataSet.InvTreeSampleRow _row;
        private InventoryReferenceUnit _referenceUnit;

        // Calculated external data
        private double _treeVolumeSoderberg;
        private double _treeVolumeBrandel;
        private double _pInclusion;
        private double _calculatedHeight;
        private double _calculatedAge;


        public int ExternalTypeCode
        {
            get { return _row.TypeCode; }
        }

        public double CalculatedAge
        {
            get { return _calculatedAge; }
            set { _calculatedAge = value; }
        }

        public double CalculatedHeight
        {
            get { return _calculatedHeight; }
            set { _calculatedHeight = value; }
        }

        public double TreeVolumeSoderberg
        {
            get { return _treeVolumeSoderberg; }
            set { _treeVolumeSoderberg = value; }
        }
        public double TreeVolumeBrandel
        {
            get { return _treeVolumeBrandel; }
            set { _treeVolumeBrandel = value; }
        }
        public double PInclusion
        {
            get { return _pInclusion; }
            set { _pInclusion = value; }
        }


        public InventorySampleTree (InventoryReferenceUnit referenceUnit, InventoryDataSet.InvTreeSampleRow row)
        {
            _referenceUnit = referenceUnit;
            _row = row;
        }

        /// <summary>
        /// Linear scan comparing each tree's GUID with the row's TreeSampleGUID. Returns the first
        /// match, or null when the prediction unit has no such tree.
        /// </summary>
        public Tree GetTree(PredictionUnit predictionUnit)
        {
            foreach (Tree tree in predictionUnit.Trees)
            {
                if (tree.TreeGuid.Equals(_row.TreeSampleGUID))
                {
                    return tree;
                }
            }
            return null;
        }

        public InventoryReferenceUnit ReferenceUnit
        {
            get { return _referenceUnit; }
        }
        
        public float? Diameter
        {
            get { return _row.IsDiameterNull() ? null : new Nullable<float>(_row.Diameter); }
        }
        public Double BasalArea
        {
            get
            {
                // Uses the area of a circle from the diameter, pi*(d/2)^2, in the square of the
                // diameter's unit. For example, d = 20 gives 100*pi, about 314.16. A missing
                // diameter gives 0 rather than null.
                return Diameter == null ? 0: Math.Pow(((double)Diameter * 0.5),2) * Math.PI;
            }
        }
        public float? DistA
        {
            get { return _row.IsDistANull() ? null : new Nullable<float>(_row.DistA); }
        }
        public double? DistB
        {
            get { return _row.IsDistBNull() ? null : new Nullable<Double>(_row.DistB); }
        }
        public double? DistC
        {
            get { return _row.IsDistCNull() ? null : new Nullable<Double>(_row.DistC); }
        }
        public int? Age
        {
            get { return _row.IsAgeNull() ? null : new Nullable<int>(_row.Age); }
        }
        public float? Height
        {
            get { return _row.IsHeightNull() ? null : new Nullable<float>(_row.Height); }
        }
        public int TreeId
        {
            get { return _row.TreeId; }
        }
        public SpeciesCode Species
        {
            get { return (SpeciesCode)_row.SpeciesCode; }
            set { _row.SpeciesCode = (int)value; }
        }
        public bool Damaged
        {
            // Any positive damage code counts as damaged. Zero and negative codes count as
            // undamaged.
            get { return _row.Damage > 0; }
        }
        public float XCoordinate
        {
            // A missing coordinate reads as 0. The setter always writes a value, so after a set
            // the column is no longer null.
            get { return _row.IsXCoordinateNull() ? 0 : _row.XCoordinate; }
            set { _row.XCoordinate = value; }
        }
        public float YCoordinate
        {
            get { return _row.IsYCoordinateNull() ? 0 : _row.YCoordinate; }
            set { _row.YCoordinate = value; }
        }

        internal Boolean IsChanged()
        {
            // Only Added and Modified count. Unchanged, Deleted and Detached rows report false.
            return (_row.RowState == DataRowState.Added || _row.RowState == DataRowState.Modified);
        }
    }

}
