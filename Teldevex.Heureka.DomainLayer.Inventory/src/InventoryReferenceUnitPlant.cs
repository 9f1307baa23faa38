/*
 * Wraps one plant-survey row of a reference unit and exposes its columns as nullable or scaled
 * values, along with its child ground-flora and regeneration rows. Each property reads the typed
 * dataset row on every access, so nothing is cached and each read reflects the current row. The
 * lists are rebuilt on each read, so adding to or removing from a returned list does not change
 * the dataset.
 */
using System;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using System.Collections.Generic;

namespace Teldevex.Heureka.DomainLayer.Inventory
{
    public class InventoryReferenceUnitPlant
    {
        private InventoryDataSet.InvReferenceUnitPlantRow _row;
        private InventoryReferenceUnit _referenceUnit;
        public InventoryReferenceUnitPlant(InventoryReferenceUnit referenceUnit, InventoryDataSet.InvReferenceUnitPlantRow row)
        {
            _referenceUnit = referenceUnit;
            _row = row;
        }

        /// <summary>
        /// Ground flora and plant cover
        /// </summary>
        public List<InventoryPlantBi> PlantsBi
        {
            // Builds a new list on each read by wrapping every related ground-flora child row. An
            // empty list means the row has no such children.
            get
            {
                List<InventoryPlantBi> plants = new List<InventoryPlantBi>();
                foreach (InventoryDataSet.InvPlantBiRow plant in _row.GetInvPlantBiRows())
                {
                    plants.Add(new InventoryPlantBi(plant));
                }
                return plants;
            }
        }

        /// <summary>
        /// Natural regeneration
        /// </summary>
        public List<InventoryPlantMain> PlantsMain
        {
            // Like PlantsBi, but wraps the natural-regeneration child rows. It returns a fresh
            // list on each call.
            get
            {
                List<InventoryPlantMain> plants = new List<InventoryPlantMain>();
                foreach (InventoryDataSet.InvPlantMainRow plant in _row.GetInvPlantMainRows())
                {
                    plants.Add(new InventoryPlantMain(plant));
                }
                return plants;
            }
        }

        /// <summary>
        /// Site preparation impediment index on scale 0-1
        /// </summary>
        public Double Impediment
        {
            // Unlike the nullable properties below, a missing percentage reads as 0 rather than
            // null, so callers cannot tell "no data" from "no impediment".
            get
            {
                if (_row.IsImpedimentPercentageNull())
                {
                    return 0;
                }
                else
                {
                    // Converts a percentage to a fraction. For example, a stored 35 becomes 0.35.
                    return _row.ImpedimentPercentage * 0.01;
                }
            }
        }

        /// <summary>
        /// Site preparation mean age in years.
        /// Music code: Index 7
        /// </summary>
        public double? MeanAge
        {
            get
            {
                if (_row.IsMeanAgeNull())
                {
                    return null;
                }
                else
                {
                    // The stored value is widened to double, so null is the only case that signals
                    // absence.
                    return (double)_row.MeanAge;
                }
            }
        }

        /// <summary>
        /// Site preparation, cleaning mg  propsal
        /// </summary>
        public int? CleaningProposal
        {
            get
            {
                // Null in the row passes through as null, so callers must handle a missing
                // proposal themselves.
                if (_row.IsCleaningProposalNull())
                {
                    return null;
                }
                else
                {
                    return _row.CleaningProposal;
                }
            }
        }

        /// <summary>
        /// Site preparation, Regrassing proposal
        /// </summary>
        public int? RegenerationProposal
        {
            get
            {
                // Same null pass-through pattern as CleaningProposal.
                if (_row.IsRegenerationProposalNull())
                {
                    return null;
                }
                else
                {
                    return _row.RegenerationProposal;
                }
            }
        }
        /// <summary>
        /// Site preparation, site cleaning of ground vegetation
        /// </summary>
        public int? LastCleaning
        {
            get
            {
                // Same null pass-through pattern. A stored value is returned unchanged.
                if (_row.IsLastCleaningNull())
                {
                    return null;
                }
                else
                {
                    return _row.LastCleaning;
                }
            }
        }

    }
}
