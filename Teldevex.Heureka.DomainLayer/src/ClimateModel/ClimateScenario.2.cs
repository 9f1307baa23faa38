/*
 * Represents a climate scenario, identified for equality by its description and version, and finds
 * the scenario cell nearest to a coordinate. Instances come either from the climate service's
 * scenario table or from binary deserialization; deserialized ones are marked as loaded from file
 * and count as valid without a service lookup. Cells are loaded lazily from the climate database
 * on the first GetCell call. The serialization constructor must read fields in exactly the order
 * GetObjectData writes them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using Teldevex.Heureka.BaseLayer.Services;
using Teldevex.Heureka.BaseLayer.SerializationManagement;
using Teldevex.Heureka.DomainLayer.ClimateModel.DB;

namespace Teldevex.Heureka.DomainLayer.ClimateModel
{
    [Serializable]
    public class ClimateScenario : ICloneable, ISerializable
    {
        private readonly Guid _id;
        private readonly string _description;
        private DateTime _createDate;
        private string _createdBy;
        /// <summary>
        /// Written after the '*' marker so the reader can pick which field blocks to read.
        /// </summary>
        private const int SerializationVersion = 2;
        
        /// <summary>
        /// Set only by the deserialization constructor; it makes both validity checks return true
        /// without asking the service.
        /// </summary>
        private bool _loadedFromFile;
        private IList<ScenarioCell> _cells;

        public const int nMin = 6100000;
        public const int eMin = 240000;

        /// <summary>
        /// The field initializer sets _version to 1, but this assignment then overwrites it, so
        /// omitting the version argument gives a null Version rather than 1.
        /// </summary>
        public ClimateScenario(Guid id, string description, DateTime createdDate, string createdBy, int? version = null)
        {
            _id = id;
            _description = description;
            _createDate = createdDate;
            _createdBy = createdBy;
            _version = version;
        }

        public ClimateScenario(SerializationInfo info, StreamingContext context)
        {
            using (SerializationReader reader = SerializationReader.GetReader(info))
            {
                // Streams without the leading '*' marker are read as version 1, which has no date,
                // author or cells.
                int version = 1;
                if (reader.PeekChar() == '*')
                {
                    reader.ReadChar();
                    version = reader.ReadInt32();
                }

                if (version >= 1)
                {
                    _id = reader.ReadGuid();
                    _description = reader.ReadString();
                    // Discards the placeholder integer that GetObjectData writes as 0; it must
                    // still be read to stay aligned.
                    reader.ReadInt32();
                    try
                    {
                        // If the stored object cannot be read as a nullable int, the version falls
                        // back to 1.
                        _version = (int?)reader.ReadObject();
                    }
                    catch 
                    {
                        _version = 1;
                    }
                }

                if (version >= 2)
                {
                    // Errors while reading the version 2 block are swallowed, leaving the date,
                    // author or cells at their defaults.
                    try
                    {
                        _createDate = reader.ReadDateTime();
                        _createdBy = reader.ReadString();
                        _cells = reader.ReadList<ScenarioCell>();
                    }
                    catch { }
                }
            }

            _loadedFromFile = true;
        }

        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            using (SerializationWriter writer = SerializationWriter.GetWriter())
            {
                writer.Write('*');
                writer.Write(SerializationVersion);
                
                writer.Write(_id);
                writer.Write(_description);
                writer.Write(0);
                writer.WriteObject(Version);

                writer.Write(_createDate);
                writer.Write(_createdBy);
                // Writes a null cell collection, so a deserialized scenario has no cells until
                // GetCell loads them from the database.
                writer.Write((ICollection<ScenarioCell>)null);

                writer.AddToInfo(info);
            }
        }

        #region Properties

        public Guid Id
        {
            get
            {
                return _id;
            }
        }

        public string Description
        {
            get
            {
                return _description;
            }
        }

        private int? _version = 1;
        public int? Version
        {
            get
            {
                return this._version;
            }
            set
            {
                this._version = value;
            }
        }
        #endregion Properties

        public override string ToString()
        {
            return _description;
        }

        /// <summary>
        /// Contains on the service's list uses Equals, so a match means a stored scenario with the
        /// same description and version. GetScenarios throws InvalidOperationException if the
        /// climate database is not set.
        /// </summary>
        public bool IsValid()
        {
            if (_loadedFromFile)
                return true;

            IClimateService service = ServiceManager.Instance.GetService<IClimateService>();
            return service.GetScenarios().Contains(this);
        }

        public bool IsValidOrServiceNotLoaded()
        {
            if (_loadedFromFile)
                return true;

            IClimateService service = ServiceManager.Instance.GetService<IClimateService>();
            // Short-circuits to true when no service or database is available, avoiding the
            // exception GetScenarios would throw.
            return service == null || service.ClimateDb == null || service.GetScenarios().Contains(this);
        }

        /// <summary>
        /// Returns the first stored scenario matching both description and version (null versions
        /// match only null), or null if none matches or the database is not set.
        /// </summary>
        public static ClimateScenario GetScenario(string description, int? version)
        {
            IClimateService service = ServiceManager.Instance.GetService<IClimateService>();
            if (service == null || service.ClimateDb == null)
            {
                return null;
            }

            foreach (ClimateScenario scenario in service.GetScenarios())
            {
                if (scenario.Description == description && scenario.Version == version)
                    return scenario;
            }

            return null;
        }

        public override bool Equals(object obj)
        {
            ClimateScenario other = obj as ClimateScenario;
            if (other == null) return false;

            if (Description.Equals(other.Description))
                return Version.Equals(other.Version);
            else
                return false;
        }

        public override int GetHashCode()
        {
            // Equals compares description and version, so the hash is built from the same fields.
            unchecked
            {
                return ((_description != null ? _description.GetHashCode() : 0) * 397) ^ Version.GetHashCode();
            }
        }

        private object _thisLock = new object();
        public ScenarioCell GetCell(double eastCoordinate, double northCoordinate)
        {
            // The lock covers only the lazy load; the query below reads _cells outside it.
            lock (_thisLock)
            {
                if (_cells == null || _cells.Count == 0)
                    LoadCells();
            }

            Func<double, double, double, double, double> dist = (x1, y1, x2, y2) =>
            {
                return Math.Sqrt((x1 - x2) * (x1 - x2) + (y1 - y2) * (y1 - y2));
            };

            // Sorts every cell by straight-line distance and takes the first. For example, with
            // cells at (0,0) and (3,4) and a query at (1,1), the distances are about 1.41 and
            // 3.61, so the first cell is returned. An empty cell list gives null.
            var closestCell =
                from c in _cells
                orderby dist(c.GpsEast, c.GpsNorth, eastCoordinate, northCoordinate)
                select c;

            return closestCell.FirstOrDefault();
        }

        /// <summary>
        /// Replaces any existing cell list with a fresh one read from the scenario's cell table.
        /// </summary>
        public void LoadCells()
        {
            _cells = new List<ScenarioCell>();
            var table = Service<IClimateService>.Get().ClimateDb.GetScenarioCellDataTable(Id);
            foreach (ScenarioDataSet.ScenarioCellRow row in table.Rows)
            {
                Guid cellId = row.ScenarioCellGuid;
                double east = row.IsEastNull() ? 0 : row.East;
                double north = row.IsNorthNull() ? 0 : row.North;
                // A factor of zero, negative or no larger than double.Epsilon becomes 1.0, so for
                // example 0 is stored as 1.0.
                double factor = row.TSChangeFactor > double.Epsilon ? row.TSChangeFactor : 1.0;
                _cells.Add(new ScenarioCell(cellId, factor, east, north));
            }
        }

        public ClimateScenario Clone()
        {
            // Shallow copy: the clone shares the cell list and the lock object with the original.
            return (ClimateScenario)MemberwiseClone();
        }

        object ICloneable.Clone()
        {
            return Clone();
        }
    }
}
