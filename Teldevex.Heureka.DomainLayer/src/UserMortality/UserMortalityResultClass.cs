/*
 * One mortality class read back from a result database (Simulation.GetMortalityClasses): the
 * species or species groups of a definition row and one of its diameter classes. RowNo is the
 * class's row in MortalityPerDiameterClassData; CategoryName names the class's result columns.
 */
using System.Collections.Generic;
using System.Linq;
using Teldevex.Heureka.BaseLayer.ComponentModel;
using Teldevex.Heureka.DomainLayer.CommonForestModels;

namespace Teldevex.Heureka.DomainLayer.UserMortality
{
    public class UserMortalityResultClass
    {
        public UserMortalityResultClass(IList<SpeciesGroupCode> speciesGroups, MinMaxInt32 diameterClass, int rowNo)
        {
            SpeciesGroups = speciesGroups;
            Species = new List<SpeciesCode>();
            DiameterClass = diameterClass;
            RowNo = rowNo;
            UseSpeciesGroups = true;
        }

        public UserMortalityResultClass(IList<SpeciesCode> species, MinMaxInt32 diameterClass, int rowNo)
        {
            Species = species;
            SpeciesGroups = new List<SpeciesGroupCode>();
            DiameterClass = diameterClass;
            RowNo = rowNo;
            UseSpeciesGroups = false;
        }

        public IList<SpeciesGroupCode> SpeciesGroups { get; private set; }

        public IList<SpeciesCode> Species { get; private set; }

        public MinMaxInt32 DiameterClass { get; private set; }

        public int RowNo { get; private set; }

        public bool UseSpeciesGroups { get; private set; }

        /// <summary>
        /// The definition row's text, for example "Spruce, Pine 10 - 20 cm".
        /// </summary>
        public string CategoryName
        {
            get
            {
                UserMortalityDataDefinition definition = new UserMortalityDataDefinition();
                definition.DiameterClasses.Add(DiameterClass);
                foreach (SpeciesGroupCode group in SpeciesGroups)
                {
                    definition.SpeciesGroups.Add(new SpeciesEnumContainer(group));
                }
                foreach (SpeciesCode species in Species)
                {
                    definition.Species.Add(new SpeciesEnumContainer(species));
                }
                return definition.ToString(!UseSpeciesGroups);
            }
        }

        public override string ToString()
        {
            return CategoryName;
        }
    }
}
