/*
 * Hosts the default-settings explorer on the left of a split panel and a filtered property grid on
 * the right, handing the grid to the explorer so tree selection can narrow the visible properties.
 * When the explorer reports a new item, the form puts it in the grid and listens to its
 * PropertyChanged to redraw the grid. The subscription moves with each selection and is dropped
 * when the form is disposed.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using Teldevex.Heureka.BaseLayer.ComponentModel;
using Teldevex.Heureka.BaseLayer.ConfigurationHandling;
using Teldevex.Heureka.BaseLayer.HeurekaForms;

namespace Teldevex.Heureka.DomainLayer.ProjectHandling.UI
{
    public partial class DefaultValuesForm : HeurekaForm
    {

        private CategoryDefaultExplorerControl _ceControl;
        private FilteredPropertyGrid _propertyGrid1;
        private INotifyPropertyChanged _observedObject;

        public DefaultValuesForm()
        {
            InitializeComponent();
            initCustomComponents();
        }

        private void initCustomComponents()
        {
            _propertyGrid1 = new FilteredPropertyGrid();
            splitContainer1.Panel2.Controls.Add(_propertyGrid1);
            _propertyGrid1.Dock = DockStyle.Fill;
            // The reset item in this designer-built menu acts on whichever grid row is selected.
            _propertyGrid1.ContextMenuStrip = contextMenuStrip1;

            _ceControl = new CategoryDefaultExplorerControl(_propertyGrid1);
            splitContainer1.Panel1.Controls.Add(_ceControl);
            _ceControl.UseEnvironmetPropertyGrid = false;
            _ceControl.Dock = DockStyle.Fill;
            _ceControl.SelectedItemChanged += selectPropertyObject;
            // Detaches from the last observed object on disposal so that object keeps no handler
            // pointing at this form.
            Disposed += releasePropertyObject;
        }

        private void releasePropertyObject(object sender, EventArgs e)
        {
            if (_observedObject != null) _observedObject.PropertyChanged -= propertyChanger_PropertyChanged;
            _observedObject = null;
        }

        private void selectPropertyObject(object sender, ObjectEventArgs e)
        {
            INotifyPropertyChanged npc = _propertyGrid1.SelectedObject as INotifyPropertyChanged;
            // Unsubscribe from the previous object before replacing it, so only the object on show
            // can trigger refreshes.
            if (npc != null) npc.PropertyChanged -= propertyChanger_PropertyChanged;
            _propertyGrid1.SelectedObject = e.Object;
            npc = _propertyGrid1.SelectedObject as INotifyPropertyChanged;
            if (npc != null) npc.PropertyChanged += propertyChanger_PropertyChanged;
            _observedObject = npc;
        }

        private void propertyChanger_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (InvokeRequired)
            {
                // Changes raised off the UI thread are re-dispatched onto it, because the grid may
                // only be touched on its own thread.
                Invoke((PropertyChangedEventHandler)propertyChanger_PropertyChanged, sender, e);
                return;
            }

            if (_propertyGrid1.SelectedObject != null)
            {
                // Assigning the same object again makes the grid re-read every property value.
                _propertyGrid1.SelectedObject = _propertyGrid1.SelectedObject;
            }
        }

        private void closeButton_Click(object sender, EventArgs e)
        {
            Close();
        }

        private void resetToDefaultValueToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Needs a property row rather than a category heading, and an object on show, before
            // resetting anything.
            if (_propertyGrid1.SelectedGridItem != null
                && _propertyGrid1.SelectedGridItem.PropertyDescriptor != null
                && _propertyGrid1.SelectedObject != null)
            {
                _propertyGrid1.ResetSelectedProperty();
            }
        }


    }
}
