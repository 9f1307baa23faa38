/*
 * Reads a delimited stand register file, works out its separator and key column positions from the
 * header line, and appends output columns for parent stand, set-aside type, blue class and four
 * proportions. Data lines are grouped by stand id into records that are loaded on first use and
 * cached until a different file is set. CreateNewCsvFile walks the features of a polygon feature
 * set and matches each one to its original record through a key column. It then either passes that
 * record through or clones it, scales its area columns by the feature's area proportion and fills
 * the appended columns. Header parsing in setColumnNames must happen before records are read,
 * since every index used later comes from it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DotSpatial.Data;
using Teldevex.Heureka.Geoprocessing.Helpers;

namespace Teldevex.Heureka.Geoprocessing.BufferZones {
    public class HeurekaCsvFileManager {
        private IList<string> _columnNames;
        private string _fileName;
        /// <summary>
        /// Maps stand id to record; null means not yet loaded (see OriginalStandRecords).
        /// </summary>
        private Dictionary<string, StandRegisterRecord> _originalStandRecords;
        /// <summary>
        /// Column indices stay -1 when the header lacks that column.
        /// </summary>
        private int _standIdIndex = -1;
        /// <summary>
        /// Replaced on each header read by whichever of ';' or ',' occurs more often in the header.
        /// </summary>
        private char _separator = ';';
        private int _layerIndex = -1;
        private int _prodAreaIndex = -1;
        /// <summary>
        /// Holds the index of each area column kind found in the header; only these columns are
        /// scaled in CreateNewCsvFile.
        /// </summary>
        private IDictionary<AreaType, int> _areaIndices = new Dictionary<AreaType, int>();
        private int _parentStandIdColIndex;
        private int _setAsideTypeColIndex;
        private bool _addSetAsideCol;
        /// <summary>
        /// Set by addAdditionalColumns when the column was appended rather than found, which tells
        /// getStandRegisterRecords to pad each data line with an empty field.
        /// </summary>
        private bool _addParentIdCol;
        private bool _addBlueTargetClassCol;
        private int _blueTargetClassIndex;
        private int _propVOcolIndex;
        private int _propVScolIndex;
        private int _propVFcolIndex;
        private int _propVGcolIndex;

        /// <summary>
        /// If the file does not exist, the setter ignores it, which leaves FileName and ColumnNames
        /// null.
        /// </summary>
        public HeurekaCsvFileManager(string fileName) {
            if (String.IsNullOrEmpty(fileName)) {
                throw new Exception("File name has no value");
            }
            FileName = fileName;
        }

        public IList<string> ColumnNames => _columnNames;

        public string FileName {
            get => _fileName;
            set {
                // Only an existing file that differs from the current one is taken; the record
                // cache is cleared so that records are read again with the new header's indices.
                if ((_fileName != value) &&
                    File.Exists(value)) {
                    _fileName = value;
                    _originalStandRecords = null;
                    setColumnNames();
                }
            }
        }

        /// <summary>
        /// Reads just the first line of the file and rebuilds the column list and all indices from
        /// it.
        /// </summary>
        public void setColumnNames() {
            _columnNames = new List<string>();
            if (String.IsNullOrEmpty(FileName)) {
                return;
            }
            string firstLine;
            using (StreamReader sr = new StreamReader(FileName)) {
                firstLine = sr.ReadLine();
            }
            // The indices and area columns found in any earlier file are reset.
            _standIdIndex = -1;
            _layerIndex = -1;
            _areaIndices.Clear();
            if (!string.IsNullOrEmpty(firstLine)) {
                // Semicolons win only when they are strictly more frequent; e.g. "StandId;Layer,x"
                // has one of each and so selects ','.
                int semicolonCount = firstLine.Count(s => s == ';');
                int commaCount = firstLine.Count(s => s == ',');
                _separator = semicolonCount > commaCount ? ';' : ',';
                _columnNames = firstLine.Split(_separator).ToList();
                int cnIndex = 0;
                foreach (string cn in _columnNames) {
                    // Known column names match case-insensitively, e.g. "standid" or "StandID".
                    string cnUp = cn.ToUpper();
                    if (cnUp == "STANDID") {
                        _standIdIndex = cnIndex;
                    }
                    if (cnUp == "LAYER") {
                        _layerIndex = cnIndex;
                    }

                    if (cnUp == "PRODAREA") {
                        // Dictionary.Add throws if the header holds the same area column twice.
                        _areaIndices.Add(AreaType.ProdArea, cnIndex);
                        _prodAreaIndex = cnIndex;
                    }
                    if (cnUp == "TOTALAREA") {
                        _areaIndices.Add(AreaType.TotalArea, cnIndex);
                    }
                    if (cnUp == "NCAREA") {
                        _areaIndices.Add(AreaType.NcArea, cnIndex);
                    }
                    if (cnUp == "IMPAREA") {
                        _areaIndices.Add(AreaType.ImpArea, cnIndex);
                    }
                    cnIndex++;
                }
            }
            // Output columns always come after the input columns, so data lines must be padded to
            // the same length when read.
            addAdditionalColumns();
        }

        /// <summary>
        /// Reuses an existing ParentStandId or SetAsideType column (exact-case match) but always
        /// appends BlueClass, PropVO, PropVS, PropVF and PropVG, giving five extra fields per line.
        /// A BlueClass column already present, in any case, is renamed so that only the appended
        /// one gets filled.
        /// </summary>
        public void addAdditionalColumns() {
            _addParentIdCol = false;
            _addSetAsideCol = false;
            _addBlueTargetClassCol = false;

            if (_columnNames.All(s => s != "ParentStandId")) {
                _columnNames.Add("ParentStandId");
                _parentStandIdColIndex = _columnNames.Count - 1;
                _addParentIdCol = true;
            } else {
                _parentStandIdColIndex = _columnNames.IndexOf("ParentStandId");
            }

            if (_columnNames.All(s => s != "SetAsideType")) {
                _columnNames.Add("SetAsideType");
                _setAsideTypeColIndex = _columnNames.Count - 1;
                _addSetAsideCol = true;
            } else {
                _setAsideTypeColIndex = _columnNames.IndexOf("SetAsideType");
            }

            if (_columnNames.Any(s => s.ToUpper() == "BLUECLASS")) {

                var blCol = _columnNames.First(s => s.ToUpper() == "BLUECLASS");
                var blIndex = _columnNames.IndexOf(blCol);
                _columnNames[blIndex] = "BlueTargetClass_Old";
            }

                // These five appends run whatever the BlueClass check found, so
                // _addBlueTargetClassCol is always true after this method.
                _columnNames.Add("BlueClass");
                _blueTargetClassIndex = _columnNames.Count - 1;
                _addBlueTargetClassCol = true;

                _columnNames.Add("PropVO");
                _propVOcolIndex = _columnNames.Count - 1;

                _columnNames.Add("PropVS");
                _propVScolIndex = _columnNames.Count - 1;

                _columnNames.Add("PropVF");
                _propVFcolIndex = _columnNames.Count - 1;

                _columnNames.Add("PropVG");
                _propVGcolIndex = _columnNames.Count - 1;
        }

        public event EventHandler<string> NotifyMessage;

        private void notify(string message) {
            NotifyMessage?.Invoke(this, message);
        }

        /// <summary>
        /// Returns the stand id field of at most the first six data lines after the header, using
        /// the separator and index set by setColumnNames.
        /// </summary>
        public IList<string> GetPreviewStandIds() {
            var standIds = new List<string>();
            int lineCount = 0;
            using StreamReader sr = new StreamReader(FileName);
            sr.ReadLine(); // skip first line
            const int numberOfLines = 6;
            while (!sr.EndOfStream && lineCount < numberOfLines) {
                var splitArray = sr.ReadLine().Split(_separator);

                standIds.Add(splitArray[_standIdIndex]);
                lineCount++;
            }
            return standIds;
        }

        /// <summary>
        /// Loaded once on first access and cached; setting FileName to another file clears the cache.
        /// </summary>
        public Dictionary<string, StandRegisterRecord> OriginalStandRecords {
            get {
                if (_originalStandRecords == null) {
                    _originalStandRecords = getStandRegisterRecords();
                }
                return _originalStandRecords;
            }
            set => _originalStandRecords = value;
        }

        /// <summary>
        /// Commas in every field are turned into dots so that decimal commas parse as decimals.
        /// Lines that share a stand id are appended to one record's Data, and the record's layer
        /// comes from its first line.
        /// </summary>
        private Dictionary<string, StandRegisterRecord> getStandRegisterRecords() {
            var recordDictionary = new Dictionary<string, StandRegisterRecord>();
            using (var sr = new StreamReader(FileName)) {
                sr.ReadLine();
                while (!sr.EndOfStream) {
                    var rec = sr.ReadLine().Split(_separator).ToList();
                    for (int im = 0, len = rec.Count; im < len; im++) {
                        rec[im] = rec[im].Replace(',', '.');
                    }
                    int layer = 0;
                    // The layer is read only when the column exists; otherwise layer stays 0.
                    if (_layerIndex >= 0 && !string.IsNullOrWhiteSpace(rec[_layerIndex])) {
                        int.TryParse(rec[_layerIndex], out layer);
                    }
                    // The padding order matches the append order in addAdditionalColumns
                    // (ParentStandId, SetAsideType, then the five blue class fields), so fields
                    // line up with the header.
                    if (_addParentIdCol) {
                        rec.Add("");
                    }
                    if (_addSetAsideCol) {
                        rec.Add("");
                    }
                    if (_addBlueTargetClassCol) {
                        for (int i = 0; i < 5; i++) {
                            rec.Add("");
                        }
                    }
                    var id = rec[_standIdIndex];
                    if (recordDictionary.ContainsKey(id)) {
                        recordDictionary[id].Data.Add(rec.ToArray());
                    } else {
                        var sr2 = new StandRegisterRecord(rec[_standIdIndex], layer, rec.ToArray());
                        recordDictionary.Add(sr2.StandId, sr2);
                    }
                }
            }

            return recordDictionary;
        }

        /// <summary>
        /// The header is always semicolon-separated with a trailing ';', whatever separator the
        /// input used.
        /// </summary>
        private string createHeaderLine() {
            var line = "";
            foreach (var columnName in _columnNames) {
                line += columnName + ";";
            }
            return line;
        }

        /// <summary>
        /// Features whose key value has no original record are skipped. A feature with Edgezone 0
        /// passes its original record on unchanged.
        /// </summary>
        public void CreateNewCsvFile(IFeatureSet newStandPolygonsFeatureSet, string keyColumn, string newCsvFile) {
            
            int uniquizeMark = 1;

            IList<StandRegisterRecord> newStandRecords = new List<StandRegisterRecord>();
            Dictionary<string, StandRegisterRecord> origStandRecords = OriginalStandRecords;

            Dictionary<string, int> uniquizeDictionary = new ();

            foreach (var binarySf in newStandPolygonsFeatureSet.Features) {
                var stKey = binarySf.DataRow[keyColumn].ToString();
                if (origStandRecords.ContainsKey(stKey)) {
                    var originalStandRecord = origStandRecords[stKey];

                    // Each feature's DataRow must carry the Edgezone, BlueClass, PropVO, PropVS,
                    // PropVF, PropVG and PropOrigArea columns, and Edgezone must parse as an
                    // integer.
                    var setAsideType = Int32.Parse(binarySf.DataRow["Edgezone"].ToString());
                    string itemblueClass = binarySf.DataRow["BlueClass"].ToString();
                    string itempropVO = binarySf.DataRow["PropVO"].ToString();
                    string itempropVS = binarySf.DataRow["PropVS"].ToString();
                    string itempropVF = binarySf.DataRow["PropVF"].ToString();
                    string itempropVG = binarySf.DataRow["PropVG"].ToString();

                    double? originArea = binarySf.DataRow["PropOrigArea"].ToString().ConvertToDouble();

                    if (originArea == null) {
                        throw new DotSpatial.Data.NullException("Productive area is missing in csv-file or stand " + originalStandRecord.StandId);
                    }

                    string itemStandId = binarySf.DataRow[keyColumn].ToString();
                    if (setAsideType != 0) {
                        // Partial border zones of type 2 get a per-stand counter suffix so that
                        // several pieces of one stand stay distinct: stand "A" with two such
                        // features becomes "A_BZ_1" and then "A_BZ_2". The new id is also written
                        // back to the feature.
                        if (originArea < 0.99999 && setAsideType == 2) {

                            if (!uniquizeDictionary.ContainsKey(itemStandId)) {
                                uniquizeDictionary.Add(itemStandId, 1);
                            } else {
                                uniquizeDictionary[itemStandId] += 1;
                            }
                            uniquizeMark = uniquizeDictionary[itemStandId];

                            itemStandId += "_BZ_" + uniquizeMark;

                            binarySf.DataRow[keyColumn] = itemStandId;
                        
                        }
                        // Clone receives the id, possibly suffixed, and the stand id column index.
                        // The blue class and proportion fields below are filled for every nonzero
                        // set-aside type.
                        var newStandRecord = originalStandRecord.Clone(itemStandId, _standIdIndex);

                        foreach (object[] recordLine in newStandRecord.Data) {
                            // Area columns are scaled only when the proportion is at most about 1;
                            // e.g. a proportion of 0.4 with ProdArea 10 gives 4. ProdArea is
                            // always scaled, and other area columns only when they are not blank.
                            if (originArea < 1.00001) {
                                foreach (var kvp in _areaIndices) {
                                    if (kvp.Key == AreaType.ProdArea || !String.IsNullOrWhiteSpace(recordLine[kvp.Value].ToString())) {
                                        recordLine[kvp.Value] = (originArea * recordLine[kvp.Value].ToString().ConvertToDouble()).ToString();
                                    }
                                }

                                // Only type 2 pieces smaller than the whole stand record their
                                // source stand in ParentStandId.
                                if (originArea < 1 && setAsideType == 2) {
                                    recordLine[_parentStandIdColIndex] = originalStandRecord.StandId;
                                }
                            }
                            recordLine[_setAsideTypeColIndex] = setAsideType.ToString();
                            recordLine[_blueTargetClassIndex] = itemblueClass;
                            recordLine[_propVOcolIndex] = itempropVO.ToString();
                            recordLine[_propVScolIndex] = itempropVS;
                            recordLine[_propVFcolIndex] = itempropVF;
                            recordLine[_propVGcolIndex] = itempropVG;
                        }
                        newStandRecords.Add(newStandRecord);
                    } else {
                        //------ NO setAside
                        newStandRecords.Add(originalStandRecord);
                    }
                    
                }
            }
           
            // Records are written in the order their features were visited.
            saveNewCsvFile(newStandRecords, newCsvFile);
        }

        private void saveNewCsvFile(IList<StandRegisterRecord> newStandRecords, string outputCsvfileName) {
            using (StreamWriter sw = new StreamWriter(outputCsvfileName)) {
                sw.WriteLine(createHeaderLine());
                foreach (StandRegisterRecord standRecord in newStandRecords) {
                    var newLine = standRecord.ToCsvString();
                    sw.WriteLine(newLine);
                }
            }
        }
    }
}
