/*
 * Imports a five-column text table that names a control category for a treatment unit in a
 * planning period, and then resolves the rows against the forest database of the project's
 * analysis area. The unit is identified by its description and up to two area levels.
 * ImportFromFile only stores raw rows. CacheFromProject must run before
 * GetControlCategoryForTreatmentUnit, which throws otherwise; it turns each row into a treatment
 * unit guid and a ControlCategory held in a per-unit period list. Only the guid, file name, alias
 * and raw rows are serialized, so a deserialized config starts uncached and has to be cached
 * again.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using Microsoft.EntityFrameworkCore;
using Teldevex.Heureka.BaseLayer;
using Teldevex.Heureka.BaseLayer.ConfigurationHandling;
using Teldevex.Heureka.BaseLayer.Database.ForestDb;
using Teldevex.Heureka.BaseLayer.Database.ForestDb.Models;
using Teldevex.Heureka.BaseLayer.Projects;
using Teldevex.Heureka.BaseLayer.Utilities.Extensions;
using PropertySerializer = Teldevex.Heureka.BaseLayer.Utilities.PropertySerializer;
using Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.DomainLayer.ProjectHandling;

namespace Teldevex.Heureka.DomainLayer.ForestDomainHandling.CategoryConfigs
{
    /// <summary>
    /// Config for applying control categories to different parts of the forest
    ///  
    /// This is done by calling:
    ///  - CategoryConfig.ImportFromFile
    ///  - CategoryConfig.CacheFromProject
    ///  - CategoryConfig.GetControlCategoryForTreatmentUnit
    /// </summary>
    [Serializable]
    public class CategoryConfig : ICategoryConfig, ISerializable
    {
        /// <summary>
        /// Each new config gets a fresh Guid and starts with no rows and an empty, uncached lookup.
        /// </summary>
        public CategoryConfig(string filename)
        {
            Guid = Guid.NewGuid();
            Filename = filename;
            _importedData = new List<CategoryRow>();
            _treatmentUnitCategories = new Dictionary<Guid, PeriodCategoryList>();
        }

        /// <summary>
        /// Rebuilds from the serialized stream. The resolved lookup is not stored, so _cached stays
        /// false until CacheFromProject runs again.
        /// </summary>
        public CategoryConfig(SerializationInfo info, StreamingContext context)
        {
            Guid = (Guid)info.GetValue(nameof(Guid), typeof(Guid));
            Filename = info.GetString(nameof(Filename));
            _importedData = new List<CategoryRow>(info.GetCollection<CategoryRow>("ImportedData"));
            _treatmentUnitCategories = new Dictionary<Guid, PeriodCategoryList>();
            
            // Alias may be absent from the stream; then _alias stays null and DisplayName falls
            // back to the file name.
            if (info.ContainsKey("Alias"))
            {
                _alias = info.GetString("Alias");
            }
        }

        public int NumRows => _importedData.Count;

        /// <summary>
        /// Get the preferred control category for this treatment unit at this period
        /// 
        /// Returns NULL if no specified preference available.
        /// </summary>
        public IControlCategory GetControlCategoryForTreatmentUnit(Guid treatmentUnitGuid, int period)
        {
            // Calling this before CacheFromProject is an error rather than a silent null, since
            // null already means no preference.
            if (!_cached)
                throw new Exception("Configuration cache not yet prepared");

            // A unit absent from the imported table yields null. So does a unit whose earliest
            // listed period is later than the requested one.
            if (_treatmentUnitCategories.TryGetValue(treatmentUnitGuid, out var list))
            {
                return list.GetForPeriod(period);
            }

            return null;
        }

        /// <summary>
        /// Cache the category config by resolving the treatment unit guids
        /// </summary>
        public void CacheFromProject(IProject project)
        {
            var ar = project.GetItem<AnalysisArea>();
            // Without an analysis area nothing is resolved and _cached stays false. Once cached,
            // repeat calls do nothing, so a changed database or category set is not picked up.
            if (ar == null || _cached)
                return;

            // Clears entries left by an earlier call that threw part way, since _cached is only
            // set after every row has resolved.
            _treatmentUnitCategories.Clear();

            string lastArea2 = null;
            string lastArea3 = null;
            string lastTUName = null;
            Guid lastTU = Guid.Empty;
            foreach (var row in _importedData)
            {
                Guid tu;
                // Consecutive rows for the same unit reuse the last resolved guid and skip the
                // database. Imported fields are trimmed strings, never null, so the first row
                // never matches the initial nulls.
                if (row.AreaLevel2 == lastArea2 && row.AreaLevel3 == lastArea3 && row.Description == lastTUName)
                {
                    tu = lastTU;
                }
                else
                {
                    // A context is opened for each lookup and disposed at the end of this block; a
                    // missing ForestDb throws.
                    using var db = ar.ForestDb?.CreateForestContext() ?? throw new ArgumentNullException("ForestDb");
                    var q = db.TreatmentUnits.Where(tu => tu.Description == row.Description);

                    // With both levels given, the unit's area must carry the level-3 description
                    // and that area's parent the level-2 description.
                    if (!string.IsNullOrWhiteSpace(row.AreaLevel2) && !string.IsNullOrWhiteSpace(row.AreaLevel3))
                    {
                        q = q.Where(tu =>
                            tu.AreaNavigation.Description == row.AreaLevel3 &&
                            tu.AreaNavigation.ParentAreaGuid != null &&
                            tu.AreaNavigation.ParentArea.Description == row.AreaLevel2);
                    }
                    else if (!string.IsNullOrWhiteSpace(row.AreaLevel2) || !string.IsNullOrWhiteSpace(row.AreaLevel3))
                    {
                        // With exactly one level given, the blank one is empty after trimming, so
                        // the longer string is the given one; for example "" and "North" gives
                        // "North". It is matched against the unit's own area. With no levels, only
                        // the description filters.
                        var parentDescription = row.AreaLevel2.Length > row.AreaLevel3.Length ? row.AreaLevel2 : row.AreaLevel3;
                        q = q.Where(tu => tu.AreaNavigation.Description == parentDescription);
                    }

                    var candidates = q.Select(tu => tu.TreatmentUnitGuid).ToList();
                    
                    // Each row must resolve to exactly one unit; zero or several matches abort the
                    // whole caching.
                    if (candidates.Count == 0)
                        throw new Exception($"No treatment unit matching Description: {row.Description}, AreaLevel2 = {row.AreaLevel2}, AreaLevel3 = {row.AreaLevel3} was found");

                    if (candidates.Count > 1)
                        throw new Exception($"Ambiguous Treatment unit with Description: {row.Description}, AreaLevel2 = {row.AreaLevel2}, AreaLevel3 = {row.AreaLevel3}");

                    tu = candidates.Single();
                }

                // Several rows for one unit share one period list.
                if (!_treatmentUnitCategories.TryGetValue(tu, out var list))
                {
                    _treatmentUnitCategories[tu] = list = new PeriodCategoryList();
                }

                lastTU = tu;
                lastArea2 = row.AreaLevel2;
                lastArea3 = row.AreaLevel3;
                lastTUName = row.Description;

                // The category is looked up by name among the project's items; an unknown name
                // aborts caching.
                ControlCategory cc = project.GetItem(typeof(ControlCategory), row.CategoryName) as ControlCategory;
                if (cc == null) { throw new Exception("Could not find Control Category with name " + row.CategoryName); }

                // A later row for the same unit and period replaces the earlier one.
                list.Add(row.Period, cc);
            }

            // This is set only after all rows have succeeded.
            _cached = true;
        }

        /// <summary>
        /// Build a query for the given combination of area levels and description.
        /// </summary>
        private string buildQuery(string areaLevel2, string areaLevel3, string description)
        {
            List<string> compareParams = new List<string>();

            if (!String.IsNullOrWhiteSpace(areaLevel3))
                compareParams.Add(areaLevel3);

            if (!String.IsNullOrWhiteSpace(areaLevel2))
                compareParams.Add(areaLevel2);


            string query = "select TreatmentUnit.TreatmentUnitGuid";
            for (int i = 0; i < compareParams.Count; i++)
                query += $", Area{i}.Description as AreaLevel{i}";

            query += " from TreatmentUnit";

            string joinColumn = "TreatmentUnit.AreaGUID";
            for (int i = 0; i < compareParams.Count; i++)
            {
                query += $" join Area as Area{i} on {joinColumn} = Area{i}.AreaGUID";
                joinColumn = $"Area{i}.ParentAreaGuid";
            }


            query += $" where TreatmentUnit.Description = '{description?.Replace("'", "''")}'";

            for (int i = 0; i < compareParams.Count; i++)
                query += $" and Area{i}.Description = '{compareParams[i].Replace("'", "''")}'";

            return query;
        }

        /// <summary>
        /// Writes the same keys the serialization constructor reads and leaves the resolved cache
        /// out.
        /// </summary>
        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue(nameof(Guid), Guid);
            info.AddValue(nameof(Filename), Filename);
            info.AddCollection("ImportedData", _importedData);
            info.AddValue("Alias", _alias);
        }

        /// <summary>
        /// One raw line of the imported table, kept unresolved so it can be serialized and resolved
        /// later.
        /// </summary>
        [Serializable]
        private class CategoryRow : ISerializable
        {
            public string AreaLevel2 { get; set; }
            public string AreaLevel3 { get; set; }
            public string Description { get; set; }
            public int Period { get; set; }
            public string CategoryName { get; set; }

            public CategoryRow(string areaLevel2, string areaLevel3, string description, string categoryName, int period)
            {
                AreaLevel2 = areaLevel2;
                AreaLevel3 = areaLevel3;
                Description = description;
                CategoryName = categoryName;
                Period = period;
            }

            public CategoryRow(SerializationInfo info, StreamingContext context)
            {
                PropertySerializer.Deserialize(this, info);
            }

            public void GetObjectData(SerializationInfo info, StreamingContext context)
            {
                PropertySerializer.Serialize(this, info);
            }
        }
 
        /// <summary>
        /// Per-unit list of (period, category) pairs, kept sorted by period with at most one entry
        /// per period.
        /// </summary>
        private class PeriodCategoryList
        {
            private readonly List<Tuple<int, IControlCategory>> _list;
            public PeriodCategoryList()
            {
                _list = new List<Tuple<int, IControlCategory>>();
            }

            /// <summary>
            /// Add a control category to the period list
            /// </summary>
            public void Add(int period, IControlCategory cc)
            {
                // An existing entry for the period is overwritten in place, which keeps the order,
                // so only a new period needs the re-sort.
                var t = new Tuple<int, IControlCategory>(period, cc);

                for (int i = 0; i < _list.Count; i++)
                {
                    if (_list[i].Item1 == period)
                    {
                        _list[i] = t;
                        return;
                    }
                }

                _list.Add(t);
                sort();
            }

            private void sort()
            {
                _list.Sort((x, y) => x.Item1.CompareTo(y.Item1));
            }


            /// <summary>
            /// Get the control category in effect for the given period, or null if there is none
            /// </summary>
            public IControlCategory GetForPeriod(int period)
            {
                // Walks forward while the next entry's period is not later than the requested one,
                // so i ends on the last entry in effect. With entries for periods 1 and 4, period
                // 3 gives period 1's category and period 5 gives period 4's. Period 0 leaves i at
                // -1 and returns null.
                int i = -1;

                while (i + 1 < _list.Count && _list[i + 1].Item1 <= period)
                    i++;

                if (i != -1 && _list[i].Item1 <= period)
                {
                    return _list[i].Item2;
                }

                return null;
            }
        }

        /// <summary>
        /// Reads the whole file. Each line must split on semicolons or commas into exactly five
        /// fields: area level 2, area level 3, unit description, category name and period. Any
        /// other count throws, and that includes a blank line.
        /// </summary>
        public static CategoryConfig ImportFromFile(string filename)
        {
            CategoryConfig cc = new CategoryConfig(filename);
            var lines = System.IO.File.ReadAllLines(filename);

            bool isHeading = true;

            foreach (string line in lines)
            {
                var parts = line.Split(';', ',');
                if (parts.Length < 5)
                    throw new Exception("Columns missing from file");
                if (parts.Length > 5)
                    throw new Exception("Too many columns in file");

                // Only the first line may be a heading, recognised by a fifth field that is not an
                // integer, and it is skipped. A first line with a numeric fifth field is kept as
                // data.
                if (isHeading && !int.TryParse(parts[4].Trim(), out _))
                {
                    isHeading = false;
                    continue;
                }

                isHeading = false;

                string areaLevel2 = parts[0].Trim();
                string areaLevel3 = parts[1].Trim();
                string treatmentUnitDescription = parts[2].Trim();
                string categoryName = parts[3].Trim();
                int period;
                if (!int.TryParse(parts[4].Trim(), out period))
                    throw new Exception("Invalid period in file: " + parts[4].Trim());
                CategoryRow row = new CategoryRow(areaLevel2, areaLevel3, treatmentUnitDescription, categoryName, period);

                cc._importedData.Add(row);
            }

            return cc;
        }

        public Guid Guid { get; }
        public string Filename { get; set; }

        /// <summary>
        /// Returns the alias when it is not blank, otherwise the file name without folder or
        /// extension; for example "cats.csv" gives "cats".
        /// </summary>
        public string DisplayName
        {
            get
            {
                if (!string.IsNullOrWhiteSpace(_alias))
                    return _alias;

                return Path.GetFileNameWithoutExtension(Filename);
            }
            set => _alias = value;
        }
        private string _alias;

        private List<CategoryRow> _importedData;
        /// <summary>
        /// Filled only by CacheFromProject and keyed by treatment unit guid.
        /// </summary>
        private IDictionary<Guid, PeriodCategoryList> _treatmentUnitCategories;

        private bool _cached;
        private int _numUniqueTUnits;
    }
}
