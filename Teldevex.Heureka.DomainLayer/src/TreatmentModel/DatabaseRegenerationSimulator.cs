/*
 * Picks a reference young-stand plot that matches a prediction unit's site and regeneration type,
 * and turns that plot's recorded saplings into the sapling list that the base class then finishes.
 * The constructor reads every plot, main-stem and secondary-stem row into memory once, and every
 * later lookup filters those lists. MakeTreeList either takes a plot id that the specification
 * gives for the unit's reference GUID, or computes an ASINW class and a site-index class and asks
 * GetNewForestId. GetNewForestId loosens its filter step by step until some plot matches.
 * addPlants then rescales each stem's weight before the work passes to AddSaplingsAndTreatments.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Teldevex.Heureka.BaseLayer.Database.ForestDb.Models;
using Teldevex.Heureka.BaseLayer.Utilities.Extensions;
using Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.DomainLayer.ProductionModel;
using Teldevex.Heureka.DomainLayer.TreatmentModel.Regeneration;
using Teldevex.Heureka.BaseLayer.DbHandling;
using System.Data.OleDb;
using log4net;

namespace Teldevex.Heureka.DomainLayer.TreatmentModel
{
    /// <summary>
    /// Regenerates a stand by choosing a reference young stand plot and planting its main and
    /// secondary saplings. The plot's saplings replace the height model's sapling list; ages,
    /// sizes, activation and treatments then follow as in RegenerationSimulatorUsingHeightModel.
    /// </summary>
    public class DatabaseRegenerationSimulator : RegenerationSimulatorUsingHeightModel
	{
		/// <summary>
		/// Draws one plot among several equal matches. MakeTreeList reseeds it per unit in a
		/// deterministic simulation; otherwise it keeps the default seed given here.
		/// </summary>
		private Random _random;
		/// <summary>
		/// In-memory copy of the plot (Ytor), main-stem (Hstam) and secondary-stem (Bstam) tables,
		/// linked to each other by HuginId.
		/// </summary>
		private YoungForestDataSet _ds;
		private readonly bool _deterministic;
		/// <summary>
		/// Fixed plot choice per reference-unit GUID, taken from the specification. It is null
		/// until InitCommonVariables runs, or when the specification gives none, and then each unit
		/// draws its own plot.
		/// </summary>
		private Dictionary<Guid, int> _plotIds;
		
        public DatabaseRegenerationSimulator(Production production, DBInfo dbInfo) : base(production)
		{
			// The tables are loaded first, so a failing database read aborts construction.
			loadYoungForest(dbInfo);
			_deterministic = production.ProdModControlTable.DeterministicSimulation;
			_random = new Random();
		}

		protected override void InitCommonVariables(RegenerationSpecification specification)
		{
			base.InitCommonVariables(specification);
			_plotIds = specification.PlotId;
		}

		/// <summary>
		/// Rounds ASINW to the nearest multiple of 20 by adding 10 and truncating the quotient. For
		/// example, 75 gives 85/20 = 4.25, truncated to 4, so 80; 69 gives 3.95, so 60. Truncation
		/// goes toward zero, so -15 gives 0 rather than -20.
		/// </summary>
		public static int GetASINWClass(double asinw)
		{
			int res = 20 * (int)((asinw + 10) / 20);
			return res;
		}

		/// <summary>
		/// Returns the HuginId of a plot that matches the ASINW class, the regeneration method, the
		/// soil-moisture class and the site class. Each failed try loosens one more condition. Try
		/// 1 also accepts METOD regClass+2 for sown stands, try 2 also accepts FUKTCLASS 2, try 3
		/// turns the site class into a ±2 range, and try 4 turns ASINW into a ±20 range. From then
		/// on, further tries keep widening both ranges, and after try 1000 the method throws.
		/// </summary>
		public int GetNewForestId(int asinw, int h100, SpeciesGroupCode species, SoilMoistureType soilMoistureType, RegenerationType regenerationType, PartOfSweden partOfSweden)
		{
			// Pine and contorta are matched on the SITClass column and other species on SIGClass.
			// Natural regeneration always uses AvrClass, whatever the species.
			string site_class = (species == SpeciesGroupCode.Pine || species == SpeciesGroupCode.Contorta ? "SITClass" : "SIGClass");

			if (regenerationType == RegenerationType.NaturalRegeneration)
			{
                site_class = "AvrClass";
			}
			// Dry maps to class 2; any other moisture type uses its enum value, capped at 3.
			int soilClass = soilMoistureType == SoilMoistureType.Dry ? 2 : Math.Min(3, (int)soilMoistureType);  //Dry, 
			// Throws when the regeneration type has no valid method class.
			int regClass = getObjectClass(regenerationType, partOfSweden);
			int tries = 0;
			int minASINW = asinw;
			int maxASINW = asinw;
			int min_H100 = h100;
			int max_H100 = h100;
			String where;
			do
			{
				// Widening starts at try 3. Odd tries widen the site range by 2 on each side and
				// even tries widen the ASINW range by 20. With h100 21, try 3 accepts 19 to 23 and
				// try 5 accepts 17 to 25.
				if (tries > 2)
				{
					if (tries%2 == 0)
					{
						minASINW -= 20;
						maxASINW += 20;
					}
					else
					{
						min_H100 -= 2;
						max_H100 += 2;
					}
				}
				StringBuilder strBuilder = new StringBuilder();

				if (tries < 4)
				{
					strBuilder.Append("ASINW=");
					strBuilder.Append(asinw);     
				}
				else
				{
					strBuilder.Append("ASINW>=");
					strBuilder.Append(minASINW);
					strBuilder.Append(" AND ASINW<=");
					strBuilder.Append(maxASINW);
				}
				strBuilder.Append(" AND ");
				if (tries < 1 || regenerationType != RegenerationType.Sown)
				{
					strBuilder.Append("METOD=");
					strBuilder.Append(regClass);
				}
				else
				{
					strBuilder.Append("(METOD=");
					strBuilder.Append(regClass);
					strBuilder.Append(" OR METOD=");
					strBuilder.Append(regClass + 2);
					strBuilder.Append(")");
				}
				strBuilder.Append(" AND ");
				if (tries < 2 || soilClass == 2)
				{
					strBuilder.Append("FUKTCLASS=");
					strBuilder.Append(soilClass);
				}
				else
				{
					strBuilder.Append("(FUKTCLASS=");
					strBuilder.Append(soilClass);
					strBuilder.Append(" OR FUKTCLASS=2)");
				}

				strBuilder.Append(" AND ");
				if (tries < 3)
				{
					strBuilder.Append(site_class);
					strBuilder.Append("=");
					strBuilder.Append(h100);
				}
				else
				{
					strBuilder.Append(site_class);
					strBuilder.Append(">=");
					strBuilder.Append(min_H100);
					strBuilder.Append(" AND ");
					strBuilder.Append(site_class);
					strBuilder.Append("<=");
					strBuilder.Append(max_H100);
				}

				where = strBuilder.ToString();
				// A row whose chosen site-class column is null fails the "is int c" pattern and is
				// never matched.
				Ytor_hugin[] rows = _ds.Ytor.Where(r =>
					(tries < 4 ? r.ASINW == asinw : r.ASINW >= minASINW && r.ASINW <= maxASINW) &&
					(tries < 1 || regenerationType != RegenerationType.Sown ? r.METOD == regClass : r.METOD == regClass || r.METOD == regClass + 2) &&
					(tries < 2 || soilClass == 2 ? r.FUKTCLASS == soilClass : r.FUKTCLASS == soilClass || r.FUKTCLASS == 2) &&
					siteClassOf(r, site_class) is int c && (tries < 3 ? c == h100 : c >= min_H100 && c <= max_H100)).ToArray();
				if (rows.Length > 0)
				{
					// A single match is taken without drawing, so it consumes no value from the
					// random sequence.
					int ix = (rows.Length == 1 ? 0 : _random.Next(rows.Length));
					int hid = rows[ix].HuginId;
					return hid;
				}
				tries++;
			}
            while (tries <= 1000);
			throw new HeurekaModelErrorException(string.Format("Could not find young forest plot matching filter {0}", where));
		}

		/// <summary>
		/// The site class column the filter names: SITClass, SIGClass or AvrClass.
		/// </summary>
		private static int? siteClassOf(Ytor_hugin row, string column)
		{
			// Any column name other than SITClass or SIGClass falls through to AvrClass.
			return column == "SITClass" ? row.SITClass : column == "SIGClass" ? row.SIGClass : row.AvrClass;
		}

		/// <summary>
		/// Appends one sapling alias per recorded stem of the plot to PlantAliases, so the caller
		/// must reset that list first.
		/// </summary>
		private void addPlants(PredictionUnit aPredictionUnit, int newPlotId) 
		{
            // First throws InvalidOperationException when no plot row has this id.
            Ytor_hugin ytor_huginRow = _ds.Ytor.First(r => r.HuginId == newPlotId);

            // Ar_red is taken as a percentage removed from the plot, and the stem weights are
            // scaled so the remaining share counts as the whole. For example, Ar_red 20 leaves 80,
            // giving a factor of 100/80 = 1.25. A null Ar_red gives a factor of 1.
            double regClass = ytor_huginRow.Ar_red == null ? 100.0 : 100.0 - (double)ytor_huginRow.Ar_red;
            double regClassNormalization = 100.0 / regClass;
            foreach (HstamHugin hstamRow in _ds.Hstam.Where(r => r.HuginId == newPlotId))
            {
                // Stems with no height or no weight are skipped.
                if (hstamRow.Height > 0.0 && hstamRow.Weight > 0.0)
                {
                    // The weight is divided by the unit's TreeExpansionFactor, so multiplying by
                    // that factor again gives back the normalized plot weight.
                    double weight_1ha = regClassNormalization * hstamRow.Weight / aPredictionUnit.TreeExpansionFactor;
                    // Create an individual that represents 1 ha (r)
                    PlantAliases.Add(new TreeAlias(getSpeciesGroupCode(hstamRow.Species), (float)hstamRow.Height, TreeCategoryType.Sapling, global::Teldevex.Heureka.DomainLayer.CommonForestModels.TreeType.Sapling, null, (float)weight_1ha));
                }
            }

            // Secondary stems are added the same way but flagged as both Sapling and Secondary.
            foreach (BstamHugin bstamRow in _ds.Bstam.Where(r => r.HuginId == newPlotId))
            {
                if (bstamRow.Height > 0.0 && bstamRow.Weight > 0.0)
                {
                    double weight_1ha = regClassNormalization * bstamRow.Weight / aPredictionUnit.TreeExpansionFactor; //1 ha
                    // Create an indicivual that represents 1 ha (r)
                    PlantAliases.Add(new TreeAlias(getSpeciesGroupCode(bstamRow.Species), (float)bstamRow.Height, TreeCategoryType.Sapling, global::Teldevex.Heureka.DomainLayer.CommonForestModels.TreeType.Sapling | global::Teldevex.Heureka.DomainLayer.CommonForestModels.TreeType.Secondary, null, (float)weight_1ha));
                }
            }
		}

		/// <summary>
		/// Maps dry to 1, mesic and mesic-moist to 2, and every other moisture type to 3.
		/// </summary>
		private int getMoistCode(PredictionUnit aPredictionUnit) 
		{
			int moistCode = 0;
			if (aPredictionUnit.SiteData.SoilMoistCode == SoilMoistureType.Dry)
			{
				moistCode = 1;
			}
			else if (aPredictionUnit.SiteData.SoilMoistCode == SoilMoistureType.Mesic || aPredictionUnit.SiteData.SoilMoistCode == SoilMoistureType.MesicMoist)
			{
				moistCode = 2;
			}
			else
			{
				moistCode = 3;
			}
			return moistCode;
		}

        /// <summary>
        /// Turns the regeneration type into the plot table's METOD code.
        /// </summary>
        private static int getObjectClass(RegenerationType regenerationType, PartOfSweden partOfSweden)
        {
            int objektklass;
            switch (regenerationType)
            {
                // Contorta plantation is always 9, with no offset for the north.
                case RegenerationType.ContortaPlantation:
                    return 9;
                case RegenerationType.DeciduousPlantation:
                    objektklass = 3;
                    break;
                // Other types use their enum value, which must lie from 1 to 9 or the method
                // throws.
                default:
                    objektklass = (int)regenerationType;
                    break;
            }
            if (objektklass < 1 || objektklass > 9)
            {
                throw new HeurekaModelErrorException(string.Format("Hugin young stand regeneration type (fytyp) is invalid", objektklass));
            }

            // The north adds 4; for example, class 2 becomes 6 in the north and stays 2 elsewhere.
            return (partOfSweden == PartOfSweden.North ? 4 : 0) + objektklass;
		}

        /// <summary>
        /// Bins the site index into the odd class at the centre of each 2-wide band from 12 to 34;
        /// for example, 23.4 falls in [22, 24) and gives 23. Below 12 gives 11, and 34 or more
        /// gives 35. Species other than pine and spruce use the mean of both site indices.
        /// </summary>
        private int getSiteIndexClass(PredictionUnit pUnit, SpeciesGroupCode species)
		{
            double siteIndex = 0.0;
            if (species == SpeciesGroupCode.Pine)
            {
                siteIndex = pUnit.After.SiteIndexPine;
            }
            else if (species == SpeciesGroupCode.Spruce)
            {
                siteIndex = pUnit.After.SiteIndexSpruce;
            }
            else
            {
                siteIndex = (pUnit.After.SiteIndexPine + pUnit.After.SiteIndexSpruce) / 2.0;
            }

			//For some reason no index 10. Use 11 instead 20090316
			if (siteIndex < 12)
			{
				return 11;				
			}
			if (siteIndex >= 12 && siteIndex < 14)
			{
				return 13;				
			}
			if (siteIndex >= 14 && siteIndex < 16)
			{
				return 15;				
			}

			if (siteIndex >= 16 && siteIndex < 18)
			{
				return 17;				
			}

			if (siteIndex >= 18 && siteIndex < 20)
			{
				return 19;				
			}

			if (siteIndex >= 20 && siteIndex < 22)
			{
				return 21;				
			}

			if (siteIndex >= 22 && siteIndex < 24)
			{
				return 23;				
			}

			if (siteIndex >= 24 && siteIndex < 26)
			{
				return 25;				
			}

			if (siteIndex >= 26 && siteIndex < 28)
			{
				return 27;				
			}

			if (siteIndex >= 28 && siteIndex < 30)
			{
				return 29;				
			}

			if (siteIndex >= 30 && siteIndex < 32)
			{
				return 31;
			}
			
			if (siteIndex >= 32 && siteIndex < 34)
			{
				return 33;				
			}

			//siteIndex 34 and above
			return 35;
		}

		/// <summary>
		/// Translates the plot tables' numeric species codes 1 to 7; any other code becomes
		/// Unknown.
		/// </summary>
		private SpeciesGroupCode getSpeciesGroupCode(int species )
		{
            switch(species){
                case 1:
                    return SpeciesGroupCode.Pine;
                case 2:
                    return SpeciesGroupCode.Spruce;
                case 3:
                    return SpeciesGroupCode.Birch;
                case 4:
                    return SpeciesGroupCode.SouthernBroadleaf;
                case 5:
                    return SpeciesGroupCode.Beech;
                case 6:
                    return SpeciesGroupCode.Oak;
                case 7:
                    return SpeciesGroupCode.Contorta;
                default:
                    return SpeciesGroupCode.Unknown;
            }
        }

        /// <summary>
        /// Reads all three tables in full and disposes the context when the method ends, so later
        /// lookups never touch the database.
        /// </summary>
        private void loadYoungForest(DBInfo dbInfo)
        {
            using var context = dbInfo.CreateForestContext();
            _ds = new YoungForestDataSet
            {
                Ytor = context.Ytor_hugin.ToList(),
                Hstam = context.Hstam_hugin.ToList(),
                Bstam = context.Bstam_hugin.ToList()
            };
        }

		protected override RegenerationTreatment MakeTreeList(PredictionUnit predictionUnit, BreedingSettings breedingSetting,
			double? meanHeightMainSpecies = null, double? meanAgeFromInputData = null)
		{
            int newForestId;
            // A plot id that the specification sets for the unit's reference GUID wins over any
            // search. In that case no ASINW or site index is computed.
            if (_plotIds != null && _plotIds.ContainsKey(predictionUnit.ReferenceUnitGuid))
            {
                newForestId = _plotIds[predictionUnit.ReferenceUnitGuid];
            }
            else
            {
                if (_deterministic)
                {
                    // Seeding from the hash of the unit's original GUID gives the same draw, and
                    // so the same plot, each time this unit is regenerated in a deterministic run.
                    _random = new Random(predictionUnit.OriginalPredictionUnitGuid.GetHashCode());
                }
                double asinw = GetAsinw(predictionUnit, _deterministic);
                int asinwClass = GetASINWClass(asinw);
                // The site class follows the species to plant, not the species already on the
                // unit.
                int siteClass = getSiteIndexClass(predictionUnit, SpeciesToPlant);
                newForestId = GetNewForestId(asinwClass, siteClass, SpeciesToPlant, predictionUnit.SiteData.SoilMoistCode, RegenerationType, predictionUnit.SiteData.PartOfSweden);
            }

            // A fresh list, because addPlants only appends.
            PlantAliases = new List<TreeAlias>();
            addPlants(predictionUnit, newForestId);

            // The plot's saplings get ages, sizes, the plot type, the activation period and the
            // regeneration treatments as the height model's saplings do.
            return AddSaplingsAndTreatments(predictionUnit, breedingSetting, null, meanAgeFromInputData);
		}
	}
}
