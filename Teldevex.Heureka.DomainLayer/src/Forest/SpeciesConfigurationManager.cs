/*
 * Holds a map from species code to group number and a species list; the constructor creates both
 * empty and then calls the virtual Initialize, which subclasses override to fill them.
 */
using System.Collections.Generic;

namespace Teldevex.Heureka.DomainLayer.Forest
{
    public class SpeciesConfigurationManager    {

        public const int Eucalyptus = 1;
        public const int RadiataPine = 2;

        public SpeciesConfigurationManager()
        {
            SpeciesMap = new Dictionary<int, int>();
            SpeciesList = new List<SpeciesItem>();
            // An override of Initialize runs here, before the subclass constructor body.
            Initialize();
        }

        public virtual void Initialize()
        {
            SpeciesMap.Add( 0, Eucalyptus );
            SpeciesMap.Add( 1, RadiataPine );
        }

        public int GetSpeciesGroup( int code )
        {
            // Throws KeyNotFoundException for a code missing from SpeciesMap.
            return SpeciesMap[code];
        }

        public IDictionary<int, int> SpeciesMap { get; set; }
        public IList<int> ConiferSpecies { get; set; }
        public IList<int>DeciduousSpecies { get; set; }

        public IList<SpeciesItem> SpeciesList { get; set; }

    }
}
