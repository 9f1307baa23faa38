using System;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.DomainLayer.Forest;

namespace Teldevex.Heureka.HeurekaAPI.Data
{
    /// <summary>
    /// Represents a tree as simple as possible
    /// </summary>
    public class ApiTree : ITree
    {
        /// <summary>
        /// Only this constructor sets Biomass; trees made with the internal constructor have a null
        /// Biomass.
        /// </summary>
        public ApiTree()
        {
            // Biomass must be a default instance, otherwise aggregation will not work correctly
            Biomass = new ApiBiomass();
        }


        internal ApiTree(float diameter, float height, float stemsPerHa, SpeciesCode species, SpeciesGroupCode speciesGroup)
        {
            Diameter = diameter;
            Height = height;
            Species = species;
            SpeciesGroup = speciesGroup;
            StemsPerHa = stemsPerHa;
        }

        public double StemsOnPlot { get; set; }
        public float BarkThickness { get;set;}
        public float Volume { get; set; }
        public float Growth { get; set; }
        public float BasalArea { get; private set; }
        public float[] HeightArray { get; private set; }
        public float[] DiameterArray { get; private set; }
        public float[] BarkThicknessArray { get; private set; }

        public bool IsTypeOf(TreeType treeType)
        {
            // True when any of the given flags is set, not only when all are.
            return (TreeType & treeType)>0;
        }

        public bool IsOverstoreyTree()
        {
            // A tree is overstorey if it carries either merchantable green-wood flag.
            var t = TreeType & (TreeType.GreenWoodMerchantable | TreeType.GreenWoodMerchantableInclusiveHarvestResidues);
            return t > 0;
        }

        /// <summary>Height of the tree</summary>
        /// <value>The height.</value>
        public float Height { get; set; }

        /// <summary>Age of the tree at breast height</summary>
        /// <value>The age at breast height.</value>
        public float AgeToBH { get; private set; }

        /// <summary>Origin, planted or natural</summary>
        /// <value>The tree origin.</value>
        public TreeOrigin TreeOrigin { get; set; }

        /// <summary>Mortality</summary>
        /// <value>The mortality.</value>
        public float Mortality { get; set; }

        /// <summary>Species code</summary>
        /// <value>The species.</value>
        public SpeciesCode Species { get; set; }

        /// <summary>
        /// Species group code
        /// </summary>
        public SpeciesGroupCode SpeciesGroup { get; set; }

        /// <summary>Number of stems of the tree object</summary>
        /// <value>The stems.</value>
        public float Stems { get; set; }


        public float StemsResidual { get; set; }

        /// <summary>The tree's calculation age</summary>
        /// <value>The age bh.</value>
        public float AgeBH { get; set; }

        /// <summary>The tree's total age</summary>
        /// <value>The age.</value>
        public float AgeTotal { get; set; }

        public TreeType TreeType { get; set; }

        /// <summary>Diameter of the tree</summary>
        /// <value>The diameter.</value>
        public float Diameter { get; set; }

        /// <summary>
        /// Stems per ha for this tree
        /// </summary>
        public double StemsPerHa { get; set; }

        /// <summary>
        /// The layer this tree represents
        /// </summary>
        public Guid LayerId { get;  set; }

        /// <summary>
        /// The tree this represents
        /// </summary>
        public Guid TreeGuid { get; set;  }

        public double Bal { get; set; }
        public float CalculationAgeBH { get; set; }

        public ApiBiomass Biomass { get; set;  }

        public PredictionUnit PredictionUnit
        {
            get;
            private set;
        }

        public TreeCategoryType TreeCategory { get; private set; }
        public TreeCategoryType TreeCategoryResidual { get; private set; }

        public override string ToString()
        {
            // Diameter is formatted with the current culture, so the decimal separator can differ
            // between machines.
            return Species.ToString() + " " + Diameter.ToString() + " " + TreeGuid.ToString();
        }
    }
}
