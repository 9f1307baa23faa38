/*
 * Shows, for one simulation, the stored values of a look-up property in a two-column read-only
 * grid under a caption label. LoadProperty clears the grid, reads the property's
 * LookUpPropertyAttribute, loads every result row of the simulation with the attribute's includes,
 * and adds one grid row per result, pairing the attribute's value with the value read through the
 * table mapping. InitializeComponent builds the label and grid, and Dispose releases the designer
 * container.
 */
using Microsoft.EntityFrameworkCore;
using Teldevex.Heureka.BaseLayer.Database.ResultDb.Models;
using Teldevex.Heureka.BaseLayer.Utilities.Extensions;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.DomainLayer.Persistence.EntityExtensions;
using Teldevex.Heureka.DomainLayer.Persistence.EntityMappings;
using Teldevex.Heureka.DomainLayer.ResultHandling.SimulationHandling;
using System;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;

namespace Teldevex.Heureka.DomainLayer.ResultHandling.UI
{
    /// <summary>
    /// A user control that displays the definition of a look up property 
    /// </summary>
    public class LookUpPropertyControl : UserControl
    {
        /// <summary>
        /// Caption prefix; for property Age in simulation 3 the label reads "Definitions for Age in
        /// simulation 3".
        /// </summary>
        const string _labelText = "Definitions for ";

        private IContainer components;
        private Label _propertyTypeLabel;
        private DataGridView dataGridView1;
        private DataGridViewTextBoxColumn ValueColumn;
        private DataGridViewTextBoxColumn NameColumn;

        public LookUpPropertyControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Loads the definition of a look up property from the database 
        /// </summary>
        /// <param name="simulation">The simulation in which the look up property is defined</param>
        /// <param name="pi">A property info instance on which the look up property is defined (relative to the type <see cref="ConfigurationModel"/>)</param>
        public void LoadProperty(Simulation simulation, PropertyInfo pi)
        {
            // Clearing first makes each call replace the earlier rows, even when the property has
            // no attribute.
            dataGridView1.Rows.Clear();

            var lookupProperty = pi.GetCustomAttribute<Forest.LookUpPropertyAttribute>();
            // A property without the attribute leaves the grid empty and the label showing its
            // previous text.
            if(lookupProperty == null)
            {
                return;
            }
            _propertyTypeLabel.Text = _labelText + pi.Name + " in simulation " + simulation.SimulationNo;
            using(var resultContext = simulation.TargetDatabase.CreateResultContext())
            {
                // ToList loads all rows before the context is disposed, and AsNoTracking fits
                // because the entities are only read.
                var entities = resultContext.Results
                    .Where(res => res.SimulationGuid == simulation.SimulationGuid)
                    .ApplyDistinctIncludes(lookupProperty.Includes)
                    .AsNoTracking()
                    .ToList();

                foreach (var entity in entities)
                {                    
                    // No species group code is passed, so the mapping gets null here.
                    var colName = ResultDatabaseTableMapping.GetValueFromTable(entity, pi, default(SpeciesGroupCode?));
                    var value = lookupProperty.GetValue(entity);

                    // Cells are set by column index, so the order of the columns does not matter.
                    var index = dataGridView1.Rows.Add();
                    // A null value leaves an empty cell rather than throwing.
                    dataGridView1.Rows[index].Cells[ValueColumn.Index].Value = value?.ToString();
                    dataGridView1.Rows[index].Cells[NameColumn.Index].Value = colName?.ToString();
                }                
                
            }

            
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
            ComponentResourceManager resources = new ComponentResourceManager(typeof(LookUpPropertyControl));
            _propertyTypeLabel = new Label();
            dataGridView1 = new DataGridView();
            ValueColumn = new DataGridViewTextBoxColumn();
            NameColumn = new DataGridViewTextBoxColumn();
            ((ISupportInitialize)dataGridView1).BeginInit();
            SuspendLayout();
            // 
            // _propertyTypeLabel
            // 
            resources.ApplyResources(_propertyTypeLabel, "_propertyTypeLabel");
            _propertyTypeLabel.Name = "_propertyTypeLabel";
            // 
            // dataGridView1
            // 
            resources.ApplyResources(dataGridView1, "dataGridView1");
            dataGridView1.AllowUserToAddRows = false;
            dataGridView1.AllowUserToDeleteRows = false;
            dataGridView1.AllowUserToResizeRows = false;
            dataGridView1.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            dataGridView1.Columns.AddRange(new DataGridViewColumn[] { ValueColumn, NameColumn });
            dataGridView1.Name = "dataGridView1";
            dataGridView1.RowHeadersVisible = false;
            // 
            // ValueColumn
            // 
            resources.ApplyResources(ValueColumn, "ValueColumn");
            ValueColumn.Name = "ValueColumn";
            ValueColumn.ReadOnly = true;
            // 
            // NameColumn
            // 
            NameColumn.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            resources.ApplyResources(NameColumn, "NameColumn");
            NameColumn.Name = "NameColumn";
            NameColumn.ReadOnly = true;
            // 
            // LookUpPropertyControl
            // 
            resources.ApplyResources(this, "$this");
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(dataGridView1);
            Controls.Add(_propertyTypeLabel);
            Name = "LookUpPropertyControl";
            ((ISupportInitialize)dataGridView1).EndInit();
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
