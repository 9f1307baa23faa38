/*
 * Wraps one tree row from a reference unit's tree survey, exposing its measurements and codes as
 * typed, nullable values. Species and coordinates write back to the row. GetTree finds the
 * matching model tree in a prediction unit by GUID, and IsChanged reports whether the row is new
 * or edited.
 */
using System;
using System.Data;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.DomainLayer.Forest;

namespace Teldevex.Heureka.DomainLayer.Inventory
{
    public class InventoryTree
    {
        private InventoryDataSet.InvTreeRow _row;

        public InventoryTree (InventoryDataSet.InvTreeRow row)
        {
            _row = row;
        }

        public float? Diameter
        {
            get { return _row.IsDiameterNull() ? null : new Nullable<float>(_row.Diameter); }
        }
        public float? DistA
        {
            get { return _row.IsDistANull() ? null : new Nullable<float>(_row.DistA); }
        }
        public float? DistB
        {
            get { return _row.IsDistBNull() ? null : new Nullable<float>(_row.DistB); }
        }
        public float? DistC
        {
            get { return _row.IsDistCNull() ? null : new Nullable<float>(_row.DistC); }
        }
        public SpeciesCode Species
        {
            // The int code is cast to the enum without a range check. The setter stores the enum's
            // numeric value.
            get { return (SpeciesCode)_row.SpeciesCode; }
            set { _row.SpeciesCode = (int)value; }
        }
        public int TreeId
        { 
            get { return _row.TreeId; }
        }
        public float XCoordinate
        {
            // A missing coordinate reads as 0. Setting one writes the value into the row, so the
            // column is no longer null.
            get { return _row.IsXCoordinateNull() ? 0 : _row.XCoordinate; }
            set { _row.XCoordinate = value; }
        }
        public float YCoordinate
        {
            get { return _row.IsYCoordinateNull() ? 0 : _row.YCoordinate; }
            set { _row.YCoordinate = value; }
        }
        public ExternalTreeType TreeType
        {
            // The type code is cast to the enum without a range check.
            get { return (ExternalTreeType)_row.TypeCode; }
        }

        public Tree GetTree(PredictionUnit predictionUnit)
        {
            // Linear scan by the row's TreeGUID. Returns null when no tree in the prediction unit
            // matches.
            foreach (Tree tree in predictionUnit.Trees)
            {
                if (tree.TreeGuid.Equals(_row.TreeGUID))
                {
                    return tree;
                }
            }
            return null;
        }

        internal Boolean IsChanged()
        {
            // Only Added and Modified rows report true. Unchanged and Deleted rows report false.
            return (_row.RowState == DataRowState.Added || _row.RowState == DataRowState.Modified);
        }
    }
}
