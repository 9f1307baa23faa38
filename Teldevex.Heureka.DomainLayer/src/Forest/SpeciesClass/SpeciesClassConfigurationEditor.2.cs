/*
 * Lets a user edit a species class table on screen. LoadSetting binds a table and builds one
 * SpeciesClassControl per class in a flow panel, each tagged with its class index. The children's
 * name, color and species events write straight back into the table's Names, Colors and Groups
 * arrays at that index. The number box adds or removes children and moves species out of dropped
 * classes. Until LoadSetting finds a table, the handlers that read _configuration do nothing.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Teldevex.Heureka.BaseLayer.ConfigurationHandling;

namespace Teldevex.Heureka.DomainLayer.Forest.SpeciesClass
{
    public partial class SpeciesClassConfigurationEditor : UserControl
    {
        /// <summary>
        /// The table being edited. Its arrays are changed element by element in place, so edits
        /// reach the caller's table without going through the array setters.
        /// </summary>
        private SpeciesClassControlTable _configuration;
        public SpeciesClassConfigurationEditor()
        {
            InitializeComponent();
            _configuration = null;
        }

        /// <summary>
        /// Builds the child for class i from Colors[i] and Names[i] and fills its species list. It
        /// stores i in Tag, which every child event handler casts back to find the array slot to
        /// write.
        /// </summary>
        private void AddSpeciesClassControl(int i)
        {
            SpeciesClassControl scControl = new SpeciesClassControl();
            scControl.ClassColor = _configuration.Colors[i];
            scControl.ClassName = _configuration.Names[i];
            scControl.Size = new Size(108, 178);
            defineSpeciesClassesForControl(i, scControl);
            scControl.Tag = i;
            scControl.NameChanged += new EventHandler(scControl_NameChanged);
            scControl.ColorChanged += new EventHandler(scControl_ColorChanged);
            scControl.SpeciesChanged += new EventHandler(scControl_SpeciesChanged);
            flowLayoutPanel1.Controls.Add(scControl);
        }

        /// <summary>
        /// Lists the species codes whose Groups entry equals i. Slot 0 of Groups is skipped, so
        /// codes start at 1. For example, Groups {0, 0, 1, 0} gives class 0 the codes 1 and 3, and
        /// class 1 the code 2.
        /// </summary>
        private void defineSpeciesClassesForControl(int i, SpeciesClassControl scControl)
        {
            List<CommonForestModels.SpeciesGroupCode> sList = new List<CommonForestModels.SpeciesGroupCode>();
            int[] availGroups = _configuration.Groups;
            for (int g = 1; g < availGroups.Length; g++)
            {
                if (availGroups[g] == i)
                    sList.Add((CommonForestModels.SpeciesGroupCode)g);
            }
            scControl.Species = sList;
        }

        /// <summary>
        /// Only writes the species now shown in this child. Species dragged away are not reset
        /// here, because the drop also raises this event on the receiving child, which writes its
        /// own index over them.
        /// </summary>
        void scControl_SpeciesChanged(object sender, EventArgs e)
        {
            if (_configuration == null)
                return;
            SpeciesClassControl scControl = sender as SpeciesClassControl;
            if (scControl != null)
            {
                int index = (int)scControl.Tag;
                foreach (CommonForestModels.SpeciesGroupCode sCode in scControl.Species)
                {
                    _configuration.Groups[((int)sCode)] = index;
                }
            }
        }

        void scControl_ColorChanged(object sender, EventArgs e)
        {
            if (_configuration == null)
                return;
            SpeciesClassControl scControl = sender as SpeciesClassControl;
            if (scControl != null)
            {
                int index = (int)scControl.Tag;
                _configuration.Colors[index] = scControl.ClassColor;
            }
        }

        void scControl_NameChanged(object sender, EventArgs e)
        {
            if (_configuration == null)
                return;
            SpeciesClassControl scControl = sender as SpeciesClassControl;
            if (scControl != null)
            {
                int index = (int)scControl.Tag;
                _configuration.Names[index] = scControl.ClassName;
            }
        }

        private void pnlTotalColor_MouseDown(object sender, MouseEventArgs e)
        {
            if (e.Button != MouseButtons.Left)
                return;

            ColorDialog dlg = new ColorDialog();
            dlg.Color = pnlTotalColor.BackColor;
            dlg.AnyColor = true;
            dlg.FullOpen = true;
            if (dlg.ShowDialog(this) == DialogResult.OK)
            {
                pnlTotalColor.BackColor = dlg.Color;
                if (_configuration != null)
                    _configuration.TotalColor = pnlTotalColor.BackColor;
            }
            dlg.Dispose();
        }

        /// <summary>
        /// nGroups holds the old count. Example: going from 4 to 2 disposes the last two children
        /// and clamps every Groups value above 1 down to 1. Going back up to 4 adds children 2 and
        /// 3 with the names and colors still stored in those slots, and they start empty because no
        /// species maps to them any more.
        /// </summary>
        private void numericUpDown1_ValueChanged(object sender, EventArgs e)
        {
            if (_configuration == null)
                return;
            int nGroups = _configuration.NumGroups;

            _configuration.NumGroups = (int)numericUpDown1.Value;
            while (nGroups < _configuration.NumGroups)
                AddSpeciesClassControl(nGroups++);

            // Disposing a child also takes it out of the panel, so the last index is read afresh
            // on each pass.
            for (; nGroups > _configuration.NumGroups; nGroups--)
                flowLayoutPanel1.Controls[flowLayoutPanel1.Controls.Count - 1].Dispose();
            // Species of the dropped classes move to the last class kept.
            for (int g = 1; g < _configuration.Groups.Length; g++)
                _configuration.Groups[g] = Math.Min(_configuration.Groups[g], _configuration.NumGroups - 1);

            // Refreshes every child's list because the clamping may have moved species into the
            // last kept class.
            for (int i = 0; i < flowLayoutPanel1.Controls.Count; i++)
                defineSpeciesClassesForControl(i, (SpeciesClassControl)flowLayoutPanel1.Controls[i]);
        }

        /// <summary>
        /// The table is assigned before the number box is set, so any ValueChanged this raises sees
        /// a bound table; with the count unchanged, that handler neither adds nor removes children.
        /// The box allows 2 to 10, so a NumGroups outside that range makes setting Value throw.
        /// </summary>
        public void LoadSetting(IControlCategory setting)
        {
            _configuration = (SpeciesClassControlTable)setting.GetControlTable(typeof(SpeciesClassControlTable), true);
            if (_configuration == null)
                return;
            numericUpDown1.Enabled = true;

            pnlTotalColor.BackColor = _configuration.TotalColor;
            numericUpDown1.Value = _configuration.NumGroups;
            // Old children are disposed from the end so the indexes of those not yet visited stay
            // valid. One child per class is then built in index order, so each Tag matches its
            // panel position.
            for (int i = flowLayoutPanel1.Controls.Count - 1; i >= 0; i--)
                if (flowLayoutPanel1.Controls[i] is SpeciesClassControl)
                    flowLayoutPanel1.Controls[i].Dispose();
            for (int i = 0; i < _configuration.NumGroups; i++)
                AddSpeciesClassControl(i);
        }
    }
}
