/*
 * Shows the forest database connection of the project's analysis area in a read-only text box and
 * lets the user choose a new one through a database selection dialog, opened from either a link
 * label or a browse button. LoadProject moves the PropertyChanged subscription from the old
 * project to the new one and fills the text box from the analysis area. After a new connection is
 * chosen, the text box is refreshed only by the property-change handler, not by setForestDb
 * itself. The background turns reddish whenever the connection is unset or not valid.
 */
using Teldevex.Heureka.BaseLayer;
using Teldevex.Heureka.BaseLayer.DbHandling;
using Teldevex.Heureka.BaseLayer.ProjectHandling;
using Teldevex.Heureka.BaseLayer.HeurekaForms;
using Teldevex.Heureka.BaseLayer.Projects;
using Teldevex.Heureka.BaseLayer.Services;
using System;
using System.Windows.Forms;
using Teldevex.Heureka.DomainLayer.ProjectHandling;

namespace Teldevex.Heureka.DomainLayer.Forest.UI
{
  public class AnalysisAreaControl : ProjectItemEditor
  {
    private AnalysisArea _analysisArea;

    private System.ComponentModel.IContainer components;
    private LinkLabel selectForestDbLinkLabel;
    private TextBox forestDbtextBox;
    private Label label4;
    private Button browseDbButton;

    public AnalysisAreaControl()
    {
      InitializeComponent();

      // Browse button is hidden
      this.selectForestDbLinkLabel.Visible = true;
      this.selectForestDbLinkLabel.Enabled = true;
      this.browseDbButton.Visible = false;
      this.browseDbButton.Enabled = false;
      adjustTextBoxWidth(false);
    }

    /// <summary>
    /// Passing false gives the same layout as the parameterless constructor: link label shown and
    /// enabled, button hidden and disabled.
    /// </summary>
    public AnalysisAreaControl(bool showBrowseButton = false)
    {
      InitializeComponent();

      // Default is to hide browse button. Set parameter to true to show it
      this.selectForestDbLinkLabel.Visible = !showBrowseButton;
      this.selectForestDbLinkLabel.Enabled = !showBrowseButton;
      this.browseDbButton.Visible = showBrowseButton;
      this.browseDbButton.Enabled = showBrowseButton;
      adjustTextBoxWidth(showBrowseButton);
    }

    private void adjustTextBoxWidth(bool browseButtonShowing)
    {
      // Stretches the text box to the right edge, leaving 78 pixels for the browse button or a
      // 3-pixel margin; e.g. Width 400, X 100 and the button shown give 400 - 100 - 78 = 222.
      forestDbtextBox.Width = Width - forestDbtextBox.Location.X - (browseButtonShowing ? 78 : 3);
    }
    public override void LoadProject(IProject project)
    {
      // Unsubscribe before base.LoadProject replaces Project, so the previous project stops
      // updating this control.
      if (Project != null)
      {
        ((Project)Project).PropertyChanged -= _project_PropertyChanged;
      }

      base.LoadProject(project);

      // With no project or no analysis area the text box keeps whatever it showed before.
      _analysisArea = Project == null
        ? null
        : (AnalysisArea)Project.GetItem(typeof(AnalysisArea));

      if (_analysisArea != null)
      {
        // A missing connection and one of Unknown type are treated alike: empty text and error
        // color.
        if (_analysisArea.ForestDb == null ||
            _analysisArea.ForestDb.Type == DBType.Unknown)
        {
            forestDbtextBox.Text = "";
            updateDbColor(false);
        }
        else
        {
          forestDbtextBox.Text = _analysisArea.ForestDb.ToString();
          updateDbColor(_analysisArea.ForestDbValid);
        }
      }

      // Subscribing only after the text box is filled means the handler never runs on a
      // half-loaded state.
      if (Project != null)
      {
        ((Project)Project).PropertyChanged += _project_PropertyChanged;
      }
    }

    public override int PreferredOrder
    {
      get { return 1; }
    }

    private void selectForestDbLinkLabel_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
    {
      setForestDb(sender);
    }

    private void browseDbButton_Click(object sender, EventArgs e)
    {
      setForestDb(sender);
    }

    /// <summary>
    /// Any exception, from building the dialog or assigning the new connection, is reported in an
    /// ErrorDialog and not rethrown.
    /// </summary>
    private void setForestDb(object sender)
    {
        try
        {
            SelectDbDialog selectDB = new SelectDbDialog();

            selectDB.Write = true; // To avoid read only connections
            selectDB.SetRequiredTables(false, ForestManager.RequiredTables);
            selectDB.DatabaseType = HeurekaDBType.Forest;
            // Prefills the dialog with the current connection, if one is set, so the user edits it
            // rather than starting blank.
            if (_analysisArea.ForestDb != null && _analysisArea.ForestDb.Type != DBType.Unknown)
            {
                selectDB.ConnectionType = _analysisArea.ForestDb.Type;
                selectDB.ConnectionString = _analysisArea.ForestDb.ConnectionString; 
            }

            if (selectDB.ShowDialog() == DialogResult.OK)
            {
                ((Project)Project).PropertyChanged -= _project_PropertyChanged;
                ((Project)Project).PropertyChanged += _project_PropertyChanged;
                _analysisArea.ForestDb = new DBInfo(selectDB.ConnectionType, selectDB.ConnectionString);
            }
        }
        catch (Exception ex)
        {
            new ErrorDialog(ex).ShowDialog();
        }
    }

    private void _project_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
      // Reacts only to ForestDb changes raised with an AnalysisArea as sender; the text comes from
      // the stored area, the validity from the sender.
      if (sender is AnalysisArea && e.PropertyName == "ForestDb")
      {
        this.forestDbtextBox.Text = _analysisArea.ForestDb.ToString();
        updateDbColor(((AnalysisArea)sender).ForestDbValid);
      }
    }

    private void updateDbColor(bool valid)
    {
      // The standard control color marks a valid connection; RGB 192,128,128 marks an invalid or
      // missing one.
      this.forestDbtextBox.BackColor = valid 
        ? System.Drawing.SystemColors.Control 
        : System.Drawing.Color.FromArgb(192, 128, 128);
    }

    protected override void Dispose(bool disposing)
    {
      if (disposing && components != null)
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AnalysisAreaControl));
      this.selectForestDbLinkLabel = new LinkLabel();
      this.forestDbtextBox = new TextBox();
      this.label4 = new Label();
      this.browseDbButton = new Button();
      this.SuspendLayout();
      // 
      // selectForestDbLinkLabel
      // 
      resources.ApplyResources(this.selectForestDbLinkLabel, "selectForestDbLinkLabel");
      this.selectForestDbLinkLabel.Name = "selectForestDbLinkLabel";
      this.selectForestDbLinkLabel.TabStop = true;
      this.selectForestDbLinkLabel.LinkClicked += new LinkLabelLinkClickedEventHandler(this.selectForestDbLinkLabel_LinkClicked);
      // 
      // forestDbtextBox
      // 
      resources.ApplyResources(this.forestDbtextBox, "forestDbtextBox");
      this.forestDbtextBox.Name = "forestDbtextBox";
      this.forestDbtextBox.ReadOnly = true;
      // 
      // label4
      // 
      resources.ApplyResources(this.label4, "label4");
      this.label4.Name = "label4";
      // 
      // browseDbButton
      // 
      resources.ApplyResources(this.browseDbButton, "browseDbButton");
      this.browseDbButton.Name = "browseDbButton";
      this.browseDbButton.UseVisualStyleBackColor = true;
      this.browseDbButton.Click += new EventHandler(this.browseDbButton_Click);
      // 
      // AnalysisAreaControl
      // 
      resources.ApplyResources(this, "$this");
      this.AutoScaleMode = AutoScaleMode.Font;
      this.BackColor = System.Drawing.Color.Transparent;
      this.Controls.Add(this.browseDbButton);
      this.Controls.Add(this.label4);
      this.Controls.Add(this.forestDbtextBox);
      this.Controls.Add(this.selectForestDbLinkLabel);
      this.Name = "AnalysisAreaControl";
      this.ResumeLayout(false);
      this.PerformLayout();
    }

  }
}
