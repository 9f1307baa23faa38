/*
 * Represents one climate scenario, whose equality rests on its description and version, together
 * with the grid cells of climate data that belong to it. Scenarios are built from database rows by
 * the climate service or restored from a project stream, and restored ones count as valid without
 * a database check. Cells are loaded from the climate database on the first GetCell call, and the
 * cell nearest to a coordinate pair is returned. ClimateScenarioConverter lets a property grid
 * list the service's scenarios and turn a typed description back into a scenario.
 */
using System;

using Teldevex.Heureka.BaseLayer.Database.ForestDb.Models;
using Teldevex.Heureka.BaseLayer.SerializationManagement;
using Teldevex.Heureka.BaseLayer.Services;
using System.Runtime.Serialization;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace Teldevex.Heureka.DomainLayer.ClimateModel
{

    /// <summary>
    /// Unique per scenario
    /// </summary>
    [Serializable()]
    public class ClimateScenario : ICloneable, ISerializable
    {
        /// <summary>
        /// Guards the lazy loading of _cells in GetCell.
        /// </summary>
        private object _thisLock = new object();

        private readonly Guid _id;
        private readonly string _description;
        private const int SerializationVersion = 2; // Bump when fields are added

        private int? _version = 1;

        private DateTime _createDate;
        private string _createdBy;
        /// <summary>
        /// Set only by the deserialization constructor; it makes IsValid and
        /// IsValidOrServiceNotLoaded return true without asking the climate service.
        /// </summary>
        private bool _loadedFromFile;

        public const int nMin = 6100000;
        public const int eMin = 240000;

        /// <summary>
        /// Null until LoadCells runs or a stream supplies cells; GetObjectData writes no cell data,
        /// so GetCell fetches the cells from the database when they are first needed.
        /// </summary>
        private IList<ScenarioCell> _cells;

        public ClimateScenario(Guid id, string description, DateTime createdDate, string createdBy, int? version = null)
        {
            _id = id;
            _description = description;
            _createDate = createdDate;
            _createdBy = createdBy;
            _version = version;
        }

        public ClimateScenario(ScenarioEntity scenario)
        {
            _id = scenario.ScenarioGuid;
            _description = scenario.Description;
            // A missing date, author or version in the row falls back to the current time, the
            // current user name and version 1.
            _createDate = scenario.CreatedDate ?? DateTime.Now;
            _createdBy = scenario.CreatedBy ?? Environment.UserName;
            _version = scenario.Version ?? 1;
        }

        public ClimateScenario(SerializationInfo info, StreamingContext context)
        {
            using (SerializationReader reader = SerializationReader.GetReader(info, null))
            {
                int serializationVersion = 1;
                // A leading '*' marks a stream written with a version number; a stream without it
                // is read as version 1, so projects saved before the marker existed still load.
                if (reader.PeekChar() == '*')
                {
                    reader.ReadChar();
                    serializationVersion = reader.ReadInt32();
                }

                if (serializationVersion >= 1)
                {
                    _id = reader.ReadGuid();
                    _description = reader.ReadString();
                    // The old latitude slot must still be consumed so that the following fields
                    // are read from the right position; GetObjectData writes a placeholder in the
                    // same place.
                    reader.ReadInt32(); // skip legacy double LatitudeDegrees
                    try { _version = (int?)reader.ReadObject(null); }
                    catch { _version = 1; } // default to 1 if missing or incompatible
                }

                if (serializationVersion >= 2)
                {
                    // A failure while reading the version 2 fields leaves the creation date,
                    // author and cells at their defaults instead of aborting the load.
                    try
                    {
                        _createDate = reader.ReadDateTime();
                        _createdBy = reader.ReadString();
                        _cells = reader.ReadList<ScenarioCell>();
                    }
                    catch
                    {
                    }
                }
            }
            this._loadedFromFile = true;
        }

        #region ISerializable Members

        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            using (SerializationWriter writer = SerializationWriter.GetWriter())
            {
                // The write order must mirror the deserialization constructor exactly: marker,
                // stream version, id, description, placeholder, version, then the version 2
                // fields.
                writer.Write('*');
                writer.Write(SerializationVersion);

                writer.Write(_id);
                writer.Write(_description);
                writer.Write(0); // legacy: was double LatitudeDegrees, no longer used
                writer.WriteObject(Version);

                // Version 2 fields
                writer.Write(_createDate);
                writer.Write(_createdBy);
                writer.Write(null as ICollection<ScenarioCell>);

                writer.AddToInfo(info, null);
            }
        }

        public Guid Id { get { return _id; } }
        public string Description { get { return _description; } }

        /// <summary>
        /// Version number of the scenario. Defaults to 1. Stored in the scenarios table and serialized.
        /// </summary>
        public int? Version
        {
            get => _version;
            set => _version = value;
        }

        #endregion

        public override string ToString()
        {
            return _description;
        }

        public bool IsValid()
        {
            if (_loadedFromFile)
            {
                return true;
            }
            IClimateService service = ServiceLocator.GetServiceManager().GetService<IClimateService>();
            IList<ClimateScenario> scenarios = service.GetScenarios();
            // Contains uses Equals, so the scenario counts as present when one with the same
            // description and version is listed, even under a different Id.
            return scenarios.Contains(this);
        }

        /// <summary>
        /// Returns true if the scenario is valid, or if the climate service isn't loaded/configured
        /// (e.g. when running in analysis services without a climate database). Returns false only
        /// when the climate service is verified to be loaded and this scenario isn't found in it.
        /// </summary>
        public bool IsValidOrServiceNotLoaded()
        {
            if (_loadedFromFile)
            {
                return true;
            }
            var service = ServiceLocator.GetServiceManager().GetService<IClimateService>();
            if (service == null || service.ClimateDb == null)
            {
                return true;
            }
            return service.GetScenarios().Contains(this);
        }

        public static ClimateScenario GetScenario(string description, int? version)
        {
            // Returning null when there is no service or database lets the
            // ClimateModelControlTable setter keep the requested scenario as pending.
            var service = ServiceLocator.GetServiceManager().GetService<IClimateService>();
            if (service == null || service.ClimateDb == null)
            {
                return null;
            }

            foreach (var scenario in service.GetScenarios())
            {
                // Both parts must match. Version is nullable, so a scenario with no version
                // matches only a listed one that also has none; scenarios built from database rows
                // always have one, because their constructor falls back to 1.
                if (scenario.Description == description && scenario.Version == version)
                {
                    return scenario;
                }
            }
            return null;
        }

        public override bool Equals(object obj)
        {
            ClimateScenario scenario = obj as ClimateScenario;
            if (scenario == null)
            {
                return false;
            }

            // The Id is ignored: two objects with description "A" and version 2 are equal even if
            // their Guids differ.
            if (Description.Equals(scenario.Description))
            {
                return Version.Equals(scenario.Version);
            }
            return false;
        }

        public override int GetHashCode()
        {
            unchecked
            {
                int hash = 17;
                hash = hash * 31 + (Description != null ? Description.GetHashCode() : 0);
                hash = hash * 31 + Version.GetHashCode();
                return hash;
            }
        }

        private static double GetDistance(double x1, double y1, double x2, double y2)
        {
            // Plain Euclidean distance on the raw coordinate values, with no map projection
            // applied; for example, (3, 4) to (0, 0) gives 5.
            return Math.Sqrt((x1 - x2) * (x1 - x2) + (y1 - y2) * (y1 - y2));
        }

        public ScenarioCell GetCell(double eastCoordinate, double northCoordinate)
        {
            lock (_thisLock)
            {
                // Cells are loaded on first use, and loaded again whenever the list is empty.
                if (_cells == null || _cells.Count == 0)
                {
                    LoadCells();
                }
            }
            // MinBy returns the first of several equally close cells, and null if the scenario has
            // no cells at all.
            ScenarioCell closestCell = _cells.MinBy(
                c => ClimateScenario.GetDistance(c.GpsEast, c.GpsNorth, eastCoordinate, northCoordinate)
                );

            return closestCell;
        }

        public void LoadCells()
        {
            _cells = new List<ScenarioCell>();
            // Each call builds a fresh list from the database rows for this scenario's Id,
            // replacing any cells already held.
            foreach (ScenarioCellEntity cell in Service<IClimateService>.Get().ClimateDb.GetScenarioCellDataTable(this.Id))
            {
                _cells.Add(new ScenarioCell(cell));
            }
        }

        #region Clone & copy

        public ClimateScenario Clone()
        {
            // The copy shares the cell list and the lock object with the original.
            return (ClimateScenario)MemberwiseClone();
        }

        object ICloneable.Clone()
        {
            return Clone();
        }
        #endregion
    }

    /// <summary>
    /// This class handles how climate scenarios are converted and displayed in the Property grid
    /// </summary>
    public class ClimateScenarioConverter : TypeConverter
    {
        #region TypeConverter members
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            if (sourceType == typeof(string))
            {
                return true;
            }
            return base.CanConvertFrom(context, sourceType);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value)
        {
            if (value.GetType() == typeof(string))
            {
                string description = (string)value;
                var service = ServiceLocator.GetServiceManager().GetService<IClimateService>();
                // Matches by description only, so when several versions share a description, the
                // first one listed is returned; an unknown description yields null.
                ClimateScenario scenario = service.GetScenarios().FirstOrDefault(scenario => scenario.Description == description);
                return scenario;
            }
            return base.ConvertFrom(context, culture, value);
        }

        public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
        {
            return true;
        }

        public override System.ComponentModel.TypeConverter.StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
        {
            // Each call fetches a fresh list from the service; the grid shows the items through
            // ToString, which returns the description.
            var service = ServiceLocator.GetServiceManager().GetService<IClimateService>();
            IList<ClimateScenario> scenarios = service.GetScenarios();
            ClimateScenario[] arr = new ClimateScenario[scenarios.Count];
            scenarios.CopyTo(arr, 0);
            return new StandardValuesCollection(arr);
        }
        #endregion
    }
}
