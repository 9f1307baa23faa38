/*
 * Resolves display names for the ten user-defined stand register columns. GetAliasesFromDb reads
 * the alias row for one treatment unit directly from the forest database and returns labelled
 * names. A StandRegisterColumnAlias instance instead wraps an alias row that is already loaded and
 * answers single lookups by code. StandRegisterColumnAliasAttribute tags a property with one of
 * those codes, so callers can read the tag through Get and pass it to GetAlias(attribute) to find
 * the alias for that property.
 */
namespace Teldevex.Heureka.DomainLayer.Forest
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;
    using System.Windows.Forms;
    using DotSpatial.Controls;
    using Teldevex.Heureka.BaseLayer.GUIGraphics;

    /// <summary>
    /// Represents a stand property which contains extra properties not included in the original stand register
    /// </summary>
    public class StandRegisterColumnAlias
    {
        // member variables
        private List<string> _aliases;
        /// <summary>
        /// Alias row behind every GetAlias lookup; it may be null, in which case every lookup
        /// returns an empty string.
        /// </summary>
        private DB.dsForest.StandRegisterColumnAliasRow _row;

        // constructors
        public StandRegisterColumnAlias(DB.dsForest.StandRegisterColumnAliasRow row)
        {
            this._row = row;
        }

        /// <summary>Get a list of all the aliases that've been put in the db for the given treatment unit</summary>
        public static string[] GetAliasesFromDb(Teldevex.Heureka.BaseLayer.DbHandling.DBInfo forestDb, Guid treatmentUnitGuid)
        {
            // Only SqlException is caught, and it yields the same ten null slots as a unit with no
            // aliases, so callers get the same result in both cases.
            try
            {
                using (var db = Teldevex.Heureka.BaseLayer.DbHandling.DBFactory.GetDB(forestDb))
                {
                    db.Open();
                    // Column 0 is the treatment unit guid and columns 1 to 10 are the aliases in
                    // order, which the index loop below relies on. The left joins still return a
                    // row when the stand has no alias row, with every alias column null.
                    var query = string.Format(
@"SELECT TreatmentUnitGuid
      ,[UserDefined1Alias]
      ,[UserDefined2Alias]
      ,[UserDefined3Alias]
      ,[UserDefined4Alias]
      ,[UserDefined5Alias]
      ,[UserDefined6Alias]
      ,[UserDefined7Alias]
      ,[UserDefined8Alias]
      ,[UserDefined9Alias]
      ,[UserDefined10Alias]
  FROM TreatmentUnit left join StandObject on TreatmentUnit.StandObjectGuid = StandObject.StandObjectGuid left join StandRegisterColumnAlias on StandObject.StandRegisterId = StandRegisterColumnAlias.StandRegisterId
  WHERE TreatmentUnit.TreatmentUnitGuid = '{0}'",
                        treatmentUnitGuid);
                    var reader = db.BuildCommand(
                        query).ExecuteReader();
                    // Slot i-1 holds the alias of UserDefined i; a slot stays null when there is
                    // no row or its column is skipped.
                    var aliases = new string[10];
                    // Only the first row is read.
                    if (reader.Read())
                    {
                        for (int i = 1; i <= 10; i++)
                        {
                            if (!reader.IsDBNull(i))
                            {
                                var alias = reader[i].ToString().Trim();
                                // Blank values, and values that still start with "UserDefined",
                                // count as not renamed and leave the slot null. For example, a
                                // trimmed "Height" in column 3 becomes aliases[2] = "Height
                                // (UserDefined3)".
                                if (!string.IsNullOrWhiteSpace(alias) &&
                                    !alias.StartsWith("UserDefined"))
                                {
                                    aliases[i - 1] = alias + string.Format(" (UserDefined{0})", i);
                                }
                            }
                        }
                    }

                    return aliases;
                }
            }
            catch (System.Data.SqlClient.SqlException)
            {
                return new string[10];
            }
        }

        /// <summary>
        /// Gets the value of the alias connected to the given attribute
        /// </summary>
        public string GetAlias(StandRegisterColumnAliasAttribute attribute)
        {
            // A property without the attribute gives null from
            // StandRegisterColumnAliasAttribute.Get, which ends up here as an empty string.
            if (attribute == null)
            {
                return string.Empty;
            }

            return GetAlias(attribute.Code);
        }

        /// <summary>
        /// Gets the value of the alias with the given code
        /// </summary>
        public string GetAlias(StandRegisterColumnAliasCode code)
        {
            if (_row == null)
            {
                return string.Empty;
            }

            // Each code maps to its own column. A null column, or a code outside Alias1 to
            // Alias10, falls through to the empty result. Values come back untrimmed and without
            // the "(UserDefinedN)" label, unlike GetAliasesFromDb.
            switch (code)
            {
                case StandRegisterColumnAliasCode.Alias1:
                    if (!_row.IsUserDefined1AliasNull()) { return _row.UserDefined1Alias; }
                    break;
                case StandRegisterColumnAliasCode.Alias2:
                    if (!_row.IsUserDefined2AliasNull()) { return _row.UserDefined2Alias; }
                    break;
                case StandRegisterColumnAliasCode.Alias3:
                    if (!_row.IsUserDefined3AliasNull()) { return _row.UserDefined3Alias; }
                    break;
                case StandRegisterColumnAliasCode.Alias4:
                    if (!_row.IsUserDefined4AliasNull()) { return _row.UserDefined4Alias; }
                    break;
                case StandRegisterColumnAliasCode.Alias5:
                    if (!_row.IsUserDefined5AliasNull()) { return _row.UserDefined5Alias; }
                    break;
                case StandRegisterColumnAliasCode.Alias6:
                    if (!_row.IsUserDefined6AliasNull()) { return _row.UserDefined6Alias; }
                    break;
                case StandRegisterColumnAliasCode.Alias7:
                    if (!_row.IsUserDefined7AliasNull()) { return _row.UserDefined7Alias; }
                    break;
                case StandRegisterColumnAliasCode.Alias8:
                    if (!_row.IsUserDefined8AliasNull()) { return _row.UserDefined8Alias; }
                    break;
                case StandRegisterColumnAliasCode.Alias9:
                    if (!_row.IsUserDefined9AliasNull()) { return _row.UserDefined9Alias; }
                    break;
                case StandRegisterColumnAliasCode.Alias10:
                    if (!_row.IsUserDefined10AliasNull()) { return _row.UserDefined10Alias; }
                    break;
                default:
                    break;
            }

            return "";
        }
    }

    /// <summary>
    /// Indicates an alias
    /// </summary>
    [AttributeUsage(AttributeTargets.Property), System.CLSCompliant(true)]
    public class StandRegisterColumnAliasAttribute : Attribute
    {
        // member variables
        private StandRegisterColumnAliasCode _aliasCode;

        // constructors
        public StandRegisterColumnAliasAttribute(StandRegisterColumnAliasCode code)
        {
            _aliasCode = code;
        }

        // properties
        public StandRegisterColumnAliasCode Code
        {
            get { return _aliasCode; }
            set { _aliasCode = value; }
        }

        /// <summary>
        /// Returns the attribute placed on the property, or null when the property has none.
        /// </summary>
        public static StandRegisterColumnAliasAttribute Get(System.Reflection.PropertyInfo property)
        {
            return Attribute.GetCustomAttribute(property, typeof(StandRegisterColumnAliasAttribute)) as StandRegisterColumnAliasAttribute;
        }
    }
}
