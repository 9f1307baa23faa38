/*
 * Reads the ten user-defined column aliases of the stand register linked to a treatment unit
 * through its stand object, and maps code properties to those columns. GetAliasesFromDb returns
 * display labels built from the aliases, while CreateFromDbInfo loads the alias row once into an
 * instance whose GetAlias answers per code. Properties carry a StandRegisterColumnAliasAttribute
 * that names an alias code; its static Get finds the attribute by reflection, and the attribute
 * overload of GetAlias turns it into the stored text. Each database read opens and disposes its
 * own context.
 */
using Microsoft.EntityFrameworkCore;
using Teldevex.Heureka.BaseLayer.Database.ForestDb;
using Teldevex.Heureka.BaseLayer.Database.ForestDb.Models;
using Teldevex.Heureka.BaseLayer.DbHandling;
using Teldevex.Heureka.BaseLayer.Utilities.Extensions;
using System;
using System.Diagnostics;
using System.Linq;

namespace Teldevex.Heureka.DomainLayer.Forest
{
    /// <summary>
    /// Domain class for stand register column aliases stored in the database
    /// </summary>
    public class StandRegisterColumnAlias
    {
        /// <summary>
        /// Alias row read without tracking. It may be null, and then every lookup returns an empty
        /// string.
        /// </summary>
        private readonly StandRegisterColumnAliasEntity _entity;

        /// <summary>
        /// Gets a list of user defined aliases from a treatment unit
        /// </summary>
        /// <param name="forestDb">the database to use, not null</param>
        /// <param name="treatmentUnitGuid">the treatmentunit's guid</param>
        /// <returns>an array of the aliases, with '(UserDefinedx)' appended to them (0..9)</returns>
        public static string[] GetAliasesFromDb(DBInfo forestDb, Guid treatmentUnitGuid)
        {
            using ForestDbContext context = forestDb.CreateForestContext();
            // Keeps only the matching treatment unit and requires both a stand object and an alias
            // row, so s is null when either link is missing. The ten columns go into the array in
            // order, with index 0 holding alias 1.
            var s = context.TreatmentUnits
                .Where(treatmentUnit => treatmentUnit.TreatmentUnitGuid.Equals(treatmentUnitGuid))
                .Where(tu => tu.StandObject != null && tu.StandObject.StandRegister.StandRegisterColumnAlias != null)
                .Select(treatmentUnit => treatmentUnit.StandObject.StandRegister.StandRegisterColumnAlias)
                .Select(srca => new string[]
                {
                    srca.UserDefined1Alias,
                    srca.UserDefined2Alias,
                    srca.UserDefined3Alias,
                    srca.UserDefined4Alias,
                    srca.UserDefined5Alias,
                    srca.UserDefined6Alias,
                    srca.UserDefined7Alias,
                    srca.UserDefined8Alias,
                    srca.UserDefined9Alias,
                    srca.UserDefined10Alias
                })
                .FirstOrDefault();

            // A missing row becomes ten nulls, so the result always has ten entries. Each entry is
            // trimmed and labelled with its one-based column number. Blank values and values that
            // still start with UserDefined become null. Example: index 2 holding ' Height ' gives
            // 'Height (UserDefined3)', while 'UserDefined4' at index 3 gives null.
            return (s ?? new string[10]).Select((alias, i) =>
            {
                string a = alias?.Trim();
                return string.IsNullOrWhiteSpace(a) || a.StartsWith("UserDefined") ? null : $"{a} (UserDefined{i + 1})";
            }).ToArray();
        }

        /// <summary>
        /// Construct an instance for the treatment unit's aliases
        /// </summary>
        /// <param name="dbInfo"></param>
        /// <param name="treatmentUnitGuid"></param>
        /// <returns>a new instance</returns>
        public static StandRegisterColumnAlias CreateFromDbInfo(DBInfo dbInfo, Guid treatmentUnitGuid)
        {
            using ForestDbContext context = dbInfo.CreateForestContext();
            // FirstOrDefault gives null when no treatment unit matches, and the constructor
            // accepts that. AsNoTracking fits here because the context is disposed before the
            // entity is used.
            var entity = context.TreatmentUnits
                .AsNoTracking()
                .Where(treatmentUnit => treatmentUnit.TreatmentUnitGuid.Equals(treatmentUnitGuid))
                .Select(treatmentUnit => treatmentUnit.StandObject.StandRegister.StandRegisterColumnAlias)
                .FirstOrDefault();

            return new StandRegisterColumnAlias(entity);
        }

        /// <summary>
        /// Instantiate a new instance based on a db entity
        /// </summary>
        /// <param name="entity"></param>
        public StandRegisterColumnAlias(StandRegisterColumnAliasEntity entity)
        {
            _entity = entity;
        }

        /// <summary>
        /// Get the alias connected to the property
        /// </summary>
        /// <param name="attribute"></param>
        /// <returns></returns>
        public string GetAlias(StandRegisterColumnAliasAttribute attribute)
        {
            // A property without the attribute yields an empty string, so the result of
            // StandRegisterColumnAliasAttribute.Get can be passed in directly.
            if (attribute == null)
            {
                return string.Empty;
            }

            return this.GetAlias(attribute.Code);
        }

        /// <summary>
        /// Get the alias for this code
        /// </summary>
        /// <param name="code"></param>
        /// <returns>the alias or an empty string if not found</returns>
        /// <exception cref="UnreachableException">if passed an invalid code</exception>
        public string GetAlias(StandRegisterColumnAliasCode code)
        {
            if (_entity is null)
            {
                return string.Empty;
            }

            // Values are returned as stored, without the trimming and placeholder filtering that
            // GetAliasesFromDb applies. A code outside Alias1 to Alias10, such as an integer cast
            // to the enum, throws UnreachableException.
            string? alias = code switch
            {
                StandRegisterColumnAliasCode.Alias1 => _entity.UserDefined1Alias,
                StandRegisterColumnAliasCode.Alias2 => _entity.UserDefined2Alias,
                StandRegisterColumnAliasCode.Alias3 => _entity.UserDefined3Alias,
                StandRegisterColumnAliasCode.Alias4 => _entity.UserDefined4Alias,
                StandRegisterColumnAliasCode.Alias5 => _entity.UserDefined5Alias,
                StandRegisterColumnAliasCode.Alias6 => _entity.UserDefined6Alias,
                StandRegisterColumnAliasCode.Alias7 => _entity.UserDefined7Alias,
                StandRegisterColumnAliasCode.Alias8 => _entity.UserDefined8Alias,
                StandRegisterColumnAliasCode.Alias9 => _entity.UserDefined9Alias,
                StandRegisterColumnAliasCode.Alias10 => _entity.UserDefined10Alias,
                _ => throw new UnreachableException(),
            };

            return alias ?? string.Empty;
        }
    }

    /// <summary>
    /// Attribute association between C# code and user defined column aliases for stand register and associated tables
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    [CLSCompliant(true)]
    public class StandRegisterColumnAliasAttribute : Attribute
    {
        private StandRegisterColumnAliasCode _aliasCode;

        /// <summary>
        /// Instantiate a new value
        /// </summary>
        /// <param name="code"></param>
        public StandRegisterColumnAliasAttribute(StandRegisterColumnAliasCode code)
        {
            _aliasCode = code;
        }

        /// <summary>
        /// The current column alias assigned to the column
        /// </summary>
        public StandRegisterColumnAliasCode Code
        {
            // The code is writable, so the alias a property maps to can be changed at run time on
            // the attribute instance.
            get => _aliasCode;
            set => _aliasCode = value;
        }

        /// <summary>
        /// Get the attribute for a property
        /// </summary>
        /// <param name="property"></param>
        /// <returns></returns>
        public static StandRegisterColumnAliasAttribute? Get(System.Reflection.PropertyInfo property)
        {
            // Returns null when the property has no such attribute. AttributeUsage leaves
            // AllowMultiple false, so at most one can be present.
            return Attribute.GetCustomAttribute(property, typeof(StandRegisterColumnAliasAttribute)) as StandRegisterColumnAliasAttribute;
        }
    }
}
