/*
 * Describes one planting rule: the species planted, an optional site index range, the number of
 * plants and an optional seedling age. GetObjectData writes five named values, and the
 * serialization constructor reads them back under the same names. The constructor treats
 * SeedlingAge as optional, so data written without it still loads. Clone copies the species list,
 * and ToString prints a star for each missing part.
 */
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Text;

namespace Teldevex.Heureka.DomainLayer.TreatmentModel.Regeneration
{
    [Serializable]
    public class PlantsForSiteIndexSpeciesInfo : ISerializable, ICloneable
    {
        private List<SpeciesGroupCode> _plantedSpecies;
        private int? _siMin;
        private int? _siMax;
        private int _numPlants;
        private double? _seedlingAge;

        /// <summary>
        /// The default rule has an empty species list, no site index bounds, 2000 plants and no
        /// seedling age.
        /// </summary>
        public PlantsForSiteIndexSpeciesInfo() : this(new List<SpeciesGroupCode>(), null, null, 2000, null)
        { }

        public PlantsForSiteIndexSpeciesInfo(SerializationInfo info, StreamingContext context)
        {
            // Values are read as object and then cast, so the stored values must really be of
            // these types.
            _plantedSpecies = (List<SpeciesGroupCode>)info.GetValue("PlantedSpecies", typeof(object));
            _siMin = (int?)info.GetValue("SiteIndexMin", typeof(object));
            _siMax = (int?)info.GetValue("SiteIndexMax", typeof(object));
            _numPlants = info.GetInt32("NumPlants");

            //The seedling age is optional, so files without it can still be loaded.
            var sie = info.GetEnumerator();
            // The entries are scanned first because GetValue throws SerializationException for a
            // name that is not present; without the entry, _seedlingAge stays null.
            while (sie.MoveNext())
            {
                if (sie.Current.Name == "SeedlingAge")
                {
                    _seedlingAge = (double?)info.GetValue("SeedlingAge", typeof(double?));

                }
            }
        }

        public PlantsForSiteIndexSpeciesInfo(List<SpeciesGroupCode> speciesList, int? siMin, int? siMax, int numPlants, double? seedlingAge = null)
        {
            _plantedSpecies = speciesList;
            _siMin = siMin;
            _siMax = siMax;
            _numPlants = numPlants;
            _seedlingAge = seedlingAge;
        }

        public List<SpeciesGroupCode> PlantedSpecies
        {
            get { return _plantedSpecies; }
            set { _plantedSpecies = value; }
        }

        public int? SIMin
        {
            get { return _siMin; }
            set { _siMin = value; }
        }

        public int? SIMax
        {
            get { return _siMax; }
            set { _siMax = value; }
        }

        public int NumPlants
        {
            get { return _numPlants; }
            set { _numPlants = value; }
        }

        public double? SeedlingAge
        {
            get { return _seedlingAge; }
            set { _seedlingAge = value; }
        }

        public PlantsForSiteIndexSpeciesInfo Clone()
        {
            // The species list is copied, so changing the list through the clone does not
            // change the original.
            return new PlantsForSiteIndexSpeciesInfo(_plantedSpecies != null ? new List<SpeciesGroupCode>(_plantedSpecies) : null, _siMin, _siMax, _numPlants, _seedlingAge);
        }

        object ICloneable.Clone()
        {
            return Clone();
        }

        public override string ToString()
        {
            var sb = new StringBuilder();
            // For example, species Pine and Spruce, minimum 20, no maximum, 2500 plants and no age
            // give "[Pine;Spruce];20;* -> 2500;". A null age appends nothing.
            sb.Append(_plantedSpecies != null && _plantedSpecies.Count > 0 ? string.Format("[{0}]", string.Join(";", _plantedSpecies)) : "*").Append(";");
            sb.Append(_siMin.HasValue ? _siMin.Value.ToString() : "*").Append(";");
            sb.Append(_siMax.HasValue ? _siMax.Value.ToString() : "*").Append(" -> ");
            sb.Append(_numPlants).Append(";");
            sb.Append(_seedlingAge);
            return sb.ToString();
        }

        /// <summary>
        /// Serialization functions to be able to serialize/deserialize to std file.
        /// </summary>
        /// <param name="info"></param>
        /// <param name="context"></param>
        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // These names must match the ones the serialization constructor reads. SeedlingAge is
            // always written, even when it is null.
            info.AddValue("PlantedSpecies", _plantedSpecies);
            info.AddValue("SiteIndexMin", _siMin);
            info.AddValue("SiteIndexMax", _siMax);
            info.AddValue("NumPlants", _numPlants);
            info.AddValue("SeedlingAge", _seedlingAge);
        }
    }
}
