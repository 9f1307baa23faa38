/*
 * ScenarioCell holds one cell's identifier, change factor and east/north coordinates, plus a table
 * of biomass effect parameters keyed first by soil moisture and then by species group. The table
 * is built lazily under a lock, by the first call to GetBiomassEffectParameters or GetObjectData.
 * Building starts with neutral defaults for every soil moisture and species pair, then overwrites
 * them from the climate database rows for the cell. Serialization writes the scalars and the whole
 * table, and the deserializing constructor restores a non-null table, so a deserialized cell does
 * not query the database.
 */
using System;
using System.Collections.Generic;
using Teldevex.Heureka.BaseLayer.Services;
using System.Linq;
using System.Runtime.Serialization;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.DomainLayer.ClimateModel.DB;
using Teldevex.Heureka.BaseLayer.SerializationManagement;

namespace Teldevex.Heureka.DomainLayer.ClimateModel
{
    /// <summary>
    /// A ScenarioCell represents a MapCell in a particular climate scenario 
    /// </summary>
    [Serializable]
    public class ScenarioCell : ISerializable
    {
        #region Serialization members
        private const int Version = 1; //Serialization version
        #endregion

        #region Fields
        private Guid _cellId;
        private double _tsChangeFactor;
        private double _gpsEast;
        private double _gpsNorth;
        /// <summary>
        /// Null until the first load. Once built, it holds one inner dictionary per soil moisture
        /// value.
        /// </summary>
        private IDictionary<SoilMoistureType, IDictionary<SpeciesGroupCode, BiomassEffectParameters>> _biomassEffects;
        /// <summary>
        /// Species groups given a default entry in every soil moisture before database rows are
        /// applied.
        /// </summary>
        private static readonly IEnumerable<SpeciesGroupCode> _species = new[] { 
            SpeciesGroupCode.Pine, 
            SpeciesGroupCode.Spruce };
        /// <summary>
        /// Every value of SoilMoistureType, so after a load any of them can be passed to
        /// GetBiomassEffectParameters.
        /// </summary>
        private static readonly IEnumerable<SoilMoistureType> _soilMoistureTypes = loadSoilMoistureTypes();
        private static IEnumerable<SoilMoistureType> loadSoilMoistureTypes()
        {
            var soilMoistureTypes = new List<SoilMoistureType>();
            foreach (var soilMoistureType in Enum.GetValues(typeof(SoilMoistureType)))
            {
                soilMoistureTypes.Add((SoilMoistureType)soilMoistureType);
            }
            return soilMoistureTypes;
        }

        /// <summary>
        /// Soil moisture codes as stored in the database rows. A row whose code is not 1, 2 or 3
        /// matches no case in the switch and is ignored.
        /// </summary>
        private enum ClimateSoilMoistureCode
        {
            dry = 1, mesic = 2, moist = 3 
        }
        #endregion

        /// <summary>
        /// Guards the null check and the load, so concurrent first calls build the table only once.
        /// </summary>
        private object _thisLock = new object();
        #region Construction

        /// <summary>
        /// Leaves the table null so the database is read only when parameters or serialization are
        /// first needed.
        /// </summary>
        internal ScenarioCell(Guid cellId, double tsChangeFactor, double east, double north)
        {
            _biomassEffects = null;
            _cellId = cellId;
            _tsChangeFactor = tsChangeFactor;
            _gpsEast = east;
            _gpsNorth = north;
        }

        /// <summary>
        /// Reads the entries under the same names GetObjectData writes. The table is restored as a
        /// count followed by that many pairs of soil moisture integer and species dictionary.
        /// </summary>
        public ScenarioCell(SerializationInfo info, StreamingContext context)
        {
            _cellId = (Guid)info.GetValue("CellId", typeof(Guid));
            _tsChangeFactor = info.GetDouble("TsChangeFactor");
            _gpsEast = info.GetDouble("GpsEast");
            _gpsNorth = info.GetDouble("GpsNorth");

            //Read biomass effects through an embedded reader:
            using (SerializationReader r = SerializationReader.GetReader(info, "BiomassEffects"))
            {
                _biomassEffects = new Dictionary<SoilMoistureType, IDictionary<SpeciesGroupCode, BiomassEffectParameters>>();
                int nSoilMoistures = r.ReadInt32();
                for (int index = 0; index < nSoilMoistures; index++)
                {
                    SoilMoistureType soilMoistureType = (SoilMoistureType)r.ReadInt32();
                    IDictionary<SpeciesGroupCode, BiomassEffectParameters> soilMoisture = r.ReadDictionary<SpeciesGroupCode, BiomassEffectParameters>();
                    _biomassEffects.Add(soilMoistureType, soilMoisture);
                }
            }
        }
        #endregion

        #region Properties
        public double TsChangeFactor { get { return _tsChangeFactor; } }
        public double GpsEast { get { return _gpsEast; } }
        public double GpsNorth { get { return _gpsNorth; } }
        #endregion

        /// <summary>
        /// Returns the shared inner dictionary, not a copy. A soil moisture key missing from a
        /// deserialized table makes the indexer throw KeyNotFoundException.
        /// </summary>
        public IDictionary<SpeciesGroupCode, BiomassEffectParameters> GetBiomassEffectParameters(SoilMoistureType soilMoistureType)
        {
            lock (_thisLock)
            {
                if (_biomassEffects == null) loadBiomassEffects();
            }
            return _biomassEffects[soilMoistureType];
        }

        /// <summary>
        /// Handles getting all biomassEffects from the ClimateDatabase and fills the dictionary
        /// </summary>
        private void loadBiomassEffects()
        {
            // Assigned before filling, so a concurrent reader outside the lock could see the table
            // while it is still being populated.
            _biomassEffects = new Dictionary<SoilMoistureType, IDictionary<SpeciesGroupCode, BiomassEffectParameters>>();

            // Initiate biomassParameters
            foreach (SoilMoistureType soilMoistureType in _soilMoistureTypes)
            {
                Dictionary<SpeciesGroupCode, BiomassEffectParameters> bioEffectDict = new Dictionary<SpeciesGroupCode, BiomassEffectParameters>();
                _biomassEffects[soilMoistureType] = bioEffectDict;
                foreach (SpeciesGroupCode speciesGroup in _species)
                {
                    // No effect if no data found
                    bioEffectDict[speciesGroup] = new BiomassEffectParameters(1, 0, 0, null, null, null);
                }
            }

            // if this is an aggregated cell we keep the default biomass effects
            if (_cellId.Equals(Guid.Empty))
            {
                return;
            }

            // Read from database
            ScenarioDataSet.ScenarioBiomassEffectDataTable biomassEffects;
            try
            {
                // Runs only after the defaults are in place. Rows then replace individual species
                // entries.
                biomassEffects = Service<IClimateService>.Get().ClimateDb.GetBiomassEffectDataTable(_cellId);
            }
            catch
            {
                // Leave the table unbuilt so a later call loads it again.
                _biomassEffects = null;
                // Rethrowing keeps the original exception for the caller, while the null table
                // lets a later call retry the load.
                throw;
            }
            foreach (var be in biomassEffects.Rows)
            {
                ScenarioDataSet.ScenarioBiomassEffectRow beRow = (ScenarioDataSet.ScenarioBiomassEffectRow)be;
                // Indexer assignment below adds a new entry if the code is not Pine or Spruce. A
                // later row with the same species and moisture replaces an earlier one.
                SpeciesGroupCode speciesGroupCode = (SpeciesGroupCode)beRow.Species;

                ClimateSoilMoistureCode soilMoisture = (ClimateSoilMoistureCode)beRow.SoilMoisture;

                double a = beRow.a;
                double b = beRow.b;
                double c = beRow.c;
                // Missing CO2 coefficients become null instead of reading the column, which would
                // throw for a null value.
                double? aCo2 = beRow.IsaCo2Null() ? (double?)null : beRow.aCo2;
                double? bCo2 = beRow.IsbCo2Null() ? (double?)null : beRow.bCo2;
                double? cCo2 = beRow.IscCo2Null() ? (double?)null : beRow.cCo2;

                // Take values measured in mesic as values for mesic-moist and wet.
                switch (soilMoisture)
                {
                    case ClimateSoilMoistureCode.dry:
                        _biomassEffects[SoilMoistureType.Dry][speciesGroupCode] = new BiomassEffectParameters(a, b, c, aCo2, bCo2, cCo2);
                        break;
                    case ClimateSoilMoistureCode.mesic:
                        _biomassEffects[SoilMoistureType.Mesic][speciesGroupCode] = new BiomassEffectParameters(a, b, c, aCo2, bCo2, cCo2);
                        // MesicMoist and Wet share the same object as Mesic. For example, one
                        // mesic Pine row sets all three keys to a single parameters instance.
                        _biomassEffects[SoilMoistureType.MesicMoist][speciesGroupCode] = _biomassEffects[SoilMoistureType.Mesic][speciesGroupCode];
                        _biomassEffects[SoilMoistureType.Wet][speciesGroupCode] = _biomassEffects[SoilMoistureType.Mesic][speciesGroupCode];
                        break;
                    case ClimateSoilMoistureCode.moist:
                        _biomassEffects[SoilMoistureType.Moist][speciesGroupCode] = new BiomassEffectParameters(a, b, c, aCo2, bCo2, cCo2);
                        break;
                }
            }
        }

        #region ISerializable Members
        /// <summary>
        /// Forces a load first, so serializing a fresh cell may query the database, and the stored
        /// table is never null.
        /// </summary>
        public void  GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("CellId", _cellId);
            info.AddValue("TsChangeFactor", _tsChangeFactor);
            info.AddValue("GpsEast", _gpsEast);
            info.AddValue("GpsNorth", _gpsNorth);

            //Store biomass effects through an embedded writer:
            lock (_thisLock)
            {
                if (_biomassEffects == null) loadBiomassEffects();
            }
            using (SerializationWriter w = SerializationWriter.GetWriter())
            {
                // Writes the count and then each key and inner dictionary, in the layout the
                // deserializing constructor reads back.
                w.Write(_biomassEffects.Count);
                foreach (KeyValuePair<SoilMoistureType, IDictionary<SpeciesGroupCode, BiomassEffectParameters>> p in _biomassEffects)
                {
                    w.Write((int)p.Key);
                    w.Write(p.Value);
                }
                w.AddToInfo(info, "BiomassEffects");
            }
        }
        #endregion
    }
}
