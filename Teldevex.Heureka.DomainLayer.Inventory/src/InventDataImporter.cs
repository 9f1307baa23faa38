/*
 * Parses a fixed-width inventory text file into typed records, checks them, links them into a tree
 * of treatment units and reference units, and can write the result to the database. Each line that
 * is not blank and does not start with "//" becomes an object built by reflection. The two
 * characters at positions 18-19 pick the type from DataTypes. Each property's
 * InventFieldAttribute, or an override from an InventConfig.txt beside the file, gives the columns
 * to read. Import runs parsing, then the representative-area step, then validation, parent linking
 * and the database write, which run only while ImportErrors is still empty; most problems are
 * collected there rather than thrown.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using Teldevex.Heureka.BaseLayer.ComponentModel;
using Teldevex.Heureka.BaseLayer.DbHandling;
using Teldevex.Heureka.BaseLayer.Utilities;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.DomainLayer.Inventory.Models;

namespace Teldevex.Heureka.DomainLayer.Inventory
{
	public class InventDataImporter
	{
        /// <summary>
        /// Maps a section name, matched against a record type's Name, to its per-property column
        /// overrides read from InventConfig.txt.
        /// </summary>
        private class CustomSettingsDictionary : Dictionary<string, IDictionary<string, InventFieldAttribute>>
        {
            /// <summary>
            /// Returns null when either the type's section or the property entry is missing, so the
            /// caller falls back to the attribute declared on the property.
            /// </summary>
            public InventFieldAttribute GetCustomSettings(Type type, string propName)
            {
                IDictionary<string, InventFieldAttribute> properties;
                InventFieldAttribute rv;
                if (this.TryGetValue(type.Name, out properties)
                    && properties.TryGetValue(propName, out rv))
                {
                    return rv;
                }
                return null;
            }
        }

        /// <summary>
        /// Maps the numeric post-type code read from a row to the record class built for it; a code
        /// not listed here makes the row fail as an unknown post type. Being a public static field,
        /// any change to it affects every importer instance.
        /// </summary>
        public static IDictionary<int, Type> DataTypes = new Dictionary<int, Type>() { 
            { 1, typeof(InventTreatmentUnit) },
            { 2, typeof(InventReferenceUnit) },
            { 3, typeof(InventStems) },
            { 4, typeof(InventSampleTree) },
            { 5, typeof(InventReferenceUnitPlant) },
            { 6, typeof(InventMainPlants) },
            { 7, typeof(InventBiPlants) }
        };

        private DBInfo _dbInfo;
		
		/// <summary>
		/// Raised with the total line count of the file about to be read, blank and comment lines
		/// included; it fires again with the RUTDR file's count when one is used.
		/// </summary>
		public event EventHandler<EventArgs<int>> ImportStarted;
		/// <summary>
		/// Raised once for each line that produced a record; skipped lines and lines that failed do
		/// not raise it.
		/// </summary>
		public event EventHandler ProgressChanged;

		/// <summary>
		/// A null dbInfo is allowed and makes Import parse and check only, without writing.
		/// </summary>
		public InventDataImporter(DBInfo dbInfo)
		{
            _dbInfo = dbInfo;
		}

		/// <summary>
		/// Errors and the treatment-unit count are reset on each call, so one instance can be
		/// reused, but both reflect only the latest call.
		/// </summary>
		public void Import(string filename, string rutdrfile, Guid inventoryGuid, ReadOnlyCollection<InventoryStandObject> selectedInventoryStands) 
		{
			ImportErrors = new ErrorSummary(filename, 1);
            NumTreatmentUnitsImported = 0;
            
            // A missing data file, like an unreadable or malformed config file, is thrown to the
            // caller because both checks run before the try block that turns exceptions into
            // ImportErrors entries.
            if (!File.Exists(filename)) throw new FileNotFoundException("File " + filename + " not found", filename);            

            string customSettingsFile = getCustomSettingsFilename(filename);
            CustomSettingsDictionary customSettings = null;
            if (File.Exists(customSettingsFile))
            {
                customSettings = loadCustomSettings(customSettingsFile);
            }

			List<IInventItem> rowList = new List<IInventItem>();
			// Zero-based line index in the data file, used as the row number in error reports.
			int i = 0;
            try
            {
                string[] rows = File.ReadAllLines(filename);
                ImportStarted?.Invoke(this, new EventArgs<int>(rows.Length));
                foreach (string row in rows)
                {
                    try
                    {
                        // The finally block still runs on continue, so skipped lines advance i and
                        // error rows keep matching file line positions.
                        if (String.IsNullOrWhiteSpace(row) || row.TrimStart().StartsWith("//"))
                        {
                            continue;
                        }

                        // This value only feeds the unknown-type message; a line shorter than 19
                        // characters or with non-digits here throws and is reported against that
                        // line.
                        int postType = Convert.ToInt32(row.Substring(17, 2));
                        Type dataType = GetRowDataType(row);
                        if (dataType != null)
                        {
                            // Any parse failure inside createObject lands in the catch below, so
                            // one bad line does not stop the rest.
                            IInventItem data = (IInventItem)createObject(dataType, row, customSettings);
                            rowList.Add(data);
                            if (data is InventTreatmentUnit)
                            {
                                NumTreatmentUnitsImported++;
                            }
                        }
                        else
                        {
                            throw new Exception("Unknown post type: " + postType);
                        }
                        ProgressChanged?.Invoke(this, EventArgs.Empty);
                    }
                    catch (Exception ex)
                    {
                        this.ImportErrors.ReportError(ex.Message, i, null);
                    }
                    finally
                    {
                        i++;
                    }
                    // Parsing gives up once more than 100 errors have been collected.
                    if (ImportErrors.Count > 100) break;
                }

                // if a RUTDR file was specified, assign representative area to the treatment units
                if (rutdrfile != null)
                {
                    // The representative area is assigned even when parsing reported errors, since
                    // this step is not gated on HasErrors.
                    assignRepresentativeAreaFromRutdr(rutdrfile, rowList.OfType<InventTreatmentUnit>(), customSettings);
                }
                else
                {
                    assignRepresentativeAreaFromStratification(selectedInventoryStands, rowList.OfType<InventTreatmentUnit>().ToArray(), customSettings);
                }

                //// Then validate all rows
                if (!ImportErrors.HasErrors)
                {
                    // These map each id to the position of its first record in rowList, a position
                    // among parsed records that does not count skipped lines, so duplicates can be
                    // reported with the first occurrence.
                    Dictionary<string, int> seenTuIds = new Dictionary<string, int>();
                    Dictionary<string, int> seenRuIds = new Dictionary<string, int>();
                    i = 0;
                    foreach (var row in rowList)
                    {
                        validateRow(row, rowList, i, seenTuIds, seenRuIds);
                        i++;
                        // Validation stops at 100 collected errors.
                        if (ImportErrors.Count >= 100) break;
                    }
                }

                //// Then add them hierarchically
                if (!ImportErrors.HasErrors)
                {
                    // Linking throws when a child's parent is missing or an id repeats; the outer
                    // catch reports that with row -1, and the database write is then skipped.
                    resolveParents(rowList);

                    //// Then write them to db
                    if (_dbInfo != null && inventoryGuid != Guid.Empty)
                    {
                        WriteDataToDatabase(rowList, inventoryGuid);
                    }
                }
            }
            catch (Exception ex)
            {
                // Row -1 marks an error that is not tied to a single line.
                this.ImportErrors.ReportError(ex.Message, -1);
            }
		}

	    /// <summary>
	    /// Spreads each department's RUTDR representative area over its treatment units in
	    /// proportion to their plot counts. Departments with no RUTDR entry keep whatever area they
	    /// had.
	    /// </summary>
	    private void assignRepresentativeAreaFromRutdr(string rutdrfile, IEnumerable<InventTreatmentUnit> treatmentUnits, CustomSettingsDictionary customSettings)
	    {
	        var rutdrData = importRutdrFile(rutdrfile, customSettings);
            foreach (var item in treatmentUnits.ToGroupedDictionary(tu => tu.DeptIdString))
	        {
	            InventRutdr rutdr;
                if (rutdrData.TryGetValue(item.Key, out rutdr))
	            {
	                // For example, a ReprArea of 300 shared by units with 2 and 4 plots gives 300
	                // / 6 = 50 per plot, so the units get 100 and 200.
	                var repArea = rutdr.ReprArea / item.Value.Sum(tu => tu.NumberOfPlots);
	                foreach (var treatmentunit in item.Value)
	                {
	                    treatmentunit.RepresentativeArea = Convert.ToInt32(repArea * treatmentunit.NumberOfPlots);
	                }
	            }
	        }
	    }

	    /// <summary>
	    /// Each treatment unit takes its area and stand link from the first selected stand in list
	    /// order that matches, so an earlier stand matching by map and department wins over a later
	    /// exact id match. Units with no match are left unchanged.
	    /// </summary>
	    private void assignRepresentativeAreaFromStratification(ReadOnlyCollection<InventoryStandObject> selectedInventoryStands, 
            ICollection<InventTreatmentUnit> treatmentUnits, CustomSettingsDictionary customSettings)
        {
            foreach (InventTreatmentUnit tu in treatmentUnits)
            {
                foreach (InventoryStandObject inventoryStand in selectedInventoryStands)
                {
                    // The first test matches on the full treatment-unit id string. The second
                    // requires the stand's AreaLevel3 to equal the map id and its StandId to be
                    // either "DeptId TreatmentUnitId" or just the department id.
                    if (inventoryStand.StratumStandObject != null && inventoryStand.StratumStandObject.Stand.StandId == tu.TreatmentUnitIdString)
                    {
                        // Convert.ToInt32 rounds to the nearest integer, so a stratum area of
                        // 12.34 becomes 123.
                        tu.RepresentativeArea = Convert.ToInt32(inventoryStand.StratumStandObject.RepresentativeArea * 10);
                        tu.StratumStandObjectGuid = inventoryStand.StandObjectGuid;
                        break;
                    }
                    else if (inventoryStand.StratumStandObject != null && inventoryStand.StratumStandObject.Stand.AreaLevel3 == tu.MapId.ToString() &&
                        (
                        inventoryStand.StratumStandObject.Stand.StandId == tu.DeptId.ToString() + " " + tu.TreatmentUnitId.ToString() ||
                         inventoryStand.StratumStandObject.Stand.StandId == tu.DeptId.ToString())
                        )
                    {
                        tu.RepresentativeArea = Convert.ToInt32(inventoryStand.StratumStandObject.RepresentativeArea * 10);
                        tu.StratumStandObjectGuid = inventoryStand.StandObjectGuid;
                        break;
                    }
                }
            }
        }

	    /// <summary>
	    /// Builds a lookup of RUTDR records keyed by department id string. Errors go into the
	    /// shared ImportErrors with row numbers counted in the RUTDR file, and a file that cannot
	    /// be read yields an empty or partial lookup.
	    /// </summary>
	    private Dictionary<string, InventRutdr> importRutdrFile(string rutdrfile, CustomSettingsDictionary customSettings)
	    {
	        Dictionary<string, InventRutdr> rv = new Dictionary<string, InventRutdr>();
	        int i = 0;
	        try
	        {
	            string[] rows = File.ReadAllLines(rutdrfile);
	            ImportStarted?.Invoke(this, new EventArgs<int>(rows.Length));
	            foreach (string row in rows)
	            {
	                try
	                {
	                    if (String.IsNullOrWhiteSpace(row) || row.TrimStart().StartsWith("//"))
	                    {
	                        continue;
	                    }

	                    InventRutdr rutdr = createObject<InventRutdr>(row, customSettings);
	                    InventRutdr dupe;
	                    // A repeated department is reported and the first record is kept.
	                    if (rv.TryGetValue(rutdr.DeptIdString, out dupe))
	                    {
	                        throw new Exception(
	                            String.Format("Sample department with Map Id {0} Dept Id {1} was already present",
	                                rutdr.MapId, rutdr.DeptId));
	                    }
	                    rv.Add(rutdr.DeptIdString, rutdr);
	                }
	                catch (Exception ex)
	                {
	                    this.ImportErrors.ReportError(ex.Message, i, null);
	                }
	                finally
	                {
	                    i++;
	                }
	                if (ImportErrors.Count > 100) break;
	            }
	        }
	        catch (Exception ex)
	        {
	            this.ImportErrors.ReportError(ex.Message, -1);
	        }
	        return rv;
	    }

        /// <summary>
        /// Derived importers can override this to map post types differently; returning null marks
        /// the row as unknown.
        /// </summary>
        protected virtual Type GetRowDataType(string row)
        {
            int postType = Convert.ToInt32(row.Substring(17, 2));
            Type dataType;
            DataTypes.TryGetValue(postType, out dataType);
            return dataType;
        }

        /// <summary>
        /// Records each problem against rowIndex and keeps going, so one record can produce several
        /// errors.
        /// </summary>
        private void validateRow(IInventItem row, List<IInventItem> rowList, int rowIndex, Dictionary<string, int> seenTuIds, Dictionary<string, int> seenRuIds)
        {
            Action<string> reportError = message => this.ImportErrors.ReportError(message, rowIndex, null);

            var tu = row as InventTreatmentUnit;
            if (tu != null)
            {
                int index;
                // The reported row is index + 1, a one-based position among parsed records.
                if (seenTuIds.TryGetValue(tu.TreatmentUnitIdString, out index)) reportError(string.Format("Duplicate TreatmentUnitIdString: {0}. First occurrence at row {1}", tu.TreatmentUnitIdString, index + 1));
                else seenTuIds.Add(tu.TreatmentUnitIdString, rowIndex);

                if (tu.Altitude < 0) reportError("Invalid altitude");
                if (tu.Area <= 0) reportError("Invalid area");
            }

            var ru = row as InventReferenceUnit;
            // Reference units with ImpedimentPercent of 100 or more skip every check here and are
            // not entered in seenRuIds, so their ids are not checked for duplicates.
            if (ru != null && ru.ImpedimentPercent < 100)
            {
                int index;
                if (seenRuIds.TryGetValue(ru.ReferenceUnitIdString, out index)) reportError(string.Format("Duplicate ReferenceUnitIdString: {0}. First occurrence at row {1}", ru.ReferenceUnitIdString, index + 1));
                else seenRuIds.Add(ru.ReferenceUnitIdString, rowIndex);

                if (!Enum.IsDefined(typeof(SpeciesGroupCode), ru.SiteIndexSpecies)) reportError("Invalid Site Index Species");
                if (!Enum.IsDefined(typeof(SoilMoistureType), ru.SoilMoistureCode)) reportError("Invalid Soil Moisture Type");
                if (!Enum.IsDefined(typeof(VegetationType), ru.VegetationType)) reportError("Invalid Vegetation Type");
                if (!Enum.IsDefined(typeof(SoilWaterCode), ru.SoilWater)) reportError("Invalid Soil Water Code");
                // The age type is only required when the unit has tree rows.
                if (ru.NumberOfTreeRows > 0 && !Enum.IsDefined(typeof(AgeType), ru.EvenAgedCode)) reportError("Invalid Age Type");
            }

            var stems = row as InventStems;
            // A stems record fails if any of its entries has a species code outside 1-12; the same
            // rule follows for main plants, bi plants and sample trees.
            if (stems != null && stems.StemDatas.Any(d => ConvertToHeurekaSpeciesCode(d.SpeciesCode) == null))
            {
                reportError("Invalid Species Code");
            }


            var mainPlants = row as InventMainPlants;
            if (mainPlants != null && mainPlants.MainPlants.Any(p => ConvertToHeurekaSpeciesCode(p.SpeciesCode) == null))
            {
                reportError("Invalid Species Code");
            }

            var biPlants = row as InventBiPlants;
            if (biPlants != null && biPlants.BiPlants.Any(p => ConvertToHeurekaSpeciesCode(p.SpeciesCode) == null))
            {
                reportError("Invalid Species Code");
            }

            var sampleTree = row as InventSampleTree;
            if (sampleTree != null && ConvertToHeurekaSpeciesCode(sampleTree.SpeciesCode) == null)
            {
                reportError("Invalid Species Code");
            }
        }

        /// <summary>
        /// Returns null for any code outside 1-12, and validateRow treats that null as an invalid
        /// species.
        /// </summary>
        public static SpeciesCode? ConvertToHeurekaSpeciesCode(int speciesCode)
        {
            switch (speciesCode)
            {
                case 1:
                    return SpeciesCode.PinusSylvestris;
                case 2:
                    return SpeciesCode.PiceaAbies;
                case 3:
                    return SpeciesCode.BetulaPendula;
                case 4:
                    return SpeciesCode.FagusSylvatica;
                case 5:
                    return SpeciesCode.OtherBroadleaf;
                case 6:
                    return SpeciesCode.Querqus;
                case 7:
                    return SpeciesCode.PrunusAvium;
                case 8:
                    return SpeciesCode.BetulaPubescens;
                case 9:
                    return SpeciesCode.Abies;
                case 10:
                    return SpeciesCode.FraxinusExcelsior;
                case 11:
                    return SpeciesCode.PopulusTremula;
                case 12:
                    return SpeciesCode.AlnusGlutinosa;
                default:
                    return null;
            }
        }

        /// <summary>
        /// Unlike species codes, an unknown status does not fail; it falls back to an ordinary
        /// tree.
        /// </summary>
        public static ExternalTreeType ConvertToHeurekaExternalTreeType(int treeStatus)
        {
            switch (treeStatus)
            {
                case 0:
                    return ExternalTreeType.OrdinaryTree;
                case 1:
                    return ExternalTreeType.MainSapling;
                case 2:
                    return ExternalTreeType.OverstoreyTree;
                case 3:
                case 4:
                case 5:
                    // In Heureka coppice trees are also marked as other
                    return ExternalTreeType.SecondarySapling;
                default:
                    return ExternalTreeType.OrdinaryTree;
            }
        }

        /// <summary>
        /// Set at the start of each Import call; it is null before the first call.
        /// </summary>
        public ErrorSummary ImportErrors { get; private set; }

        /// <summary>
        /// Counts parsed treatment-unit records, including those in a run whose later stages failed
        /// and wrote nothing.
        /// </summary>
        public int NumTreatmentUnitsImported { get; private set; }

        /// <summary>
        /// Runs in two passes: first it indexes every treatment unit and reference unit by id, then
        /// it attaches each child to its parent, so the order of lines in the file does not matter.
        /// </summary>
        private void resolveParents(List<IInventItem> rowList)
        {
            Dictionary<string, InventTreatmentUnit> tuDict = new Dictionary<string, InventTreatmentUnit>();
            Dictionary<string, InventReferenceUnit> ruDict = new Dictionary<string, InventReferenceUnit>();
            foreach (var item in rowList)
            {
                if (item is InventTreatmentUnit)
                {
                    // Dictionary.Add throws on a repeated id; validation rejects most repeats, but
                    // not those of reference units with ImpedimentPercent of 100 or more.
                    tuDict.Add(((InventTreatmentUnit)item).TreatmentUnitIdString, (InventTreatmentUnit)item);
                }
                else if (item is InventReferenceUnit)
                {
                    ruDict.Add(((InventReferenceUnit)item).ReferenceUnitIdString, (InventReferenceUnit)item);
                }
            }

            foreach (var item in rowList)
            {
                if (item is InventReferenceUnit)
                {
                    addToCollection(
                        ((InventReferenceUnit)item).TreatmentUnitIdString, tuDict, 
                        t => t.ReferenceUnits, (InventReferenceUnit)item);
                }
                else if (item is InventStems)
                {
                    addToCollection(
                        ((InventStems)item).ReferenceUnitIdString, ruDict,
                        t => t.Stems, (InventStems)item);
                }
                else if (item is InventSampleTree)
                {
                    addToCollection(
                        ((InventSampleTree)item).ReferenceUnitIdString, ruDict,
                        t => t.SampleTrees, (InventSampleTree)item);
                }
                else if (item is InventMainPlants)
                {
                    addToCollection(
                        ((InventMainPlants)item).ReferenceUnitIdString, ruDict,
                        t => t.MainPlants, (InventMainPlants)item);
                }
                else if (item is InventBiPlants)
                {
                    addToCollection(
                        ((InventBiPlants)item).ReferenceUnitIdString, ruDict,
                        t => t.BiPlants, (InventBiPlants)item);
                }
                else if (item is InventReferenceUnitPlant)
                {
                    InventReferenceUnit ru;
                    // Plant data with no matching reference unit is silently dropped, unlike the
                    // other child types, which throw.
                    if (ruDict.TryGetValue(((InventReferenceUnitPlant)item).ReferenceUnitIdString, out ru))
                    {
                        if (ru.PlantData != null)
                        {
                            throw new Exception("Duplicate plant data for reference unit " + ru.ReferenceUnitIdString);
                        }
                        ru.PlantData = (InventReferenceUnitPlant)item;
                    }
                }
            }
        }

        /// <summary>
        /// Finds the parent by key and adds the item to the collection the selector returns; a
        /// missing parent throws with the child's type name and id.
        /// </summary>
        private void addToCollection<T, U>(string key, IDictionary<string, T> dictToLookIn, Func<T, ICollection<U>> colToAddTo, U item)
        {
            T parent;
            if (dictToLookIn.TryGetValue(key, out parent))
            {
                colToAddTo.Invoke(parent).Add(item);
                return;
            }
            throw new Exception("Parent of " + item.GetType().Name + " with id " + key + " could not be found");
        }

        /// <summary>
        /// Sets every public property that has no InventIgnoreAttribute from its column slice of
        /// the row; properties whose field is blank, or that have no usable position, keep the
        /// value they had.
        /// </summary>
        private void fillObjectWithData(object obj, string datastring, CustomSettingsDictionary customSettings)
        {
            Type objType = obj.GetType();
            foreach (PropertyInfo pi in objType.GetProperties())
            {
                InventIgnoreAttribute ignoreAttrib = pi.GetAttribute<InventIgnoreAttribute>();
                if (ignoreAttrib == null)
                {
                    // A config override for this type and property takes precedence over the
                    // attribute declared on the property.
                    InventFieldAttribute attrib = customSettings?.GetCustomSettings(objType, pi.Name) ?? pi.GetAttribute<InventFieldAttribute>();
                    // StartPos is one-based, and zero means no position, so Substring receives
                    // StartPos - 1. A field starting past the end of the row is skipped.
                    if (attrib != null && attrib.StartPos != 0 && attrib.Length > 0 && attrib.StartPos <= datastring.Length)
                    {
                        // Handle rows that are shorter than expected, eg; for older versions of inventdata
                        string val;
                        // A row shorter than the field's end keeps only what is present: a field
                        // at 40-45 on a 42-character row reads the three characters from 40 to the
                        // end. A field that starts exactly at the last character reads that one
                        // character.
                        if (attrib.EndPos > datastring.Length && attrib.StartPos <= datastring.Length)
                            val = datastring.Substring(attrib.StartPos - 1, datastring.Length - attrib.StartPos + 1);
                        else
                            val = datastring.Substring(attrib.StartPos - 1, attrib.Length);
                        // Blank fields are left at the object's existing value instead of being
                        // converted.
                        if (!string.IsNullOrWhiteSpace(val))
                        {
                            try
                            {
                                pi.SetValue(obj, convertToType(val, pi.PropertyType, customSettings));
                            }
                            catch (Exception ex)
                            {
                                // The message gets the raw value, property name and column range
                                // added. The inner exception is unwrapped because reflection wraps
                                // setter failures.
                                throw new Exception(
                                    (ex.InnerException == null ? ex.Message : ex.InnerException.Message) +
                                    string.Format(" (Value '{0}' was supplied to field '{1}' in position {2}-{3})",
                                        val, pi.Name, attrib.StartPos, attrib.EndPos),
                                    ex.InnerException ?? ex);
                            }
                        }
                    }
                }
            }
        }

        private T createObject<T>(string data, CustomSettingsDictionary customSettings)
        {
            return (T)createObject(typeof(T), data, customSettings);
        }

        /// <summary>
        /// Builds a record from its text. A public constructor taking the whole row is preferred,
        /// and a public parameterless one is the fallback. Attributed properties are filled
        /// afterwards either way, so they overwrite anything the constructor set.
        /// </summary>
        private object createObject(Type type, string data, CustomSettingsDictionary customSettings)
        {
            object obj;
            ConstructorInfo ci = type.GetConstructor(new Type[1] { typeof(string) });
            if (ci != null)
            {
                obj = ci.Invoke(new object[1] { data });
            }
            else
            {
                ci = type.GetConstructor(new Type[] { });
                if (ci == null)
                {
                    throw new Exception("No constructor found");
                }
                obj = ci.Invoke(new object[] { });
            }

            fillObjectWithData(obj, data, customSettings);
            return obj;
        }

        private object convertToType(string value, Type type, CustomSettingsDictionary customSettings)
        {
            string trimmed = value.Trim();
            if (type == typeof(DateTime))
            {
                // Dates are YYMMDD in the first six characters of the untrimmed field, so leading
                // spaces shift the digits and make the parse fail.
                int year = Convert.ToInt32(value.Substring(0, 2));
                int month = Convert.ToInt32(value.Substring(2, 2));
                int day = Convert.ToInt32(value.Substring(4, 2));
                // Two-digit years pivot at 69: "690101" becomes 1969-01-01 and "680101" becomes
                // 2068-01-01.
                if (year >= 69) year += 1900;
                else year += 2000;
                return new DateTime(year, month, day);
            }
            else if (type == typeof(bool))
            {
                // Other text falls through to Convert.ChangeType below, which accepts "True" or
                // "False" and throws for anything else, such as "2".
                if (trimmed == "" || trimmed == "0" || trimmed == "-1") return false;
                if (trimmed == "1") return true;
            }

            // Blank text gives the type's default instance. Primitives are converted from the
            // trimmed text. Any other type is parsed recursively as a nested record from the
            // untrimmed slice, so its own field positions count from the start of that slice.
            if (String.IsNullOrWhiteSpace(value))
                return Activator.CreateInstance(type);
            else if (type.IsPrimitive)
                return Convert.ChangeType(trimmed, type);
            else
                return createObject(type, value, customSettings);
        }

        /// <summary>
        /// Derived importers can override this to store the linked records elsewhere. It is only
        /// called after parsing, validation and linking all succeeded.
        /// </summary>
        protected virtual void WriteDataToDatabase(List<IInventItem> dataRows, Guid inventoryGuid)
        {
            InventDatabaseHandler dbHandler = new InventDatabaseHandler(_dbInfo);
            dbHandler.WriteData(dataRows, inventoryGuid);
        }

        /// <summary>
        /// The config file is always InventConfig.txt in the same directory as the data file.
        /// </summary>
        private string getCustomSettingsFilename(string filename)
        {
            return Path.Combine(Path.GetDirectoryName(filename), "InventConfig.txt");
        }

        /// <summary>
        /// Reads an INI-like file in which "[TypeName]" opens a section and "Property = start-end"
        /// lines inside it give the two numbers passed to the InventFieldAttribute constructor.
        /// Lines before the first section and lines that match neither pattern are ignored.
        /// </summary>
        private CustomSettingsDictionary loadCustomSettings(string filename)
        {
            CustomSettingsDictionary customSections = new CustomSettingsDictionary();
            string curSection = null;
            IDictionary<string, InventFieldAttribute> curProps = null;
            using (var tr = new StreamReader(filename))
            {
                string line;
                // The section pattern is tested first and is not anchored, so any line containing
                // a bracketed word starts a section.
                Regex tableRe = new Regex(@"\[\s*(?<section>\w+)\s*\]");
                Regex fieldRe = new Regex(@"(?<field>\w+)\s*=\s*(?<minval>[0-9]+)-(?<maxval>[0-9]+)\s*$");
                while ((line = tr.ReadLine()) != null)
                {
                    var matchSection = tableRe.Match(line);
                    if (matchSection.Success)
                    {
                        curSection = matchSection.Groups["section"].Value.Trim();
                        // A section name that appears twice keeps adding to the same property map.
                        if (!customSections.TryGetValue(curSection, out curProps))
                        {
                            curProps = new Dictionary<string, InventFieldAttribute>();
                            customSections.Add(curSection, curProps);
                        }
                    }
                    else if (curProps != null)
                    {
                        var fieldMatch = fieldRe.Match(line);
                        if (fieldMatch.Success)
                        {
                            int minval = Convert.ToInt32(fieldMatch.Groups["minval"].Value);
                            int maxval = Convert.ToInt32(fieldMatch.Groups["maxval"].Value);
                            // A property listed twice in one section makes Dictionary.Add throw,
                            // and that exception reaches the caller of Import.
                            curProps.Add(fieldMatch.Groups["field"].Value.Trim(), new InventFieldAttribute(minval, maxval));
                        }
                    }
                }
            }

            return customSections;
        }
	}
}
