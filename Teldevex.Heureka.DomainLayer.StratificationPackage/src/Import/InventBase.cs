/*
 * Parses fixed-width text records into typed objects by reflection. Import reads a data file line
 * by line and uses the two-digit post type in columns 18–19 to pick a record class from DataTypes.
 * createObject builds that class through its string constructor, then fillObjectWithData cuts each
 * property's column range out of the line. convertToType turns each slice into the property's
 * type, recursing for properties whose type derives from InventBase. Column ranges come from
 * InventFieldAttribute on each property, unless an optional InventConfig.txt beside the data file
 * overrides them per type and property name.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Teldevex.Heureka.BaseLayer.DbHandling;
using Teldevex.Heureka.BaseLayer.Utilities;

namespace Teldevex.Heureka.DomainLayer.StratificationPackage.Import
{
    /// <summary>
    /// Root of every record and sub-record class; createObject and convertToType accept only types
    /// derived from it, and each such type needs a public constructor taking its string slice.
    /// </summary>
    public abstract class InventBase
    {
        /// <summary>
        /// The slice is handed to the constructor before any property is filled, so a derived
        /// constructor can read raw characters, as StemData does.
        /// </summary>
        protected InventBase(string data)
        {
        }
    }

    /// <summary>
    /// Record for post type 7: it inherits the identity columns 1–19, and after a post id and a
    /// count it holds nine 7-character BiPlantGroup slots in columns 24–86, each built from its own
    /// slice.
    /// </summary>
    public class InventBiPlants : InventIdentity
    {
        public InventBiPlants(string data)
            : base(data)
        {
        }
        [InventField(20, 21)]
        public int BiPlantsPostId { get; set; }

        [InventField(22, 23)]
        public int NumberOfBiPlantGroups { get; set; }

        /// <summary>
        /// Slot n covers columns 24+7(n−1) to 30+7(n−1), so group 2 is 31–37; a slot whose end lies
        /// past the line's end is skipped and stays null.
        /// </summary>
        [InventField(24, 30)]
        public BiPlantGroup BiPlantGroup1 { get; set; }

        [InventField(31, 37)]
        public BiPlantGroup BiPlantGroup2 { get; set; }
        [InventField(38, 44)]
        public BiPlantGroup BiPlantGroup3 { get; set; }
        [InventField(45, 51)]
        public BiPlantGroup BiPlantGroup4 { get; set; }
        [InventField(52, 58)]
        public BiPlantGroup BiPlantGroup5 { get; set; }
        [InventField(59, 65)]
        public BiPlantGroup BiPlantGroup6 { get; set; }
        [InventField(66, 72)]
        public BiPlantGroup BiPlantGroup7 { get; set; }
        [InventField(73, 79)]
        public BiPlantGroup BiPlantGroup8 { get; set; }
        [InventField(80, 86)]
        public BiPlantGroup BiPlantGroup9 { get; set; }
    }

    /// <summary>
    /// Positions are relative to the 7-character slot: for BiPlantGroup1 at 24–30, SpeciesCode is
    /// line columns 24–25, MeanHeight 26–28 and NumberOfPlants 29–30.
    /// </summary>
    public class BiPlantGroup : InventBase
    {
        public BiPlantGroup(string data)
            : base(data)
        {
        }

        [InventField(1, 2)]
        public int SpeciesCode { get; set; }

        [InventField(3, 5)]
        public int MeanHeight { get; set; }

        [InventField(6, 7)]
        public int NumberOfPlants { get; set; }
    }

    public class InventDataImporter
    {

        /// <summary>
        /// Maps the post type number read from columns 18–19 to the record class to build; Import
        /// throws for any number not present here.
        /// </summary>
        public static IDictionary<int, Type> DataTypes;
        DBInfo _dbInfo;
        static InventDataImporter()
        {
            DataTypes = new Dictionary<int, Type> {
                {1, typeof(InventTreatmentUnit) },
                {2, typeof(InventReferenceUnit) },
                {3, typeof(InventStems) },
                {4, typeof(InventSampleTree) },
                {5, typeof(InventReferenceUnitPlant) },
                {6, typeof(InventMainPlants) },
                {7, typeof(InventBiPlants) }
            };
        }

        public InventDataImporter(DBInfo dbInfo)
        {
            _dbInfo = dbInfo;
        }

        /// <summary>
        /// Rows are counted from 1 and include skipped lines, so the reported row is the physical
        /// line in the file. Any failure is rethrown with that row number in the message and the
        /// original exception as inner, for example a line shorter than 19 characters or a
        /// non-numeric post type.
        /// </summary>
        public void Import(string filename)
        {
            // When no InventConfig.txt exists in the data file's directory, csDictionary stays
            // null and only the attributes supply column ranges.
            string csettings = getCustomSettingsFilename(filename);
            CustomSettingsDictionary csDictionary = null;
            if (File.Exists(csettings))
            {
                csDictionary = loadCustomSettings(csettings);
            }

            var dataRows = new List<InventBase>();
            int row = 0;
            try
            {
                foreach (string line in File.ReadAllLines(filename))
                {
                    row++;
                    // Blank lines and lines whose first non-space text is // are skipped, though
                    // they are still counted in row.
                    if (!string.IsNullOrWhiteSpace(line)
                        && !line.TrimStart().StartsWith("//"))
                    {
                        // Index 17, length 2 is columns 18–19, the same range as
                        // InventIdentity.PostType; for example "07" selects InventBiPlants.
                        int postType = Convert.ToInt32(line.Substring(17, 2));
                        if (DataTypes.TryGetValue(postType, out Type type))
                        {
                            var inventData = createObject(type, line, csDictionary);
                            dataRows.Add((InventBase)inventData);
                        }
                        else
                        {
                            throw new Exception("Unknown post type: " + postType);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format("Error on row {0}: {1}", row, ex.Message), ex);
            }
        }

        /// <summary>
        /// Every public property, including inherited ones, is considered. A custom range found
        /// under the type's name and the property's name replaces the attribute entirely; otherwise
        /// the InventField attribute is used. A property is left unset when it has no range, when
        /// StartPos is 0, when Length is not positive, or when EndPos lies past the end of
        /// datastring. As a result, short lines leave trailing fields at their defaults.
        /// </summary>
        private void fillObjectWithData(object obj, string datastring, CustomSettingsDictionary customSettings)
        {
            var type = obj.GetType();
            foreach (var pi in type.GetProperties())
            {
                var fieldAttribute = customSettings?.GetCustomSettings(type, pi.Name) ?? pi.GetAttribute<InventFieldAttribute>();

                if (fieldAttribute != null && fieldAttribute.StartPos != 0 && fieldAttribute.Length > 0
                    && fieldAttribute.EndPos <= datastring.Length)
                {
                    // Positions are 1-based and inclusive, so the range (20, 23) becomes
                    // Substring(19, 4).
                    string value = datastring.Substring(fieldAttribute.StartPos - 1, fieldAttribute.Length);
                    pi.SetValue(obj, convertToType(value, pi.PropertyType, customSettings));
                }
            }
        }

        /// <summary>
        /// The constructor runs before the fill, so any value it sets is overwritten if that
        /// property also has a column range.
        /// </summary>
        private object createObject(Type type, string data, CustomSettingsDictionary customSettings)
        {
            if (!typeof(InventBase).IsAssignableFrom(type))
            {
                throw new ArgumentException("type must be subclass of InventBase", "type");
            }

            var ci = type.GetConstructor(new Type[] { typeof(string) });
            if (ci == null)
            {
                throw new Exception("String constructor could not be found for type " + type.Name);
            }

            try
            {
                var obj = ci.Invoke(new object[] { data });
                fillObjectWithData(obj, data, customSettings);
                return obj;
            }
            catch (Exception ex)
            {
                // ConstructorInfo.Invoke wraps constructor exceptions in
                // TargetInvocationException; rethrowing the inner one puts the real message into
                // Import's row-numbered error.
                throw (ex.InnerException ?? ex);
            }

        }

        private object convertToType(string value, Type type, CustomSettingsDictionary customSettings)
        {
            string trimmedValue = value.Trim();

            if (type == typeof(DateTime))
            {
                // Reads the untrimmed first six characters as YYMMDD with a pivot: 69–99 become
                // 1969–1999 and 00–68 become 2000–2068. So "690315" is 15 March 1969 and "680315"
                // is 15 March 2068. A slice shorter than six characters or an invalid day or month
                // throws.
                int year = Convert.ToInt32(value.Substring(0, 2));
                int month = Convert.ToInt32(value.Substring(2, 2));
                int day = Convert.ToInt32(value.Substring(4, 2));
                if (year >= 69) year += 1900; else year += 2000;
                return new DateTime(year, month, day);
            }
            else if (typeof(InventBase).IsAssignableFrom(type))
            {
                // The untrimmed slice is passed on so the nested type's column positions stay
                // aligned with the parent's range.
                return createObject(type, value, customSettings);
            }
            else if (type == typeof(bool))
            {
                // Empty, blank or "0" gives false and "1" gives true; any other text falls through
                // to Convert.ChangeType, which accepts "True" or "False" and otherwise throws
                // FormatException.
                if (trimmedValue == "" || trimmedValue == "0") return false;
                else if (trimmedValue == "1") return true;
            }
            else if (string.IsNullOrWhiteSpace(value))
            {
                // Blank values for non-bool types yield a new default instance, for example 0 for
                // int, instead of a parse error.
                return Activator.CreateInstance(type);
            }

            try
            {
                // Parsing uses the trimmed text, so padding and leading zeros are accepted: " 012"
                // becomes 12.
                return Convert.ChangeType(trimmedValue, type);
            }
            catch (FormatException fex)
            {
                throw (fex.InnerException ?? fex);
            }
        }

        private void writeDataToDatabase(List<InventBase> dataRows)
        {

        }

        private string getCustomSettingsFilename(string filename)
        {
            return Path.Combine(Path.GetDirectoryName(filename), "InventConfig.txt");
        }

        /// <summary>
        /// Reads an INI-like file in which a line containing [Name] opens or reopens the section
        /// for the type with that Name. Each line of the form Field = start-end adds a column range
        /// for that property. Lines before the first section, or lines that match neither pattern,
        /// are ignored. A repeated section adds to its existing entries, but the same field twice
        /// in one section makes Dictionary.Add throw. Example: [InventStems] followed by Stem1 =
        /// 24-30.
        /// </summary>
        private CustomSettingsDictionary loadCustomSettings(string filename)
        {
            var settings = new CustomSettingsDictionary();
            string sectionName = null;
            IDictionary<string, InventFieldAttribute> currentSetting = null;
            using (var sr = new StreamReader(filename))
            {
                string line;
                var sectionPattern = new System.Text.RegularExpressions.Regex(@"\[\s*(?<section>\w+)\s*\]");
                var fieldPattern = new System.Text.RegularExpressions.Regex(@"(?<field>\w+)\s*=\s*(?<minval>[0-9]+)-(?<maxval>[0-9]+)\s*$");
                while ((line = sr.ReadLine()) != null)
                {
                    var sectionMatch = sectionPattern.Match(line);

                    if (sectionMatch.Success)
                    {
                        sectionName = sectionMatch.Groups["section"].Value.Trim();
                        if (!settings.TryGetValue(sectionName, out currentSetting))
                        {
                            currentSetting = new Dictionary<string, InventFieldAttribute>();
                            settings.Add(sectionName, currentSetting);
                        }
                    }
                    else if (currentSetting != null)
                    {
                        var fieldMatch = fieldPattern.Match(line);

                        if (fieldMatch.Success)
                        {
                            int minval = Convert.ToInt32(fieldMatch.Groups["minval"].Value);
                            int maxval = Convert.ToInt32(fieldMatch.Groups["maxval"].Value);
                            currentSetting.Add(fieldMatch.Groups["field"].Value.Trim(), new InventFieldAttribute(minval, maxval));
                        }
                    }
                }
            }

            return settings;
        }

        /// <summary>
        /// The outer key is a type's simple Name and the inner key a property name, both compared
        /// case-sensitively. The same instance is passed down to nested objects, so sub-record
        /// types such as StemData can be overridden under their own section.
        /// </summary>
        class CustomSettingsDictionary : Dictionary<string, IDictionary<string, InventFieldAttribute>>
        {
            public InventFieldAttribute GetCustomSettings(Type type, string propName)
            {
                if (TryGetValue(type.Name, out var dict))
                {
                    if (dict.TryGetValue(propName, out var fieldAttribute))
                    {
                        return fieldAttribute;
                    }
                }

                return null;
            }
        }
    }

    /// <summary>
    /// An inclusive, 1-based column range: (126, 126) has Length 1, and a range with EndPos before
    /// StartPos has a non-positive Length, so fillObjectWithData skips it.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class InventFieldAttribute : Attribute
    {
        public int StartPos { get; }
        public int EndPos { get; }

        public InventFieldAttribute(int startPos, int endPos)
        {
            StartPos = startPos;
            EndPos = endPos;
        }

        public int Length => EndPos - StartPos + 1;
    }
}
