/*
 * Turns rows imported from a CSV file into a lookup from treatment unit and period to a control
 * category. Each row names a treatment unit by its description and two area levels, and also gives
 * a category name and a period. ImportFromFile reads the rows. CacheFromProject must then resolve
 * each row's treatment unit through the project's forest database and its category through the
 * project's items. Only after that does GetControlCategoryForTreatmentUnit answer queries.
 * Serialization keeps the guid, file name, alias and raw rows but not the resolved cache, so a
 * deserialized instance must be cached again.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using Teldevex.Heureka.BaseLayer.ConfigurationHandling;
using Teldevex.Heureka.BaseLayer.DbHandling;
using Teldevex.Heureka.BaseLayer.Projects;
using Teldevex.Heureka.BaseLayer.Utilities;
using Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.DomainLayer.ProjectHandling;

namespace Teldevex.Heureka.DomainLayer.ForestDomainHandling.CategoryConfigs {
    [Serializable]
    public class CategoryConfig : ICategoryConfig, ISerializable {
        #region private members

        /// <summary>
        /// One imported line, kept unresolved so it can be serialized and later resolved against a
        /// project; PropertySerializer handles both directions.
        /// </summary>
        [Serializable]
        private class CategoryRow : ISerializable {
            public string AreaLevel2 { get; set; }
            public string AreaLevel3 { get; set; }
            public string Description { get; set; }
            public int Period { get; set; }
            public string CategoryName { get; set; }

            public CategoryRow(string areaLevel2, string areaLevel3, string description, string categoryName,
                int period) {
                AreaLevel2 = areaLevel2;
                AreaLevel3 = areaLevel3;
                Description = description;
                CategoryName = categoryName;
                Period = period;
            }

            public CategoryRow(SerializationInfo info, StreamingContext context) {
                PropertySerializer.Deserialize(this, info);
            }

            public void GetObjectData(SerializationInfo info, StreamingContext context) {
                PropertySerializer.Serialize(this, info);
            }
        }


        /// <summary>
        /// Categories for one treatment unit, keyed by starting period and kept in ascending order
        /// so GetForPeriod can scan from the front; each period appears at most once.
        /// </summary>
        private class PeriodCategoryList {
            private readonly List<Tuple<int, IControlCategory>> _list;

            public PeriodCategoryList() {
                _list = new List<Tuple<int, IControlCategory>>();
            }

            public void Add(int period, IControlCategory cc) {
                var tuple = new Tuple<int, IControlCategory>(period, cc);

                // A duplicate period overwrites the earlier entry in place, so the later row wins,
                // and the order stays sorted because the key is unchanged.
                for (int i = 0; i < _list.Count; i++) {
                    if (_list[i].Item1 == period) {
                        // replace existing entry
                        _list[i] = tuple;
                        return;
                    }
                }

                _list.Add(tuple);
                // Sorting after each append keeps the list ordered whatever order the rows were
                // imported in.
                sort();
            }

            private void sort() {
                _list.Sort(delegate(Tuple<int, IControlCategory> x, Tuple<int, IControlCategory> y) {
                    return x.Item1.CompareTo(y.Item1);
                });
            }

            public IControlCategory GetForPeriod(int period) {
                int i;
                // Advances i while the next entry starts at or before the requested period, so i
                // ends on the last such entry. With entries for 1, 5 and 10, period 7 gives the
                // entry for 5 and period 10 gives the entry for 10. Period 0 leaves i at -1, so
                // the method returns null.
                for (i = -1; i + 1 < _list.Count && _list[i + 1].Item1 <= period; i++) {
                }

                if (i != -1) return _list[i].Item2;
                return null;
            }
        }

        private List<CategoryRow> _importedData;
        private IDictionary<Guid, PeriodCategoryList> _treatmentUnitCategories;
        /// <summary>
        /// Set only after CacheFromProject resolves every row and never reset, so the cache is
        /// built at most once per instance.
        /// </summary>
        private bool _cached;
        private string _alias;
        private int _numUniqueTUnits;

        #endregion

        #region public members

        /// <summary>
        /// Each new configuration gets a fresh Guid; the deserialization constructor restores the
        /// saved one instead.
        /// </summary>
        public CategoryConfig(string filename) {
            Guid = Guid.NewGuid();

            Filename = filename;
            _importedData = new List<CategoryRow>();
            _treatmentUnitCategories = new Dictionary<Guid, PeriodCategoryList>();
        }

        /// <summary>
        ///     Deserialization constructor
        /// </summary>
        /// <param name="info"></param>
        /// <param name="context"></param>
        public CategoryConfig(SerializationInfo info, StreamingContext context) {
            Guid = (Guid) info.GetValue("Guid", typeof (Guid));
            Filename = info.GetString("Filename");
            _importedData = new List<CategoryRow>(info.GetCollection<CategoryRow>("ImportedData"));
            _treatmentUnitCategories = new Dictionary<Guid, PeriodCategoryList>();

            // Data saved without an Alias entry still loads, and DisplayName then falls back to
            // the file name.
            if (info.ContainsKey("Alias")) {
                _alias = info.GetString("Alias");
            }
        }

        #region ICategoryConfig Members
        public Guid Guid { get; private set; }

        public string Filename { get; set; }

        public int NumRows {
            get { return _importedData.Count; }
        }

        /// <summary>
        /// A null or whitespace alias falls back to the file name without directory or extension,
        /// so assigning a blank alias restores the file-based name.
        /// </summary>
        public string DisplayName {
            get {
                if (!string.IsNullOrWhiteSpace(_alias)) {
                    return _alias;
                }

                return Path.GetFileNameWithoutExtension(Filename);
            }
            set { _alias = value; }
        }

        /// <summary>
        /// Throws until CacheFromProject has completed. Returns null for a unit with no imported
        /// rows, or for a period earlier than the unit's first entry.
        /// </summary>
        public IControlCategory GetControlCategoryForTreatmentUnit(Guid treatmentUnitGuid, int period) {
            if (!_cached) {
                throw new Exception("Configuration cache not yet prepared");
            }

            PeriodCategoryList res;
            if (_treatmentUnitCategories.TryGetValue(treatmentUnitGuid, out res)) {
                return res.GetForPeriod(period);
            }

            return null;
        }

        /// <summary>
        /// Does nothing if the project has no AnalysisArea or the cache is already built. An
        /// exception while resolving a row leaves _cached false and the dictionary partly filled;
        /// the next call clears it and starts over.
        /// </summary>
        public void CacheFromProject(IProject project) {
            var analysisArea = project.GetItem<AnalysisArea>();
            if (analysisArea == null || _cached) {
                return;
            }

            _treatmentUnitCategories.Clear();

            using (DBBase db = DBFactory.GetDB(analysisArea.ForestDb)) {
                db.Open();

                // The previous row's keys and guid are kept so consecutive rows for the same unit
                // need one query; matching rows that are not adjacent are queried again.
                string areaLevel2 = null;
                string areaLevel3 = null;
                string description = null;
                Guid treatmentUnitGuid = Guid.Empty;

                foreach (CategoryRow row in _importedData) {
                    Guid tUnitGuid = Guid.Empty;

                    // reuse guid from previous round if possible
                    if (row.AreaLevel2 == areaLevel2 && row.AreaLevel3 == areaLevel3 && row.Description == description) {
                        tUnitGuid = treatmentUnitGuid;
                    } else {
                        // do the lookup
                        using (var reader = db.BuildCommand(buildQuery(row.AreaLevel2, row.AreaLevel3, row.Description))
                            .ExecuteReader()) {
                            // Exactly one match is required: a second result, or no result at all,
                            // raises an exception that names the keys.
                            int numFound = 0;
                            while (reader.Read()) {
                                numFound++;
                                if (numFound > 1) {
                                    throw new Exception("Ambiguous Treatment unit with Description: " +
                                                        row.Description +
                                                        ", AreaLevel2 = " + row.AreaLevel2 +
                                                        ", AreaLevel3 = " + row.AreaLevel3);
                                }
                                tUnitGuid = (Guid) reader[0];
                            }

                            if (numFound == 0) {
                                throw new Exception("No treatment unit matching Description: " + row.Description +
                                                    ", AreaLevel2 = " + row.AreaLevel2 +
                                                    ", AreaLevel3 = " + row.AreaLevel3 + " was found");
                            }
                        }
                    }

                    PeriodCategoryList plist;
                    if (!_treatmentUnitCategories.TryGetValue(tUnitGuid, out plist)) {
                        _treatmentUnitCategories[tUnitGuid] = plist = new PeriodCategoryList();
                    }

                    treatmentUnitGuid = tUnitGuid;
                    areaLevel2 = row.AreaLevel2;
                    areaLevel3 = row.AreaLevel3;
                    description = row.Description;

                    // Finds the category by name among the project's ControlCategory items; an
                    // unknown name stops the whole caching run.
                    var cc = project.GetItem(typeof (ControlCategory), row.CategoryName) as ControlCategory;
                    if (cc == null) {
                        throw new Exception("Could not find Control Category with name " + row.CategoryName);
                    }

                    plist.Add(row.Period, cc);
                }
            }

            _cached = true;
        }


        /// <summary>
        /// Adds one Area join per non-blank level, walking up the hierarchy. Level 3 becomes Area0,
        /// joined to the treatment unit's own area, and level 2 becomes the next alias, joined to
        /// the previous area's parent. For level 2 North and level 3 B, Area0 joins on
        /// TreatmentUnit.AreaGUID and Area1 on Area0.ParentAreaGuid. The filters are then
        /// Area0.Description = 'B' and Area1.Description = 'North'. If only one level is non-blank,
        /// it becomes Area0. If both are blank, only the description filter is left.
        /// </summary>
        private string buildQuery(string areaLevel2, string areaLevel3, string description) {
            var areaQueryArgs = new List<string>();

            if (!string.IsNullOrWhiteSpace(areaLevel3)) {
                areaQueryArgs.Add(areaLevel3);
            }
            if (!string.IsNullOrWhiteSpace(areaLevel2)) {
                areaQueryArgs.Add(areaLevel2);
            }

            string query = "select TreatmentUnit.TreatmentUnitGuid";

            for (int i = 0; i < areaQueryArgs.Count; i++) {
                query += string.Format(", Area{0}.Description as AreaLevel{1}", i, i);
            }

            query += " from TreatmentUnit";

            string parent = "TreatmentUnit.AreaGUID";
            for (int i = 0; i < areaQueryArgs.Count; i++) {
                query += string.Format(" join Area as Area{0} on {1} = Area{2}.AreaGUID", i, parent, i);
                parent = string.Format("Area{0}.ParentAreaGuid", i);

            }

            query += " where TreatmentUnit.Description = '" + escapeSqlLiteral(description) + "'";
            for (int i = 0; i < areaQueryArgs.Count; i++) {
                query += string.Format(" and Area{0}.Description = '{1}'", i, escapeSqlLiteral(areaQueryArgs[i]));
            }

            return query;
        }

        /// <summary>
        /// Doubles each single quote so the value fits inside a quoted literal: Oak's becomes
        /// Oak''s. A null value stays null.
        /// </summary>
        private static string escapeSqlLiteral(string value) {
            return value == null ? null : value.Replace("'", "''");
        }


        /// <summary>
        /// Alias is written even when it is null; the resolved cache and the _cached flag are not
        /// written.
        /// </summary>
        public void GetObjectData(SerializationInfo info, StreamingContext context) {
            info.AddValue("Guid", Guid);
            info.AddValue("Filename", Filename);
            info.AddCollection("ImportedData", _importedData);
            info.AddValue("Alias", _alias);
        }

        /// <summary>
        ///     Import data from CSV-format file
        /// </summary>
        /// <param name="filename"></param>
        public static CategoryConfig ImportFromFile(string filename) {
            var cc = new CategoryConfig(filename);
            // Each line, blank ones included, must split into exactly five fields: area level 2,
            // area level 3, unit description, category name and period, as in North;B;Stand
            // 12;Thinning;5. Values cannot be quoted, so a comma inside a value adds a column and
            // fails the import.
            string[] lines = File.ReadAllLines(filename);
            bool isFirst = true;
            foreach (string s in lines) {
                // ';' or ',' separator
                string[] entries = s.Split(';', ',');
                if (entries.Length < 5) {
                    throw new Exception("Columns missing from file");
                }
                if (entries.Length > 5) {
                    throw new Exception("Too many columns in file");
                }

                int dummy;
                // Only the first line may be a header, recognised by a fifth field that is not an
                // integer; a later non-integer period throws instead.
                if (isFirst && !int.TryParse(entries[4].Trim(), out dummy)) {
                    isFirst = false;
                    continue;
                    // skip column headers
                }

                isFirst = false;
                string areaLevel2 = entries[0].Trim();
                string areaLevel3 = entries[1].Trim();
                string description = entries[2].Trim();
                string categoryName = entries[3].Trim();
                int period;
                if (!int.TryParse(entries[4].Trim(), out period)) {
                    throw new Exception("Invalid period in file: " + entries[4].Trim());
                }

                var row = new CategoryRow(areaLevel2, areaLevel3, description, categoryName, period);
                cc._importedData.Add(row);
            }

            return cc;
        }
        #endregion
        #endregion
    }
}
