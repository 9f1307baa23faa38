/*
 * Exports the map's treatment-unit polygons, together with chosen result values, as a shapefile
 * through DotSpatial. Do shows ExportMapDialog and picks a result reader for an initial state, a
 * simulation, or an optimization at the map's period. It adds the chosen properties and merges the
 * result tables into one row per treatment unit. It then derives a unique name of at most ten
 * characters for each attribute column, copies each selected polygon and its matching row into a
 * FeatureSet, and saves it. A failed save is shown in an ErrorDialog.
 */
using DotSpatial.Data;
using DotSpatial.Projections;
using Teldevex.Heureka.BaseLayer.CommandHandling;
using Teldevex.Heureka.BaseLayer.HeurekaForms;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.DomainLayer.GIS.UI;
using Teldevex.Heureka.DomainLayer.GIS2;
using Teldevex.Heureka.DomainLayer.ResultHandling;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;

namespace Teldevex.Heureka.DomainLayer.GIS
{
    public class ExportMapCommand : CommandBase
    {
        private IMapComponent _mapComponent;
        private ResultHandling.ISimulation _simulation;
        private IOptimization _optimization;
        private Control _parent;

        /// <summary>
        /// optimization must not be null, because its Simulation is read here. With an
        /// optimization, Do reads results through the optimization's reader instead of the
        /// simulation's.
        /// </summary>
        public ExportMapCommand(IMapComponent mapComponent, IOptimization optimization, Control parent)
        {
            _mapComponent = mapComponent;
            _optimization = optimization;
            _simulation = optimization.Simulation;
            _parent = parent;
        }
        public ExportMapCommand(IMapComponent mapComponent, ResultHandling.ISimulation simulation, Control parent)
        {
            _mapComponent = mapComponent;
            _optimization = null;
            _simulation = simulation;
            _parent = parent;
        }

        public override void Do()
        {
            using ExportMapDialog exportMapDialog = new ExportMapDialog();
            
            ResultReader rr = null;
            // Any ISimulation that is not an InitialState is cast to Simulation. Any other type
            // makes that cast throw InvalidCastException.
            if(_simulation is InitialState)
            {
                InitialState initialState = (InitialState)_simulation;
                exportMapDialog.SetInitialStateManager(initialState.InitialStateManager);
                rr = _simulation.GetResultReader();
            }
            else
            {
                Simulation simulation = (Simulation)_simulation;
                exportMapDialog.SetSimulation(simulation);
                if (_optimization != null)
                {
                    OptimizationReader or = (OptimizationReader)_optimization.GetResultReader();
                    // The period comes from the map settings, so the exported values belong to the
                    // period the map shows.
                    or.Period = _mapComponent.MapSettings.Period;
                    rr = or;
                }
                else
                    rr = _simulation.GetResultReader();
            }
            // These flags are set before any property is added or data is read, so the column
            // names in the result tables follow them.
            rr.UseShortDisplayNames = true;
            rr.CleanColumnNames = false;

            if (exportMapDialog.ShowDialog(_parent) == DialogResult.OK)
            {
                foreach(ResultProperty property in exportMapDialog.GetSelectedResultProperties())
                {
                    rr.AddProperty(property.Property, property.Species, property.TreatmentUnitResultType);
                }

                // Only these polygons become features. Result rows for other treatment units are
                // not exported.
                IList<TreatmentUnitPolygon> selectedPolygons = _mapComponent.MapSettings.GetPolygons(null);

                DataTableCollection tables = rr.GetResultDataSet().Tables;
                ProjectionInfo projection = _mapComponent.Map.Projection;

                var featureSet = new FeatureSet { Projection = projection };

                //Defining the columns
                featureSet.DataTable.Columns.Add(new DataColumn("FID", typeof(string)));
                // Matched against upper-cased column names. createAggregateTable drops these
                // columns by their original names.
                string[] skipColumns = new string[] { "PERIOD", "RESULTGUID", "AREAFACTOR", "ALTERNATIVENO", "PROPORTION", "PREDICTIONUNITGUID", "PREDICTIONUNIT" };
                DataTable dt = createAggregateTable(tables, skipColumns);

                // createAggregateTable keeps one row per GUID, so the dictionary keys are unique.
                var data = dt.Rows.Cast<DataRow>().ToDictionary(p => (Guid)p["GUID"], p => p);
                var noOfColumns = dt.Columns.Count;

                HashSet<string> columnNames = new HashSet<string>();
                // Holds the short name for each column index, so the names can be applied after
                // the loop.
                string[] columnNameMap = new string[noOfColumns];
                for (int i = 0; i < noOfColumns; i++)
                {
                    DataColumn column = dt.Columns[i];
                    Type columnType = column.DataType;
                    string proposedName = generateColumnName(column, columnNames);
                    columnNames.Add(proposedName);
                    columnNameMap[i] = proposedName;
                    // DataTable column names must be unique. Parking every column under _temp_i
                    // first keeps a short name from clashing with a long name that has not been
                    // renamed yet.
                    column.ColumnName = $"_temp_{i}";
                    // Columns of type int, double, float, char or DateTime keep their type. Every
                    // other type, Guid and decimal among them, becomes a string column in the
                    // shapefile.
                    if (columnType == typeof(int) || columnType == typeof(double) || columnType == typeof(float) ||
                        columnType == typeof(char) || columnType == typeof(DateTime))
                    {
                        featureSet.DataTable.Columns.Add(new DataColumn(proposedName, columnType));
                    }
                    else
                    {
                        featureSet.DataTable.Columns.Add(new DataColumn(proposedName, typeof(string)));
                    }
                }

                for (int i = 0; i < noOfColumns; i++)
                {
                    // After this pass the aggregate columns share the feature set's column names,
                    // so the copy below can write by name.
                    dt.Columns[i].ColumnName = columnNameMap[i];
                }

                foreach (TreatmentUnitPolygon p in selectedPolygons)
                {
                    // Every selected polygon becomes a feature, even without a result row. A
                    // feature without a row gets only its FID.
                    IFeature feature = featureSet.AddFeature(p.Polygon.Geometry);
                    feature.DataRow["FID"] = feature.Fid.ToString();

                    if (data.TryGetValue(p.TreatmentUnitGuid, out DataRow row))
                    {
                        for (int i = 0; i < noOfColumns; i++)
                        {
                            DataColumn column = dt.Columns[i];
                            // This test sees the generated short names, not the original names.
                            if (!skipColumns.Any(s => column.ColumnName.ToUpper().Equals(s)))
                            {
                                Type columnType = column.DataType;
                                if (columnType == typeof(int) || columnType == typeof(double) || columnType == typeof(float) ||
                                    columnType == typeof(char) || columnType == typeof(DateTime))
                                {
                                    feature.DataRow[column.ColumnName] = row[i];
                                }
                                else
                                {
                                    // Values of non-native types are written as text; DBNull
                                    // becomes an empty string.
                                    feature.DataRow[column.ColumnName] = row[i].ToString();
                                }
                            }
                        }
                    }
                }

                try
                {
                    // The second argument lets SaveAs overwrite an existing file.
                    featureSet.SaveAs(exportMapDialog.OutputFile, true);
                }
                catch (Exception ex)
                {
                    // The error is shown, and the command then returns normally, with no file
                    // saved.
                    ErrorDialog ed = new ErrorDialog(ex, true);
                    ed.ShowDialog();
                }
            }
        }

        /// <summary>
        /// Column names for shape files are really short, which means that some column names are the same even if their
        /// actual names differs. 
        /// This method merges the tables into one table which name objects in a more sane fashion.
        /// </summary>
        private DataTable createAggregateTable (DataTableCollection tables, string[] skipColumns)
        {
            //Collect the various tables in tables into a single one
            DataTable aggregate = new DataTable();
            // Each table must have a TREATMENTUNITGUID column, or the indexer returns null and the
            // rename throws. The rename happens in place, on the result data set's own tables.
            foreach (DataTable table in tables)
            {
                //Rename the columns in the table, so guids etc are handled correctly
                table.Columns["TREATMENTUNITGUID"].ColumnName = "GUID";

                foreach (DataColumn col in table.Columns)
                {
                    if (!skipColumns.Any(s => col.ColumnName.ToUpper().Equals(s)))
                    {
                        // When tables share a column name, the first table's data type is used,
                        // and later tables write into that same column.
                        if (!aggregate.Columns.Contains(col.ColumnName))
                        {
                            aggregate.Columns.Add(col.ColumnName, col.DataType);
                        }
                    }
                }

                foreach (DataRow row in table.Rows)
                {
                    object guid = row["GUID"];
                    // Finds the row an earlier table created for the same treatment unit. For
                    // example, a unit present in two tables ends as one row holding the columns of
                    // both.
                    DataRow[] aggregateRows = aggregate.Select($"GUID = '{guid}'");
                    DataRow aggregateRow;
                    //There's not yet a row in the table
                    if (aggregateRows.Length == 0)
                    {
                        aggregateRow = aggregate.NewRow();
                        aggregate.Rows.Add(aggregateRow);
                    }
                    //There's already a row in the table
                    else
                    {
                        aggregateRow = aggregateRows[0];
                    }
                    foreach (DataColumn col in table.Columns)
                    {
                        if (!skipColumns.Any(s => col.ColumnName.ToUpper().Equals(s)))
                        {
                            // When a column name appears in several tables, the value from the
                            // last table read wins.
                            aggregateRow[col.ColumnName] = row[col.ColumnName];
                        }
                    }
                }
            }

            return aggregate;
        }

        private string generateColumnName(DataColumn column, ISet<string> existingNames)
        {
            // Splits on spaces and underscores and drops the tokens "Before" and "After". When the
            // last token parses as a SpeciesGroupCode, the rest is cut to 5 characters and the
            // code's name is appended. The result is cut to 10 characters. Enum.TryParse also
            // accepts numeric text.
            string[] rawParts = column.ColumnName.Split(new Char[] { ' ', '_' }).Where(s => s != "Before" && s != "After").ToArray();
            string name;
            if (Enum.TryParse(rawParts.Last(), out SpeciesGroupCode speciesGroupCode))
            {
                name =string.Join(" ", rawParts.Take(rawParts.Length - 1));
                if(name.Length>5)
                {
                    name = name.Substring(0, 5);
                }
                name = name + " " + speciesGroupCode.ToString();
            }
            else
            {
                name = string.Join(" ", rawParts.Take(rawParts.Length));
            }
            name = name.Length > 10 ? name.Substring(0, 10) : name;

            // Example: "Mean height" is cut to "Mean heigh". If that name is taken it becomes
            // "Mean heig2", then "Mean heig3", so a name never exceeds 10 characters.
            var temp = name;
            var count = 1;
            while (existingNames.Contains(name))
            {
                var num = (++count).ToString();
                name = temp.Substring(0, Math.Min(temp.Length, 10 - num.Length)) + num;
            }

            return name;
        }
    }
}
