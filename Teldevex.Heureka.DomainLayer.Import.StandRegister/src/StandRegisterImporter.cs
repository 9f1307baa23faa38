/*
 * Imports a stand register, from a delimited text file or an XML file, into the forest database,
 * or into an in-memory forest dataset. Import hands the importer to a modal progress form. DoWork
 * runs ImportStand, which opens a transaction, inserts the register row, loads empty table schemas
 * into a dataset and calls fillDataSet. It then writes the rows by bulk copy or through adapters
 * and commits, rolling back on cancel or on any collected line error. fillDataSet reads the
 * source, pads every line to the fixed field layout and asks about inventory years and nature
 * conservation splits. It then inserts main stands first and queued layers and split stands after
 * them, and finally links set-aside stands to their parents. insertStandData validates and derives
 * each row; every user prompt goes through DisplayMessageBoxDelegate.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Data.SqlClient;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using DotSpatial.Projections;
using MultiLang;
using Teldevex.Heureka.DomainLayer.Import.StandRegister.Properties;
using Teldevex.Heureka.DomainLayer.Import.Xml;
using Teldevex.Heureka.BaseLayer;
using Teldevex.Heureka.BaseLayer.ComponentModel;
using Teldevex.Heureka.BaseLayer.DbHandling;
using Teldevex.Heureka.BaseLayer.ErrorHandling;
using Teldevex.Heureka.BaseLayer.Geometry2d;
using Teldevex.Heureka.BaseLayer.GIS;
using Teldevex.Heureka.BaseLayer.Utilities;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.DomainLayer.Forest.DB;
using Teldevex.Heureka.DomainLayer.GIS;
using Teldevex.Heureka.DomainLayer.ProductionModel;
using Teldevex.Heureka.DomainLayer.TreatmentModel;
using Teldevex.Heureka.DomainLayer.Import.StandRegister.UI;
using Teldevex.Heureka.BaseLayer.HeurekaForms;
using dsForest = Teldevex.Heureka.DomainLayer.Forest.DB.dsForest;
using StandObjectRow = Teldevex.Heureka.DomainLayer.Forest.DB.dsForest.StandObjectRow;
using DomainResources = Teldevex.Heureka.DomainLayer.Properties.Resources;
using ManagementClassType = Teldevex.Heureka.DomainLayer.CommonForestModels.ManagementClassType;

namespace Teldevex.Heureka.DomainLayer.Import.StandRegister
{
   /// <summary>
   /// Parses stand lines into StandObject rows of a dsForest and stores them in one transaction.
   /// Per-line problems are thrown as ApplicationException and collected in _errorSummary; errors
   /// that end the whole import propagate out of fillDataSet.
   /// </summary>
   internal class StandRegisterImporter : ImporterBase<StandRegisterImportFileFieldV3>,
      ILongRunningOperation, IBackgroundOperation
   {
      /// <summary>
      /// Separator used by StandObjectReader.GetStandData to split in-memory lines and the lines
      /// produced by the XML parser; the text-file path lets its reader find the separator from the
      /// file.
      /// </summary>
      private static char Delimiter = ';';
      /// <summary>
      /// Path of the source; a name ending in ".xml", in any case, selects the XML parser. It also
      /// labels the ErrorSummary and, cut to its last 255 characters, fills the register's Filename
      /// column.
      /// </summary>
      private readonly string _sourceFile;
      private readonly DBInfo _dbInfo;
      /// <summary>
      /// Written as the register's CreatedDate, formatted with the en-US culture.
      /// </summary>
      private readonly DateTime _importTimeStamp;
      private readonly string _userName;

      private string _standRegisterDescription;
      private string _standRegisterNote;
      private StandRegisterUsage _dataUsageType;

      /// <summary>
      /// Register id from the last ImportStand, or -1 when it was cancelled, had line errors or
      /// threw; Import returns this value.
      /// </summary>
      private int _lastStandId;
      private string[] _lastColumnAliases;
      private string[] _lastUserDefinedNotIncluded;
      /// <summary>
      /// Stays null until the first regeneration species code of 10 is met. The user's answer in
      /// SpeciesCodeDialog is then reused for every later line of this importer.
      /// </summary>
      private bool? _useSpeciesCode = null;
      /// <summary>
      /// Set when the user agrees to split nature conservation areas into their own stands; it
      /// turns on splitNcArea, the "_NC" layer copies and the register's NCUnitsCreated flag.
      /// </summary>
      private bool _createSeparateStandsForNC = false;

      /// <summary>
      /// True only from the internal constructor used by ImportToForestDataset; it keeps
      /// checkIfSeparateStandsForNc from asking, so no split happens.
      /// </summary>
      private bool _silent = false;
      /// <summary>
      /// Caches the first answer given for each warning key, so showWarning asks a question at most
      /// once per import.
      /// </summary>
      private Dictionary<string, DialogResult> _warnings;

      /// <summary>
      /// Collects "level: message" texts raised by the XML parser during one parse; fillDataSet
      /// shows them or writes them to a log before going on.
      /// </summary>
      private IList<string> _xmlParserMessages;

      /// <summary>
      /// A line held back for the second pass of fillDataSet: additional layers, split nature
      /// conservation stands and their layer copies, inserted after the main stands exist.
      /// </summary>
      private struct LineData
      {
         /// <summary>
         /// Line counter from the first pass, reported with any error for this line.
         /// </summary>
         public int LineNo;
         /// <summary>
         /// Guid.Empty means InsertLine creates a new guid; the XML path carries the parser's own
         /// guid here.
         /// </summary>
         public Guid StandObjectGuid;
         public string[] LineStand;
         /// <summary>
         /// Marks the nature conservation part cut off by splitNcArea; InsertLine renames it to
         /// "&lt;StandId&gt;_NC" and records the original stand as its set-aside parent.
         /// </summary>
         public bool IsSplitNcArea;
         /// <summary>
         /// Overstorey or nature conservation layer: its area columns are blanked and it is stored
         /// as a child of the stand it belongs to.
         /// </summary>
         public bool IsAdditionalLayer;
         /// <summary>
         /// Passed to insertStandData as createdDuringImport, which lifts the productive-area rule
         /// and reads the IsNcUnitCreatedDuringImport column.
         /// </summary>
         public bool RowCreatedDuringImport;

         public LineData(int no, Guid soGuid, string[] lineStand, bool splitNcArea, bool additionalLayer, bool rowCreatedDuringImport)
         {
            LineNo = no;
            StandObjectGuid = soGuid;
            LineStand = lineStand;
            IsSplitNcArea = splitNcArea;
            IsAdditionalLayer = additionalLayer;
            RowCreatedDuringImport = rowCreatedDuringImport;
         }
      }

      #region static method

      /// <summary>
      /// Builds a dsForest in memory with a register row of id 1 and no database. Each line gets
      /// Guid.Empty, so every stand gets a new guid, and no header line is removed. The no-op
      /// handlers are attached because fillDataSet raises StatusChanged without a null check. With
      /// no DisplayMessageBoxDelegate every prompt returns None: inventory-year conflicts are kept
      /// as given, and the silent flag means no nature conservation split.
      /// </summary>
      internal static dsForest ImportToForestDataset(List<string> sourceData, string standRegisterDescription,
         string username, StandRegisterUsage dataUsageType)
      {
         var dsForest = new dsForest();

         var row = dsForest.StandRegister.NewStandRegisterRow();
         row.Description = standRegisterDescription;
         row.CreatedBy = username;
         row.CreatedDate = DateTime.Now;
         row.StandRegisterId = 1;
         row.DataUsage = (int) dataUsageType;
         dsForest.StandRegister.Rows.Add(row);

         var stringWithTuples =
            sourceData.Select(line => new Tuple<Guid, string[]>(Guid.Empty, StandObjectReader.GetStandData(line, Delimiter))).ToList();
         var importer = new StandRegisterImporter();
         importer.ProgressChanged += fixtureProgressChanged;
         importer.StatusChanged += fixtureStatusChanged;
         importer.fillDataSet(dsForest, stringWithTuples, 1, dataUsageType);
         
         return dsForest;
      }

      #endregion static method

      /// <summary>
      /// Constructor for database imports; only this one creates _warnings, so showWarning is
      /// usable only on importers built here.
      /// </summary>
      public StandRegisterImporter(string sourceFile, DBInfo dbInfo, DateTime importTimeStamp,
         string userName)
         : base()
      {
         _sourceFile = sourceFile;
         _dbInfo = dbInfo;
         _importTimeStamp = importTimeStamp;
         _userName = userName;
         _warnings = new Dictionary<string, DialogResult>();
      }

      /// <summary>
      /// Constructor for ImportToForestDataset: no file, database or user, and the NC split
      /// question is never asked.
      /// </summary>
      internal StandRegisterImporter() : base()
      {
         _silent = true;
      }

      /// <summary>
      /// Stores the register settings for DoWork and shows the progress form modally with this
      /// importer as its operation. An error from the form is rethrown, and so is an exception that
      /// DoWork recorded along with -1. Cancel sets Cancelled and gives -1; otherwise the register
      /// id from ImportStand is returned.
      /// </summary>
      public int Import(string standRegisterDescription, string standRegisterNote,
         StandRegisterUsage dataUsageType)
      {
         _standRegisterDescription = standRegisterDescription;
         _standRegisterNote = standRegisterNote;
         _dataUsageType = dataUsageType;

         ProgressForm progressForm = new ProgressForm(this);
         DialogResult result = progressForm.ShowDialog();

         // DoWork catches everything, so an exception is seen here only through LastException and
         // _lastStandId being -1.
         if (progressForm.Error != null || (LastException != null && _lastStandId == -1))
         {
            throw progressForm.Error ?? LastException;
         }

         if (result == DialogResult.Cancel)
         {
            Cancelled = true;
            _lastStandId = -1;
         }
         if (result == DialogResult.Abort)
         {
            throw progressForm.Error;
         }
         return _lastStandId;

      }

      /// <summary>
      /// Cleared at the start of ImportStand and set by fillDataSet when the user declines a
      /// prompt, the reader gives no data or a progress handler cancels; ImportStand then rolls
      /// back.
      /// </summary>
      public bool Cancelled { get; set; }


      /// <summary>
      /// Does the whole import in one ReadCommitted transaction: register row first, then the
      /// dataset filled by fillDataSet, then aliases, the NC flag and stand, layer and shape rows.
      /// Returns the new register id. Cancel or any line error in _errorSummary rolls everything
      /// back and gives -1; an exception rolls back and is rethrown.
      /// </summary>
      internal int ImportStand(string standRegisterDescription, string standRegisterNote,
         StandRegisterUsage dataUsageType)
      {
         Cancelled = false;
         IDbTransaction tx = null;

         using (DBBase db = DBFactory.GetDB(_dbInfo))
         {
            try
            {
               db.Open();
               tx = db.BeginTransaction(IsolationLevel.ReadCommitted);

               // Keeps the end of a long path, where the file name is; a 300-character path keeps
               // its last 255 characters.
               string sourceFileName = _sourceFile.Length > 255
                  ? _sourceFile.Substring(_sourceFile.Length - 255)
                  : _sourceFile;

               var dsForest = new dsForest();

               // SQL Server returns the new id in the same batch; the other engines give it through GetIdentity.
               var conn = db.Connection as SqlConnection;

               //Insert the standregister row into the database
               string sql = string.Format("INSERT INTO STANDREGISTER (Description, DataUsage, " +
                                          "Note, CreatedDate, CreatedBy, Filename) VALUES (@p0, @p1, @p2, @p3, @p4, @p5) " +
                                          (conn != null ? "SELECT @@identity" : "")
               );
               var cmd = db.BuildCommand(sql, "@p0", "@p1", "@p2", "@p3", "@p4", "@p5");

               //format the time stamp with a fixed culture to avoid problems with date formatting in different locales

               db.SetParams(cmd, standRegisterDescription, (int) dataUsageType, standRegisterNote,
                  _importTimeStamp.ToString(CultureInfo.CreateSpecificCulture("en-US")), _userName, sourceFileName);
               // The command must join the open transaction, or the provider refuses to run it on
               // a connection that has one.
               cmd.Transaction = tx;

               int id;
               // ExecuteScalar reads the id that the appended "SELECT @@identity" returns; other
               // engines insert first and then ask GetIdentity.
               if (conn != null)
               {
                  id = Convert.ToInt32(cmd.ExecuteScalar());
               }
               else
               {
                  cmd.ExecuteNonQuery();
                  id = db.GetIdentity();
               }
               // Loads the new register row into the dataset so its table holds the row the stand
               // rows refer to; id is an integer, so formatting it into the SQL adds no quoting
               // issue.
               db.BuildDbAdapter(tx, string.Format("SELECT * FROM STANDREGISTER WHERE StandRegisterId = {0}", id))
                  .Fill(dsForest);

               //Insert StandObject rows
               var standObjectAdapter = db.BuildDbAdapter(tx, "SELECT * FROM STANDOBJECT WHERE 1 = 0");
                  //initialize db adapter with schema
               standObjectAdapter.UpdateBatchSize = 100;
               // ADO.NET sends inserts in batches only when rows are not refreshed after each
               // insert, so the row source is set to None for the batch size of 100 to apply.
               standObjectAdapter.InsertCommand.UpdatedRowSource = UpdateRowSource.None;
               // A WHERE clause that matches nothing makes Fill create the StandObject table with
               // the database schema but no rows, ready for fillDataSet.
               standObjectAdapter.Fill(dsForest);

               //insert standregistercolumnalias rows
               var standRegAliasAdapter =
                  db.BuildDbAdapter(tx, "SELECT * FROM STANDREGISTERCOLUMNALIAS WHERE 1 = 0");
                  //initialize db adapter with schema
               standRegAliasAdapter.Fill(dsForest);


               // Layer and shape tables get their schema the same way; the XML path fills them
               // with parser rows.
               var layerAdapter = db.BuildDbAdapter(tx, "SELECT * FROM STANDOBJECTLAYER WHERE 1 = 0");
               layerAdapter.Fill(dsForest);
               var shapeAdapter = db.BuildDbAdapter(tx, "SELECT * FROM STANDOBJECTSHAPE WHERE 1 = 0");
               shapeAdapter.Fill(dsForest);

               // Everything parsed lands in the dataset in memory; nothing has reached the stand
               // tables yet, so a rollback only has the register row to undo.
               fillDataSet(dsForest, _sourceFile, id, dataUsageType);


               // A cancel during parsing also discards the register row inserted above.
               if (Cancelled)
               {
                  if (tx != null)
                  {
                     tx.Rollback();
                  }
                  return -1;
               }
               //revert if there were errors
               if (_errorSummary != null && _errorSummary.HasErrors)
               {
                  if (tx != null)
                  {
                     tx.Rollback();
                  }
                  return -1;

               }

               // The event is raised without a null check, so a StatusChanged subscriber is
               // required.
               StatusChanged(this, new StatusEventArgs(LocalizedStrings.ml_string(125, "Updating database")));
               // Aliases go through the adapter. Stand rows, layers and shapes go through
               // SqlBulkCopy (on SQL Server) in the same transaction.
               standRegAliasAdapter.Update(dsForest);

               #region create nc units

               // The register is flagged only when the user chose separate stands for nature
               // conservation areas, whether or not any line was actually split.
               if (_createSeparateStandsForNC)
               {
                  string sqlSetStandRegFlag = string.Format(
                     "UPDATE STANDREGISTER SET NCUnitsCreated = 1 WHERE StandRegisterId = {0}", id);
                  db.BuildCommand(tx, sqlSetStandRegFlag).ExecuteNonQuery();
               }

               #endregion create nc units

               #region sql bulk copy

               // The bulk copies share the transaction, so a failure in any of them also undoes
               // the register row. SqlBulkCopy is SQL Server's; the other engines take the rows
               // through the adapters.
               if (conn == null)
               {
                  // Engines without SqlBulkCopy take the rows through the schema-filled adapters,
                  // stands before layers and shapes.
                  adapterCommit(standObjectAdapter, dsForest.StandObject);
                  adapterCommit(layerAdapter, dsForest.StandObjectLayer);
                  adapterCommit(shapeAdapter, dsForest.StandObjectShape);
               }
               else
               {
                  // Same order by bulk copy on SQL Server; each copy joins the transaction, so the
                  // commit below makes all of them durable together.
                  bulkCommit(conn, tx, dsForest.StandObject);
                  bulkCommit(conn, tx, dsForest.StandObjectLayer);
                  bulkCommit(conn, tx, dsForest.StandObjectShape);
               }

               #endregion sql bulk copy

               tx.Commit();

               return id;
            }
            catch (Exception)
            {
               // Rolls back whatever reached the database, including the register row, then
               // rethrows with the original stack so DoWork can record it.
               if (tx != null)
               {
                  tx.Rollback();
               }

               throw;
            }
            finally
            {
               db.Close();
            }
         }
      }

      /// <summary>
      /// Writes the table's rows through the adapter. As SqlBulkCopy gives a null the column's default,
      /// a null in a column that takes none gets its type's default, as the forest model writes an unset member.
      /// </summary>
      private static void adapterCommit(System.Data.Common.DbDataAdapter adapter, DataTable table)
      {
         // Reads the destination schema to learn which columns allow nulls, since the dataset
         // table may not carry that information.
         var schema = new DataTable();
         adapter.FillSchema(schema, SchemaType.Source);
         foreach (DataColumn column in table.Columns.Cast<DataColumn>().Where(c => schema.Columns.Contains(c.ColumnName) && !schema.Columns[c.ColumnName].AllowDBNull))
         {
            foreach (DataRow row in table.Rows.Cast<DataRow>().Where(r => r.IsNull(column)))
            {
               // Activator.CreateInstance on a value type gives its zero value, so a null int
               // becomes 0 and a null bool becomes false.
               row[column] = Activator.CreateInstance(column.DataType);
            }
         }
         adapter.Update(table);
      }

      /// <summary>
      /// Writes every row of the table to the SQL Server table of the same name inside the given
      /// transaction. KeepIdentity keeps identity values from the dataset, CheckConstraints makes
      /// the server check constraints and TableLock locks the table during the copy. Every dataset
      /// column is mapped by name, so each must exist in the destination; batches are 10000 rows
      /// with a 3600-second timeout.
      /// </summary>
      private static void bulkCommit(SqlConnection conn, IDbTransaction tx, DataTable table)
      {
         using (SqlBulkCopy sqlBulk =
            new SqlBulkCopy(conn, SqlBulkCopyOptions.KeepIdentity | SqlBulkCopyOptions.CheckConstraints | SqlBulkCopyOptions.TableLock, (SqlTransaction) tx))
         {
            sqlBulk.BatchSize = 10000;
            sqlBulk.BulkCopyTimeout = 3600;
            foreach (DataColumn col in table.Columns)
               sqlBulk.ColumnMappings.Add(col.ColumnName, col.ColumnName);

            sqlBulk.DestinationTableName = table.TableName;
            sqlBulk.WriteToServer(table);
         }
      }

      /// <summary>
      /// Reads the source into lines of strings and column information, then hands them to the list
      /// overload. XML goes through StandRegisterXMLParser, which also produces layer and shape
      /// rows; text goes through StandObjectReader with column mapping. Column aliases are written
      /// to the dataset before any stand row, and aliases and excluded user columns are kept for
      /// the public properties.
      /// </summary>
      private void fillDataSet(dsForest dsTarget, string sourceFile, int standRegisterId,
         StandRegisterUsage dataUsageType)
      {
         bool xmlInput = sourceFile.ToLower().EndsWith(".xml");
         List<Tuple<Guid, string[]>> stringDataWithIds;

         ColumnInfo ci;
         IList<dsForest.StandObjectLayerRow> layerRows = null;
         IList<dsForest.StandObjectShapeRow> shapeRows = null;
         if (xmlInput)
         {
            _xmlParserMessages = new List<string>();
            // The parser writes into dsTarget and reports problems through OnImporterError, which
            // fills _xmlParserMessages during CreateImportFormat.
            var parser = new StandRegisterXMLParser(dsTarget, _dbInfo);
            parser.OnImporterError += XmlParserOnOnImporterError;
            List<Tuple<Guid, string>> stringData =
               parser.CreateImportFormat(sourceFile, out layerRows, out shapeRows);

            if (_xmlParserMessages.Any())
            {
               DialogResult result;

               // Up to five messages are shown in the box with a Yes/No choice defaulting to No.
               if (_xmlParserMessages.Count <= 5)
               {
                  result = messageBoxShow("XML file was parsed with the following messages:\r\n\r\n" +
                                          string.Join("\r\n", _xmlParserMessages) +
                                          "\r\n\r\nProceed with import?", "Xml Parser",
                     MessageBoxButtons.YesNo, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button2);
               }
               else
               {
                  // More messages go to Heureka\xmlimport.log under the user's documents folder,
                  // overwriting any earlier log.
                  string path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal),
                     "Heureka", "xmlimport.log");
                  using (var sw = new StreamWriter(path))
                  {
                     foreach (var msg in _xmlParserMessages)
                     {
                        sw.WriteLine(msg);
                     }
                  }

                  // If any message came from an Error level, the box offers only OK; OK is not
                  // Yes, so the import is cancelled. For example, seven messages with one error
                  // write the log, show OK and set Cancelled.
                  var errorFound = _xmlParserMessages.Any(m => m.Contains("Error:"));

                  result = messageBoxShow($"XML file was parsed with {_xmlParserMessages.Count} messages.\r\n" +
                                          "View these messages by opening the log file at location:\r\n" + path +
                                          (errorFound ? string.Empty : "\r\n\r\nProceed with import?"), "Xml Parser",
                     errorFound ? MessageBoxButtons.OK : MessageBoxButtons.YesNo, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button2);
               }

               // Anything but Yes cancels, including None when no DisplayMessageBoxDelegate is
               // set.
               if (result != DialogResult.Yes)
               {
                  Cancelled = true;
                  return;
               }
            }

            // XML lines carry no aliases or mappings, so expandStringDataColumns pads them with
            // simpleExpand instead of remapping columns.
            string[] fakeColumnAliases = new string[0];
            // skip column headers
            stringData.RemoveAt(0);
            // Keeps the parser's guid for each line so the stand rows match the layer and shape
            // rows the parser built.
            stringDataWithIds =
               stringData.Select(i => new Tuple<Guid, string[]>(i.Item1, StandObjectReader.GetStandData(i.Item2, Delimiter)))
                  .ToList();
            ci = new ColumnInfo(null, fakeColumnAliases.ToArray(), null, null);
         }
         else
         {
            List<string[]> stringData = null;
            ci = null;
            // The reader is built with the separator found in the file; GetData returns the lines
            // and, through ci, the column mapping, aliases and excluded user columns.
            var reader = new StandObjectReader(CommonCharHelper.GetCommonChar(sourceFile));
            stringData = reader.GetData(sourceFile, out ci, true);
            stringDataWithIds = stringData?.Select(s => new Tuple<Guid, string[]>(Guid.Empty, s)).ToList();
            // A null result from the reader is treated as a user cancel.
            if (stringDataWithIds == null)
            {
               Cancelled = true;
               return;
            }
         }

         // An empty result only shows a message; Cancelled is not set here, so ImportStand goes on
         // with a register that has no stands.
         if (!stringDataWithIds.Any())
         {
            messageBoxShow(Resources.No_valid_data_found,
               Resources.StandRegisterImporter_ImportCancelled, MessageBoxButtons.OK, MessageBoxIcon.None);
            return;
         }

         StandRegisterColumnAliasImporter.FillDataSet(dsTarget, ci?.ColumnAliases, standRegisterId);
        
         fillDataSet(dsTarget, stringDataWithIds, standRegisterId, dataUsageType, ci,
            layerRows, shapeRows);

         _lastColumnAliases = ci?.ColumnAliases;
         _lastUserDefinedNotIncluded = ci?.UserDefinedColumnsNotIncluded.ToArray();
      }

      /// <summary>
      /// Prefixes each message with its error level, so the later check for "Error:" depends on
      /// that level's text.
      /// </summary>
      private void XmlParserOnOnImporterError(object sender, XmlImportErrorEventArgs xmlImportErrorEventArgs)
      {
         _xmlParserMessages.Add(xmlImportErrorEventArgs.ErrorLevel + ": " + xmlImportErrorEventArgs.Message);
      }


      /// <summary>
      /// Builds StandObject rows in two passes. The first pass inserts each main stand at once, and
      /// can split off its nature conservation area and queue overstorey and NC layers. The second
      /// pass inserts split NC stands, then queued layers, then layer copies for the NC stands.
      /// Each phase stops the import if errors were collected. Afterwards XML layer and shape rows
      /// are added and set-aside references are turned into parent guids.
      /// </summary>
      private void fillDataSet(dsForest dsTarget, List<Tuple<Guid, string[]>> stringData, int standRegisterId,
         StandRegisterUsage dataUsageType, ColumnInfo columnInfo = null, IList<dsForest.StandObjectLayerRow> layerRows = null,
         IList<dsForest.StandObjectShapeRow> shapeRows = null)
      {
         // to handle error messages and reset to old state if an exception occur while inserting here into db
         // since this level does not have access to a db transaction
         _errorSummary = new ErrorSummary(_sourceFile, 1);

         int linecount = 0;

         // Area levels and stand id of the last main line read, used to build its uniqueness
         // filter.
         string lastAreaLevel3 = string.Empty;
         string lastAreaLevel2 = string.Empty;
         string lastStandId = string.Empty;

         StatusChanged(this, new StatusEventArgs(LocalizedStrings.ml_string(126, "Reading stand object data"), stringData.Count));
         // One CancelEventArgs is shared by every progress event, so a handler that sets Cancel
         // stops the loop after the current line.
         CancelEventArgs e = new CancelEventArgs();


         // Maps a stand's guid to the StandId of the stand it is set aside within, from column 108
         // or from a split; resolved to a guid after all rows exist.
         Dictionary<Guid, string> standObjectWithinStandId = new Dictionary<Guid, string>();
         var splitNcLines = new List<LineData>();
         var rowData = new List<LineData>();
         var splitOverstoreyLines = new List<LineData>();
         var lanskodManager = new CoordinateConverter(_dbInfo);

         // Each item holds the guid, the raw columns and the columns laid out by field number;
         // everything below reads and edits the laid-out array.
         var expandedData = expandStringDataColumns(stringData, columnInfo);
         string[] parentLine = null;

         // None, which is returned when there is no prompt or no conflict, lets the import go on;
         // only No or Cancel stops it.
         var resultInvyear = checkInventoryYearInconsistencies(expandedData);
         if (resultInvyear != null && (resultInvyear == DialogResult.Cancel || resultInvyear == DialogResult.No))
         {
            Cancelled = true;
            return;
         }
         // Yes turns on splitting and asks whether split-off stands should get management class
         // NO; No imports NC areas as given.
         DialogResult resultNcAreas = checkIfSeparateStandsForNc(expandedData);
         bool changeToNoClass = false;
         if (resultNcAreas == DialogResult.Cancel)
         {
            Cancelled = true;
            return;
         }
         if (resultNcAreas == DialogResult.Yes)
         {
            _createSeparateStandsForNC = true;
            var msg = DomainResources.SplitArea_ManagementClassMessage;
            var title = DomainResources.SplitArea_ManagementClassTitle;
            changeToNoClass = messageBoxShow(msg, title, MessageBoxButtons.YesNo,
                  MessageBoxIcon.Question) == DialogResult.Yes;
         }

         // When the XML parser gave layer rows, species columns are skipped in insertStandData, as
         // the layers carry the species data.
         bool useLayerRows = layerRows != null && layerRows.Any();

         foreach (var item in expandedData)
         {
            string[] l = item.Item3;

            //now, start parsing the STAND import file
            if (parentLine != null && l[0] == parentLine[0] && l[1] == parentLine[1] && l[2] == parentLine[2])
            {
               // repeated lines for the same stand are treated as overstorey layers
               if (string.IsNullOrWhiteSpace(l[7]) || l[7].Trim() == "1")
               {
                  l[7] = ((int)TreeLayerTypeCode.OverstoreyLayer).ToString();
               }
            }
            var dataUsageColumns = l[58];
            // Column 58 is the data usage flag. When it is not "0" or "1", a text import infers it
            // from which mapped columns hold values: any non-empty field numbered 63 or less gives
            // "0", only higher fields give "1", and no values leave it unchanged.
            if (string.IsNullOrEmpty(dataUsageColumns) || (dataUsageColumns != "0" && dataUsageColumns != "1"))
            {
               //Check the input file if it matches column setting for tree data when there is no info of data usage in file
               if (columnInfo != null)
               {
                  if (columnInfo.DGColumns != null && columnInfo.ColumnMappings != null)
                  {
                     bool notEmptyTreeColums = false;
                     bool notEmptyDgColums = false;
                     foreach (StandRegisterImportFileFieldV2 dgField in columnInfo.DGColumns.Keys)
                     {
                        // Reads the raw line through the mapping index, since the laid-out array
                        // may not hold these fields at the same positions.
                        if (!string.IsNullOrWhiteSpace(item.Item2[columnInfo.DGColumns[dgField]]))
                        {
                           if ((int)dgField <= 63)
                           {
                              notEmptyTreeColums = true;
                           }
                           else
                           {
                              notEmptyDgColums = true;

                           }
                        }
                     }
                     if (notEmptyDgColums && !notEmptyTreeColums)
                     {
                        l[58] = 1.ToString();
                     }
                     else if (notEmptyTreeColums)
                     {
                        l[58] = 0.ToString();
                     }
                  }
               }
            }
            linecount++;

            Guid parentId = Guid.Empty;
            // XML lines keep the parser's guid; text lines get a new one, used for the set-aside
            // map and the row.
            var thisId = item.Item1 == Guid.Empty ? Guid.NewGuid() : item.Item1;

            var landUse = l[7].Trim();
            //overstorey and nature conservation layers are added after the main layers
            bool ignoreRow = landUse == ((int) TreeLayerTypeCode.OverstoreyLayer).ToString() ||
                             landUse == ((int) TreeLayerTypeCode.NatureConservation).ToString();

            // Layers are queued with the original guid and inserted only after every main stand
            // exists, as InsertLine needs their parent rows.
            if (ignoreRow)
            {
               rowData.Add(new LineData(linecount, item.Item1, l, false, true, false));
            }
            else
            {
               // An impediment larger than the total area, for example total 10 and impediment 12,
               // throws outside the try below, so it ends the import and ImportStand rolls back.
               if (l[3].Trim().Length > 0)
               {
                  double totalArea = 0;
                  CommonFunctions.AssignDoubleValue(l[3].Trim(), x => totalArea = x);
                  double impediment = 0;
                  CommonFunctions.AssignDoubleValue(l[5].Trim(), x => impediment = x);
                  if (impediment > totalArea)
                  {
                     throw new ApplicationException(
                        $"StandId {l[2].Trim()} has higher impediment area than total area");
                  }
               }

               // splitNcArea edits l in place before insertStandData stores it: productive and
               // total area are reduced and the NC area is zeroed. The NC part is queued as its
               // own line, a stand with a new guid. An exception from the split is not caught here,
               // so it ends the whole import.
               if (_createSeparateStandsForNC && (splitNcArea(l, changeToNoClass, out string[] newLine)))
               {
                  splitNcLines.Add(new LineData(linecount, Guid.Empty, newLine, true, false, true));
               }

               lastStandId = l[2].Trim();
               lastAreaLevel2 = l[0].Trim();
               lastAreaLevel3 = l[1].Trim();
               // Empty area levels must match null columns in the filter; values are quoted with
               // doubled single quotes for DataTable.Select.
               string area2Constraint = lastAreaLevel2.Length == 0
                  ? "IS NULL"
                  : string.Format(" = '{0}'", escapeFilterValue(lastAreaLevel2));
               string area3Constraint = lastAreaLevel3.Length == 0
                  ? "IS NULL"
                  : string.Format(" = '{0}'", escapeFilterValue(lastAreaLevel3));

               string filter = string.Format("StandId = '{0}' AND AreaLevel2 {1} AND AreaLevel3 {2}",
                  escapeFilterValue(lastStandId), area2Constraint, area3Constraint);
               // A second main stand with the same id in the same area pair ends the whole import,
               // as this check is outside the per-line try.
               if (dsTarget.StandObject.Select(filter).Length > 0)
               {
                  throw new ApplicationException(string.Format(
                     LocalizedStrings.ml_string(128, "StandId {0} is not unique within area {1}/{2}."), lastStandId,
                     lastAreaLevel2, lastAreaLevel3));
               }

               // Column 108, when present, names the stand this one lies within; it is linked to a
               // guid once all rows exist.
               if (l.Length > 108)
               {
                  string refId = l[108].Trim();
                  if (!string.IsNullOrWhiteSpace(refId))
                  {
                     standObjectWithinStandId[thisId] = refId;
                  }
               }

               // Line errors are recorded with the line number and the loop goes on, so one pass
               // reports every bad main line; a cancel exception ends the import.
               try
               {
                  insertStandData(dsTarget, l, standRegisterId, thisId, parentId,
                     dataUsageType, lanskodManager, useLayerRows, false, linecount);
               }
               catch (HeurekaCancelException)
               {
                  Cancelled = true;
                  return;
               }
               catch (Exception ex)
               {
                  _errorSummary.ReportError(ex.Message, linecount);
               }

               ProgressChanged?.Invoke(this, e);
               if (e.Cancel)
               {
                  Cancelled = true;
                  return;
               }

               // Only main lines become the reference for detecting repeated lines, so a run of
               // repeats is compared with its main stand.
               parentLine = l;
            }
         }
         // Queued layers need their main stands, so any first-pass error stops here and
         // ImportStand rolls back.
         if (_errorSummary.HasErrors)
         {
            return;
         }

         // Layer bit flags per "area2-area3-stand" key, 1 for main, 2 for overstorey and 4 for
         // nature conservation, filled only by InsertLine to refuse a second layer of the same
         // kind.
         var standIdLayers = new Dictionary<string, int>();
         
         // Split NC stands come first so the "_NC" stands exist before the layer copies made for
         // them are inserted.
         foreach (LineData lineData in splitNcLines)
         {
            InsertLine(lineData);
         }
         if (_errorSummary.HasErrors)
         {
            return;
         }

         foreach (LineData lineData in rowData)
         {
            InsertLine(lineData);
         }
         if (_errorSummary.HasErrors)
         {
            return;
         }

         //we have created new stands from nc area flag. Now insert the overstorey layers if there exist any
         splitNcLines.Clear();
         foreach (LineData lineData in splitOverstoreyLines)
         {
            InsertLine(lineData);
         }

         if (_errorSummary.HasErrors)
         {
            return;
         }

         // XML layer and shape rows are added only after every stand row, which they reference, is
         // in the dataset.
         if (useLayerRows)
         {
            foreach (var layerRow in layerRows)
            {
               dsTarget.StandObjectLayer.Rows.Add(layerRow);
            }

            if (shapeRows != null)
            {
               foreach (var shapeRow in shapeRows)
               {
                  dsTarget.StandObjectShape.Rows.Add(shapeRow);
               }
            }
         }

         // Turns every recorded set-aside stand id into the guid of that stand in the same area
         // levels. A split NC stand "12_NC" is recorded under "12", so it gets the guid of stand
         // 12. A missing target ends the import.
         foreach (StandObjectRow row in dsTarget.StandObject.Rows)
         {
            string setAsideHeureka;
            if (standObjectWithinStandId.TryGetValue(row.StandObjectGuid, out setAsideHeureka))
            {
               string area2Constraint = row.IsAreaLevel2Null() || string.IsNullOrWhiteSpace(row.AreaLevel2)
                  ? "IS NULL"
                  : string.Format(" = '{0}'", escapeFilterValue(row.AreaLevel2));
               string area3Constraint = row.IsAreaLevel3Null() || string.IsNullOrWhiteSpace(row.AreaLevel3)
                  ? "IS NULL"
                  : string.Format(" = '{0}'", escapeFilterValue(row.AreaLevel3));

               string filter = string.Format("StandId = '{0}' AND AreaLevel2 {1} AND AreaLevel3 {2}",
                  escapeFilterValue(setAsideHeureka), area2Constraint, area3Constraint);
               var parentStands = dsTarget.StandObject.Select(filter);
               if (parentStands.Length == 0)
               {
                  throw new ApplicationException(
                     $"No StandObject with StandId {setAsideHeureka} was found when parsing column SetAsideWithinStandId");
               }
               row.SetAsideWithinParentStandObjectGuid = new Guid(parentStands.First()["StandObjectGuid"].ToString());
            }
         }

         // Inserts one queued line. It uses the lists and layer flags of the enclosing method, so
         // it must run after the first pass. An ApplicationException is recorded against the
         // line's number; other exceptions leave the import.
         void InsertLine(LineData lineData)
         {
            Guid standObjectGuid = lineData.StandObjectGuid == Guid.Empty ? Guid.NewGuid() : lineData.StandObjectGuid;
            string[] lineStand = lineData.LineStand;
            // Built from the untrimmed id before any column is changed, so the name matches the
            // one the split stand receives.
            string ncStandId = lineStand[2] + "_NC";
            try
            {
               // Layers carry no area; the parent stand holds total, productive, impediment and NC
               // area.
               if (lineData.IsAdditionalLayer)
               {
                  lineStand[3] = string.Empty;
                  lineStand[4] = string.Empty;
                  lineStand[5] = string.Empty;
                  lineStand[6] = string.Empty;
               }

               // Looks for a split NC stand with the same key; the default LineData found when
               // none matches has a null LineStand.
               string parentIdIfNC = getLineStandId(lineStand) + "_NC";
               LineData ncParentLine = splitNcLines.FirstOrDefault(l => getLineStandId(l.LineStand) == parentIdIfNC);
               // An overstorey or nature conservation layer of a stand that was split is
               // duplicated onto the "_NC" stand, as a stand object with a new guid. The copy is
               // taken after columns 3–6 were blanked, so it carries no area either.
               if (lineData.IsAdditionalLayer && _createSeparateStandsForNC && ncParentLine.LineStand != null)
               {
                  string[] ncLine = copyStringArray(lineStand);
                  ncLine[2] = ncStandId;
                  splitOverstoreyLines.Add(new LineData(lineData.LineNo, Guid.Empty, ncLine, false, true, true));
               }

               int layerValue;
               // An empty, unparsable, zero or undefined layer code gives the main layer.
               int.TryParse(lineStand[7].Trim(), out layerValue);
               TreeLayerTypeCode layerType = TreeLayerTypeCode.MainLayerOrOneLayer;
               if (layerValue > 0 && Enum.IsDefined(typeof(TreeLayerTypeCode), layerValue))
               {
                  layerType = (TreeLayerTypeCode) layerValue;
               }

               string layerName;
               int layerFlag;
               switch (layerType)
               {
                  case TreeLayerTypeCode.OverstoreyLayer:
                     layerName = "overstorey";
                     layerFlag = 2;
                     break;
                  case TreeLayerTypeCode.NatureConservation:
                     layerName = "nature conservation";
                     layerFlag = 4;
                     break;
                  default:
                     layerName = "main";
                     layerFlag = 1;
                     break;
               }

               string standId = lineStand[2].Trim();
               string areaLevel2 = lineStand[0].Trim();
               string areaLevel3 = lineStand[1].Trim();
               // The split stand records the original id as its set-aside parent and is renamed to
               // "<id>_NC". standId keeps the original, so the lookup below only checks that the
               // original stand exists.
               if (lineData.IsSplitNcArea)
               {
                  standObjectWithinStandId[standObjectGuid] = lineStand[2];
                  lineStand[2] = ncStandId;
               }

               string lineStandId = getLineStandId(lineStand);
               // Flags combine per key: a first overstorey sets 2 and a nature conservation layer
               // then makes it 6, while a second overstorey finds bit 2 set and is refused.
               if (standIdLayers.ContainsKey(lineStandId))
               {
                  if ((standIdLayers[lineStandId] & layerFlag) > 0)
                  {
                     throw new ApplicationException(string.Format(
                        "StandId {0} within area {1}/{2} already contains {3} layer", standId, areaLevel2,
                        areaLevel3, layerName));
                  }
                  standIdLayers[lineStandId] |= layerFlag;
               }
               else
               {
                  standIdLayers[lineStandId] = layerFlag;
               }

               string area2Constraint = string.IsNullOrWhiteSpace(areaLevel2)
                  ? "IS NULL"
                  : string.Format(" = '{0}'", escapeFilterValue(areaLevel2));
               string area3Constraint = string.IsNullOrWhiteSpace(areaLevel3)
                  ? "IS NULL"
                  : string.Format(" = '{0}'", escapeFilterValue(areaLevel3));
               string filter = string.Format("StandId = '{0}' AND AreaLevel2 {1} AND AreaLevel3 {2}",
                  escapeFilterValue(standId), area2Constraint, area3Constraint);
               DataRow[] parentRows = dsTarget.StandObject.Select(filter);
               // A layer whose stand id is not among the imported stands is reported and not
               // inserted.
               if (parentRows.Length == 0)
               {
                  throw new ApplicationException(string.Format(
                     "StandId {0} within area {1}/{2} does not exist. {3} layer could not be added", standId,
                     areaLevel2, areaLevel3, layerName));
               }

               var parentRow = (StandObjectRow) parentRows[0];
               // Only layers get a parent; a split NC stand is a top-level stand linked later
               // through the set-aside map.
               Guid parentGuid = lineData.IsAdditionalLayer ? parentRow.StandObjectGuid : Guid.Empty;
               // A second layer of the same type under the same parent is refused even when it
               // came from a different key.
               if (dsTarget.StandObject.Select(string.Format("ParentStandObjectGuid = '{0}' AND Layer = {1}",
                      parentGuid, (int) layerType)).Length > 0)
               {
                  throw new ApplicationException(string.Format(
                     "More than 1 {3} layer defined for stand {0} in area {1}/{2}.", standId, areaLevel2,
                     areaLevel3, layerName));
               }

               insertStandData(dsTarget, lineStand, standRegisterId, standObjectGuid, parentGuid, dataUsageType,
                  lanskodManager, useLayerRows, lineData.RowCreatedDuringImport, lineData.LineNo);
            }
            catch (ApplicationException ex)
            {
               _errorSummary.ReportError(ex.Message, lineData.LineNo);
            }
         }
      }

      /// <summary>
      /// Doubles single quotes so a value can sit inside a quoted DataTable.Select literal; "a'b"
      /// becomes "a''b".
      /// </summary>
      private static string escapeFilterValue(string value)
      {
         return value.Replace("'", "''");
      }

      /// <summary>
      /// Builds the trimmed key "area2-area3-stand", for example "N", "5" and "12" give "N-5-12";
      /// it keys the layer flags and the split-stand lookup.
      /// </summary>
      private string getLineStandId(string[] lineStand)
      {
         string standId = lineStand[2].Trim();
         string area1Id = lineStand[0].Trim();
         string area2Id = lineStand[1].Trim();
         return string.Format("{0}-{1}-{2}", area1Id, area2Id, standId);
      }

      /// <summary>
      /// Splits the NC area in column 6 off a stand. It edits lineStand in place and returns a copy
      /// for the new stand. With total 10, productive 8 and NC 3, the stand keeps productive 5,
      /// total 7 and NC 0, while the copy gets total 3, productive 3 and NC 0. Column 109 of the
      /// copy is set to 1.
      /// </summary>
      private bool splitNcArea(string[] lineStand, bool changeToNoClass, out string[] newLine)
      {
         double nc;
         // No split when the NC area is unparsable or not above zero; the out line is null.
         if (!double.TryParse(InputHelper.ReplaceDecimalSeparator(lineStand[6]), out nc) || nc <= double.Epsilon)
         {
            newLine = null;
            return false;
         }

         newLine = copyStringArray(lineStand);

         double productive;
         bool productiveIsZero = false;
         // When productive area is missing or zero the split still happens and only the total area
         // is reduced.
         if (double.TryParse(InputHelper.ReplaceDecimalSeparator(lineStand[4]), out productive) && productive > 0)
         {
            //lets assume that nc and productive have the same scale; NC <= productive
            if(nc > productive)
            { throw new Exception("Nature conservation area can not be greater than the productive area"); }

            double preserveProductive = productive - nc;
            if (preserveProductive > 0)
            {
               lineStand[4] = preserveProductive.ToString();
            }
            else
            {
               // NC equal to productive, as with productive 3 and NC 3, leaves nothing productive,
               // so the line is kept unchanged with its NC area and no split is made.
               productiveIsZero = true;
            }
         }

         //keep managementclass for production, and decrease the production area (well, copy stand to the nc section class with ncarea)
         if (productiveIsZero == false)
         {
            double sumProductiveUnprod;
            if (double.TryParse(InputHelper.ReplaceDecimalSeparator(lineStand[3]), out sumProductiveUnprod) && sumProductiveUnprod > 0)
            {
               // Total area never goes below zero: total 2 with NC 3 becomes 0.
               double productiveUnprod = Math.Max(0, sumProductiveUnprod - nc);
               lineStand[3] = productiveUnprod.ToString();
            }

            //NctotalArea = the productive area so there is no impediment for the site in relation to NC
            newLine[3] = nc.ToString();
            newLine[4] = nc.ToString();
            newLine[6] = (0).ToString();
            lineStand[6] = (0).ToString();

            // The copy gets management class NO only when the user chose so in fillDataSet.
            if (changeToNoClass)
               newLine[18] = ManagementClassType.NO.ToString();

            newLine[115] = 1.ToString();   //setAside type
            lineStand[116] = 1.ToString();

            newLine[109] = 1.ToString(); //NcAreaSplit

            return true;
         }
         else //no productive or unproductive area. just a ncarea. add as is...no need to copy
         {
            newLine = null;
            return false;
         }
      }

      /// <summary>
      /// Pairs each line's raw columns with an array laid out by the V3 field numbers: by mapping
      /// when the reader gave one, otherwise by padding to the field count.
      /// </summary>
      private List<Tuple<Guid, string[], string[]>> expandStringDataColumns(List<Tuple<Guid, string[]>> stringData,
         ColumnInfo columnInfo)
      {
         List<Tuple<Guid, string[], string[]>> resList = new List<Tuple<Guid, string[], string[]>>();
         int numFileds = Enum.GetValues(typeof(StandRegisterImportFileFieldV3)).Length;
         foreach (Tuple<Guid, string[]>item in stringData)
         {
            string[] lineStandIn = item.Item2;
            string[] lineStandOut = columnInfo?.ColumnMappings == null
               ? simpleExpand(lineStandIn, numFileds)
               : ColumnInfo.ExpandLineToMapping(lineStandIn, columnInfo.ColumnMappings);
            resList.Add(new Tuple<Guid, string[], string[]>(item.Item1, lineStandIn, lineStandOut));
         }

         return resList;
      }

      /// <summary>
      /// Pads with empty strings or cuts to the target length. A line already the right length is
      /// returned as the same array, so later edits also change the raw columns.
      /// </summary>
      private string[] simpleExpand(string[] lineStandIn, int targetLength)
      {
         if (lineStandIn.Length == targetLength)
         {
            return lineStandIn;
         }

         string[] longLine = new string[targetLength];
         for (int i = 0; i < targetLength; i++)
         {
            longLine[i] = string.Empty;
         }

         Array.Copy(lineStandIn, longLine, Math.Min(targetLength, lineStandIn.Length));

         return longLine;
      }

      /// <summary>
      /// Routes every prompt through DisplayMessageBoxDelegate and returns None when it is unset;
      /// each caller treats None as something other than Yes, Cancel or No.
      /// </summary>
      private DialogResult messageBoxShow(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon, MessageBoxDefaultButton? defaultButton = default(MessageBoxDefaultButton?))
      {
         if (DisplayMessageBoxDelegate == null)
         {
            return DialogResult.None;
         }
         var args = new MessageBoxArgs(text, caption, buttons, icon, defaultButton);
         return DisplayMessageBoxDelegate(args);
      }


      /// <summary>
      /// Asks only when prompts are allowed and at least one line has a positive NC area in column
      /// 6; otherwise it returns No and nothing is split.
      /// </summary>
      private DialogResult checkIfSeparateStandsForNc(IList<Tuple<Guid, string[], string[]>> expandedData)
      {
         double ncArea;
         if (!_silent && expandedData.Any((s)=> double.TryParse(InputHelper.ReplaceDecimalSeparator(s.Item3[6]), out ncArea) && ncArea > 0))
         {
            return messageBoxShow(Resources.StandRegisterImporter_SplitNcStands,
               Resources.MessageTitleAskCreateNCunits, MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question);
         }
         return DialogResult.No;
      }

      /// <summary>
      /// Looks for lines whose clearcut, thinning, fertilization or regeneration year is later than
      /// the inventory year. The first such line triggers one question for the whole file. Yes
      /// moves the inventory year of that line and every later conflicting line up to the latest of
      /// its years. No shows an abort message; No or Cancel are returned at once.
      /// </summary>
      private DialogResult? checkInventoryYearInconsistencies(List<Tuple<Guid, string[], string[]>> expandedData)
      {
         DialogResult? resultInvyear = null; 

         foreach (var item in expandedData)
         {
            string[] l = item.Item3;
            DateTime? invYear = null;
            DateTime? thinYear = null;
            DateTime? fertYear = null;
            DateTime? ccYear = null;
            DateTime? regYear = null;
            // Column 37 is the inventory year, read from the laid-out line with the treatment
            // years in columns 90 to 93.
            CommonFunctions.AssignYear(l[37], x => invYear = x, null, "Inventory year");
            CommonFunctions.AssignYear(l[90], x => ccYear = x, null, "Clear Cut year");
            CommonFunctions.AssignYear(l[92], x => fertYear = x, null, "Fertilization year");
            CommonFunctions.AssignYear(l[93], x => regYear = x, null, "Regeneration year");
            CommonFunctions.AssignYear(l[91], x => thinYear = x, null, "Thinning year");

            if ( invYear.HasValue && (
                fertYear.HasValue && fertYear.Value > invYear.Value ||
                ccYear.HasValue && ccYear.Value > invYear.Value ||
                thinYear.HasValue && thinYear.Value > invYear.Value ||
                regYear.HasValue && regYear.Value > invYear.Value))
            {
               if (!resultInvyear.HasValue)
               {
                  string stand = string.Format(DomainResources.StandRegisterImporter_inventoryyear_inconsistency_text, l[2]);
                  string title = DomainResources.StandRegisterImporter_inventoryyear_inconsistency_title;
                  resultInvyear = messageBoxShow(stand, title, MessageBoxButtons.YesNoCancel, MessageBoxIcon.Exclamation);

                  if (resultInvyear == DialogResult.No)
                  {
                     messageBoxShow(DomainResources.StandRegisterImporter_inventoryyear_inconsistency_abort,
                        DomainResources.StandRegisterImporter_Import_aborted, MessageBoxButtons.OK,
                        MessageBoxIcon.Warning);
                     return resultInvyear;
                  }

                  if (resultInvyear == DialogResult.Cancel)
                  {
                     return resultInvyear;
                  }
               }

               // For example, inventory 2015 and thinning 2018 replace column 37 with the 2018
               // value, which insertStandData then reads as the inventory year.
               if (resultInvyear == DialogResult.Yes)
               {
                  DateTime? max = new List<DateTime?>
                  {
                     invYear,
                     fertYear,
                     ccYear,
                     thinYear,
                     regYear
                  }.Max();
                  l[37] = max.HasValue ? max.ToString() : string.Empty;
               }
            }
         }

         return resultInvyear;
      }


      /// <summary>
      /// Creates one StandObject row from a laid-out line and adds it only after every check
      /// passes. Missing or wrong values throw ApplicationException for the caller to record.
      /// Strict rules apply only under the stand-age approach, which needs TreeSimulation usage and
      /// land use 0. They apply only to rows without a parent, the stands rather than their layers.
      /// Some columns of standData are written back so later reads see derived values.
      /// </summary>
      private void insertStandData(dsForest dsTarget, string[] standData, int standRegisterId, Guid standObjectGuid,
         Guid parentStandObjectGuid, StandRegisterUsage dataUsageType, CoordinateConverter coordinateConverter,
         bool ignoreSpecies, bool createdDuringImport, int rowNo)
      {
         var useStandAgeApproach = dataUsageType == StandRegisterUsage.TreeSimulation;

         dsForest.StandObjectRow row = dsTarget.StandObject.NewStandObjectRow();

         row.StandRegisterId = standRegisterId;
         row.StandObjectGuid = standObjectGuid;
         bool isNcSplitFromOther = false;

         // Any row with a parent is a layer and skips the mandatory site checks.
         if (!parentStandObjectGuid.Equals(Guid.Empty))
         {
            row.ParentStandObjectGuid = parentStandObjectGuid;
            isNcSplitFromOther = true;
         }

         AssignString(standData, StandRegisterImportFileFieldV3.StandId,
            x => { row.StandId = x; }, "", rowNo, _errorSummary);
         if (row.IsStandRegisterIdNull() || string.IsNullOrWhiteSpace(row.StandId))
         {
            throw new ApplicationException(LocalizedStrings.ml_string(129, "StandId is mandatory."));
         }

         AssignString(standData, StandRegisterImportFileFieldV3.AreaLevel2,
            x => { row.AreaLevel2 = x; }, null, rowNo, _errorSummary);
         AssignString(standData, StandRegisterImportFileFieldV3.AreaLevel3,
            x => { row.AreaLevel3 = x; }, null, rowNo, _errorSummary);
         AssignInt(standData, StandRegisterImportFileFieldV3.Register,
            x => { row.Register = x; }, null, rowNo, _errorSummary);
         AssignInt(standData, StandRegisterImportFileFieldV3.Layer,
            x => { row.Layer = x; }, null, rowNo, _errorSummary);
         AssignEnum<LandUseForestand>(standData, StandRegisterImportFileFieldV3.LandUse,
            (int x) => { row.LandUse = x; }, 0, rowNo, _errorSummary);
         
         // Non-forest land use drops the stand-age rules for this row.
         if (row.LandUse != 0)
         {
            useStandAgeApproach = false;
         }

         AssignFloat(standData, StandRegisterImportFileFieldV3.Altitude,
            x => { row.Altitude = x; }, null, rowNo, _errorSummary);
         if (useStandAgeApproach && !isNcSplitFromOther)
         {
            if (row.IsAltitudeNull())
            {
               throw new ApplicationException(LocalizedStrings.ml_string(131, "Altitude is mandatory"));
            }

            if (row.Altitude < 0 || row.Altitude > 2000)
            {
               throw new ApplicationException(LocalizedStrings.ml_string(132, "Altitude outside valid range 0-2000"));
            }
         }

         AssignFloat(standData, StandRegisterImportFileFieldV3.Latitude,
            x => { row.Latitude = x; }, 0, rowNo, _errorSummary);
         AssignPositiveDouble(standData, StandRegisterImportFileFieldV3.CoordEast,
            x => { row.CoordEast = x; }, null, rowNo, _errorSummary);
         AssignPositiveDouble(standData, StandRegisterImportFileFieldV3.CoordNorth,
            x => { row.CoordNorth = x; }, null, rowNo, _errorSummary);

         // Remembered before any transformation; a positive value is what allows a latitude to be
         // computed below.
         double north = row.IsCoordNorthNull() ? 0.0 : row.CoordNorth;

         //Check if the coordinates are in RT90, then transform to SWEREF99 TM
         if (!row.IsCoordNorthNull() && !row.IsCoordEastNull() &&
             CoordinateTransformer.CheckCoordinateSystemRt90orSweref(new PointF((float) row.CoordEast,
                (float) row.CoordNorth)) == CoordinateSystemType.Rt90)
         {
            PointF transformedCoordinates =
               GISHelpers.Sweref99TMFromRT9025gonV(row.CoordEast, row.CoordNorth);
            row.CoordEast = transformedCoordinates.X;
            row.CoordNorth = transformedCoordinates.Y;
         }

         if (north > 0)
         {
            if (row.IsLatitudeNull() || row.Latitude <= double.Epsilon)
            {
               // Picks the projection from the stored coordinates, normally SWEREF99 TM after the
               // conversion, and derives the latitude only when none above zero was given.
               ProjectionInfo coordinateSystem = CoordinateTransformer.CheckCoordinateSystemRt90orSweref(new PointF((float)row.CoordEast, (float)row.CoordNorth)) == CoordinateSystemType.Rt90 ? KnownCoordinateSystems.Projected.NationalGridsSweden.RT9025gonV : KnownCoordinateSystems.Projected.NationalGridsSweden.SWEREF99TM;
               float latitude = (float)GISHelpers.LatitudeFromCoordinate(row.CoordEast, row.CoordNorth, coordinateSystem);
               row.Latitude = latitude;
            }
         }
         
         //First use countycode if it has been included in the import, then try look it up from coordinates if not given directly.
         //Never overwrite if it has been given explicitly in the import
         AssignEnum<CountyCode>(standData, StandRegisterImportFileFieldV3.CountyCode,
            x => { row.CountyCode = x; }, null, rowNo, _errorSummary);
         // Under the stand-age rules a missing county code is looked up from the coordinates;
         // without coordinates or a match the row fails.
         if (useStandAgeApproach && !isNcSplitFromOther && row.IsCountyCodeNull())
         {
            var countyCode = row.IsCoordEastNull() || row.IsCoordNorthNull()
               ? null
               : coordinateConverter.GetCountyCode(row.CoordEast, row.CoordNorth);
            
            if (!countyCode.HasValue)
            {
               throw new ApplicationException(LocalizedStrings.ml_string(130, "County code is mandatory"));
            }
            
            row.CountyCode = (int) countyCode.Value;
         }

         if (useStandAgeApproach && !isNcSplitFromOther && !CommonFunctions.IsValidLatitude(row.Latitude))
         {
            throw new ApplicationException(LocalizedStrings.ml_string(133, "Latitude must be between 54 and 70 degrees."));
         }

         // Column 14 is a distance; 50 or less marks the stand close to the coast, so "30" gives
         // true and "80" false. An empty column falls back to a lookup by coordinates.
         if (standData[14].Length > 0)
         {
            int tmpDistance = 0;
            CommonFunctions.AssignIntValue(standData[14], x => tmpDistance = x, 0);
            row.CloseToCoast = tmpDistance <= 50;
         }
         else if (!row.IsCoordEastNull() && !row.IsCoordNorthNull())
         {
            bool closeToCoast = coordinateConverter.GetCloseToCoast(row.CoordEast, row.CoordNorth);
            row.CloseToCoast = closeToCoast;
         }

         AssignInt(standData, StandRegisterImportFileFieldV3.RoadId1,
            x => { row.RoadId1 = x; }, null, rowNo, _errorSummary);
         AssignInt(standData, StandRegisterImportFileFieldV3.RoadId2,
            x => { row.RoadId2 = x; }, null, rowNo, _errorSummary);

         AssignEnum<ClimateCode>(standData, StandRegisterImportFileFieldV3.ClimateCode,
            (int x) => { row.ClimateCode = x; }, 0, rowNo, _errorSummary);
         // Climate code 0 under the stand-age rules is filled from the coordinates when the lookup
         // finds one, and stays 0 otherwise.
         if (useStandAgeApproach && !isNcSplitFromOther && row.ClimateCode == 0 &&
             !row.IsCoordEastNull() && !row.IsCoordNorthNull())
         {
             var climate = coordinateConverter.GetClimateCode(row.CoordEast, row.CoordNorth);
             if (climate.HasValue)
             {
                row.ClimateCode = (int) climate.Value;
             }
         }
               
         AssignEnum<SoilMoistureType>(standData, StandRegisterImportFileFieldV3.SoilMoistureCode,
            x => row.SoilMoistCode = x, 2, rowNo, _errorSummary);
         AssignEnum<ManagementClassType>(standData, StandRegisterImportFileFieldV3.ManagementClass,
            x => row.ManagementClass = x, null, rowNo, _errorSummary);

         AssignEnum<BlueTargetClassType>(standData, StandRegisterImportFileFieldV3.BlueTargetClass,
            x => row.BlueTargetClass = x, 0, rowNo, _errorSummary);

         AssignEnum<MaturityClassSKSType>(standData, StandRegisterImportFileFieldV3.MaturityClass,
            x => row.MaturityClass = x, null, rowNo, _errorSummary);

         AssignEnum<AgeType>(standData, StandRegisterImportFileFieldV3.EvenAgedCode,
            x => row.EvenAgedCode = x, 2, rowNo, _errorSummary);
         if (row.EvenAgedCode == 0)
         {
            //Even aged code must never be "NULL". Need default value: "Even aged"
            row.EvenAgedCode = (int) AgeType.EvenAged;
         }

         AssignEnum<SlopeType>(standData, StandRegisterImportFileFieldV3.SlopeType,
            x => { row.Slope = x; }, null, rowNo, _errorSummary);
         AssignEnum<SlopeType>(standData, StandRegisterImportFileFieldV3.TerrainSlopeType,
            x => { row.TerrainRoadSlope = x; }, null, rowNo, _errorSummary);

         AssignEnum<SurfaceType>(standData, StandRegisterImportFileFieldV3.Surface,
            x => row.Surface = x, null, rowNo, _errorSummary);
         AssignEnum<SoilBearingCapacityType>(standData, StandRegisterImportFileFieldV3.SoilBearingCapacity,
            x => row.SoilBearingCapacity = x, null, rowNo, _errorSummary);
         AssignEnum<TextureType>(standData, StandRegisterImportFileFieldV3.Texture,
            x => row.TextureCode = x, null, rowNo, _errorSummary);

         AssignEnum<GroundLayerType>(standData, StandRegisterImportFileFieldV3.GroundLayer,
            x => row.GroundLayerCode = x, null, rowNo, _errorSummary);

         AssignEnum<SoilWaterCode>(standData, StandRegisterImportFileFieldV3.SoilWater,
            x => row.SoilWaterCode = x, null, rowNo, _errorSummary);

         AssignEnum<SlopeDirection>(standData, StandRegisterImportFileFieldV3.SlopeDirection,
            x => row.SlopeDirectionCode = x, null, rowNo, _errorSummary);

         AssignEnum<SoilDepth>(standData, StandRegisterImportFileFieldV3.SoilDepth,
            x => row.SoilDepthCode = x, null, rowNo, _errorSummary);

         AssignBool(standData, StandRegisterImportFileFieldV3.Ditch,
            x => { row.Ditch = x; }, false, rowNo, _errorSummary);
         AssignBool(standData, StandRegisterImportFileFieldV3.Peat,
            x => { row.Peat = x; }, false, rowNo, _errorSummary);

         // A stand without an inventory year under the stand-age rules gets the current date;
         // layers read the year only when one is given.
         if (!isNcSplitFromOther)
         {
            if (standData[37].Length == 0
                && useStandAgeApproach)
            {
               standData[37] = DateTime.Now.ToString();
            }

            AssignYear(standData, StandRegisterImportFileFieldV3.InventoryYear,
               x => { row.Date = x; }, DateTime.Now, "Inventory year", rowNo, _errorSummary);
         }
         else if (isNcSplitFromOther)
         {
            if (useStandAgeApproach && standData[37].Length != 0)
            {
               AssignYear(standData, StandRegisterImportFileFieldV3.InventoryYear,
                  x => { row.Date = x; }, DateTime.Now, "Inventory year", rowNo, _errorSummary);
            }
         }

         AssignEnum<OwnerType>(standData, StandRegisterImportFileFieldV3.OwnerType,
            x => row.OwnerType = x, 0, rowNo, _errorSummary);

         // SIS is read twice so SISOriginal keeps the given value while SIS may be converted to
         // pine or spruce below.
         AssignFloat(standData, StandRegisterImportFileFieldV3.SIS,
            x => { row.SIS = x; }, null, rowNo, _errorSummary);
         AssignFloat(standData, StandRegisterImportFileFieldV3.SIS,
            x => { row.SISOriginal = x; }, null, rowNo, _errorSummary);
         if (useStandAgeApproach && !isNcSplitFromOther)
         {
            if (row.IsSISNull() || (row.LandUse == 0 && row.SIS < double.Epsilon))
            {
               throw new ApplicationException(string.Format(LocalizedStrings.ml_string(137, "SIS is mandatory. StandId = {0}"),
                  row.StandId));
            }
         }

         // vegetation type
         if ((standData[25].Length == 0 || standData[25] == "0") && !row.IsSISNull() && !row.IsSoilMoistCodeNull())
         {
            int vegType =
               (int) VegetationTypeFromSiteFeatures.GetDefaultVegetationType(row.SIS,
                  (SoilMoistureType) row.SoilMoistCode);
            standData[25] = vegType.ToString();
         }

         AssignEnum<VegetationType>(standData, StandRegisterImportFileFieldV3.VegetationTypeCode,
            x => row.VegetationTypeCode = x, null, rowNo, _errorSummary);

         if (useStandAgeApproach && !isNcSplitFromOther && standData[20].Length == 0)
         {
            throw new ApplicationException(LocalizedStrings.ml_string(138, "SiteIndexSpecies is mandatory"));
         }
         
         // Column 20 is the site index species; an unknown code gives 0, which fails only under
         // the stand-age rules.
         var siteIndexSpecies = CommonFunctions.ConvertToSiteIndexSpecies(standData[20]);
         if (useStandAgeApproach && !isNcSplitFromOther && (int)siteIndexSpecies == 0)
         {
            throw new ApplicationException("Invalid for SiteIndexSpecies (must be T(1), G(2), B(3) or C(8)");
         }
         row.SiteIndexSpeciesOriginal = (int)siteIndexSpecies;
         
         AssignFloat(standData, StandRegisterImportFileFieldV3.SIH,
            x => { row.SIH = x; }, null, rowNo, _errorSummary);

         // The ref call may replace siteIndexSpecies by pine or spruce, so SiteIndexSpecies holds
         // the converted species while SiteIndexSpeciesOriginal keeps the given one.
         if ((int)siteIndexSpecies != 0)
         {
            if (row.IsSISNull())
            {
               if (useStandAgeApproach)
               {
                  throw new ApplicationException("SIS is required when a SiteIndexSpecies is present");
               }
            }
            else
            {
               //This must be done here since no effects of site index species is used in legacy PB
               row.SIS = (float) SiteIndexConversion.ConvertToPineOrSpruceFromOther(ref siteIndexSpecies, row.SIS, true);
            }

            row.SiteIndexSpecies = (int)siteIndexSpecies;
            if (!row.IsSIHNull())
            {
               //This must be done here since no effects of site index species is used in legacy PB
               // SIH is converted from the species as given, as SIS was before it.
               var sihSpecies = (SpeciesGroupCode)row.SiteIndexSpeciesOriginal;
               row.SIH = (float) SiteIndexConversion.ConvertToPineOrSpruceFromOther(ref sihSpecies, row.SIH, true);
            }
         }

         AssignFloat(standData, StandRegisterImportFileFieldV3.SiteIndexManagement,
            x => { row.SiteIndexManagement = x; }, null, rowNo, _errorSummary);

         AssignPositiveFloat(standData, StandRegisterImportFileFieldV3.ProductiveArea,
            x => { row.ProductiveArea = x; }, 0, rowNo, _errorSummary);
         AssignPositiveFloat(standData, StandRegisterImportFileFieldV3.ImpedimentArea,
            x => { row.ImpedimentArea = x; }, 0, rowNo, _errorSummary);
         AssignPositiveFloat(standData, StandRegisterImportFileFieldV3.TotalArea,
            x => { row.TotalArea = x; }, null, rowNo, _errorSummary);
         // Fills a missing area from the other two: productive 8 and impediment 2 give total 10;
         // total 10 and productive 8 give impediment 2.
         if (row.IsTotalAreaNull() && !row.IsImpedimentAreaNull() && row.ProductiveArea > 0)
         {
            row.TotalArea = row.ProductiveArea + row.ImpedimentArea;
         }
         else if (!row.IsTotalAreaNull() && row.IsImpedimentAreaNull())
         {
            row.ImpedimentArea = row.TotalArea - row.ProductiveArea;
         }

         // Non-forest land counts all its area as impediment, so total 10 becomes productive 0 and
         // impediment 10.
         if (row.LandUse != 0)
         {
            row.ProductiveArea = 0;
            row.ImpedimentArea = row.TotalArea;
         }

         // Stands split off during import are exempt, as their productive area came from the
         // split.
         if (useStandAgeApproach && !isNcSplitFromOther && row.ProductiveArea <= 0 && !createdDuringImport)
         {
            throw new ApplicationException(LocalizedStrings.ml_string(139, "Productive area is mandatory and must be > 0"));
         }

         AssignFloat(standData, StandRegisterImportFileFieldV3.NatureConservationArea,
            x => row.NatureConservationArea = x, null, rowNo, _errorSummary);

         AssignDouble(standData, StandRegisterImportFileFieldV3.MeanDiameter,
            x => row.MeanDiameterTotal = x, null, rowNo, _errorSummary);
         AssignDouble(standData, StandRegisterImportFileFieldV3.QuadraticMeanDiameter,
            x => row.QuadraticMeanDiameterTotal = x, null, rowNo, _errorSummary);
         AssignDouble(standData, StandRegisterImportFileFieldV3.MeanHeight,
            x => row.MeanHeightTotal = x, null, rowNo, _errorSummary);
         AssignDouble(standData, StandRegisterImportFileFieldV3.MeanAge,
            x => row.MeanAge = x, null, rowNo, _errorSummary);
         AssignDouble(standData, StandRegisterImportFileFieldV3.Stems,
            x => row.Stems = x, 0, rowNo, _errorSummary);
         AssignFloat(standData, StandRegisterImportFileFieldV3.BasalArea,
            x => row.BasalArea = x, 0, rowNo, _errorSummary);

         //Need calculation if one of basal area, stems and dg is missing but the other two exist
         double workStems = row.IsStemsNull() ? 0 : row.Stems;
         double workBasalArea = row.IsBasalAreaNull() ? 0 : row.BasalArea;
         double workDgQuad = row.IsQuadraticMeanDiameterTotalNull()
            ? row.IsMeanDiameterTotalNull() ? 0 : row.MeanDiameterTotal / 1.1
            : row.QuadraticMeanDiameterTotal;

         // When two of basal area, stems and quadratic mean diameter are known the third is
         // derived and stored. A missing quadratic diameter is first taken as the mean diameter
         // divided by 1.1. The 0.0001 factor scales the per-stem result before it is multiplied
         // into a stand basal area.
         if (workBasalArea * workStems > 0 && workDgQuad <= 0)
         {
            workDgQuad = MeanDiameterConverter.CalculateMeanDiameterDg(workBasalArea,
               workStems);
            row.QuadraticMeanDiameterTotal = workDgQuad;
         }
         else if (workBasalArea * workDgQuad > 0 && workStems <= 0)
         {
            workStems = MeanDiameterConverter.CalculateStemsFromDg(workBasalArea, workDgQuad);
            row.Stems = workStems;
         }
         else if (workDgQuad * workStems > 0 && workBasalArea <= 0)
         {
            workBasalArea = workStems * BasalAreaConverter.DiameterToBasalArea(workDgQuad) * 0.0001;
            row.BasalArea = (float) workBasalArea;
         }

         // Under TreeSimulation these checks apply to layers too: mean age is required, and basal
         // area, stems, diameter and age must agree.
         if (useStandAgeApproach)
         {
            if (row.IsMeanAgeNull())
            {
               throw new ApplicationException("Mean age is not set.");
            }

            double meanAge = row.MeanAge;

            if (workDgQuad > 0 && workBasalArea <= 0)
            {
               throw new ApplicationException(LocalizedStrings.ml_string(141, "Inconsistency: Dg > 0 but basal areal is 0 or null."));
            }
            if (workBasalArea > 0 && workStems <= 0 && workDgQuad <= 0)
            {
               throw new ApplicationException(
                  LocalizedStrings.ml_string(142, "Inconsistency: Basal area > 0 but stems and dg is 0 or null."));
            }
            if (workBasalArea > 0 && meanAge <= 0)
            {
               throw new ApplicationException(LocalizedStrings.ml_string(143, "Inconsistency: Basal area > 0 but mean age is 0."));
            }
            if (meanAge > 0 && workStems <= 0 && workDgQuad <= 0)
            {
               throw new ApplicationException(
                  LocalizedStrings.ml_string(144, "Inconsistency: Age > 0 but both stems and dg are 0 or null."));
            }
         }

         AssignDouble(standData, StandRegisterImportFileFieldV3.Volume,
            x => { row.Volume = x; }, null, rowNo, _errorSummary);
         AssignDouble(standData, StandRegisterImportFileFieldV3.CurrentAnnualIncrement,
            x => { row.CurrentAnnualIncrement = x; }, null, rowNo, _errorSummary);

         //Dg type is set to Quadratic as default for stand level in eg MG2. Is seen in expl_...txt as 0
         AssignEnum<StandObjectDiameterType>(standData, StandRegisterImportFileFieldV3.DiameterType,
            x => { row.DiameterType = x; }, 0, rowNo, _errorSummary);
         // Skipped when the XML parser supplied layer rows; otherwise proportions are normalised
         // and per-species stems and diameters checked.
         if (!ignoreSpecies)
         {
            AssignFloat(standData, StandRegisterImportFileFieldV3.ProportionAspen,
               x => row.Proportion_Aspen = x, 0, rowNo, _errorSummary);
            AssignFloat(standData, StandRegisterImportFileFieldV3.ProportionBeech,
               x => row.Proportion_Beech = x, 0, rowNo, _errorSummary);
            AssignFloat(standData, StandRegisterImportFileFieldV3.ProportionBirch,
               x => row.Proportion_Birch = x, 0, rowNo, _errorSummary);
            AssignFloat(standData, StandRegisterImportFileFieldV3.ProportionOtherBroadleaf,
               x => row.Proportion_OtherBroadleaf = x, 0, rowNo, _errorSummary);
            AssignFloat(standData, StandRegisterImportFileFieldV3.ProportionContorta,
               x => row.Proportion_Contorta = x, 0, rowNo, _errorSummary);
            AssignFloat(standData, StandRegisterImportFileFieldV3.ProportionSouthernBroadleaf,
               x => row.Proportion_SouthernBroadleaf = x, 0, rowNo, _errorSummary);
            AssignFloat(standData, StandRegisterImportFileFieldV3.ProportionOak,
               x => row.Proportion_Oak = x, 0, rowNo, _errorSummary);
            AssignFloat(standData, StandRegisterImportFileFieldV3.ProportionLarch,
               x => row.Proportion_Larch = x, 0, rowNo, _errorSummary);
            AssignFloat(standData, StandRegisterImportFileFieldV3.ProportionPine,
               x => row.Proportion_Pine = x, 0, rowNo, _errorSummary);
            AssignFloat(standData, StandRegisterImportFileFieldV3.ProportionSpruce,
               x => row.Proportion_Spruce = x, 0, rowNo, _errorSummary);
            AssignDouble(standData, StandRegisterImportFileFieldV3.MeanDiameterAspen,
               x => row.MeanDiameter_Aspen = x, 0, rowNo, _errorSummary);
            AssignDouble(standData, StandRegisterImportFileFieldV3.MeanDiameterBeech,
               x => row.MeanDiameter_Beech = x, 0, rowNo, _errorSummary);
            AssignDouble(standData, StandRegisterImportFileFieldV3.MeanDiameterBirch,
               x => row.MeanDiameter_Birch = x, 0, rowNo, _errorSummary);
            AssignDouble(standData, StandRegisterImportFileFieldV3.MeanDiameterOtherBroadleaf,
               x => row.MeanDiameter_OtherBroadleaf = x, 0, rowNo, _errorSummary);
            AssignDouble(standData, StandRegisterImportFileFieldV3.MeanDiameterContorta,
               x => row.MeanDiameter_Contorta = x, 0, rowNo, _errorSummary);
            AssignDouble(standData, StandRegisterImportFileFieldV3.MeanDiameterSouthernBroadleaf,
               x => row.MeanDiameter_SouthernBroadleaf = x, 0, rowNo, _errorSummary);
            AssignDouble(standData, StandRegisterImportFileFieldV3.MeanDiameterOak,
               x => row.MeanDiameter_Oak = x, 0, rowNo, _errorSummary);
            AssignDouble(standData, StandRegisterImportFileFieldV3.MeanDiameterLarch,
               x => row.MeanDiameter_Larch = x, 0, rowNo, _errorSummary);
            AssignDouble(standData, StandRegisterImportFileFieldV3.MeanDiameterPine,
               x => row.MeanDiameter_Pine = x, 0, rowNo, _errorSummary);
            AssignDouble(standData, StandRegisterImportFileFieldV3.MeanDiameterSpruce,
               x => row.MeanDiameter_Spruce = x, 0, rowNo, _errorSummary);
            AssignPositiveDouble(standData, StandRegisterImportFileFieldV3.MeanHeightAspen,
               x => row.MeanHeight_Aspen = x, null, rowNo, _errorSummary);
            AssignPositiveDouble(standData, StandRegisterImportFileFieldV3.MeanHeightBeech,
               x => row.MeanHeight_Beech = x, null, rowNo, _errorSummary);
            AssignPositiveDouble(standData, StandRegisterImportFileFieldV3.MeanHeightBirch,
               x => row.MeanHeight_Birch = x, null, rowNo, _errorSummary);
            AssignPositiveDouble(standData, StandRegisterImportFileFieldV3.MeanHeightOtherBroadleaf,
               x => row.MeanHeight_OtherBroadleaf = x, null, rowNo, _errorSummary);
            AssignPositiveDouble(standData, StandRegisterImportFileFieldV3.MeanHeightContorta,
               x => row.MeanHeight_Contorta = x, null, rowNo, _errorSummary);
            AssignPositiveDouble(standData, StandRegisterImportFileFieldV3.MeanHeightSouthernBroadleaf,
               x => row.MeanHeight_SouthernBroadleaf = x, null, rowNo, _errorSummary);
            AssignPositiveDouble(standData, StandRegisterImportFileFieldV3.MeanHeightOak,
               x => row.MeanHeight_Oak = x, null, rowNo, _errorSummary);
            AssignPositiveDouble(standData, StandRegisterImportFileFieldV3.MeanHeightLarch,
               x => row.MeanHeight_Larch = x, null, rowNo, _errorSummary);
            AssignPositiveDouble(standData, StandRegisterImportFileFieldV3.MeanHeightPine,
               x => row.MeanHeight_Pine = x, null, rowNo, _errorSummary);
            AssignPositiveDouble(standData, StandRegisterImportFileFieldV3.MeanHeightSpruce,
               x => row.MeanHeight_Spruce = x, null, rowNo, _errorSummary);

            AssignInt(standData, StandRegisterImportFileFieldV3.SpeciesUser,
               x => row.Species_User = x, null, rowNo, _errorSummary);
            AssignFloat(standData, StandRegisterImportFileFieldV3.ProportionSpeciesUser,
               x => row.Proportion_Species_User = x, 0, rowNo, _errorSummary);
            AssignPositiveDouble(standData, StandRegisterImportFileFieldV3.MeanDiameterSpeciesUser,
               x => row.MeanDiameter_Species_User = x, null, rowNo, _errorSummary);
            AssignPositiveDouble(standData, StandRegisterImportFileFieldV3.MeanHeightSpeciesUser,
               x => row.MeanHeight_Species_User = x, null, rowNo, _errorSummary);

            recalculateProportions(row);
            checkStemsAndDiametersValid(row);
         }

         AssignPositiveInt(standData, StandRegisterImportFileFieldV3.TerrainTransportDistance,
            x => row.TerrainTransportDistance = x, null, rowNo, _errorSummary);
         AssignYear(standData, StandRegisterImportFileFieldV3.LastClearcutYear,
            x => row.LastFinalFellingYear = x.Year, null, "Last clearcut year", rowNo, _errorSummary);
         AssignYear(standData, StandRegisterImportFileFieldV3.LastThinningYear,
            x => row.LastThinningYear = x.Year, null, "Last thinning year", rowNo, _errorSummary);
         AssignYear(standData, StandRegisterImportFileFieldV3.LastFertilizationYear,
            x => row.LastFertilizationYear = x.Year, null, "Last fertilization year", rowNo, _errorSummary);
         AssignYear(standData, StandRegisterImportFileFieldV3.LastRegenerationYear,
            x => row.LastRegenerationYear = x.Year, null, "Last regeneration year", rowNo, _errorSummary);
         AssignEnum<RegenerationMethodCode>(standData, StandRegisterImportFileFieldV3.RegenerationMethod,
            x => row.RegenerationMethod = x, null, rowNo, _errorSummary);
         AssignEnum<SpeciesGroupCode>(standData, StandRegisterImportFileFieldV3.RegenerationSpecies,
            x => row.RegenerationSpecies = x, null, rowNo, _errorSummary);
         AssignBool(standData, StandRegisterImportFileFieldV3.RegenerationBreeded,
            x => row.RegenerationBreeded = x, false, rowNo, _errorSummary);

         // codes below this value are species group codes, codes above are species codes
         const int ambiguousSpeciesCode = 10;
         int regSpeciesCode;
         // Column 95 holds a regeneration species number. Below 10 it is a species group code;
         // above 10 it is a species code converted to its group. Exactly 10 is asked once through
         // SpeciesCodeDialog, shown directly and not through the delegate. Cancel throws a line
         // error, and the answer is kept for every later line. The result replaces the group
         // assigned just above.
         if (int.TryParse(standData[95], out regSpeciesCode))
         {
            if (regSpeciesCode == ambiguousSpeciesCode)
            {
               if (!_useSpeciesCode.HasValue)
               {
                  Form form = new SpeciesCodeDialog();
                  DialogResult formResult = form.ShowDialog();
                  switch (formResult)
                  {
                     case DialogResult.Cancel:
                        throw new ApplicationException(Resources.StandRegisterImporter_ImportCancelled);
                     case DialogResult.Yes:
                        _useSpeciesCode = true;
                        break;
                     default:
                        _useSpeciesCode = false;
                        break;
                  }
               }
            }

            if ((regSpeciesCode == ambiguousSpeciesCode && !_useSpeciesCode.Value) ||
                regSpeciesCode < ambiguousSpeciesCode)
            {
               SpeciesGroupCode regenerationSpecies = (SpeciesGroupCode) regSpeciesCode;
               row.RegenerationSpecies = (int) regenerationSpecies;
            }
            else if ((regSpeciesCode == ambiguousSpeciesCode && _useSpeciesCode.Value) ||
                     regSpeciesCode > ambiguousSpeciesCode)
            {
               SpeciesGroupCode regenerationSpecies =
                  SpeciesCodeConverter.GetSpeciesGroupCode((SpeciesCode) regSpeciesCode);
               row.RegenerationSpecies = (int) regenerationSpecies;
            }
         }

         AssignDouble(standData, StandRegisterImportFileFieldV3.DeadWoodTotal,
            x => { row.DeadWoodTotal = x; }, null, rowNo, _errorSummary);
         AssignDouble(standData, StandRegisterImportFileFieldV3.DeadWoodDecayClass1,
            x => { row.DeadWoodDecayClass1 = x; }, null, rowNo, _errorSummary);
         AssignDouble(standData, StandRegisterImportFileFieldV3.DeadWoodDecayClass2,
            x => { row.DeadWoodDecayClass2 = x; }, null, rowNo, _errorSummary);
         AssignDouble(standData, StandRegisterImportFileFieldV3.DeadWoodDecayClass3,
            x => { row.DeadWoodDecayClass3 = x; }, null, rowNo, _errorSummary);
         AssignDouble(standData, StandRegisterImportFileFieldV3.DeadWoodDecayClass4,
            x => { row.DeadWoodDecayClass4 = x; }, null, rowNo, _errorSummary);
         AssignDouble(standData, StandRegisterImportFileFieldV3.DeadWoodDecayClass5,
            x => { row.DeadWoodDecayClass5 = x; }, null, rowNo, _errorSummary);

         AssignString(standData, StandRegisterImportFileFieldV3.Note,
            x => { row.Note = x; }, "", rowNo, _errorSummary);

         AssignInt(standData, StandRegisterImportFileFieldV3.UserDefinedVariable1,
            x => row.UserDefined1 = x, null, rowNo, _errorSummary);
         AssignInt(standData, StandRegisterImportFileFieldV3.UserDefinedVariable2,
            x => row.UserDefined2 = x, null, rowNo, _errorSummary);
         AssignInt(standData, StandRegisterImportFileFieldV3.UserDefinedVariable3,
            x => row.UserDefined3 = x, null, rowNo, _errorSummary);
         AssignInt(standData, StandRegisterImportFileFieldV3.UserDefinedVariable4,
            x => row.UserDefined4 = x, null, rowNo, _errorSummary);
         AssignInt(standData, StandRegisterImportFileFieldV3.UserDefinedVariable5,
            x => row.UserDefined5 = x, null, rowNo, _errorSummary);
         AssignFloat(standData, StandRegisterImportFileFieldV3.UserDefinedVariable6,
            x => row.UserDefined6 = x, null, rowNo, _errorSummary);
         AssignFloat(standData, StandRegisterImportFileFieldV3.UserDefinedVariable7,
            x => row.UserDefined7 = x, null, rowNo, _errorSummary);
         AssignFloat(standData, StandRegisterImportFileFieldV3.UserDefinedVariable8,
            x => row.UserDefined8 = x, null, rowNo, _errorSummary);
         AssignFloat(standData, StandRegisterImportFileFieldV3.UserDefinedVariable9,
            x => row.UserDefined9 = x, null, rowNo, _errorSummary);
         AssignFloat(standData, StandRegisterImportFileFieldV3.UserDefinedVariable10,
            x => row.UserDefined10 = x, null, rowNo, _errorSummary);

         if (useStandAgeApproach && !isNcSplitFromOther)
         {
            var siteIndex = new SiteIndexCalculator();
            // The calculator reads a stand object as the forest database's entity.
            var standObject = new BaseLayer.Database.ForestDb.Models.StandObjectEntity
            {
               Altitude = row.IsAltitudeNull() ? (float?)null : row.Altitude,
               Latitude = row.IsLatitudeNull() ? (float?)null : row.Latitude,
               ClimateCode = row.IsClimateCodeNull() ? 0 : row.ClimateCode,
               Ditch = row.Ditch,
               SoilDepthCode = row.IsSoilDepthCodeNull() ? (int?)null : row.SoilDepthCode,
               TextureCode = row.IsTextureCodeNull() ? (int?)null : row.TextureCode,
               SoilMoistCode = row.IsSoilMoistCodeNull() ? (int)SoilMoistureType.Mesic : row.SoilMoistCode,
               SoilWaterCode = row.IsSoilWaterCodeNull() ? (int?)null : row.SoilWaterCode,
               Slope = row.IsSlopeNull() ? (int?)null : row.Slope,
               SlopeDirectionCode = row.IsSlopeDirectionCodeNull() ? (int?)null : row.SlopeDirectionCode,
               Peat = row.Peat,
               VegetationTypeCode = row.IsVegetationTypeCodeNull() ? (int)VegetationType.Bilberry : row.VegetationTypeCode,
               GroundLayerCode = row.IsGroundLayerCodeNull() ? (int?)null : row.GroundLayerCode,
               SiteIndexSpecies = row.IsSiteIndexSpeciesNull() ? (int?)null : row.SiteIndexSpecies,
               CloseToCoast = row.IsCloseToCoastNull() ? (bool?)null : row.CloseToCoast
            };
            row.CalculatedSIS = (float) siteIndex.GetSiteIndex(standObject, (CountyCode)row.CountyCode);
         }

         // Set-aside type and the split flags are read only when the line is long enough to hold
         // those columns.
         if (standData.Length > 109)
         {
            AssignInt(standData, StandRegisterImportFileFieldV3.SetAsideType, 
               x => row.SetAsideType = x,null, rowNo, _errorSummary);
         }

         if (createdDuringImport)
         {
           
            AssignBool(standData, StandRegisterImportFileFieldV3.IsNcUnitCreatedDuringImport,
               x => row.IsNcUnitCreatedDuringImport = x, false, rowNo, _errorSummary);
         }

         if (standData.Length > 116)
         {
            AssignBool(standData, StandRegisterImportFileFieldV3.NcAreaSplitDuringImport,
               x => row.NcAreaSplitDuringImport = x, false, rowNo, _errorSummary);
         }

         // A row without basal area passes only when its heights suggest a young stand.
         if (!checkBasalAreaAndHeight(row))
         {
            // This might very well be insufficient data so we just error it rather than warning.
            throw new ApplicationException(Resources.StandRegisterImporter_Basal_Area_required);
         }

         // The row is added only after every check above passed, so a failing line leaves no
         // partial row behind.
         dsTarget.StandObject.Rows.Add(row);
      }

      /// <summary>
      /// True when basal area is positive. Otherwise the mean height is computed with
      /// StandObjectCalculator. If it equals the given mean height, the stand passes with a height
      /// of 7 or less; if not, with a computed height below 10. For example, a given and computed
      /// height of 5 passes, while 8 fails.
      /// </summary>
      private bool checkBasalAreaAndHeight(StandObjectRow row)
      {
         if (!row.IsBasalAreaNull() && row.BasalArea > 0)
         {
            return true;
         }

         StandObjectData data = new StandObjectData(row);
         double meanHeightTotal = row.IsMeanHeightTotalNull() ? 0 : row.MeanHeightTotal;
         double calculatedHeight = StandObjectCalculator.CalculateMeanHeight(data, 800, false);
         if (Math.Abs(calculatedHeight - meanHeightTotal) < 0.00000001)
         {
            return meanHeightTotal <= 7;
         }

         return calculatedHeight < 10;
      }

      /// <summary>
      /// Checks stand stems and, for each species with both a proportion and a mean diameter, its
      /// diameter, stems and basal area. It skips rows without basal area and rows with a total
      /// mean height between 0 and 6. Species columns are reached by reflection through names built
      /// from the SpeciesGroupCode values, so each enum name must match a dataset column.
      /// </summary>
      private void checkStemsAndDiametersValid(StandObjectRow row)
      {
         if (row.IsBasalAreaNull())
         {
            return;
         }

         if (!row.IsMeanHeightTotalNull())
         {
            if (row.MeanHeightTotal > 0 && row.MeanHeightTotal < 6)
            {
               // some data seem to have missing diameters per forest type things and only have calculated them for overstorey.
               // since that should be the dominant type the total height in relation to the species height should work quite well.
               return;
            }
         }
         float basalArea = row.BasalArea;

         //Check stems holds somewhat normal per hectar values
         if (row.Stems < 0 || row.Stems > 20000)
         {
            // The number of stems per hectare exceeds the possible range (0 - 20000) for stand {0}
            throw new ApplicationException(String.Format(DomainResources.StandRegisterImporter_Invalid_number_of_stems,
               row.Stems, 0, 20000));
         }

         foreach (SpeciesGroupCode speciesGroupCode in SpeciesCollection.KeysWithoutUnknown)
         {
            //Finding if there are non-null values for this fractionally used species.
            var getMethInfoMeanDiameter = row.GetType().GetMethod("IsMeanDiameter_" + speciesGroupCode + "Null");
            var getMethInfoProportion = row.GetType().GetMethod("IsProportion_" + speciesGroupCode + "Null");

            if (!(bool) getMethInfoMeanDiameter.Invoke(row, null) && !(bool) getMethInfoProportion.Invoke(row, null))
            {
               var diamMethodInfo = row.GetType().GetProperty("MeanDiameter_" + speciesGroupCode);
               double diameter = (double) diamMethodInfo.GetValue(row, null);
               float proportion =
                  (float) (row.GetType().GetProperty("Proportion_" + speciesGroupCode).GetValue(row, null));
               float basalAreaSpecies = basalArea * proportion;
               double stemsSpecies = MeanDiameterConverter.CalculateStemsFromDg(basalAreaSpecies, diameter);
               string speciesText = ResourceEnumConverter
                  .ConvertGenericToString(speciesGroupCode).ToLower();

               //Check diameter
               if (diameter > double.Epsilon)
               {
                     // A diameter below 1 is set to 0 in the row, so that species is skipped in
                     // the checks below.
                     if (diameter < 1)
                     {
                        diamMethodInfo.SetValue(row, 0.0, null);
                        diameter = 0;
                     }
                     else if (diameter > 1000)
                     {
                        //Diameter for species speciesGroupCode has an unrealistic value (diameter > 1000 cm). Please make the necessary corrections.
                        throw new ApplicationException(String.Format(
                           Resources.StandRegisterImporter_Invalid_diameter, speciesText, diameter, 1, 1000));
                     }
               }

               // Basal area per stem is the species basal area times 10000 over its stems. For
               // example, basal area 20, proportion 0.5 and 1000 stems give 10, 500 stems and 200
               // per stem, then converted to a diameter.
               double totStems = proportion * row.Stems;
               if (totStems > 0)
               {
                     double basalAreaPerStem = basalAreaSpecies * 10000f / totStems;
                     double totalDiameter = CommonForestModelCalculator.BasalAreaToDiameter(basalAreaPerStem);
                     if (totalDiameter > 300)
                     {
                        throw new ApplicationException(
                           $"Basal area is too high in proportion to the amount of stems on this plot");
                     }

                     // A diameter above 100 asks once through showWarning; No throws a cancel
                     // exception, which makes fillDataSet set Cancelled. Later rows reuse the
                     // cached answer.
                     if (totalDiameter > 100
                         && showWarning("DiameterWarning",
                            string.Format(Resources.StandRegisterImporter_DiameterWarningText,
                               row.StandId, totalDiameter / 100.0),
                            Resources.StandRegisterImporter_DiameterWarningTitle, MessageBoxButtons.YesNo) ==
                         DialogResult.No)
                     {
                        // import cancelled by user
                        throw new HeurekaCancelException(Resources.StandRegisterImporter_ImportCancelled, true);
                     }
               }
               
               if (diameter < double.Epsilon || basalAreaSpecies < double.Epsilon)
               {
                     continue;
               }

               if (basalAreaSpecies > 1000)
               {
                     //Basal area for species (speciesText) has a too high value (basal area > 1000 m2/ha). Please make the necessary corrections.
                     throw new ApplicationException(
                        string.Format(Resources.StandRegisterImporter_Invalid_basal_area, speciesText,
                           diameter, 1000));
               }

               // The species stem count from basal area and diameter must lie within 0 to 1000000.
               if (diameter > double.Epsilon && stemsSpecies < 0.0 || stemsSpecies > 1000000.0)
               {
                     // Number of stems for species (SpeciesText) has a too high/low value. Please make the necessary corrections.
                     throw new ApplicationException(string.Format(CultureInfo.InvariantCulture,
                        Resources.StandRegisterImporter_Invalid_stems, speciesText, stemsSpecies,
                        0, 1000000));
               }
            }
         }
      }

      /// <summary>
      /// Element-by-element copy, so later edits to the copy, such as the "_NC" rename, leave the
      /// source line unchanged; null gives null.
      /// </summary>
      private string[] copyStringArray(string[] lineStand)
      {
         if (lineStand == null)
         {
            return null;
         }

         string[] retStand = new string[lineStand.Length];
         for (int i = 0; i < lineStand.Length; i++)
         {
            retStand[i] = lineStand[i];
         }

         return retStand;
      }

      /// <summary>
      /// Returns the cached answer for a key, even None, without asking again; otherwise it asks
      /// once and stores the answer. _warnings exists only on importers made with the database
      /// constructor.
      /// </summary>
      private DialogResult showWarning(string key, string text, string title, MessageBoxButtons buttons)
      {
         DialogResult res;
         if (_warnings.TryGetValue(key, out res))
         {
            return res;
         }

         _warnings[key] = res = messageBoxShow(text, title, buttons, MessageBoxIcon.Warning);
         return res;
      }

      //Combined function for proportions and para values
      //Empty proportions should be empty paravalues as well.
      private static void recalculateProportions(StandObjectRow row)
      {
         float sumProportions = 0f;

         //Component proportions are NULL if unused (not NULL if proportion = 0)
         foreach (SpeciesGroupCode speciesGroupCode in SpeciesCollection.KeysWithoutUnknown)
         {
            float prop =
               (float) (row.GetType().GetProperty("Proportion_" + speciesGroupCode).GetValue(row, new object[0]));
            sumProportions += prop;
         }

         if (!row.IsSpecies_UserNull() && !row.IsProportion_Species_UserNull())
         {
            try
            {
               int? speciesGroupCode = row.Species_User;

               // if it is not Unknown it must be a Pine, Spruce, Contorta or any of the hardwood types

               if (!Enum.IsDefined(typeof(SpeciesCode), speciesGroupCode))
               {
                  throw new ApplicationException("Invalid User species code.");
               }

               //no "GetSpeciesGroupCode" call is needed, we already have a "fancy" SpeciesCode!

               sumProportions += row.Proportion_Species_User;
            }
               // The species fields may be empty when a selected XML element do not have subelements.
               //This is a way to find out if a species exist. 
               // But parameters SpeciesProportions, MeanDiameter and MeanHeight check that the species exist in program since speciesIndex was retrieved
            catch (StrongTypingException)
            {
            }
         }

         if (sumProportions.Equals(0) && !row.IsSiteIndexSpeciesNull())
         {
            //set proportion to 1 if not given in case the site index species is given
            if (row.SiteIndexSpecies == (int)SpeciesGroupCode.Pine)
            {
               row.Proportion_Pine = 1;
            }
            if (row.SiteIndexSpecies == (int)SpeciesGroupCode.Spruce)
            {
               row.Proportion_Spruce = 1;
            }
         }
         else if (sumProportions > 0)
         {
            if (sumProportions < 1 || sumProportions > 1)
            {
               foreach (SpeciesGroupCode speciesGroupCode in SpeciesCollection.KeysWithoutUnknown)
               {
                  PropertyInfo getProp = row.GetType().GetProperty("Proportion_" + speciesGroupCode);
                  float prop = (float) getProp.GetValue(row, new object[0]);
                  prop = prop / sumProportions;
                  getProp.SetValue(row, prop, new object[0]);
               }

               if (!row.IsProportion_Species_UserNull())
               {
                  row.Proportion_Species_User = row.Proportion_Species_User / sumProportions;
               }
            }
            //else, inga ändringar behövs
         }
      }

      /// <summary>
      /// Spreads basal area over species by proportion and derives each species' stems from its
      /// quadratic mean diameter. totBasalArea sums those stems. Stems are scaled so their total
      /// matches the row's stems, and each diameter is recomputed from the scaled stems. For
      /// example, species stems totalling 900 against row stems of 1200 scale each by 1200/900.
      /// </summary>
      private void recalculateQuadraticMeanDiameterForSpecies(StandObjectRow row)
      {
         if (row.IsBasalAreaNull())
         {
            return;
         }

         if (row.IsStemsNull())
         {
            return;
         }

         var stems = new SpeciesCollection();
         var totBasalAreas = new SpeciesCollection();
         double totBasalArea = 0.0;

         foreach (SpeciesGroupCode speciesGroupCode in SpeciesCollection.KeysWithoutUnknown)
         {
            //Component proportions are NULL if unused (not NULL if proportion = 0)
            var basalAreaProp =
               (float) (row.GetType().GetProperty("Proportion_" + speciesGroupCode).GetValue(row, new object[0]));
            totBasalAreas[speciesGroupCode] = basalAreaProp * row.BasalArea;

            double dg = (double) (row.GetType().GetProperty("QuadraticMeanDiameter_" + speciesGroupCode).GetValue(row,
               new object[0]));
            stems[speciesGroupCode] = MeanDiameterConverter.CalculateStemsFromDg(totBasalAreas[speciesGroupCode], dg);

            totBasalArea += stems[speciesGroupCode];
         }

         double ratio = totBasalArea > 0 ? row.Stems / totBasalArea : 1.0;

         foreach (SpeciesGroupCode speciesGroupCode in SpeciesCollection.Keys)
         {
            if (speciesGroupCode != SpeciesGroupCode.Unknown)
            {
               //Correct stems
               stems[speciesGroupCode] = stems[speciesGroupCode] * ratio;

               //Calc qmd
               PropertyInfo dgProp =
                  row.GetType().GetProperty("QuadraticMeanDiameter_" + speciesGroupCode);
               var dg =
                  MeanDiameterConverter.CalculateMeanDiameterDg(totBasalAreas[speciesGroupCode],
                     stems[speciesGroupCode]);
               dgProp.SetValue(row, dg, new object[0]);
            }
         }
      }

      #region fixture functions for empty ProgressChanged events
      /// <summary>
      /// No-op handlers so the in-memory import can raise its events, which are invoked without
      /// null checks.
      /// </summary>
      private static void fixtureProgressChanged(object sender, CancelEventArgs args)
      {
      }

      private static void fixtureStatusChanged(object sender, StatusEventArgs args)
      {
      }

      #endregion fixture functions for empty ProgressChanged events
      
      #region ILongRunningOperation members
      /// <summary>
      /// The whole import is reported as a single big step.
      /// </summary>
      public int NumberOfBigSteps
      {
         get { return 1; }
      }

      /// <summary>
      /// Raised directly by ImportStand and fillDataSet, so a subscriber must be attached before
      /// any import runs.
      /// </summary>
      public event EventHandler<StatusEventArgs> StatusChanged;

      /// <summary>
      /// Raised after each main stand of the first pass; a handler can set Cancel to stop the
      /// import.
      /// </summary>
      public event CancelEventHandler ProgressChanged;
      public event CancelEventHandler WorkChanged;

      private Exception _lastException = null;

      /// <summary>
      /// Runs ImportStand and never lets an exception out; it stores the exception and -1 for
      /// Import to read and rethrow.
      /// </summary>
      public void DoWork()
      {
         try
         {
            _lastStandId = ImportStand(_standRegisterDescription, _standRegisterNote, _dataUsageType);
         }
         catch (Exception ex)
         {
            _lastException = ex;
            _lastStandId = -1;
         }
      }

      /// <summary>
      /// Aliases from the last parse: the file's aliases for text input, an empty array for XML,
      /// null before any parse.
      /// </summary>
      public string[] ColumnAliases
      {
         get { return _lastColumnAliases; }
      }

      public string[] UserDefinedNotIncluded
      {
         get { return _lastUserDefinedNotIncluded; }
      }

      private ErrorSummary _errorSummary;

      /// <summary>
      /// Collected line errors of the last parse; it stays null when parsing stopped before the
      /// line pass, for example on an empty source.
      /// </summary>
      public ErrorSummary LastImportErrorSummary
      {
         get { return _errorSummary; }
      }

      public Exception LastException
      {
         get { return _lastException; }
      }

      #endregion


      private Encoding _encoding;
      /// <summary>
      /// Shows a prompt and returns the user's choice; when unset every prompt returns None and
      /// imports go on with the choices that None leads to.
      /// </summary>
      public Func<MessageBoxArgs,DialogResult> DisplayMessageBoxDelegate;
   }
}
