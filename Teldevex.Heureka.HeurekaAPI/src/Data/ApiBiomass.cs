using System;
using System.Collections.Generic;
using System.Linq;

namespace Teldevex.Heureka.HeurekaAPI.Data
{
    /// <summary>
    /// Api object for aboveground biomass
    /// </summary>
    public class ApiBiomass
    {
        /// <summary>   Gets or sets the stem biomass. </summary>
        ///
        /// <value> The stem. </value>
        public double Stem { get; set; } = 0.0;

        /// <summary>   Gets or sets the bark biomass. </summary>
        ///
        /// <value> The bark. </value>
        public double Bark { get; set; } = 0.0;

        /// <summary>   Gets or sets the foliage biomass. </summary>
        ///
        /// <value> The foliage. </value>
        public double Foliage { get; set; } = 0;

        ///
        /// <summary>   Gets or sets the living branch biomass. </summary>
        /// <value> The branches. </value>
        public double LivingBranches { get; set; } = 0;

        ///
        /// <summary>   Gets or sets the dead branch biomass. </summary>
        /// <value> The dead branches. </value>
        public double DeadBranches { get; set; } = 0;

        /// <summary>   Gets or sets the stump and roots (larger than 5mm). </summary>
        ///
        /// <value> The stump and roots. </value>
        public double StumpAndRoots5mm { get; set; } = 0;

        /// <summary>   Gets or sets the roots (2 to 5 mm). </summary>
        ///
        /// <value> The roots. </value>
        public double Roots2to5mm { get; set; } = 0.0;

        /// <summary>   Gets or sets the total biomass. </summary>
        ///
        /// <value> The total. </value>
        public double Total { get; set; } = 0.0;

        public ApiBiomass()
        {
        }

        /// <summary>
        /// Values from BiomassData are taken as they are, with no change of unit.
        /// </summary>
        internal ApiBiomass(DomainLayer.Biomass.BiomassData biomassData)
        {
            this.Stem = biomassData.StemBiomassAllSpecies;
            this.Bark = biomassData.BarkBiomassAllSpecies;
            this.LivingBranches = biomassData.BranchBiomassAllSpecies;
            this.DeadBranches = biomassData.DeadBranchBiomassAllSpecies;
            this.Foliage = biomassData.NeedleBiomassAllSpecies;
            this.StumpAndRoots5mm = biomassData.StumpAndRootBiomassAllSpecies;
            this.Roots2to5mm = biomassData.MediumRootBiomassAllSpecies;
            this.Total = biomassData.TotalMass.GetTotal();
        }

        /// <summary>
        /// Prediction unit values are divided by 1000. Example: a stem total of 25000 becomes 25.
        /// </summary>
        internal ApiBiomass(DomainLayer.Biomass.PredictionUnitBiomass biomassData)
        {
            this.Stem = biomassData.Stem.GetTotal() / 1000d;
            this.Bark = biomassData.Bark.GetTotal() / 1000d;
            this.LivingBranches = biomassData.Branch.GetTotal() / 1000d;
            this.DeadBranches = biomassData.DeadBranch.GetTotal() / 1000d;
            this.Foliage = biomassData.Needle.GetTotal() / 1000d;
            this.StumpAndRoots5mm = biomassData.RootLarge.GetTotal() / 1000d;
            this.Roots2to5mm = biomassData.RootMedium.GetTotal() / 1000d;
            this.Total = biomassData.Total / 1000d;
        }
           
        /// <summary>
        /// A null argument leaves every component at zero.
        /// </summary>
        public ApiBiomass(DomainLayer.Forest.TreeBiomass biomass)
        {
            if (biomass == null) return; 

            this.Total = biomass.Total;
            this.Bark = biomass.Bark;
            this.Foliage = biomass.Needle;
            this.LivingBranches = biomass.Branch;
            this.DeadBranches = biomass.DeadBranch;
            this.Roots2to5mm = biomass.Root2to5mm;
            this.Stem = biomass.Stem;
            this.StumpAndRoots5mm = biomass.StumpAndRoot5mm;
        }

        public ApiBiomass Clone()
        {
            // A shallow copy is enough here because all fields are doubles.
            return (ApiBiomass)this.MemberwiseClone();
        }

        /// <summary>
        /// The operators work on a copy, so neither operand is changed. Total is summed like the
        /// other fields rather than worked out again.
        /// </summary>
        public static ApiBiomass operator +(ApiBiomass x, ApiBiomass y)
        {
            var ret = x.Clone();
            ret.Total += y.Total;
            ret.Bark += y.Bark;
            ret.Foliage += y.Foliage;
            ret.LivingBranches += y.LivingBranches;
            ret.DeadBranches += y.DeadBranches;
            ret.Roots2to5mm += y.Roots2to5mm;
            ret.Stem += y.Stem;
            ret.StumpAndRoots5mm += y.StumpAndRoots5mm;

            return ret;
        }

        /// <summary>
        /// Every component, including Total, is scaled by the same factor. Example: a stem of 12
        /// times 0.5 gives 6.
        /// </summary>
        public static ApiBiomass operator *(ApiBiomass x, double y)
        {
            var ret = x.Clone();
            ret.Total *= y;
            ret.Bark *= y;
            ret.Foliage *= y;
            ret.LivingBranches *= y;
            ret.DeadBranches *= y;
            ret.Roots2to5mm *= y;
            ret.Stem *= y;
            ret.StumpAndRoots5mm *= y;

            return ret;
        }
    }

    public static class SumExtensions
    {
        public static ApiBiomass Sum(this IEnumerable<ApiBiomass> source)
        {
            // Aggregate has no seed, so an empty sequence throws rather than returning zero
            // biomass. A single item is returned as the same instance.
            return source.Aggregate((x, y) => x + y);
        }

        public static ApiBiomass Sum<T>(this IEnumerable<T> source, Func<T, ApiBiomass> selector)
        {
            return source.Select(selector).Aggregate((x, y) => x + y);
        }
    }
}
