/*
 * Connects a stand's initial-state biomass figures in the domain's BiomassData to the flat columns
 * of the InitialState_BiomassData database entity. Configure only registers pairings on the
 * PropertyMapBuilder it receives and holds no state of its own. Eight mass components go through
 * SpeciesProperty. Each of those calls links one species-group slot of a domain property to one
 * column, so every component spreads over eleven columns, one per group code. The last eleven
 * pairings go through Property and link one domain value to one column each, with no species
 * involved.
 */
using Teldevex.Heureka.BaseLayer.Database.ForestDb.Models;
using Teldevex.Heureka.DomainLayer.Biomass;
using Teldevex.Heureka.DomainLayer.CommonForestModels;

namespace Teldevex.Heureka.DomainLayer.Persistence.EntityMappings.ForestDatabase
{
    /// <summary>
    /// Initial state biomass data map class. This mapping
    /// is intended for transferring between domain objects
    /// and database entities.
    /// </summary>
    internal class InitialStateBiomassDataMap : IEntityMap<BiomassData, InitialState_BiomassData>
    {

        /// <summary>
        /// Internal configuration function, setting up the entity mapping
        /// </summary>
        public void Configure(PropertyMapBuilder<BiomassData, InitialState_BiomassData> map)
        {

            // Unknown, pine, spruce, birch, aspen, oak, beech, southern broadleaf, 
            // contorta, other broadleaf and larch

            #region Species based mass

            #region Stem mass
            map.SpeciesProperty(
                    d => d.Stemmass, SpeciesGroupCode.Unknown,
                    e => e.Stemmass_Unknown
                );
            // Every SpeciesProperty call has three parts: the domain property, a SpeciesGroupCode,
            // and the column whose suffix repeats that code's name. Only the two lambdas tie a
            // code to its column, so nothing in this method notices if a code is paired with the
            // wrong suffix, such as Pine with Stemmass_Spruce.
            map.SpeciesProperty(
                    d => d.Stemmass, SpeciesGroupCode.Pine,
                    e => e.Stemmass_Pine
                );
            map.SpeciesProperty(
                    d => d.Stemmass, SpeciesGroupCode.Spruce,
                    e => e.Stemmass_Spruce
                );
            map.SpeciesProperty(
                    d => d.Stemmass, SpeciesGroupCode.Birch,
                    e => e.Stemmass_Birch
                );
            // The codes follow the order of the list at the top of Configure. Keeping that order
            // the same in every region makes a skipped or doubled species easy to spot, because
            // each region should read Unknown through Larch with exactly eleven calls.
            map.SpeciesProperty(
                    d => d.Stemmass, SpeciesGroupCode.Aspen,
                    e => e.Stemmass_Aspen
                );
            map.SpeciesProperty(
                    d => d.Stemmass, SpeciesGroupCode.Oak,
                    e => e.Stemmass_Oak
                );
            map.SpeciesProperty(
                    d => d.Stemmass, SpeciesGroupCode.Beech,
                    e => e.Stemmass_Beech
                );
            // SouthernBroadleaf and OtherBroadleaf are separate SpeciesGroupCode values, each with
            // its own column. Merging or renaming one of them means changing the matching column
            // in all eight component regions.
            map.SpeciesProperty(
                    d => d.Stemmass, SpeciesGroupCode.SouthernBroadleaf,
                    e => e.Stemmass_SouthernBroadleaf
                );
            map.SpeciesProperty(
                    d => d.Stemmass, SpeciesGroupCode.Contorta,
                    e => e.Stemmass_Contorta
                );
            map.SpeciesProperty(
                    d => d.Stemmass, SpeciesGroupCode.OtherBroadleaf,
                    e => e.Stemmass_OtherBroadleaf
                );
            // Larch closes each region. Adding a new SpeciesGroupCode means adding a call here and
            // in the seven other component regions, which is eight calls and eight new entity
            // columns. Otherwise the new group's values have no column in this map.
            map.SpeciesProperty(
                    d => d.Stemmass, SpeciesGroupCode.Larch,
                    e => e.Stemmass_Larch
                );
            #endregion

            #region Branch mass
            // Branch mass repeats the stem pattern exactly: the same eleven codes in the same
            // order, with columns named Branchmass_ plus the code name.
            map.SpeciesProperty(
                    d => d.Branchmass, SpeciesGroupCode.Unknown,
                    e => e.Branchmass_Unknown
                );
            map.SpeciesProperty(
                    d => d.Branchmass, SpeciesGroupCode.Pine,
                    e => e.Branchmass_Pine
                );
            map.SpeciesProperty(
                    d => d.Branchmass, SpeciesGroupCode.Spruce,
                    e => e.Branchmass_Spruce
                );
            map.SpeciesProperty(
                    d => d.Branchmass, SpeciesGroupCode.Birch,
                    e => e.Branchmass_Birch
                );
            map.SpeciesProperty(
                    d => d.Branchmass, SpeciesGroupCode.Aspen,
                    e => e.Branchmass_Aspen
                );
            map.SpeciesProperty(
                    d => d.Branchmass, SpeciesGroupCode.Oak,
                    e => e.Branchmass_Oak
                );
            map.SpeciesProperty(
                    d => d.Branchmass, SpeciesGroupCode.Beech,
                    e => e.Branchmass_Beech
                );
            map.SpeciesProperty(
                    d => d.Branchmass, SpeciesGroupCode.SouthernBroadleaf,
                    e => e.Branchmass_SouthernBroadleaf
                );
            map.SpeciesProperty(
                    d => d.Branchmass, SpeciesGroupCode.Contorta,
                    e => e.Branchmass_Contorta
                );
            map.SpeciesProperty(
                    d => d.Branchmass, SpeciesGroupCode.OtherBroadleaf,
                    e => e.Branchmass_OtherBroadleaf
                );
            // Last branch pairing. The domain property name and the column prefix are spelled
            // identically throughout this region, Branchmass in both, so a rename on either side
            // must be repeated eleven times.
            map.SpeciesProperty(
                    d => d.Branchmass, SpeciesGroupCode.Larch,
                    e => e.Branchmass_Larch
                );
            #endregion

            #region Dead branch mass
            // Dead branch mass has its own domain property, DeadBranchmass, and its own column
            // set. Here it is never added to or taken from live branch mass; each is copied on its
            // own.
            map.SpeciesProperty(
                    d => d.DeadBranchmass, SpeciesGroupCode.Unknown,
                    e => e.DeadBranchmass_Unknown
                );
            map.SpeciesProperty(
                    d => d.DeadBranchmass, SpeciesGroupCode.Pine,
                    e => e.DeadBranchmass_Pine
                );
            map.SpeciesProperty(
                    d => d.DeadBranchmass, SpeciesGroupCode.Spruce,
                    e => e.DeadBranchmass_Spruce
                );
            map.SpeciesProperty(
                    d => d.DeadBranchmass, SpeciesGroupCode.Birch,
                    e => e.DeadBranchmass_Birch
                );
            map.SpeciesProperty(
                    d => d.DeadBranchmass, SpeciesGroupCode.Aspen,
                    e => e.DeadBranchmass_Aspen
                );
            map.SpeciesProperty(
                    d => d.DeadBranchmass, SpeciesGroupCode.Oak,
                    e => e.DeadBranchmass_Oak
                );
            map.SpeciesProperty(
                    d => d.DeadBranchmass, SpeciesGroupCode.Beech,
                    e => e.DeadBranchmass_Beech
                );
            map.SpeciesProperty(
                    d => d.DeadBranchmass, SpeciesGroupCode.SouthernBroadleaf,
                    e => e.DeadBranchmass_SouthernBroadleaf
                );
            map.SpeciesProperty(
                    d => d.DeadBranchmass, SpeciesGroupCode.Contorta,
                    e => e.DeadBranchmass_Contorta
                );
            map.SpeciesProperty(
                    d => d.DeadBranchmass, SpeciesGroupCode.OtherBroadleaf,
                    e => e.DeadBranchmass_OtherBroadleaf
                );
            map.SpeciesProperty(
                    d => d.DeadBranchmass, SpeciesGroupCode.Larch,
                    e => e.DeadBranchmass_Larch
                );
            #endregion

            #region Needle mass
            // Needle mass is mapped for all eleven groups, broadleaf codes included. Every
            // component region covers the full code list whatever the species, so each group
            // always has a column for every component.
            map.SpeciesProperty(
                    d => d.Needlemass, SpeciesGroupCode.Unknown,
                    e => e.Needlemass_Unknown
                );
            map.SpeciesProperty(
                    d => d.Needlemass, SpeciesGroupCode.Pine,
                    e => e.Needlemass_Pine
                );
            map.SpeciesProperty(
                    d => d.Needlemass, SpeciesGroupCode.Spruce,
                    e => e.Needlemass_Spruce
                );
            map.SpeciesProperty(
                    d => d.Needlemass, SpeciesGroupCode.Birch,
                    e => e.Needlemass_Birch
                );
            map.SpeciesProperty(
                    d => d.Needlemass, SpeciesGroupCode.Aspen,
                    e => e.Needlemass_Aspen
                );
            map.SpeciesProperty(
                    d => d.Needlemass, SpeciesGroupCode.Oak,
                    e => e.Needlemass_Oak
                );
            map.SpeciesProperty(
                    d => d.Needlemass, SpeciesGroupCode.Beech,
                    e => e.Needlemass_Beech
                );
            map.SpeciesProperty(
                    d => d.Needlemass, SpeciesGroupCode.SouthernBroadleaf,
                    e => e.Needlemass_SouthernBroadleaf
                );
            map.SpeciesProperty(
                    d => d.Needlemass, SpeciesGroupCode.Contorta,
                    e => e.Needlemass_Contorta
                );
            map.SpeciesProperty(
                    d => d.Needlemass, SpeciesGroupCode.OtherBroadleaf,
                    e => e.Needlemass_OtherBroadleaf
                );
            map.SpeciesProperty(
                    d => d.Needlemass, SpeciesGroupCode.Larch,
                    e => e.Needlemass_Larch
                );
            #endregion

            #region Bark mass
            // Bark mass follows the same eleven-code pattern, with columns prefixed Barkmass_.
            map.SpeciesProperty(
                    d => d.Barkmass, SpeciesGroupCode.Unknown,
                    e => e.Barkmass_Unknown
                );
            map.SpeciesProperty(
                    d => d.Barkmass, SpeciesGroupCode.Pine,
                    e => e.Barkmass_Pine
                );
            map.SpeciesProperty(
                    d => d.Barkmass, SpeciesGroupCode.Spruce,
                    e => e.Barkmass_Spruce
                );
            map.SpeciesProperty(
                    d => d.Barkmass, SpeciesGroupCode.Birch,
                    e => e.Barkmass_Birch
                );
            map.SpeciesProperty(
                    d => d.Barkmass, SpeciesGroupCode.Aspen,
                    e => e.Barkmass_Aspen
                );
            map.SpeciesProperty(
                    d => d.Barkmass, SpeciesGroupCode.Oak,
                    e => e.Barkmass_Oak
                );
            map.SpeciesProperty(
                    d => d.Barkmass, SpeciesGroupCode.Beech,
                    e => e.Barkmass_Beech
                );
            map.SpeciesProperty(
                    d => d.Barkmass, SpeciesGroupCode.SouthernBroadleaf,
                    e => e.Barkmass_SouthernBroadleaf
                );
            map.SpeciesProperty(
                    d => d.Barkmass, SpeciesGroupCode.Contorta,
                    e => e.Barkmass_Contorta
                );
            map.SpeciesProperty(
                    d => d.Barkmass, SpeciesGroupCode.OtherBroadleaf,
                    e => e.Barkmass_OtherBroadleaf
                );
            map.SpeciesProperty(
                    d => d.Barkmass, SpeciesGroupCode.Larch,
                    e => e.Barkmass_Larch
                );
            #endregion

            #region Root mass
            // Rootmass maps to Rootmass_ columns. The all-species figure registered further down
            // is named StumpAndRootBiomassAllSpecies, so a search on one spelling will not find
            // the other.
            map.SpeciesProperty(
                    d => d.Rootmass, SpeciesGroupCode.Unknown,
                    e => e.Rootmass_Unknown
                );
            map.SpeciesProperty(
                    d => d.Rootmass, SpeciesGroupCode.Pine,
                    e => e.Rootmass_Pine
                );
            map.SpeciesProperty(
                    d => d.Rootmass, SpeciesGroupCode.Spruce,
                    e => e.Rootmass_Spruce
                );
            map.SpeciesProperty(
                    d => d.Rootmass, SpeciesGroupCode.Birch,
                    e => e.Rootmass_Birch
                );
            map.SpeciesProperty(
                    d => d.Rootmass, SpeciesGroupCode.Aspen,
                    e => e.Rootmass_Aspen
                );
            map.SpeciesProperty(
                    d => d.Rootmass, SpeciesGroupCode.Oak,
                    e => e.Rootmass_Oak
                );
            map.SpeciesProperty(
                    d => d.Rootmass, SpeciesGroupCode.Beech,
                    e => e.Rootmass_Beech
                );
            map.SpeciesProperty(
                    d => d.Rootmass, SpeciesGroupCode.SouthernBroadleaf,
                    e => e.Rootmass_SouthernBroadleaf
                );
            map.SpeciesProperty(
                    d => d.Rootmass, SpeciesGroupCode.Contorta,
                    e => e.Rootmass_Contorta
                );
            map.SpeciesProperty(
                    d => d.Rootmass, SpeciesGroupCode.OtherBroadleaf,
                    e => e.Rootmass_OtherBroadleaf
                );
            map.SpeciesProperty(
                    d => d.Rootmass, SpeciesGroupCode.Larch,
                    e => e.Rootmass_Larch
                );
            #endregion

            #region Medium root mass
            // The medium root component is called RootMediummass on both sides. The all-species
            // pairing below reverses that word order as MediumRootBiomassAllSpecies, which is
            // worth knowing when renaming either.
            map.SpeciesProperty(
                    d => d.RootMediummass, SpeciesGroupCode.Unknown,
                    e => e.RootMediummass_Unknown
                );
            map.SpeciesProperty(
                    d => d.RootMediummass, SpeciesGroupCode.Pine,
                    e => e.RootMediummass_Pine
                );
            map.SpeciesProperty(
                    d => d.RootMediummass, SpeciesGroupCode.Spruce,
                    e => e.RootMediummass_Spruce
                );
            map.SpeciesProperty(
                    d => d.RootMediummass, SpeciesGroupCode.Birch,
                    e => e.RootMediummass_Birch
                );
            map.SpeciesProperty(
                    d => d.RootMediummass, SpeciesGroupCode.Aspen,
                    e => e.RootMediummass_Aspen
                );
            map.SpeciesProperty(
                    d => d.RootMediummass, SpeciesGroupCode.Oak,
                    e => e.RootMediummass_Oak
                );
            map.SpeciesProperty(
                    d => d.RootMediummass, SpeciesGroupCode.Beech,
                    e => e.RootMediummass_Beech
                );
            map.SpeciesProperty(
                    d => d.RootMediummass, SpeciesGroupCode.SouthernBroadleaf,
                    e => e.RootMediummass_SouthernBroadleaf
                );
            map.SpeciesProperty(
                    d => d.RootMediummass, SpeciesGroupCode.Contorta,
                    e => e.RootMediummass_Contorta
                );
            map.SpeciesProperty(
                    d => d.RootMediummass, SpeciesGroupCode.OtherBroadleaf,
                    e => e.RootMediummass_OtherBroadleaf
                );
            // Larch is the last medium root pairing, which completes the seven separate mass
            // components before the per-group totals.
            map.SpeciesProperty(
                    d => d.RootMediummass, SpeciesGroupCode.Larch,
                    e => e.RootMediummass_Larch
                );
            #endregion

            #region Total mass
            // Total mass per group is mapped as a stored value, just like the components. This map
            // neither computes it from stem, branch, needle, bark and root mass nor compares it
            // with them, so whatever value one side holds is the value the other side receives.
            map.SpeciesProperty(
                    d => d.TotalMass, SpeciesGroupCode.Unknown,
                    e => e.TotalMass_Unknown
                );
            map.SpeciesProperty(
                    d => d.TotalMass, SpeciesGroupCode.Pine,
                    e => e.TotalMass_Pine
                );
            map.SpeciesProperty(
                    d => d.TotalMass, SpeciesGroupCode.Spruce,
                    e => e.TotalMass_Spruce
                );
            map.SpeciesProperty(
                    d => d.TotalMass, SpeciesGroupCode.Birch,
                    e => e.TotalMass_Birch
                );
            map.SpeciesProperty(
                    d => d.TotalMass, SpeciesGroupCode.Aspen,
                    e => e.TotalMass_Aspen
                );
            map.SpeciesProperty(
                    d => d.TotalMass, SpeciesGroupCode.Oak,
                    e => e.TotalMass_Oak
                );
            map.SpeciesProperty(
                    d => d.TotalMass, SpeciesGroupCode.Beech,
                    e => e.TotalMass_Beech
                );
            map.SpeciesProperty(
                    d => d.TotalMass, SpeciesGroupCode.SouthernBroadleaf,
                    e => e.TotalMass_SouthernBroadleaf
                );
            map.SpeciesProperty(
                    d => d.TotalMass, SpeciesGroupCode.Contorta,
                    e => e.TotalMass_Contorta
                );
            map.SpeciesProperty(
                    d => d.TotalMass, SpeciesGroupCode.OtherBroadleaf,
                    e => e.TotalMass_OtherBroadleaf
                );
            // Larch is the eleventh total-mass pairing, which ends the per-species part: eight
            // regions of eleven calls each, 88 column pairings in all.
            map.SpeciesProperty(
                    d => d.TotalMass, SpeciesGroupCode.Larch,
                    e => e.TotalMass_Larch
                );
            #endregion

            #endregion

            #region All-species based
            // From here on, Property pairs one domain value with one column and takes no species
            // code. Each of these figures takes up a single column, so it cannot be split by group
            // on the database side.
            map.Property(
                    d => d.TotalMassTotal,
                    e => e.TotalMassTotal
                );

            // Above-ground and below-ground totals are stored values. Nothing in this map builds
            // them from the per-species columns above or checks them against those columns.
            map.Property(
                    d => d.AboveGroundMassTotal,
                    e => e.AboveGroundMassTotal
                );
            // The below-ground total comes right after the above-ground one. Like every pairing in
            // this region, it links properties that share the same name on both sides.
            map.Property(
                    d => d.BelowGroundMassTotal,
                    e => e.BelowGroundMassTotal
                );
            // The all-species stem figure uses the name StemBiomassAllSpecies on both sides, which
            // is separate from the eleven Stemmass_ columns. Changing the per-species stem values
            // does not change this column through anything in this map.
            map.Property(
                   d => d.StemBiomassAllSpecies,
                   e => e.StemBiomassAllSpecies
                );
            map.Property(
                    d => d.BranchBiomassAllSpecies,
                    e => e.BranchBiomassAllSpecies
                );
            // Dead branch keeps its own all-species column, matching the separate per-species dead
            // branch region above.
            map.Property(
                    d => d.DeadBranchBiomassAllSpecies,
                    e => e.DeadBranchBiomassAllSpecies
                );
            map.Property(
                    d => d.BarkBiomassAllSpecies,
                    e => e.BarkBiomassAllSpecies
                );
            map.Property(
                    d => d.NeedleBiomassAllSpecies,
                    e => e.NeedleBiomassAllSpecies
                );
            // Stump and root biomass for all species is the single-column figure set against the
            // Rootmass_ columns. Only its name suggests it also covers the stump.
            map.Property(
                    d => d.StumpAndRootBiomassAllSpecies,
                    e => e.StumpAndRootBiomassAllSpecies
                );
            // The medium root figure for all species comes last among the masses. Its name
            // reverses the word order of the RootMediummass_ columns.
            map.Property(
                    d => d.MediumRootBiomassAllSpecies,
                    e => e.MediumRootBiomassAllSpecies
                );
            // Wood density is the only entry here that is not a mass. It still goes through the
            // same plain Property call, so this map handles it exactly like the totals before it.
            map.Property(
                    d => d.WoodDensityTrees,
                    e => e.WoodDensityTrees
                );
            #endregion
        }
    }
}
