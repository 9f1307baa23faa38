/*
 * A combo box whose drop-down lists its items with a tick box each, so several can be chosen.
 * CheckBoxItems follows Items (an item keeps its tick while it stays in Items), and every tick
 * change raises CheckBoxCheckedChanged with the CheckBoxComboBoxItem as sender.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace Teldevex.Heureka.BaseLayer.HeurekaForms.CheckBoxComboBoxNamespace
{
    public class CheckBoxComboBox : ComboBox
    {
        private readonly List<CheckBoxComboBoxItem> _checkBoxItems = new List<CheckBoxComboBoxItem>();
        private readonly FlowLayoutPanel _panel;
        private readonly ToolStripDropDown _dropDown;

        public event EventHandler CheckBoxCheckedChanged;

        public CheckBoxComboBox()
        {
            _panel = new FlowLayoutPanel { FlowDirection = FlowDirection.TopDown, WrapContents = false, AutoScroll = true, BackColor = SystemColors.Window };
            _dropDown = new ToolStripDropDown { Padding = Padding.Empty, AutoSize = false };
            _dropDown.Items.Add(new ToolStripControlHost(_panel) { Padding = Padding.Empty, Margin = Padding.Empty, AutoSize = false });
        }

        /// <summary>
        /// One tick box per item of Items, in the same order.
        /// </summary>
        public IList<CheckBoxComboBoxItem> CheckBoxItems
        {
            get
            {
                synchronise();
                return _checkBoxItems.AsReadOnly();
            }
        }

        // The list's own drop-down gives way to the tick boxes.
        protected override void OnDropDown(EventArgs e)
        {
            base.OnDropDown(e);
            BeginInvoke(new Action(() =>
            {
                DroppedDown = false;
                synchronise();
                _panel.Controls.Clear();
                _panel.Controls.AddRange(_checkBoxItems.ToArray());
                int height = Math.Min(_checkBoxItems.Sum(i => i.Height + i.Margin.Vertical) + 4, 300);
                _dropDown.Size = new Size(Math.Max(Width, 120), Math.Max(height, 20));
                _dropDown.Items[0].Size = _dropDown.Size;
                _dropDown.Show(this, new Point(0, Height));
            }));
        }

        internal void OnCheckBoxCheckedChanged(CheckBoxComboBoxItem item)
        {
            CheckBoxCheckedChanged?.Invoke(item, EventArgs.Empty);
        }

        private void synchronise()
        {
            if (_checkBoxItems.Count == Items.Count && _checkBoxItems.Select(i => i.ComboBoxItem).SequenceEqual(Items.Cast<object>()))
                return;
            var kept = _checkBoxItems.ToList();
            _checkBoxItems.Clear();
            foreach (object comboBoxItem in Items)
            {
                var item = kept.FirstOrDefault(i => Equals(i.ComboBoxItem, comboBoxItem));
                if (item != null)
                    kept.Remove(item);
                else
                    item = new CheckBoxComboBoxItem(this, comboBoxItem);
                item.Text = GetItemText(comboBoxItem);
                _checkBoxItems.Add(item);
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                _dropDown.Dispose();
            base.Dispose(disposing);
        }
    }
}
