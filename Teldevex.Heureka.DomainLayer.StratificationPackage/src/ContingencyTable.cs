/*
 * Holds a two-dimensional grid of cells, classified by a row class description and a column class
 * description, and stores it as a table row in the stratification dataset. NewContingencyTable
 * creates a fresh table row, and LoadContingencyTable wraps an existing one. Both go through the
 * private constructor, which subscribes to both class descriptions and builds the cells. Any later
 * change to either class description rebuilds every cell from DefaultCellValue. The table
 * re-raises property changes from its cells and can detach itself, its classes and its cells from
 * the dataset and reattach them.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Teldevex.Heureka.BaseLayer.CommandHandling;
using Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.DomainLayer.ForestDomainHandling;

namespace Teldevex.Heureka.DomainLayer.StratificationPackage
{
	public class ContingencyTable : UndoablePropertyChangedBase, IEnumerable<Cell>
	{
		private IContingencyTableOwner _owner;
		private Stratification _stratification;
		
		private StratificationDataSet.ContingencyTableRow _row;
		private ClassDescription _columnClass;
		private ClassDescription _rowClass;
		/// <summary>
		/// Sized Row.NumberOfClasses by Column.NumberOfClasses and replaced each time generateCells
		/// runs.
		/// </summary>
		private Cell[,] _cells;

		/// <summary>
		/// Set when loading stored cells is requested during initialization, so that EndInitialize
		/// can rebuild the cells as new ones.
		/// </summary>
		private bool _changedDuringInitialization = false;

		/// <summary>
		/// The table row is created here but not added to the dataset table; addRowToDataset adds
		/// it if its Guid is missing.
		/// </summary>
		internal static ContingencyTable NewContingencyTable(IContingencyTableOwner owner, Stratification stratification,
			ResultProperty rowProperty, double rowClassWidth, int noOfRowClasses,
			ResultProperty columnProperty, double columnClassWidth, int noOfColumnClasses,
			int? defaultCellValue)
		{
			if (owner == null) throw new ArgumentNullException("owner");
			if (stratification == null) throw new ArgumentNullException("stratification");

			ClassDescription rowClass = ClassDescription.NewClassDescription(stratification, rowProperty, rowClassWidth, noOfRowClasses);
			ClassDescription columnClass = ClassDescription.NewClassDescription(stratification, columnProperty, columnClassWidth, noOfColumnClasses);

			StratificationDataSet.ContingencyTableRow tableRow = stratification.DataSet.ContingencyTable.NewContingencyTableRow();
			tableRow.TableGuid = Guid.NewGuid();
			tableRow.RowClassGuid = rowClass.Guid;
			tableRow.ColumnClassGuid = columnClass.Guid;
			// A null default is stored as a database null, and the DefaultCellValue getter turns
			// it back into null.
			if (defaultCellValue.HasValue)
				tableRow.DefaultCellValue = defaultCellValue.Value;
			else
				tableRow.SetDefaultCellValueNull();
			
			// Passing true fills every cell from the default value instead of reading stored cell
			// rows.
			return new ContingencyTable(owner, stratification, tableRow, rowClass, columnClass, true);

		}

		/// <summary>
		/// Both class descriptions are reached through the row's foreign-key relations, and false
		/// makes generateCells read the stored cell rows.
		/// </summary>
		internal static ContingencyTable LoadContingencyTable(IContingencyTableOwner owner, Stratification stratification, StratificationDataSet.ContingencyTableRow row)
		{
			if (owner == null) throw new ArgumentNullException("owner");
			if (stratification == null) throw new ArgumentNullException("stratification");
			if (row == null) throw new ArgumentNullException("row");

			ClassDescription rowClass = ClassDescription.LoadClassDescription(stratification, row.ClassDescriptionRowByFK_Row);
			ClassDescription columnClass = ClassDescription.LoadClassDescription(stratification, row.ClassDescriptionRowByFK_Column);

			return new ContingencyTable(owner, stratification, row, rowClass, columnClass, false);
		}

		private ContingencyTable(IContingencyTableOwner owner, Stratification stratification, 
			StratificationDataSet.ContingencyTableRow row,
			ClassDescription rowClass, ClassDescription columnClass, bool newMatrix)
		{
			_owner = owner;
			_stratification = stratification;
			_row = row;
			_rowClass = rowClass;
			_columnClass = columnClass;
			// A change to either class, such as its width or number of classes, regenerates all
			// cells as new ones, so edited cell values are lost.
			_rowClass.PropertyChanged += classPropertyChanged;
			_columnClass.PropertyChanged += classPropertyChanged;
			generateCells(newMatrix);
		}

		private void classPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			generateCells(true);
		}

		internal IContingencyTableOwner Owner
		{
			get { return _owner; }
		}

		internal Stratification Stratification
		{
			get { return _stratification; }
		}

		public Cell this[int row, int column]
		{
			get
			{
				return _cells[row, column];
			}
		}

		internal Guid Guid
		{
			get
			{
				return _row.TableGuid;
			}
		}

		public double? DefaultCellValue
		{
			get
			{
				if (_row.IsDefaultCellValueNull())
					return null;
				return _row.DefaultCellValue;
			}
			set
			{
				// Nullable comparison, so setting null when the value is already null changes
				// nothing and does not mark the table Changed.
				if (value != DefaultCellValue)
				{
					if (!value.HasValue)
						_row.SetDefaultCellValueNull();
					else
						_row.DefaultCellValue = value.Value;
					NotifyPropertyChanged("DefaultCellValue");
					Changed = true;
				}
			}
		}

		public ClassDescription Column
		{
			get { return _columnClass; }
		}

		public ClassDescription Row
		{
			get { return _rowClass; }
		}

		/// <summary>
		/// Scans cells in row-major order and returns the first cell whose conditions all pass, or
		/// null if none does. Cell (0,0) also accepts a stand whose property value is null, so such
		/// stands fall into the first cell.
		/// </summary>
		internal Cell GetCellForStand(StandObjectData stand, Domain domain)
		{
			foreach (Cell cell in this)
			{
				bool hit = true;
				foreach (Condition condition in cell.GetConditions())
				{
					object standValue = condition.Property.GetValue(stand, null);
					// The value lookup ignores its arguments and always reads the domain value of
					// this condition's expression property.
					if (!condition.Evaluate(standValue, (pi, species) => domain.GetValue(condition.Expression.ValueProperty.Property)))
					{
						if (cell.Row != 0 || cell.Column != 0 || standValue != null)
						{
							hit = false;
							break;
						}
					}
				}
				if (hit)
					return cell;
			}
			return null;
		}

		protected override void StartInitialize()
		{
			_changedDuringInitialization = false;
		}

		protected override void EndInitialize()
		{
			if(_changedDuringInitialization)
				generateCells(true);
		}

		/// <summary>
		/// With false, cells are loaded from stored cell rows and out-of-range rows are deleted;
		/// with true, every cell is new. In both cases, empty positions are filled with
		/// DefaultCellValue.
		/// </summary>
		private void generateCells(bool generateNewCells)
		{
			// Only a load is deferred during initialization; a request for new cells runs
			// immediately.
			if (Initializing && !generateNewCells)
			{
				_changedDuringInitialization = true;
				return;
			}
			// Old cells leave the dataset and are unsubscribed before the array is replaced; in
			// the constructor _cells is still null.
			if (_cells != null)
				foreach (Cell cell in this)
				{
					cell.removeFromDataset();
					cell.PropertyChanged -= cell_PropertyChanged;
				}
			// For example, 3 row classes and 4 column classes give 12 cells.
			_cells = new Cell[Row.NumberOfClasses, Column.NumberOfClasses];
			if (!generateNewCells)
			{
				foreach (StratificationDataSet.ContingencyTableCellRow cellRow in _row.GetContingencyTableCellRows())
				{
					Cell cell = Cell.LoadCell(this, cellRow);
					if (cell.Row >= 0 && cell.Row < Row.NumberOfClasses && cell.Column >= 0 && cell.Column < Column.NumberOfClasses)
					{
						_cells[cell.Row, cell.Column] = cell;
						cell.PropertyChanged += cell_PropertyChanged;
					}
					else
					{
						//Cells outside the table are removed
						cellRow.Delete();
					}
				}
			}
			for (int row = 0; row < Row.NumberOfClasses; row++)
			{
				for (int column = 0; column < Column.NumberOfClasses; column++)
				{
					if (_cells[row,column] == null)
					{
						_cells[row, column] = Cell.NewCell(this, row, column, DefaultCellValue);
						_cells[row, column].PropertyChanged += cell_PropertyChanged;
					}
				}
			}
			NotifyPropertyChanged("Cells");
		}

		private void cell_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			// Forwards the original sender, so listeners see the cell rather than the table.
			NotifyPropertyChanged(sender, e);
		}

		/// <summary>
		/// Children go first: cells, then the table row (only if its Guid is still present), then
		/// both class descriptions.
		/// </summary>
		internal void removeRowFromDataSet()
		{
			foreach (Cell cell in this)
			{
				cell.removeFromDataset();
			}
			if(_stratification.DataSet.ContingencyTable.Rows.Contains(Guid))
				_row.Delete();
			_rowClass.removeRowFromDataset();
			_columnClass.removeRowFromDataset();
		}

		/// <summary>
		/// Reverse order of removal, so parents exist in the dataset before the cells are added.
		/// </summary>
		internal void addRowToDataset()
		{
			_rowClass.addRowToDataset();
			_columnClass.addRowToDataset();
			if (!_stratification.DataSet.ContingencyTable.Rows.Contains(Guid))
				_stratification.DataSet.ContingencyTable.AddContingencyTableRow(_row);
			foreach (Cell cell in this)
			{
				cell.addToDataset();
			}
		}

		/// <summary>
		/// Row-major order: (0,0), (0,1), and so on up to the last column, then the next row.
		/// </summary>
		public IEnumerator<Cell> GetEnumerator()
		{
			for (int row = 0; row<_cells.GetLength(0);row ++)
				for (int column = 0; column < _cells.GetLength(1); column++)
					yield return _cells[row, column];
		}

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}
	}
}
