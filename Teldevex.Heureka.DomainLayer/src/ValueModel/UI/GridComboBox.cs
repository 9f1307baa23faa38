/*
 * A property-grid editor that drops a list box below the grid cell. A subclass fills DataList in
 * RetrieveDataList, tells which list entry is the value in GetDataObjectSelected, and may refuse a
 * pick in ListObjectSelected (for example an "Edit..." entry that opens a dialog first). The list
 * closes on a click or Enter; Escape closes it and keeps the old value.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;

namespace Teldevex.Heureka.DomainLayer.ValueModel.UI
{
    public abstract class GridComboBox : UITypeEditor
    {
        private readonly ListBox _listBox = new ListBox { BorderStyle = BorderStyle.None, IntegralHeight = true };
        private IWindowsFormsEditorService _editorService;
        private bool _cancelled;

        protected GridComboBox()
        {
            _listBox.Click += (s, e) => _editorService?.CloseDropDown();
            _listBox.KeyDown += (s, e) =>
            {
                if (e.KeyCode == Keys.Enter) _editorService?.CloseDropDown();
                else if (e.KeyCode == Keys.Escape) { _cancelled = true; _editorService?.CloseDropDown(); }
            };
        }

        /// <summary>The drop-down list; subclasses read its selection and may set DisplayMember.</summary>
        protected ListBox ListBox => _listBox;

        /// <summary>The entries shown, set by RetrieveDataList.</summary>
        protected IList DataList { get; set; }

        /// <summary>Fills DataList for the object the grid edits.</summary>
        protected abstract void RetrieveDataList(ITypeDescriptorContext context);

        /// <summary>The value that the current list selection stands for.</summary>
        protected abstract object GetDataObjectSelected(ITypeDescriptorContext context);

        /// <summary>False refuses the pick, and the grid keeps its old value.</summary>
        protected virtual bool ListObjectSelected(ITypeDescriptorContext context, object selectedValue, int index) => true;

        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context) => UITypeEditorEditStyle.DropDown;

        /// <summary>
        /// Refills the list from RetrieveDataList and selects the entry equal to currentValue, or
        /// none when no entry matches.
        /// </summary>
        protected void PopulateListBox(ITypeDescriptorContext context, object currentValue)
        {
            DataList = null;
            RetrieveDataList(context);
            _listBox.Items.Clear();
            if (DataList == null) return;
            foreach (object item in DataList) _listBox.Items.Add(item);
            _listBox.SelectedIndex = -1;
            for (int i = 0; i < _listBox.Items.Count; i++)
            {
                if (Equals(_listBox.Items[i], currentValue)) { _listBox.SelectedIndex = i; break; }
            }
            _listBox.Height = _listBox.ItemHeight * Math.Max(1, Math.Min(_listBox.Items.Count, 12)) + 4;
        }

        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            _editorService = provider?.GetService(typeof(IWindowsFormsEditorService)) as IWindowsFormsEditorService;
            if (_editorService == null) return value;
            PopulateListBox(context, value);
            _cancelled = false;
            _editorService.DropDownControl(_listBox);
            if (_cancelled || _listBox.SelectedIndex < 0) return value;
            object selected = _listBox.SelectedItem;
            if (!ListObjectSelected(context, selected, _listBox.SelectedIndex)) return value;
            return GetDataObjectSelected(context) ?? value;
        }
    }
}
