/*
 * Shows a list of shape-file entries in a grid bound to a BindingList of BufferFileItem, which the
 * toolbar buttons add to, remove from, save and reload. Work the control cannot do itself goes to
 * the host through events: the filter expression dialog, saving the list and loading a list. Each
 * row is checked for missing shape-file companions when it is added or validated. Ticking the
 * blue-class column swaps the row's item between BufferFileItem and BlueClassBufferFileItem.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using DotSpatial.Data;
using Teldevex.Heureka.Geoprocessing.BufferZones;
using Teldevex.Heureka.Geoprocessing.Helpers;

namespace Teldevex.Heureka.Geoprocessing.UI.Helpers
{
    public partial class FileListSelectControl : UserControl
    {
        /// <summary>
        /// Raised with the row's item so a handler can edit its FilterExpression; if the handler
        /// sets Cancel, the previous expression is put back.
        /// </summary>
        public event EventHandler<FileItemChangedEventArgs> OnRequestSqlExpression;
        public event EventHandler OnFilePropertyChanged;
        public event EventHandler<ListChangedEventArgs> OnFileListChanged;
        public event EventHandler<System.Collections.Generic.IList<BufferFileItem>> OnRequestFileListSave;
        /// <summary>
        /// The handler receives an empty list to fill, and its contents then replace the grid's
        /// items.
        /// </summary>
        public event EventHandler<System.Collections.Generic.IList<BufferFileItem>> OnRequestFileListOpen;

        private readonly string _defaultExtension;
        private BindingList<BufferFileItem> _fileList;

        public FileListSelectControl(string defaultExtension, System.Collections.Generic.IList<BufferFileItem> fileList)
        {
            _defaultExtension = defaultExtension;
            InitializeComponent();
            // Replaces the "Edit..." text set by the designer; because UseColumnTextForButtonValue
            // is true, every button cell shows this column text.
            filterButtonColumn.Text = "Filter";

            dataGridView1.CellClick += dataGridView1_CellClick;

            // Only the designer's columns are shown and there is no blank new row, so a grid row
            // index is always the same as the index in _fileList, which the handlers below rely
            // on.
            dataGridView1.AutoGenerateColumns = false;
            dataGridView1.AllowUserToAddRows = false;

            // Indices 0 to 5 follow the designer's column order; if the columns are reordered,
            // these bindings must change too. The button column at index 6 is not bound to any
            // property.
            dataGridView1.Columns[0].DataPropertyName = nameof(BufferFileItem.IsSelected);
            dataGridView1.Columns[1].DataPropertyName = nameof(BufferFileItem.FileName);
            dataGridView1.Columns[2].DataPropertyName = nameof(BufferFileItem.IsBlueClassLayer);
            dataGridView1.Columns[3].DataPropertyName = nameof(BufferFileItem.FeatureType);
            dataGridView1.Columns[4].DataPropertyName = nameof(BufferFileItem.BufferWidth);
            dataGridView1.Columns[5].DataPropertyName = nameof(BufferFileItem.UseFilter);

            dataGridView1.RowValidating += dataGridViewOnRowValidating;

            // When a list is given, the BindingList wraps that instance, so adds and removes made
            // in the grid also change the caller's list.
            _fileList = fileList == null
                ? new BindingList<BufferFileItem>
                {
                    AllowEdit = true,
                    AllowNew = true,
                    AllowRemove = true
                }
                : new BindingList<BufferFileItem>(fileList)
                {
                    AllowEdit = true,
                    AllowNew = true,
                    AllowRemove = true
                };

             _fileList.ListChanged += fileList_ListChanged;
            bindData();
        }

        private void fileList_ListChanged(object sender, ListChangedEventArgs e)
        {
            OnFileListChanged?.Invoke(this, e);
        }

        /// <summary>
        /// Returns the live bound list, so changes made through it show up in the grid.
        /// </summary>
        public System.Collections.Generic.IList<BufferFileItem> FileList
        {
            get { return _fileList; }
        }

        private void bindData()
        {
            dataGridView1.DataSource = _fileList;
        }

        private void addFileButton_Click(object sender, EventArgs e)
        {
            // Duplicates are found by exact, case-sensitive comparison of path strings. A new
            // entry is selected, has a buffer width of 20 and uses no filter.
            string fileName = SelectFile.GetFileName(".shp", true,
                "Shape files (*.shp)|*.shp",
                "Select Stand Shape File");
            if (string.IsNullOrWhiteSpace(fileName) == false)
            {
                BufferFileItem item = new BufferFileItem(true, fileName, 20, false, null, false);
                if (_fileList.Any(s => s.FileName == fileName))
                {
                    MessageBoxEx.Show("File has already been added");
                    return;
                }
                
                _fileList.Add(item);
            }
        }

        /// <summary>
        /// Skips an item whose file name is already in the list, without any message.
        /// </summary>
        private void AddItem(BufferFileItem item)
        {
            if (_fileList.Any(s => s.FileName == item.FileName))
            {
                return;
            }

            _fileList.Add(item);
        }

        private void removeFileButton_Click(object sender, EventArgs e)
        {
            // Only the row of the first selected cell is removed. Validation is detached during
            // the removal so that a row with missing files cannot cancel it.
            if (dataGridView1.SelectedCells.Count > 0)
            {
                int rowIndex = dataGridView1.SelectedCells[0].RowIndex;
                dataGridView1.RowValidating -= dataGridViewOnRowValidating;
                _fileList.RemoveAt(rowIndex);
                dataGridView1.RowValidating += dataGridViewOnRowValidating;
            }
        }

        private void dataGridView1_CellClick(object sender, DataGridViewCellEventArgs e)
        {
            // A header click gives RowIndex -1, which is not an index into the list.
            if (e.RowIndex < 0)
            {
                return;
            }

            if (e.ColumnIndex == filterButtonColumn.Index)
            {
                BufferFileItem item = _fileList[e.RowIndex];
                requestSqlExpressionFilterDialog(item);
            }
        }

        private void dataGridView1_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            if (e.RowIndex < 0)
            {
                return;
            }

            // Assigning to the list index replaces the item, and BindingList raises ListChanged
            // for that index, so the grid and OnFileListChanged both see the new type.
            if (e.ColumnIndex == isBlueTargetColumn.Index)
            {
                BufferFileItem item = _fileList[e.RowIndex];
                bool isBlueTargetValue = (bool) dataGridView1.Rows[e.RowIndex].Cells[e.ColumnIndex].Value;
                if (isBlueTargetValue && (item is BlueClassBufferFileItem == false))
                {
                    BlueClassBufferFileItem newItem = BlueClassBufferFileItem.Create(item);
                    _fileList[e.RowIndex] = newItem;
                }
                else if (isBlueTargetValue == false && item is BlueClassBufferFileItem)
                {
                    BufferFileItem newItem = BlueClassBufferFileItem.CreateFrom((BlueClassBufferFileItem)item);
                    _fileList[e.RowIndex] = newItem;
                }
            }
            OnFilePropertyChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// A checkbox edit is only committed when the cell is left, so ending the edit here makes
        /// CellValueChanged fire as soon as the box is clicked.
        /// </summary>
        private void dataGridView1_CellMouseUp(object sender, DataGridViewCellMouseEventArgs e)
        {
            if (e.RowIndex == -1)
            {
                return;
            }

            if (e.ColumnIndex == isBlueTargetColumn.Index ||
                e.ColumnIndex == includeFileCheckBoxColumn.Index)
            {
                dataGridView1.EndEdit();
            }
        }

        /// <summary>
        /// The FeatureSet is opened once and then kept on the item for later dialogs. UseFilter is
        /// recomputed after each dialog, so a blank expression turns filtering off. If no handler
        /// is attached, this throws.
        /// </summary>
        private void requestSqlExpressionFilterDialog(BufferFileItem bufferFileItem)
        {
            if (System.IO.File.Exists(bufferFileItem.FileName) == false)
            {
                return;
            }

            if (OnRequestSqlExpression != null)
            {
                if (bufferFileItem.FeatureSet == null)
                {
                    bufferFileItem.FeatureSet = FeatureSet.OpenFile(bufferFileItem.FileName);
                }

                string previousExpression = bufferFileItem.FilterExpression;
                FileItemChangedEventArgs args = new FileItemChangedEventArgs(bufferFileItem);
                OnRequestSqlExpression(this, args);
                if (args.Cancel)
                {
                    bufferFileItem.FilterExpression = previousExpression;
                }

                bufferFileItem.UseFilter = !string.IsNullOrWhiteSpace(bufferFileItem.FilterExpression);
            }
            else
            {
                throw new Exception("No filter expression dialog hooked up");
            }
        }

        /// <summary>
        /// Removes any error text that validation left on the row once editing ends.
        /// </summary>
        private void dataGridView1_CellEndEdit(object sender, DataGridViewCellEventArgs e)
        {
            dataGridView1.Rows[e.RowIndex].ErrorText = string.Empty;
        }

        /// <summary>
        /// Validates every newly added row. For example, three rows added at index 2 check rows 2,
        /// 3 and 4. The event args are new, so their Cancel has no effect, but the error text and
        /// the message still appear.
        /// </summary>
        private void dataGridView1_RowsAdded(object sender, DataGridViewRowsAddedEventArgs e)
        {
            for (int rowIndex = e.RowIndex; rowIndex < e.RowIndex + e.RowCount; rowIndex++)
            {
                dataGridViewOnRowValidating(sender,
                    new DataGridViewCellCancelEventArgs(1, rowIndex));
            }
        }

        private void dataGridViewOnRowValidating(object sender, DataGridViewCellCancelEventArgs e)
        {
            // Skips rows the list does not hold yet.
            if (e.RowIndex > _fileList.Count() - 1)
            {
                return;
            }

            BufferFileItem item = _fileList[e.RowIndex];
            if (string.IsNullOrEmpty(item.FileName))
            {
                return;
            }

            // Gets the name of a missing file for this shape file, or an empty string when none is
            // missing.
            string missingFile = ShapeFilesExists.CheckMissingFiles(item.FileName);
            if (string.IsNullOrEmpty(missingFile))
            {
                return;
            }

            string invalidDataMessage = $"File {missingFile} is missing";
            dataGridView1.Rows[e.RowIndex].ErrorText = invalidDataMessage;
            // Cancelling keeps focus on the invalid row. The item is also deselected, so the
            // missing file will not be processed.
            e.Cancel = true;
            MessageBoxEx.Show(invalidDataMessage, "Data Error",
                MessageBoxButtons.OK, MessageBoxIcon.Error);
            item.IsSelected = false;
        }

        private void saveButton_Click(object sender, EventArgs e)
        {
            if (_fileList == null)
            {
                return;
            }

            // The live bound list is passed, so a handler could change the grid through it.
            OnRequestFileListSave?.Invoke(this, _fileList);
        }

        private void openButton_Click(object sender, EventArgs e)
        {
            System.Collections.Generic.IList<BufferFileItem> list = new System.Collections.Generic.List<BufferFileItem>();
            OnRequestFileListOpen?.Invoke(this, list);
            // The list was just created, so it is never null here: the grid's items are always
            // cleared and replaced by whatever the handlers added, which may be nothing. Each Add
            // raises ListChanged.
            if (list != null)
            {
                _fileList.Clear();
                foreach (BufferFileItem item in list)
                {
                    _fileList.Add(item);
                }
            }
        }
    }
}
