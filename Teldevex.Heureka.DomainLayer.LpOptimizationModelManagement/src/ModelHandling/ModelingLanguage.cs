/*
 * Bit flags naming the model output languages, with None as zero.
 */
using System;
namespace Teldevex.Heureka.DomainLayer.LpOptimizationModelManagement.ModelHandling
{
    [FlagsAttribute]
    public enum ModelingLanguage
    {
        None = 0,
        /// <summary>
        /// Zimpl and Ampl use separate bits, so Zimpl | Ampl gives 3 and either flag can be tested
        /// on its own.
        /// </summary>
        Zimpl = 1,
        Ampl = 2
    }
}
