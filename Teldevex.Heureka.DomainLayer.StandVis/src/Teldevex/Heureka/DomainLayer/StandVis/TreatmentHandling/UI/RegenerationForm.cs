/*
 * The stand viewer's regeneration dialog: how the unit is regenerated (method, species, number of
 * plants, soil preparation, plant model, years from felling to regeneration and to soil preparation,
 * breeding), shown in a property grid. It starts from the treatment model's regeneration settings
 * for the unit's site; after a seed-tree felling the method is regeneration from the seed trees.
 */
using System.ComponentModel;
using Teldevex.Heureka.BaseLayer.Projects;
using Teldevex.Heureka.BaseLayer.Services;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.DomainLayer.ProductionModel;
using Teldevex.Heureka.DomainLayer.ProjectHandling;
using Teldevex.Heureka.DomainLayer.TreatmentModel;
using Teldevex.Heureka.DomainLayer.TreatmentModel.Regeneration;
using Teldevex.Heureka.DomainLayer.TreatmentModel.UI;

namespace Teldevex.Heureka.DomainLayer.StandVis.TreatmentHandling.UI
{
    public class RegenerationForm : SettingsCopyDialog<RegenerationForm.Settings>
    {
        public class Settings
        {
            public RegenerationMethodCode RegenerationMethod { get; set; }
            public SpeciesGroupCode SpeciesToPlant { get; set; }
            public int NumberOfPlants { get; set; }
            public SoilPreparationTreatmentCode SoilPreparationTreatment { get; set; }
            public PlantModelType PlantModel { get; set; }
            [Description("Years from the final felling to the regeneration")]
            public int ClearcutRest { get; set; }
            [Description("Years from the final felling to the soil preparation")]
            public int SoilPreparationYear { get; set; }
            public bool UseBreeding { get; set; }
        }

        public RegenerationForm(TreatmentUnit treatmentUnit, TypeOfFinalFelling? finalFelling)
            : base(settingsFor(treatmentUnit, finalFelling), "Regeneration")
        {
        }

        private static Settings settingsFor(TreatmentUnit treatmentUnit, TypeOfFinalFelling? finalFelling)
        {
            var table = ControlCategory.GetDefault(Service<IProjectService>.Get().ActiveProject).GetControlTable<TreatmentModelControlTable>();
            RegenerationSpecification specification = table.GetRegenerationSpecificationForTreatmentUnit(treatmentUnit);
            return new Settings
            {
                RegenerationMethod = finalFelling == TypeOfFinalFelling.SeedTree ? RegenerationMethodCode.SeedTrees : specification.RegenerationMethod,
                SpeciesToPlant = specification.SpeciesToPlant,
                NumberOfPlants = specification.NoOfPlants,
                SoilPreparationTreatment = specification.SoilPreparationMethod,
                PlantModel = table.RegenerationModelType,
                ClearcutRest = table.RegenerationYear,
                SoilPreparationYear = table.SoilPreparationYear,
                UseBreeding = specification.UseBreeding
            };
        }

        public RegenerationMethodCode RegenerationMethod => Copy.RegenerationMethod;
        public SpeciesGroupCode SpeciesToPlant => Copy.SpeciesToPlant;
        public int NumberOfPlants => Copy.NumberOfPlants;
        public SoilPreparationTreatmentCode SoilPreparationTreatment => Copy.SoilPreparationTreatment;
        public PlantModelType PlantModel => Copy.PlantModel;
        public int ClearcutRest => Copy.ClearcutRest;
        public int SoilPreparationYear => Copy.SoilPreparationYear;
        public bool UseBreeding => Copy.UseBreeding;

        /// <summary>
        /// None: the treatment model's breeding specification of the planted species is used.
        /// </summary>
        public BreedingSpecification BreedingSpecification => null;
    }
}
