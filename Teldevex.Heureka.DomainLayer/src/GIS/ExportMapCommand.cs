/*
 * Exports chosen stand results to a map file. It shows ExportMapDialog and adds the selected
 * properties to a result reader for the initial state, the simulation or an optimization period.
 * It then merges the reader's result tables into one row per treatment unit GUID and writes a
 * DotSpatial FeatureSet with one feature per map polygon, carrying those values as attributes.
 * Column names are cut to at most ten characters and made unique by generateColumnName. A polygon
 * with no matching result row still gets a feature, holding only its FID. Errors while saving are
 * shown in an ErrorDialog rather than thrown.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using DotSpatial.Controls;
using DotSpatial.Data;
using DotSpatial.Projections;
using Teldevex.Heureka.BaseLayer.CommandHandling;
using Teldevex.Heureka.BaseLayer.DbHandling;
using Teldevex.Heureka.BaseLayer.HeurekaForms;
using Teldevex.Heureka.BaseLayer.Utilities.Extensions;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.DomainLayer.GIS.UI;
using Teldevex.Heureka.DomainLayer.GIS2;
using Teldevex.Heureka.DomainLayer.ResultHandling;
using Teldevex.Heureka.DomainLayer.ResultHandling.InitialStateHandling;
using Teldevex.Heureka.DomainLayer.ResultHandling.OptimizationHandling;
using Teldevex.Heureka.DomainLayer.ResultHandling.SimulationHandling;

namespace Teldevex.Heureka.DomainLayer.GIS
{
    /// <summary>
    /// Command for exporting a map
    /// </summary>
    public class ExportMapCommand : CommandBase
    {
        private IMapComponent _mapComponent;
        private ISimulation _simulation;
        private IOptimization _optimization;
        private Control _parent;

        /// <summary>
        /// The simulation is taken from the optimization, and Do reads the optimization's results
        /// for the period shown on the map.
        /// </summary>
        public ExportMapCommand(IMapComponent mapComponent, IOptimization optimization, Control parent)
        {
            _mapComponent = mapComponent;
            _optimization = optimization;
            _simulation = optimization.Simulation;
            _parent = parent;
        }

        public ExportMapCommand(IMapComponent mapComponent, ISimulation simulation, Control parent)
        {
            _mapComponent = mapComponent;
            _optimization = null;
            _simulation = simulation;
            _parent = parent;
        }

        /// <summary>
        /// Execute the command.
        /// </summary>
        public override void Do()
        {
            using ExportMapDialog dialog = new ExportMapDialog();

            ResultReader reader;
            // The InitialState check comes first; every other ISimulation is cast to Simulation,
            // so any other implementation throws InvalidCastException.
            if (_simulation is InitialState initialState)
            {
                dialog.SetInitialStateManager(initialState.InitialStateManager);
                reader = _simulation.GetResultReader();
            }
            else
            {
                Simulation simulation = (Simulation)_simulation;
                dialog.SetSimulation(simulation);
                if (_optimization != null)
                {
                    OptimizationReader optimizationReader = (OptimizationReader)_optimization.GetResultReader();
                    // Limits the optimization results to the period the map currently shows.
                    optimizationReader.Period = _mapComponent.MapSettings.Period;
                    reader = optimizationReader;
                }
                else
                {
                    reader = _simulation.GetResultReader();
                }
            }
            reader.UseShortDisplayNames = true;
            reader.CleanColumnNames = false;

            if (dialog.ShowDialog(_parent) == DialogResult.OK)
            {
                foreach (ResultProperty property in dialog.GetSelectedResultProperties())
                {
                    reader.AddProperty(property.Property, property.Species, property.TreatmentUnitResultType);
                }

                IList<TreatmentUnitPolygon> polygons = _mapComponent.MapSettings.GetPolygons(null);

                DataTableCollection tables = reader.GetResultDataSet().Tables;
                ProjectionInfo projection = _mapComponent.Map.Projection;

                FeatureSet featureSet = new FeatureSet { Projection = projection };

                // The FID column is added first and filled with each feature's own Fid.
                featureSet.DataTable.Columns.Add(new DataColumn("FID", typeof(string)));

                // Matched against upper-cased column names; these columns are left out of both the
                // merged table and the attributes.
                var skipColumns = new[] { "PERIOD", "RESULTGUID", "AREAFACTOR", "ALTERNATIVENO", "PROPORTION", "PREDICTIONUNITGUID", "PREDICTIONUNIT" };

                var table = createAggregateTable(tables, skipColumns);
                // createAggregateTable keeps one row per GUID, so the keys in this dictionary do
                // not repeat.
                var rowLookup = table.Rows.Cast<DataRow>().ToDictionary(p => (Guid)p["GUID"], p => p);

                int columnCount = table.Columns.Count;

                HashSet<string> existingNames = new HashSet<string>();

                string[] columnNames = new string[columnCount];

                for (int i = 0; i < columnCount; i++)
                {
                    DataColumn column = table.Columns[i];
                    Type type = column.DataType;

                    // The short name is built from the column's original name, before any column
                    // is renamed.
                    string name = generateColumnName(column, existingNames);
                    existingNames.Add(name);

                    columnNames[i] = name;

                    // Renaming in two passes avoids a clash: a short name may equal a later
                    // column's name that has not been renamed yet, and DataTable rejects a
                    // duplicate name.
                    column.ColumnName = "_temp_" + i;

                    // Only these types keep their type in the attribute table; any other type
                    // becomes a string column and its values are written with ToString.
                    if (type == typeof(int) || type == typeof(double) || type == typeof(float) || type == typeof(char) || type == typeof(DateTime))
                    {
                        featureSet.DataTable.Columns.Add(new DataColumn(name, type));
                    }
                    else
                    {
                        featureSet.DataTable.Columns.Add(new DataColumn(name, typeof(string)));
                    }
                }

                // Gives the merged table the same names as the feature columns, so values can be
                // copied by name.
                for (int i = 0; i < columnCount; i++)
                {
                    table.Columns[i].ColumnName = columnNames[i];
                }

                foreach (TreatmentUnitPolygon polygon in polygons)
                {
                    // A feature is added for every polygon, whether or not it has results.
                    IFeature feature = featureSet.AddFeature(polygon.Polygon.Geometry);
                    feature.DataRow["FID"] = feature.Fid.ToString();

                    if (rowLookup.TryGetValue(polygon.TreatmentUnitGuid, out DataRow row))
                    {
                        for (int i = 0; i < columnCount; i++)
                        {
                            DataColumn column = table.Columns[i];

                            // The names tested here are the short ones; skip columns were already
                            // left out by createAggregateTable.
                            if (skipColumns.Any(s => column.ColumnName.ToUpper().Equals(s)))
                            {
                                continue;
                            }

                            Type type = column.DataType;

                            if (type == typeof(int) || type == typeof(double) || type == typeof(float) || type == typeof(char) || type == typeof(DateTime))
                            {
                                // The value is read by index and written by the shared column
                                // name.
                                feature.DataRow[column.ColumnName] = row[i];
                            }
                            else
                            {
                                feature.DataRow[column.ColumnName] = row[i].ToString();
                            }
                        }
                    }
                }

                try
                {
                    // The second argument allows an existing output file to be overwritten.
                    featureSet.SaveAs(dialog.OutputFile, true);
                }
                catch (Exception ex)
                {
                    new ErrorDialog(ex, true).ShowDialog();
                }
            }
        }

        /// <summary>
        /// Creates an aggregated <see cref="DataTable"/>.
        /// </summary>
        /// <param name="tables">The tables to aggregate.</param>
        /// <param name="skipColumns">The columns to skip.</param>
        /// <returns>The aggregated <see cref="DataTable"/>.</returns>
        private DataTable createAggregateTable(DataTableCollection tables, string[] skipColumns)
        {
            // Merges all result tables into one row per treatment unit GUID; for the same GUID and
            // column, a later table overwrites the value from an earlier one.
            DataTable table = new DataTable();

            foreach (DataTable current in tables)
            {
                // This renames the column in the reader's own tables; a table without
                // TREATMENTUNITGUID throws here.
                current.Columns["TREATMENTUNITGUID"].ColumnName = "GUID";

                foreach (DataColumn col in current.Columns)
                {
                    // Skip these columns as they cannot be aggregated
                    if (skipColumns.Any(s => col.ColumnName.ToUpper().Equals(s))) continue;

                    // The first table to bring a column name fixes its data type.
                    if (!table.Columns.Contains(col.ColumnName))
                    {
                        table.Columns.Add(col.ColumnName, col.DataType);
                    }
                }

                foreach (DataRow row in current.Rows)
                {
                    // Finds an existing row by searching on its GUID text, once for each source
                    // row.
                    DataRow key = table.Select($"GUID = '{row["GUID"]}'").FirstOrDefault();
                    if (key == null)
                    {
                        key = table.NewRow();
                        table.Rows.Add(key);
                    }

                    foreach (DataColumn col in current.Columns)
                    {
                        if (!skipColumns.Any(s => col.ColumnName.ToUpper().Equals(s)))
                        {
                            key[col.ColumnName] = row[col.ColumnName];
                        }
                    }
                }
            }

            return table;
        }

        /// <summary>
        /// Generates a unique column name with a max lenght of 10 characters
        /// </summary>
        /// <param name="column">The existing column.</param>
        /// <param name="existingNames">The existing names.</param>
        /// <returns></returns>
        private string generateColumnName(DataColumn column, ISet<string> existingNames)
        {
            // Splits on spaces and underscores and drops the words Before and After, e.g. "Mean
            // Height_After" becomes Mean and Height.
            string[] columnArray = column.ColumnName.Split(' ', '_').Where(s => s != "Before" && s != "After").ToArray();

            string newName;
            SpeciesGroupCode speciesGroupCode;
            // If the last word parses as SpeciesGroupCode, the words before it are cut to five
            // characters and the code is appended; Enum.TryParse also accepts a numeric word such
            // as "5".
            if (Enum.TryParse(columnArray.Last(), out speciesGroupCode))
            {
                string speciesGroup = string.Join(" ", columnArray.Take(columnArray.Length - 1));
                if (speciesGroup.Length > 5)
                {
                    speciesGroup = speciesGroup.Substring(0, 5);
                }
                newName = speciesGroup + " " + speciesGroupCode;
            }
            else
            {
                // Take of the full length keeps every word, e.g. "Mean Height" (11 characters),
                // which is then cut to "Mean Heigh".
                newName = string.Join(" ", columnArray.Take(columnArray.Length));
            }

            if (newName.Length > 10)
            {
                newName = newName.Substring(0, 10);
            }

            string originalName = newName;

            int number = 1;
            // The first repeat gets suffix 2: "Mean Heigh" becomes "Mean Heig2", then "Mean
            // Heig3"; two-digit suffixes take two characters off the base so the name stays at
            // ten.
            while (existingNames.Contains(newName))
            {
                string suffix = (++number).ToString();
                newName = originalName.Substring(0, Math.Min(originalName.Length, 10 - suffix.Length)) + suffix;
            }

            return newName;
        }
    }
}
