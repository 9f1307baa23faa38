using System.ComponentModel;
using Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.DomainLayer.CommonForestModels;

namespace Teldevex.Heureka.DomainLayer.ShrubModel
{
    /// <summary>
    /// ShrubData class, holds the bilberry cover of a stand.
    /// </summary>
    [TreatmentUnitResult(false, Description = "Shrub cover")]
    public class ShrubData : System.ICloneable
    {

        //variables for containing shrub variables in stand levels
        double _bilberryCover;
        /// <summary>
        /// Holds the ShrubCoverPerJalvoTor result. _bilberryCover holds the BilberryBririNia
        /// result.
        /// </summary>
        double _bilberryCoverPerOla;
        /// <summary>
        /// The bilberry cover(%).
        /// </summary>
        [Browsable(false)]
        [Description("Bilberry cover")]
        [Unit("Bilberry cover %")]
        [DisplayName("Bilberry cover")]
        [NumberOfDecimals(1)]
        public double BilBerryCover
        {
            get { return this._bilberryCover; }
        }

        [Browsable(false)]
        [Description("Bilberry cover Karl Berg")]
        [Unit("Bilberry cover %")]
        [DisplayName("Bilberry cover ver2")]
        [NumberOfDecimals(1)]
        public double BilBerryCoverPerOla
        {
            // Set only in the constructor. The type exposes no setter.
            get { return this._bilberryCoverPerOla; }
        }
       


        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="treatmentUnit">The current stand.</param>
        /// <param name="period">The current period.</param>
        /// <param name="before">if true use forest data before treatment, otherwise use after.</param>
        public ShrubData(TreatmentUnit treatmentUnit, int period, bool before)
        {
            // Both models are evaluated from the same stand, period and before/after block, and
            // the results are stored side by side. Any exception from either model propagates out
            // of the constructor.
            this._bilberryCover = BilberryBririNia.CalculateBlueberryCover(treatmentUnit, period, before);
            _bilberryCoverPerOla = ShrubCoverPerJalvoTor.CalculateBlueberryCover(treatmentUnit, period, before);
           
        }


        public ShrubData Clone()
        {
            // A memberwise copy is a full copy here, because the only fields are doubles.
            return (ShrubData) MemberwiseClone(); //This class is clonable
        }

        /// <summary>
        /// The explicit interface implementation lets untyped callers clone, while typed callers
        /// get a ShrubData without casting.
        /// </summary>
        object System.ICloneable.Clone()
        {
            return Clone();
        }
    }
}
