/*
 * Lets the user pick which result columns a shared column manager holds, using a tree of result
 * properties shown by the result control. On load the form lists the executing assembly's result
 * variables in the control. It builds the tree and checks every column already in the manager's
 * SelectedColumns. On OK it replaces that list with the control's current selection, one
 * TreatmentUnitResultType value at a time, and closes with DialogResult OK. Cancel closes without
 * touching the list, so the caller reads the outcome from the same manager object it passed in.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.ComponentModel;
using System.Reflection;
using static Teldevex.Heureka.DomainLayer.Forest.ResultCollection;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.DomainLayer.Forest.UI;

namespace Teldevex.Heureka.DomainLayer.Diagram
{
    public class SelectColumnsForm: Form
    {
        #region Fields

        private ColumnMgr _columnManager;
        private ResultControl resultControl1;
        private Container components;
        private Panel panel1;
        private Button btnCancel;
        private Button btnOk;

        #endregion

        #region Constructors

        /// <summary>
        /// The manager is stored, not copied: its SelectedColumns is read at load and replaced on
        /// OK.
        /// </summary>
        public SelectColumnsForm(ColumnMgr columnManager)
        {
            _columnManager = columnManager;
            InitializeComponent();
        }

        #endregion

        #region Designer Properties

        [DescriptionAttribute("Results after treatment are to be selectable in diagram")]
        [CategoryAttribute("Heureka")]
        [DefaultValueAttribute(false)]
        public bool ShowAfterResults
        {
            // Holds no value of its own; it reads and writes the result control's setting, which
            // exists once the constructor has run InitializeComponent.
            get { return resultControl1.ShowAfterResults; }
            set { resultControl1.ShowAfterResults = value; }
        }

        #endregion

        #region Designer code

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
            ComponentResourceManager resources = new ComponentResourceManager(typeof(SelectColumnsForm));
            panel1 = new Panel();
            btnCancel = new Button();
            btnOk = new Button();
            resultControl1 = new ResultControl();
            panel1.SuspendLayout();
            SuspendLayout();
            // 
            // panel1
            // 
            panel1.Controls.Add(btnCancel);
            panel1.Controls.Add(btnOk);
            resources.ApplyResources(panel1, "panel1");
            panel1.Name = "panel1";
            // 
            // btnCancel
            // 
            btnCancel.DialogResult = DialogResult.Cancel;
            resources.ApplyResources(btnCancel, "btnCancel");
            btnCancel.Name = "btnCancel";
            btnCancel.UseVisualStyleBackColor = true;
            btnCancel.Click += new EventHandler(btnCancel_Click);
            // 
            // btnOk
            // 
            resources.ApplyResources(btnOk, "btnOk");
            btnOk.Name = "btnOk";
            btnOk.Click += new EventHandler(btnOk_Click);
            // 
            // resultControl1
            // 
            resources.ApplyResources(resultControl1, "resultControl1");
            resultControl1.Mode = ResultControl.SelectionMode.MultipleProperties;
            resultControl1.Name = "resultControl1";
            resultControl1.Properties = AllowedProperties.UserDefinedSpeciesGroups;
            resultControl1.ShowOnlyGeneratedResults = false;
            resultControl1.Types = AllowedTypes.TreatmentResults;
            // 
            // SelectColumnsForm
            // 
            AcceptButton = btnOk;
            resources.ApplyResources(this, "$this");
            CancelButton = btnCancel;
            ControlBox = false;
            Controls.Add(resultControl1);
            Controls.Add(panel1);
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "SelectColumnsForm";
            Load += new EventHandler(SelectTableColumnsForm_Load);
            panel1.ResumeLayout(false);
            ResumeLayout(false);
        }

        #endregion
    
        #region Control handling

        private void SelectTableColumnsForm_Load(object sender, EventArgs e)
        {
            // Add table data to parameter treeview
            resultControl1.ResultVariables.Add(Assembly.GetExecutingAssembly());
            // The tree must exist before the loop below, because each CheckProperty call marks an
            // existing column in it.
            resultControl1.BuildTree(null, null, null);
            foreach (Column column in _columnManager.SelectedColumns)
                resultControl1.CheckProperty(column.Property, column.TreatmentUnitResultType, column.Species, column.UseUserDefinedSpeciesGroups, false);
        }

        private void btnOk_Click(object sender, EventArgs e)
        {
            // Clearing first means columns the user unchecked are dropped, and reopening the
            // dialog adds no duplicates.
            _columnManager.SelectedColumns.Clear();
            // Collect selected columns
            foreach (TreatmentUnitResultType treatmentUnitResultType in Enum.GetValues(typeof(TreatmentUnitResultType)))
            {
                IDictionary<PropertyInfo,IList<SpeciesGroupCode>> propertySpeciesCollection = resultControl1.GetSelectedProperties(treatmentUnitResultType);
                foreach(PropertyInfo property in propertySpeciesCollection.Keys)
                {
                    IList< SpeciesGroupCode> speciesCodes = propertySpeciesCollection[property];
                    // A null list adds one column with no species; otherwise each species code
                    // gets its own column, so a property selected for two species adds two
                    // columns.
                    if (speciesCodes==null)   // not a species effect parameter
                    {
                        _columnManager.SelectedColumns.Add(new Column(property, null, treatmentUnitResultType, false));
                    }
                    else
                    {
                        foreach (SpeciesGroupCode species in speciesCodes)
                        {
                            _columnManager.SelectedColumns.Add(new Column(property, species, treatmentUnitResultType, false));
                        }
                    }
                }
                // Collect user defined specie group parameters
                IList<PropertyInfo> propertiesForUserDefinedSpeciesGroups = resultControl1.GetSelectedPropertiesForUserDefinedSpeciesGroups(treatmentUnitResultType);
                // These columns carry no species and the user-defined-groups flag set to true, and
                // are added after the ordinary ones for the same result type.
                foreach (PropertyInfo property in propertiesForUserDefinedSpeciesGroups)
                {
                    _columnManager.SelectedColumns.Add(new Column(property, null, treatmentUnitResultType, true));
                }
            }
            // Setting DialogResult before Close lets the ShowDialog caller see OK and keep the
            // rebuilt list.
            DialogResult = DialogResult.OK;
            Close();
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            // The designer already gives btnCancel DialogResult Cancel, so this matches what
            // pressing Escape or the button yields.
            DialogResult = DialogResult.Cancel;
            Close();
        }

        #endregion
    }
}
