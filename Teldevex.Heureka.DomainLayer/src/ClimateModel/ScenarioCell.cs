/*
 * Holds one climate-scenario grid cell: its id, a temperature-sum change factor, east and north
 * coordinates, and a table of biomass growth-effect parameters for each soil moisture type and
 * species. The table is built lazily. The first call to GetBiomassEffectParameters, or the first
 * serialization, fills every soil moisture type with neutral defaults for pine and spruce. Rows
 * fetched from the climate database by cell id then overwrite those defaults. Serialization writes
 * the scalar fields and the whole table, so a deserialized cell reads its table from the stream
 * instead of the database.
 */
namespace Teldevex.Heureka.DomainLayer.ClimateModel
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Runtime.Serialization;
    using System.Runtime.Serialization.Formatters.Binary;
    using BaseLayer;
    using BaseLayer.Database.ForestDb.Models;
    using BaseLayer.SerializationManagement;
    using BaseLayer.Services;
    using CommonForestModels;

	[Serializable]
	public class ScenarioCell : ISerializable
	{
		#region SerializationConstants
		private const int Version = 1;
		#endregion SerializationConstants
        private readonly Guid _cellId;
        private readonly double _tsChangeFactor;
        private readonly double _gpsEast;
        private readonly double _gpsNorth;

		/// <summary>
		/// Null until loadBiomassEffects or the serialization constructor fills it; after
		/// loadBiomassEffects it has an entry for every SoilMoistureType value, each holding Pine
		/// and Spruce.
		/// </summary>
		private IDictionary<SoilMoistureType, IDictionary<SpeciesGroupCode, BiomassEffectParameters>> _biomassEffects;
        private static readonly IEnumerable<SpeciesGroupCode> _species = new[] { SpeciesGroupCode.Pine, SpeciesGroupCode.Spruce };
        /// <summary>
        /// Every defined SoilMoistureType value, collected once when the type initializes; it
        /// decides which outer keys loadBiomassEffects creates.
        /// </summary>
        private static readonly IEnumerable<SoilMoistureType> _soilMoistureTypes = loadSoilMoistureTypes();

        private static IEnumerable<SoilMoistureType> loadSoilMoistureTypes()
        {
            List<SoilMoistureType> list = new List<SoilMoistureType>();
            foreach (object value in Enum.GetValues(typeof(SoilMoistureType)))
            {
                list.Add((SoilMoistureType)value);
            }

            return list;
        }

        /// <summary>
        /// Soil moisture codes as stored in the climate database rows; loadBiomassEffects maps
        /// these three codes onto the larger SoilMoistureType set.
        /// </summary>
        private enum ClimateSoilMoistureCode
        {
            dry = 1,
            mesic = 2,
            moist = 3
        };

        internal ScenarioCell(Guid cellId, double tsChangeFactor, double east, double north)
        {
            _biomassEffects = null;
            _cellId = cellId;
            _tsChangeFactor = tsChangeFactor;
            _gpsEast = east;
            _gpsNorth = north;
        }

        public ScenarioCell(ScenarioCellEntity cellId)
        {
            _biomassEffects = null;
            _cellId = cellId.ScenarioCellGuid;
            // A missing or non-positive factor falls back to 1.0, because a null TSChangeFactor
            // makes the comparison false; for example, null or 0 gives 1.0, while 1.2 is kept.
            _tsChangeFactor = ((double?)cellId.TSChangeFactor > double.Epsilon) ? ((double)cellId.TSChangeFactor) : 1.0d ;
            _gpsEast = cellId.East.GetValueOrDefault();
            _gpsNorth = cellId.North.GetValueOrDefault();
        }

		/// <summary>
		/// Serialized object constructor.
		/// </summary>
		/// <param name="info"></param>
		/// <param name="context"></param>
		public ScenarioCell(SerializationInfo info, StreamingContext context)
		{
			_cellId = (Guid)info.GetValue("CellId", typeof (Guid));
			_tsChangeFactor = info.GetDouble("TsChangeFactor");
			_gpsEast = info.GetDouble("GpsEast");
			_gpsNorth = info.GetDouble("GpsNorth");

			// Reads the block that GetObjectData writes: a count, then, for each entry, the int
			// soil moisture key followed by its species dictionary.
			using (SerializationReader reader = SerializationReader.GetReader(info, "BiomassEffects"))
			{
				int count = reader.ReadInt32();
				_biomassEffects = new Dictionary<SoilMoistureType, IDictionary<SpeciesGroupCode, BiomassEffectParameters>>();
				for (int i = 0; i < count; i++)
				{
                    SoilMoistureType key = (SoilMoistureType)reader.ReadInt32();
                    IDictionary<SpeciesGroupCode, BiomassEffectParameters> value = reader.ReadDictionary<SpeciesGroupCode, BiomassEffectParameters>();
					_biomassEffects.Add(key, value);
				}
			}
		}
        
        public double TsChangeFactor
        {
            get { return _tsChangeFactor; }
        }

		public double GpsEast
		{
			get { return _gpsEast; }
		}

		public double GpsNorth
		{
			get { return _gpsNorth; }
		}

        public IDictionary<SpeciesGroupCode, BiomassEffectParameters> GetBiomassEffectParameters(SoilMoistureType soilMoistureType)
        {
            // The lock lets only one caller build the table; later callers see it non-null and
            // skip loading.
            lock (_thisLock)
            {
                if (_biomassEffects == null)
                    loadBiomassEffects();
            }
            // After loadBiomassEffects every SoilMoistureType key exists, so any defined value
            // finds a species map.
            return _biomassEffects[soilMoistureType];
        }

		private void loadBiomassEffects()
		{
			_biomassEffects = new Dictionary<SoilMoistureType, IDictionary<SpeciesGroupCode, BiomassEffectParameters>>();
			foreach (SoilMoistureType soilMoistureType in _soilMoistureTypes)
			{
                Dictionary<SpeciesGroupCode, BiomassEffectParameters> spEffects = new Dictionary<SpeciesGroupCode, BiomassEffectParameters>();
                _biomassEffects[soilMoistureType] = spEffects;
                foreach (SpeciesGroupCode species in _species)
                {
                    // Neutral default (1, 0, 0) for every species and moisture type, kept wherever
                    // the database has no matching row.
                    spEffects[species] = new BiomassEffectParameters(1, 0, 0);
                }
            }
            // An empty cell id has no database rows to look up, so the cell keeps only the
            // defaults.
            if (Guid.Empty.Equals(_cellId))
                return;
			ScenarioBiomassEffectEntity[] biomassEffects;
			try
			{
				biomassEffects = Service<IClimateService>.Get().ClimateDb.GetBiomassEffectDataTable(_cellId);
			}
			catch
			{
				// Leave the table unbuilt so a later call loads it again.
				_biomassEffects = null;
				throw;
			}
			foreach (ScenarioBiomassEffectEntity row in biomassEffects)
			{
				SpeciesGroupCode species = (SpeciesGroupCode) row.Species;
				ClimateSoilMoistureCode climateSoilMoisture = (ClimateSoilMoistureCode) row.SoilMoisture;
				double a = row.a;
				double b = row.b;
				double c = row.c;
                double? aCo2 = row.aCo2;
                double? bCo2 = row.bCo2;
                double? cCo2 = row.cCo2;
                // A code outside the three enum values matches no case, so that row is ignored.
                switch (climateSoilMoisture)
				{
					case ClimateSoilMoistureCode.dry:
						_biomassEffects[SoilMoistureType.Dry][species] = new BiomassEffectParameters(a, b, c, aCo2, bCo2, cCo2);
						break;
					case ClimateSoilMoistureCode.mesic:
                        _biomassEffects[SoilMoistureType.Mesic][species] = new BiomassEffectParameters(a, b, c, aCo2, bCo2, cCo2);
						// Mesic parameters are reused for MesicMoist and Wet, so all three keys
						// refer to the same BiomassEffectParameters instance.
						_biomassEffects[SoilMoistureType.MesicMoist][species] = _biomassEffects[SoilMoistureType.Mesic][species];
                        _biomassEffects[SoilMoistureType.Wet][species] = _biomassEffects[SoilMoistureType.Mesic][species];
						break;
					case ClimateSoilMoistureCode.moist:
                        _biomassEffects[SoilMoistureType.Moist][species] = new BiomassEffectParameters(a, b, c, aCo2, bCo2, cCo2);
						break;
				}
			}
		}

		#region ISerializable Members

		/// <summary>
		/// Serialized object support.
		/// </summary>
		/// <param name="info"></param>
		/// <param name="context"></param>
		public void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			info.AddValue("CellId", _cellId);
			info.AddValue("TsChangeFactor", _tsChangeFactor);
			info.AddValue("GpsEast", _gpsEast);
			info.AddValue("GpsNorth", _gpsNorth);

            // Serialization forces the lazy load, so the stream always holds the full table rather
            // than null.
            lock (_thisLock)
            {
                if (_biomassEffects == null)
                    loadBiomassEffects();
            }

			using (SerializationWriter writer = SerializationWriter.GetWriter())
			{
                // This layout must match the serialization constructor: the count, then, for each
                // entry, the int key and its dictionary.
                writer.Write(_biomassEffects.Count);
                foreach (KeyValuePair<SoilMoistureType, IDictionary<SpeciesGroupCode, BiomassEffectParameters>> kvp in _biomassEffects)
				{
					writer.Write((int)kvp.Key);
					writer.Write(kvp.Value);
				}
				writer.AddToInfo(info, "BiomassEffects");
			}
		}

		#endregion ISerializable Members

        /// <summary>
        /// Used by GetBiomassEffectParameters and GetObjectData to guard the lazy load; field
        /// initializers also run for the serialization constructor, so the field is set there too.
        /// </summary>
        private object _thisLock = new object();
    }
}
