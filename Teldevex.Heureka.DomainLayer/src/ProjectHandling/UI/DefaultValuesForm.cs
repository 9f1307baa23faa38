/*
 * Lets the user edit default values in two panes: a category explorer on the left and a property
 * grid on the right, and the explorer is given that grid when it is built. Selecting an item in
 * the explorer loads that object into the grid and subscribes to its change notifications, so the
 * grid redraws when values change. A context menu on the grid resets the selected property.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using Teldevex.Heureka.BaseLayer.ComponentModel;
using Teldevex.Heureka.BaseLayer.HeurekaForms;
using Crownwood.DotNetMagic.Common;
using Crownwood.DotNetMagic.Controls;

namespace Teldevex.Heureka.DomainLayer.ProjectHandling.UI;

public class DefaultValuesForm : HeurekaForm
{
    private CategoryDefaultExplorerControl _ceControl;
    private FilteredPropertyGrid _propertyGrid1;
    private IContainer components;
    private ContextMenuStrip contextMenuStrip1;
    private ToolStripMenuItem resetToDefaultValueToolStripMenuItem;
    private Button closeButton;
    private SplitContainer splitContainer1;

    public DefaultValuesForm()
    {
        InitializeComponent();
        // Must run after InitializeComponent, because it adds controls into splitContainer1's
        // panels and attaches contextMenuStrip1, and both are created there.
        initCustomComponents();
    }

    private void initCustomComponents()
    {
        _propertyGrid1 = new FilteredPropertyGrid();
        splitContainer1.Panel2.Controls.Add(_propertyGrid1);
        _propertyGrid1.Dock = DockStyle.Fill;
        _propertyGrid1.ContextMenuStrip = contextMenuStrip1;

        _ceControl = new CategoryDefaultExplorerControl(_propertyGrid1);
        splitContainer1.Panel1.Controls.Add(_ceControl);
        _ceControl.UseEnvironmetPropertyGrid = false;
        _ceControl.Dock = DockStyle.Fill;
        _ceControl.SelectedItemChanged += selectPropertyObject;
    }

    private void selectPropertyObject(object sender, ObjectEventArgs e)
    {
        // Detaches from the object shown before; otherwise that object would keep triggering
        // refreshes after it is gone from the grid and would keep a reference to this form.
        if (_propertyGrid1.SelectedObject is INotifyPropertyChanged propertyObject)
        {
            propertyObject.PropertyChanged -= propertyChanger_PropertyChanged;
        }

        _propertyGrid1.SelectedObject = e.Object;
        if (_propertyGrid1.SelectedObject is INotifyPropertyChanged currentPropertyObject)
        {
            currentPropertyObject.PropertyChanged += propertyChanger_PropertyChanged;
        }
    }

    private void propertyChanger_PropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        // Change notifications may arrive on another thread, so the handler runs itself again on
        // the UI thread before it touches the grid.
        if (InvokeRequired)
        {
            Invoke(new PropertyChangedEventHandler(propertyChanger_PropertyChanged),
                   sender, e);
            return;
        }

        if (_propertyGrid1.SelectedObject != null)
        {
            // Assigning the same object again makes the grid reload it, so the displayed values
            // show the change.
            _propertyGrid1.SelectedObject = _propertyGrid1.SelectedObject;
        }
    }

    private void closeButton_Click(object sender, EventArgs e)
    {
        Close();
    }

    private void resetToDefaultValueToolStripMenuItem_Click(object sender, EventArgs e)
    {
        // Acts only on a property row with a descriptor while an object is selected; category rows
        // have no descriptor, so the menu item does nothing there.
        if (_propertyGrid1.SelectedGridItem != null &&
            _propertyGrid1.SelectedGridItem.PropertyDescriptor != null &&
            _propertyGrid1.SelectedObject != null)
        {
            _propertyGrid1.ResetSelectedProperty();
        }
    }

    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
    protected override void Dispose(bool disposing)
    {
        if (disposing && (components != null))
        {
            components.Dispose();
        }
        if (disposing && _propertyGrid1?.SelectedObject is INotifyPropertyChanged propertyObject)
        {
            propertyObject.PropertyChanged -= propertyChanger_PropertyChanged;
        }
        base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
        components = new System.ComponentModel.Container();
        System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DefaultValuesForm));
        contextMenuStrip1 = new ContextMenuStrip(components);
        resetToDefaultValueToolStripMenuItem = new ToolStripMenuItem();
        closeButton = new Button();
        splitContainer1 = new SplitContainer();
        contextMenuStrip1.SuspendLayout();
        ((System.ComponentModel.ISupportInitialize)(splitContainer1)).BeginInit();
        splitContainer1.SuspendLayout();
        SuspendLayout();
        // 
        // contextMenuStrip1
        // 
        contextMenuStrip1.Items.AddRange(new ToolStripItem[] { resetToDefaultValueToolStripMenuItem });
        contextMenuStrip1.Name = "contextMenuStrip1";
        resources.ApplyResources(contextMenuStrip1, "contextMenuStrip1");
        // 
        // resetToDefaultValueToolStripMenuItem
        // 
        resetToDefaultValueToolStripMenuItem.Name = "resetToDefaultValueToolStripMenuItem";
        resources.ApplyResources(resetToDefaultValueToolStripMenuItem, "resetToDefaultValueToolStripMenuItem");
        resetToDefaultValueToolStripMenuItem.Click += resetToDefaultValueToolStripMenuItem_Click;
        // 
        // closeButton
        // 
        resources.ApplyResources(closeButton, "closeButton");
        closeButton.Name = "closeButton";
        closeButton.UseVisualStyleBackColor = true;
        closeButton.Click += closeButton_Click;
        // 
        // splitContainer1
        // 
        resources.ApplyResources(splitContainer1, "splitContainer1");
        splitContainer1.Name = "splitContainer1";
        // 
        // DefaultValuesForm
        // 
        resources.ApplyResources(this, "$this");
        AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        Controls.Add(splitContainer1);
        Controls.Add(closeButton);
        Name = "DefaultValuesForm";
        Style = VisualStyle.IDE2005;
        contextMenuStrip1.ResumeLayout(false);
        ((System.ComponentModel.ISupportInitialize)(splitContainer1)).EndInit();
        splitContainer1.ResumeLayout(false);
        ResumeLayout(false);
    }
}
