/*
 * Shows one species class as a colored panel, a name box and a list of species codes, and lets the
 * user drag species between such controls. A drag starts on mouse-down over a list item and
 * carries a DraggedSpeciesClass naming the source control and the species. The drop adds the
 * species to the target list, removes it from the source, and raises SpeciesChanged on both
 * controls. Color and name edits raise ColorChanged and NameChanged so an owner can store them.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using Teldevex.Heureka.DomainLayer.CommonForestModels;

namespace Teldevex.Heureka.DomainLayer.Forest.SpeciesClass
{
    /// <summary>
    /// Drag payload. The drop target uses From to reach the source list and the source's
    /// SpeciesChanged event.
    /// </summary>
    internal class DraggedSpeciesClass
    {
        private SpeciesClassControl _from;
        private SpeciesGroupCode _species;

        public DraggedSpeciesClass(SpeciesClassControl from, SpeciesGroupCode species)
        {
            _from = from;
            _species = species;
        }

        public SpeciesClassControl From
        {
            get { return _from; }
        }

        public SpeciesGroupCode Species
        {
            get { return _species; }
        }
    }
    internal partial class SpeciesClassControl : UserControl
    {
        #region events

        public event EventHandler ColorChanged;
        public event EventHandler NameChanged;
        public event EventHandler SpeciesChanged;

        #endregion

        public SpeciesClassControl()
        {
            InitializeComponent();
        }

        [Browsable(false)]
        public Color ClassColor
        {
            get { return classColorPanel.BackColor; }
            set { classColorPanel.BackColor = value; }
        }

        [Browsable(false)]
        public string ClassName
        {
            get { return classNameTextBox.Text; }
            set { classNameTextBox.Text = value; }
        }

        /// <summary>
        /// Reading builds a new list of the codes now shown and skips any item that is not a
        /// SpeciesGroupCode, so changing the returned list does not change the control. Writing
        /// replaces all items.
        /// </summary>
        [Browsable(false)]
        public List<SpeciesGroupCode> Species             
        {
            get
            {
                List<SpeciesGroupCode> sList = new List<SpeciesGroupCode>();
                foreach (object o in speciesListBox.Items)
                    if (o is SpeciesGroupCode)
                        sList.Add((SpeciesGroupCode)o);
                return sList;
            }
            set
            {
                speciesListBox.Items.Clear();
                foreach (SpeciesGroupCode n in value)
                    speciesListBox.Items.Add(n);
            }
        }
        


        #region events

        /// <summary>
        /// ColorChanged fires only when the dialog returns OK. The using block disposes the dialog
        /// either way.
        /// </summary>
        private void classColorPanel_MouseDown(object sender, MouseEventArgs e)
        {
            if (e.Button != MouseButtons.Left)
                return;

            using (ColorDialog dlg = new ColorDialog())
            {
                dlg.Color = classColorPanel.BackColor;
                dlg.AnyColor = true;
                dlg.FullOpen = true;
                if (dlg.ShowDialog(this) == DialogResult.OK)
                {
                    classColorPanel.BackColor = dlg.Color;
                    if (ColorChanged != null)
                        ColorChanged(this, new EventArgs());
                }
            }
        }

        /// <summary>
        /// Fires on every text change, including the one caused by setting ClassName.
        /// </summary>
        private void classNameTextBox_TextChanged(object sender, EventArgs e)
        {
            if (NameChanged != null)
                NameChanged(this, new EventArgs()); 
        }

        /// <summary>
        /// Cancels the drag once the cursor leaves the screen rectangle of the containing form, so
        /// a species cannot be dropped outside it.
        /// </summary>
        private void speciesListBox_QueryContinueDrag(object sender, QueryContinueDragEventArgs e)
        {
            Form parent = speciesListBox.FindForm();
            if (Cursor.Position.X < parent.DesktopBounds.Left ||
                Cursor.Position.X > parent.DesktopBounds.Right ||
                Cursor.Position.Y < parent.DesktopBounds.Top ||
                Cursor.Position.Y > parent.DesktopBounds.Bottom)
                e.Action = DragAction.Cancel;
        }

        /// <summary>
        /// Only Move drops carrying a DraggedSpeciesClass are handled. Dropping on the same list
        /// adds a second entry and Remove then takes out the first one, so the species ends up at
        /// the bottom and SpeciesChanged fires twice on that control.
        /// </summary>
        private void speciesListBox_DragDrop(object sender, DragEventArgs e)
        {
            if (e.Data.GetDataPresent(typeof(DraggedSpeciesClass)))
            {
                DraggedSpeciesClass ds = (DraggedSpeciesClass)e.Data.GetData(typeof(DraggedSpeciesClass));
                if (e.Effect == DragDropEffects.Move)
                {
                    SpeciesGroupCode newItem = ds.Species;
                    speciesListBox.Items.Add(newItem);
                    ds.From.speciesListBox.Items.Remove(newItem);
                    if (SpeciesChanged != null)
                        SpeciesChanged(this, new EventArgs());
                    if (ds.From.SpeciesChanged != null)
                        ds.From.SpeciesChanged(ds.From, new EventArgs());
                }
            }
        }

        /// <summary>
        /// Accepts any drag as a move; the drop handler checks the payload type.
        /// </summary>
        private void speciesListBox_DragEnter(object sender, DragEventArgs e)
        {
            e.Effect = DragDropEffects.Move;
        }

        /// <summary>
        /// IndexFromPoint returns a negative value when the press is below the last item, so a
        /// press on empty space starts no drag. DoDragDrop does not return until the drop finishes
        /// or is cancelled.
        /// </summary>
        private void speciesListBox_MouseDown(object sender, MouseEventArgs e)
        {
            if (e.Button != MouseButtons.Left)
                return;
            Point point = new Point(e.X, e.Y);
            int selectedIndex = speciesListBox.IndexFromPoint(point);

            if (selectedIndex >= 0)
            {
                speciesListBox.DoDragDrop(new DraggedSpeciesClass(this,
                    (CommonForestModels.SpeciesGroupCode)speciesListBox.Items[selectedIndex]), DragDropEffects.Move);
            }
        }

        #endregion events
    }
}
