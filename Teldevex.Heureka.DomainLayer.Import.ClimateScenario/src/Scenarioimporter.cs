/*
 * Imports a climate scenario file into the forest database as one scenario row, its cells and
 * their biomass effect rows, all inside a single transaction. Import either opens the file or
 * rewinds the given stream. The private import builds empty tables, adds the scenario row, and
 * lets fillDataSet turn each row from ScenarioReader into cell and effect rows. It then writes the
 * three tables in parent-to-child order. The instance fields hold per-import state that import
 * resets and the insert helpers read or write. Any failure rolls the transaction back, so the
 * database is left as it was.
 */
using System;
using System.Windows.Forms;
using System.IO;
using System.Data;
using System.Data.Common;
using System.Text;

using Teldevex.Heureka;
using Teldevex.Heureka.BaseLayer;
using Teldevex.Heureka.BaseLayer.DbHandling;
using Teldevex.Heureka.BaseLayer.Utilities;

using Teldevex.Heureka.DomainLayer.ClimateModel;
using Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.DomainLayer.ClimateModel.DB;


namespace Teldevex.Heureka.DomainLayer.Import.ClimateScenario
{
    public class ScenarioImporter
    {
        private DBInfo _dbInfo;
        /// <summary>
        /// Set once per import and stored as the scenario's CreatedDate.
        /// </summary>
        private DateTime _importTimeStamp;
        private string _userName;
        /// <summary>
        /// File format version. It is 0 until a data row is parsed, then 1 for a 9-field row or 2
        /// for a row of 12 or more fields.
        /// </summary>
        private int _version;
        /// <summary>
        /// Attached as HelpLink to the exceptions thrown by this importer and by ScenarioReader.
        /// </summary>
        internal static readonly string HelpLink = MultiLang.ml.ml_string(16, "Climate Scenario Import Failed");

        public ScenarioImporter() { }

        /// <summary>
        /// Rewinds the stream so reading starts at its first byte, which needs a seekable stream.
        /// Disposing the StreamReader also closes the stream passed in. Unlike the path overload,
        /// unexpected exceptions are not wrapped here.
        /// </summary>
        public void Import(Stream scenarioStream, DBInfo dbInfo, string description)
        {
            scenarioStream.Flush();
            scenarioStream.Position = 0;
            using (StreamReader srScenario = new StreamReader(scenarioStream, Encoding.GetEncoding("iso-8859-1")))
            {
                import(srScenario, dbInfo, description);
            }
        }

        /// <summary>
        /// The two Heureka exception kinds pass through as they are. Anything else, such as a
        /// missing file, becomes a HeurekaIOErrorException.
        /// </summary>
        public void Import(string filePath, DBInfo dbInfo, string description)
        {
            try
            {
                using (StreamReader srScenario = new StreamReader(filePath, Encoding.GetEncoding("iso-8859-1")))
                {
                    import(srScenario, dbInfo, description);
                }

            }
            catch (HeurekaIOErrorException)
            {
                throw;
            }
            catch (HeurekaModelErrorException)
            {
                throw;
            }
            catch (Exception e)
            {
                throw new HeurekaIOErrorException("Unhandled import error occured. See inner exception for more details", e) { HelpLink = HelpLink };
            }
        }

        private void import(StreamReader srScenario, DBInfo dbInfo, string description)
        {
            // State is reset first so that values from an earlier import on the same instance do
            // not carry into this one.
            _dbInfo = dbInfo;
            _importTimeStamp = DateTime.Now;
            _userName = System.Environment.UserName; ;
            _version = 0;
            IDbTransaction trans = null;

            using (DBBase db = DBFactory.GetDB(_dbInfo))
            {
                try
                {
                    db.Open();
                    // All three adapters are built on this transaction, so the rows are either all
                    // committed or all rolled back.
                    trans = db.BeginTransaction(IsolationLevel.ReadCommitted);

                    ScenarioDataSet dsTarget = new ScenarioDataSet();


                    DbDataAdapter hubAdapter;
                    DbDataAdapter cellAdapter;
                    DbDataAdapter effectAdapter;


                    // The condition 1 = 0 matches no row, so these queries read nothing from the
                    // database. They serve to give adapters whose Update later inserts the rows
                    // added below.
                    hubAdapter = db.BuildDbAdapter(trans, "SELECT * FROM SCENARIO WHERE 1 = 0");
                    hubAdapter.Fill(dsTarget);

                    cellAdapter = db.BuildDbAdapter(trans, "SELECT * FROM SCENARIOCELL WHERE 1 = 0");
                    cellAdapter.Fill(dsTarget);

                    effectAdapter = db.BuildDbAdapter(trans, "SELECT * FROM SCENARIOBIOMASSEFFECT WHERE 1 = 0");
                    effectAdapter.Fill(dsTarget);

                    Guid newGuid = insertScenario(dsTarget, description);

                    fillDataSet(dsTarget, srScenario, newGuid);

                    // Version is set only after all rows are parsed, because each biomass effect
                    // row overwrites _version. The last row of the file therefore decides it. With
                    // no data rows, _version stays 0.
                    var scenarioRow = ((ScenarioDataSet.ScenarioRow[])dsTarget.Scenario.Select(String.Format("ScenarioGuid = '{0}'", newGuid)))[0];
                    scenarioRow.Version = _version;

                    // Order matters: the scenario goes before its cells, and cells go before
                    // biomass effects, since each child row holds its parent's guid.
                    hubAdapter.Update(dsTarget);
                    cellAdapter.Update(dsTarget);
                    effectAdapter.Update(dsTarget);

                    trans.Commit();
                    db.Close();
                }
                catch
                {
                    // Undoes whatever the updates wrote before the failure, then rethrows the
                    // original exception unchanged.
                    if (trans != null)
                    {
                        trans.Rollback();
                    }
                    throw;
                }
            }
        }

        /// <summary>
        /// Consecutive rows with the same cell id share one cell row, and every row adds one
        /// biomass effect row under the current cell. A cell id that returns after a different id
        /// starts a new cell. For example, ids 5, 5, 7, 5 give three cells and four effect rows.
        /// </summary>
        private void fillDataSet(ScenarioDataSet dsTarget, StreamReader srScenario, Guid scenarioGuid)
        {
            int prevCellNo = int.MinValue;  // int.MinValue is used to insert the first cell

            ScenarioReader reader = new ScenarioReader();
            var rowDataFromFile = reader.GetData(srScenario);


            // Counts rows returned by the reader, so when a header line was dropped it is one less
            // than the line number in the file.
            int lineNo = 0;
            string[] rowData;

            try
            {
                Guid newGuid = Guid.NewGuid();

                foreach (string[] row in rowDataFromFile)
                {
                    lineNo++;
                    rowData = row;

                    Int32 cellNo;
                    if (!Int32.TryParse(rowData[(int)ScenarioImportFileField.CellId], out cellNo))
                    {
                        throw new HeurekaIOErrorException(String.Format(MultiLang.ml.ml_string(17,"Error at line {0}, cell id must be an integer number (got {1})"), lineNo, rowData[(int)ScenarioImportFileField.CellId])) { HelpLink = HelpLink };
                    }

                    if (prevCellNo != cellNo)  // new cell
                    {
                        prevCellNo = cellNo;
                        newGuid = insertScenarioCell(dsTarget, rowData, scenarioGuid, lineNo);
                    }

                    insertScenarioBiomassEffect(dsTarget, rowData, newGuid, lineNo);
                }
            }

            catch (HeurekaIOErrorException)
            {
                throw;
            }
            catch (HeurekaModelErrorException)
            {
                throw;
            }
            catch (Exception e)
            {
                // Only unexpected errors are wrapped here with the row count. Parse errors already
                // carry their own line number.
                throw new HeurekaModelErrorException(String.Format("Error at line {0}, see inner exception for more details.", lineNo), e) { HelpLink = HelpLink };
            }
        }


        /// <summary>
        /// Returns the new guid so that cell rows can point to it. Version is filled in later by
        /// import, once every row is parsed.
        /// </summary>
        private Guid insertScenario(ScenarioDataSet dsTarget, string description)
        {
            var row = dsTarget.Scenario.NewScenarioRow();
            Guid guid = Guid.NewGuid();

            row.ScenarioGuid = guid;
            row.Description = description;
            row.CreatedDate = _importTimeStamp;
            row.CreatedBy = _userName;

            dsTarget.Scenario.Rows.Add(row);
            return guid;
        }

        /// <summary>
        /// Returns the cell's guid for the biomass effect rows. North, east and ts change factor
        /// are each run through InputHelper.ReplaceDecimalSeparator and parsed as doubles. The
        /// first value that fails throws with the line number and the raw text, and no cell row is
        /// added.
        /// </summary>
        private Guid insertScenarioCell(ScenarioDataSet dsTarget, string[] rowData, Guid scenarioGuid, int lineNo)
        {
            var row = dsTarget.ScenarioCell.NewScenarioCellRow();
            Guid guid = Guid.NewGuid();

            row.ScenarioCellGuid = guid;
            row.ScenarioGuid = scenarioGuid;

            Double num;

            if (!Double.TryParse(InputHelper.ReplaceDecimalSeparator(rowData[(int)ScenarioImportFileField.CoordinateNorth]), out num))
            {
                throw new HeurekaIOErrorException(String.Format("Error at line {0}, north coordinate for cell is missing or has an invalid format (got {1})", lineNo, rowData[(int)ScenarioImportFileField.CoordinateNorth])) { HelpLink = HelpLink };
            }

            row.North = num;


            if (!Double.TryParse(InputHelper.ReplaceDecimalSeparator(rowData[(int)ScenarioImportFileField.CoordinateEast]), out num))
            {
                throw new HeurekaIOErrorException(String.Format("Error at line {0}, east coordinate for cell is missing or has an invalid format (got {1})", lineNo, rowData[(int)ScenarioImportFileField.CoordinateEast])) { HelpLink = HelpLink };
            }

            row.East = num;

            if (!Double.TryParse(InputHelper.ReplaceDecimalSeparator(rowData[(int)ScenarioImportFileField.TSChangeFactor]), out num))
            {
                throw new HeurekaIOErrorException(String.Format("Error at line {0}, ts change factor is missing or has an invalid format (got {1})", lineNo, rowData[(int)ScenarioImportFileField.TSChangeFactor])) { HelpLink = HelpLink };
            }

            row.TSChangeFactor = num;

            dsTarget.ScenarioCell.Rows.Add(row);
            return guid;
        }

        /// <summary>
        /// Parses species and soil moisture as integers and a, b, c as doubles, failing on the
        /// first field that does not parse. Each call overwrites _version, so the last row decides
        /// the scenario's version.
        /// </summary>
        private void insertScenarioBiomassEffect(ScenarioDataSet dsTarget, string[] rowData, Guid cellGuid, int lineNo)
        {
            var row = dsTarget.ScenarioBiomassEffect.NewScenarioBiomassEffectRow();
            Guid guid = Guid.NewGuid();

            row.ScenarioBiomassEffectGuid = guid;
            row.ScenarioCellGuid = cellGuid;
            
            Int32 num;
            
            if (!Int32.TryParse(rowData[(int)ScenarioImportFileField.Species], out num))
            {
                throw new HeurekaIOErrorException(String.Format("Error at line {0}, Species is missing or is not an integer (got {1})", lineNo, rowData[(int)ScenarioImportFileField.Species])) { HelpLink = HelpLink };
            }

            row.Species = num;

            if (!Int32.TryParse(rowData[(int)ScenarioImportFileField.SoilMoisture], out num))
            {
                throw new HeurekaIOErrorException(String.Format("Error at line {0}, Soil moisture is missing or is not an integer (got {1})", lineNo, rowData[(int)ScenarioImportFileField.SoilMoisture])) { HelpLink = HelpLink };
            }

            row.SoilMoisture = num;
            

            Double dble;

            if (!Double.TryParse(InputHelper.ReplaceDecimalSeparator(rowData[(int)ScenarioImportFileField.A]), out dble))
            {
                throw new HeurekaIOErrorException(String.Format("Error at line {0}, A is missing or has an invalid format (got {1})", lineNo, rowData[(int)ScenarioImportFileField.A])) { HelpLink = HelpLink };
            }

            row.a = dble;


            if (!Double.TryParse(InputHelper.ReplaceDecimalSeparator(rowData[(int)ScenarioImportFileField.B]), out dble))
            {
                throw new HeurekaIOErrorException(String.Format("Error at line {0}, B is missing or has an invalid format (got {1})", lineNo, rowData[(int)ScenarioImportFileField.B])) { HelpLink = HelpLink };
            }

            row.b = dble;

            if (!Double.TryParse(InputHelper.ReplaceDecimalSeparator(rowData[(int)ScenarioImportFileField.C]), out dble))
            {
                throw new HeurekaIOErrorException(String.Format("Error at line {0}, C is missing or has an invalid format (got {1})", lineNo, rowData[(int)ScenarioImportFileField.C])) { HelpLink = HelpLink };
            }

            row.c = dble;

            // Any row that gets this far counts as version 1. For a 9-field row, indices 0 to 8
            // cover CellId through C.
            _version = 1;

            // True only for 12 or more fields, since CCo2 is index 11. The three CO2 values are
            // then parsed too, and one that does not parse throws.
            if (rowData.Length > (int)ScenarioImportFileField.CCo2)
            {
                _version = 2;
                
                if ((rowData[(int)ScenarioImportFileField.ACo2] != null))
                {
                    if (!Double.TryParse(InputHelper.ReplaceDecimalSeparator(rowData[(int)ScenarioImportFileField.ACo2]), out dble))
                    {
                        throw new HeurekaIOErrorException(String.Format("Error at line {0}, ACO2 has an invalid format (got {1})", lineNo, rowData[(int)ScenarioImportFileField.ACo2])) { HelpLink = HelpLink };
                    }

                    row.aCo2 = dble;
                }

                if (rowData[(int)ScenarioImportFileField.BCo2] != null)
                {
                    if (!Double.TryParse(InputHelper.ReplaceDecimalSeparator(rowData[(int)ScenarioImportFileField.BCo2]), out dble))
                    {
                        throw new HeurekaIOErrorException(String.Format("Error at line {0}, BCo2 has an invalid format (got {1})", lineNo, rowData[(int)ScenarioImportFileField.BCo2])) { HelpLink = HelpLink };
                    }

                    row.bCo2 = dble;
                }

                if (rowData[(int)ScenarioImportFileField.CCo2] != null)
                {
                    if (!Double.TryParse(InputHelper.ReplaceDecimalSeparator(rowData[(int)ScenarioImportFileField.CCo2]), out dble))
                    {
                        throw new HeurekaIOErrorException(String.Format("Error at line {0}, CCo2 has an invalid format (got {1})", lineNo, rowData[(int)ScenarioImportFileField.CCo2])) { HelpLink = HelpLink };
                    }

                    row.cCo2 = dble;
                }

            }
            

            // The row is added only after every field has parsed, so a failing line leaves no
            // partial effect row.
            dsTarget.ScenarioBiomassEffect.Rows.Add(row);
        }
    }
}
