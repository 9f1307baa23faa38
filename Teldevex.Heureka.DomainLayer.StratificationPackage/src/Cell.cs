/*
 * Wraps one row of the dataset's contingency-table cell table, addressed by row and column number,
 * and adds stand statistics that are kept only in memory. The cell's value and stratum link are
 * stored in the dataset row, while stand count, areas and stand list live in fields filled by
 * UpdateStrataValues. A cell is built either by NewCell, which creates a new row, or by LoadCell,
 * which wraps an existing one. addToDataset and removeFromDataset attach or detach that same row.
 * The cell's conditions combine those of the table's row axis and column axis for its indices.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections.ObjectModel;
using Teldevex.Heureka.BaseLayer.CommandHandling;
using Teldevex.Heureka.BaseLayer;
using Teldevex.Heureka.DomainLayer.ForestDomainHandling;
using Teldevex.Heureka.DomainLayer.Forest;

namespace Teldevex.Heureka.DomainLayer.StratificationPackage {
    public class Cell : UndoablePropertyChangedBase {
        ContingencyTable _table;

        StratificationDataSet.ContingencyTableCellRow _row;
        Stratum _stratum;

        ReadOnlyCollection<Condition> _conditions;

        int? _noOfStands;
        double? _largestArea;
        double? _productiveArea;
        double? _totalArea;
        
        /// <summary>
        /// Gives the new row a fresh guid and leaves Value null when no default is passed. The row
        /// is added to the cell table only when the owning table's own row is already present in
        /// the dataset; otherwise it stays detached until addToDataset is called.
        /// </summary>
        internal static Cell NewCell(ContingencyTable table, int rowNo,
            int columnNo, double? defaultValue) {

            if (table == null) {
                throw new ArgumentNullException("table");
            }

            StratificationDataSet.ContingencyTableCellRow row =
                table.Stratification.DataSet.ContingencyTableCell.NewContingencyTableCellRow();

            row.CellGuid = Guid.NewGuid();
            row.RowNo = rowNo;
            row.ColumnNo = columnNo;
            row.TableGuid = table.Guid;

            if (defaultValue.HasValue) {
                row.Value = defaultValue.Value;
            }

            // Rows.Contains with a guid is a primary-key lookup, so this checks whether the table
            // itself has been stored.
            if (table.Stratification.DataSet.ContingencyTable.Rows.Contains(table.Guid)) {
                table.Stratification.DataSet.ContingencyTableCell.AddContingencyTableCellRow(row);
            }

            return new Cell(table, row);
        }

        /// <summary>
        /// Wraps a row that is already in the dataset and does not add it again.
        /// </summary>
        internal static Cell LoadCell(ContingencyTable table,
            StratificationDataSet.ContingencyTableCellRow row) {

            if (table == null) {
                throw new ArgumentNullException("table");
            }

            return new Cell(table, row);
        }

        /// <summary>
        /// The stratum cache starts empty so the first Stratum read resolves it from the row's
        /// guid. Stands starts as an empty collection, so it is never null before
        /// UpdateStrataValues runs.
        /// </summary>
        private Cell(ContingencyTable table,
            StratificationDataSet.ContingencyTableCellRow row) {

            _stratum = null;

            _table = table;
            _row = row;

            _stands = new ReadOnlyCollection<Teldevex.Heureka.DomainLayer.Forest.StandObjectData>(
                    new Teldevex.Heureka.DomainLayer.Forest.StandObjectData[0]);
        }

        public Guid Guid {
            get { return _row.CellGuid; }
        }

        public ContingencyTable Table {
            get { return _table; }
        }

        public int Row {
            get { return _row.RowNo; }
        }

        public int Column {
            get { return _row.ColumnNo; }
        }

        /// <summary>
        /// These four statistics exist only in fields, not in the dataset row, so they are not
        /// saved with it. Only UpdateStrataValues sets them, through the private setters.
        /// </summary>
        public double? LargestArea { 
            get {
                return _largestArea;
            }
            private set {
                if (value != _largestArea) {
                    _largestArea = value;
                }
            }
        }

        public int? NoOfStands {
            get {
                return _noOfStands;
            }
            private set {
                if (value != _noOfStands) {
                    _noOfStands = value;
                }
            }
        }

        public double? ProductiveArea {
            get {
                return _productiveArea;
            }
            private set {
                if (value != _productiveArea) {
                    _productiveArea = value;
                }
            }
        }

        public double? TotalArea {
            get {
                return _totalArea;
            }
            private set {
                if (value != _totalArea) {
                    _totalArea = value;
                }
            }
        }

        /// <summary>
        /// A null column in the row reads as null. The setter writes only when the new value
        /// differs, and clears the column for null.
        /// </summary>
        public double? Value {

            get {
                if (_row.IsValueNull()) {
                    return null;
                } else {
                    return _row.Value;
                }
            }
            set {
                if (value != Value) {
                    if (value.HasValue) {
                        _row.Value = value.Value;
                    }
                    else {
                        _row.SetValueNull();
                    }
                }
            }
        }
        
        /// <summary>
        /// Resolved lazily by a linear search of the stratification's strata for the stored guid,
        /// then cached. If no stratum matches, the guid is cleared in the row. A dangling reference
        /// is therefore dropped on the first read, and later reads return null.
        /// </summary>
        public Stratum Stratum {
            get {
                if (_row.IsStratumGuidNull()) {
                    return null;
                } else {
                    if (_stratum == null) {
                        foreach (Stratum stratum in _table.Stratification.Strata) {
                            if (stratum.Guid == _row.StratumGuid) {
                                _stratum = stratum;
                                break;
                            }
                        }

                        if (_stratum == null) {
                            _row.SetStratumGuidNull();
                        }
                    }

                    return _stratum;
                }
            }
            set {
                // Comparing against the getter resolves the cached stratum first. A change
                // notification is raised only when the stratum actually changes.
                if (value != Stratum) {
                    if (value == null) {
                        _stratum = value;
                        _row.SetStratumGuidNull();
                    } else {
                        // A stratum is accepted only when it belongs to the same domain as the
                        // table owner; the cached field is assigned only after this check.
                        if (value.Domain != _table.Owner) {
                            throw new ArgumentException(
                                "Cannot set a stratum that belongs "+
                                "to another domain");
                        } else {
                            _stratum = value;
                            _row.StratumGuid = value.Guid;
                        }
                    }

                    this.NotifyPropertyChanged("Stratum");
                }
            }
        }

        /// <summary>
        /// Row-axis conditions come first, then column-axis conditions. The combined list is built
        /// once and cached, so later changes to either axis are not reflected here.
        /// </summary>
        public ReadOnlyCollection<Condition> GetConditions() {
            if (_conditions == null) {
                List<Condition> list = new List<Condition>();
                list.AddRange(_table.Row.GetConditions(Row));
                list.AddRange(_table.Column.GetConditions(Column));

                _conditions = new ReadOnlyCollection<Condition>(list);
            }

            return _conditions;
        }

        /// <summary>
        /// Unlike GetConditions, this asks the axis again on every call.
        /// </summary>
        public ReadOnlyCollection<Condition> GetRowConditions() {
            return _table.Row.GetConditions(Row);
        }

        public ReadOnlyCollection<Condition> GetColumnConditions() {
            return _table.Column.GetConditions(Column);
        }

        ReadOnlyCollection<StandObjectData> _stands;
        internal ReadOnlyCollection<StandObjectData> Stands {
            get { return _stands; }
        }

        /// <summary>
        /// Deletes the row only while it is still in the cell table, so calling this twice does
        /// nothing further.
        /// </summary>
        internal void removeFromDataset() {
            if (rowExists()) {
                _row.Delete();
            }
        }

        private bool rowExists() {
            return _table.Stratification.DataSet.ContingencyTableCell
                .Rows.Contains(this.Guid);
        }

        /// <summary>
        /// Re-adds the same row object. The guid check keeps repeated calls from adding it twice.
        /// </summary>
        internal void addToDataset() {
            if (!rowExists()) {
                _table.Stratification.DataSet.ContingencyTableCell.AddContingencyTableCellRow(_row);
            }
        }

        /// <summary>
        /// Overwrites all four statistics, and null is accepted for each. The stands are copied
        /// into a new list, so later changes to the caller's list do not show through. A null list
        /// gives an empty collection.
        /// </summary>
        internal void UpdateStrataValues(int? noOfStands, double? productiveArea,
            double? largestArea, double? totalArea, IList<StandObjectData> stands) {

            NoOfStands = noOfStands;
            ProductiveArea = productiveArea;
            LargestArea = largestArea;
            TotalArea = totalArea;

            if (stands == null) {
                _stands = new ReadOnlyCollection<Teldevex.Heureka.DomainLayer.Forest.StandObjectData>(
                    new Teldevex.Heureka.DomainLayer.Forest.StandObjectData[0]);
                return;
            } else {
                _stands = new ReadOnlyCollection<Teldevex.Heureka.DomainLayer.Forest.StandObjectData>(
                    new List<Teldevex.Heureka.DomainLayer.Forest.StandObjectData>(stands));
            }
        }
    }
}
