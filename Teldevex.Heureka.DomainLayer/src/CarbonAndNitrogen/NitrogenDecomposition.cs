/*
 * Builds yearly nitrogen arrays for the soil and litter pools from a companion carbon
 * decomposition model. The constructor stores that carbon model before calling initialize, because
 * initValueArrays reads its C0, GB and GS arrays. Fine litter uses a closed-form power-law
 * formula, while branches and stems use the carbon remaining plus the base coarse decomposition
 * term.
 */
using System;
using Teldevex.Heureka.DomainLayer.CommonForestModels;
using Teldevex.Heureka.DomainLayer.Forest;

namespace Teldevex.Heureka.DomainLayer.CarbonAndNitrogen
{
    public class NitrogenDecomposition : DecompositionBase
    {
        private const double _alfa0N = 0.09881;
        private const double _fN = 0.07;
        private const double _fC = 0.5;

        private const double _r0N = 0.009;
        private const double _r0B = 0.014;
        private const double _r0S = 0.004;
        private const double _r0FR = 0.015;
        private const double _zN = 1.587302;
        /// <summary>
        /// Source of the carbon arrays that drive every nitrogen array here. Clone gives each copy
        /// its own clone of this model.
        /// </summary>
        private CarbonDecomposition _carbonDecomposition;

        protected NitrogenDecomposition(SoilModelControlTable settings) : base(settings)
        {
        }

        public NitrogenDecomposition(
            SoilModelControlTable settings,
            PredictionUnit predictionUnit,
            int numYears,
            CarbonDecomposition carbonDecomposition) :
            base(settings)
        {
            _carbonDecomposition = carbonDecomposition;
            initialize(predictionUnit, numYears);
        }

        protected override void initValueArrays(
            int startYear,
            int numYears,
            double Css,
            double[] N0,
            SpeciesCollection[] Hn,
            SpeciesCollection[] Hf,
            SpeciesCollection[] Hb,
            SpeciesCollection[] Hs)
        {
           // N0 is carbon scaled by _alfa0N, so a c0 of 100 gives 9.881. The loop includes
           // numYears, so c0 must hold numYears + 1 entries.
           var c0 = _carbonDecomposition.GetC0(numYears);
            for (var i = 0; i <= numYears; i++)
            {
                N0[i] = c0[i] * _alfa0N;
            }

            // Needles and fine roots use the fine-litter formula. Branches and stems use the
            // coarse formula, each with its own tmax and r0.
            fineLitterNitrogenDecomposition(Hn, startYear, numYears, AlfaN, _r0N, _zN);
            fineLitterNitrogenDecomposition(Hf, startYear, numYears, AlfaF, _r0FR, _zN);
            coarseDecomposition(Hb, _carbonDecomposition.GetGB(numYears), startYear, numYears, AlfaW, TmaxB, _r0B, _zN);
            coarseDecomposition(Hs, _carbonDecomposition.GetGS(numYears), startYear, numYears, AlfaW, TmaxS, _r0S, _zN);
        }

        void coarseDecomposition(
            SpeciesCollection[] h,
            SpeciesCollection[] gw,
            int startYear,
            int numYears,
            SpeciesCollection alfa,
            int tmax,
            double r0,
            double z)
        {
            foreach (SpeciesGroupCode spp in ModelSpecies)
            {
                for (var i = startYear; i < numYears; i++)
                {
                    // The ratio _fN / _fC is 0.14, so for branches this gives 0.14·gw −
                    // 0.126·decay. This loop stops before numYears, unlike the N0 loop.
                    h[i][spp] = (_fN / _fC) * gw[i][spp] -
                                (_fN / _fC - r0) * CoarseDecomposition(i, alfa[spp], tmax,
                                    z);
                }
            }
        }

        void fineLitterNitrogenDecomposition(
            SpeciesCollection[] h,
            int startYear,
            int numYears,
            SpeciesCollection alfa,
            double r0,
            double zN)
        {
            foreach (SpeciesGroupCode spp in ModelSpecies)
            {
                for (var i = startYear; i < numYears; i++)
                {
                    // At i = 0 both powers equal 1, so h becomes 0.14 − (0.14 − r0) = r0. The
                    // first term uses the base Z, and the second uses zN.
                    h[i][spp] = _fN / (_fC * Math.Pow(1 + alfa[spp] * i, Z)) -
                                (_fN / _fC - r0) / Math.Pow(1 + alfa[spp] * i, zN);
                }
            }
        }

        public override object Clone()
        {
            // MemberwiseClone shares array references. CloneVariables and the carbon clone give
            // the copy separate state.
            var res = (NitrogenDecomposition)MemberwiseClone();
            CloneVariables(res);
            res._carbonDecomposition = (CarbonDecomposition)_carbonDecomposition.Clone();
            return res;
        }
    }
}
