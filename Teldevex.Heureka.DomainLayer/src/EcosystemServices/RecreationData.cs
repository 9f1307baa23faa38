using System;
using System.ComponentModel;
using System.Xml.Serialization;

using Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.BaseLayer.CommandHandling;
using Teldevex.Heureka.BaseLayer.Utilities;
using System.Collections.Generic;
using Teldevex.Heureka.BaseLayer.ConfigurationHandling;
using Teldevex.Heureka.DomainLayer.EcosystemServices.ShrubModel;

namespace Teldevex.Heureka.DomainLayer.EcosystemServices
{
    /// <summary>
    /// This class calculate the recration index, with the Lindhagen model, together with the shrub covers.
    /// </summary>
    [TreatmentUnitResult(false, "Non-wood ecosystem services", RequiresOtherResults = true, IncludeInInitialState = true)]
    [HelpPage("Recreation_Index_Results")]
    public class RecreationData : ICloneable
    {
        /// <summary>
        /// Set only by the protected constructor; the public constructor falls back to the
        /// Lindhagen model.
        /// </summary>
        private IRecreationModel _recrModel;

        /// <summary>
        /// Nullable so a cover that a shrub model returns as null stays null in the results.
        /// </summary>
        private double? _bilberryCover;
        private double? _cowberryCover;
        private double? _heatherCover;

        #region Properties
        /// <summary>
        /// The Lindhagen recration index. 
        /// </summary>       
        /// <remarks>
        /// Interpretation of the index:
        /// 
        /// 0 - 1.0: Poor
        /// 1.0 - 2.0: Low/Moderate
        /// 2.0 - 5.0 Fair
        /// 5 <         Good
        /// </remarks>
        [Description("Recreation index (Lindhagen)")]
        [DisplayName("Recreation Index")]
        public double RecreationIndex { get; private set; }

        /// <summary>
        /// Bilbarry cover
        /// </summary>
        /// <remarks>Cover given in percent (i.e. 0.0..100.0)</remarks>
        [Browsable(true)]
        [Description("Bilberry cover")]
        [Unit("cover %")]
        [DisplayName("Bilberry cover")]
        [NumberOfDecimals(1)]
        public double? BilBerryCover
        {
            get
            {
                return _bilberryCover;
            }
        }

        /// <summary>
        /// Cowbarry cover
        /// </summary>
        /// <remarks>Cover given in percent (i.e. 0.0..100.0)</remarks>
        [Browsable(true)]
        [Description("Cowberry cover")]
        [Unit("cover %")]
        [DisplayName("Cowberry cover")]
        [NumberOfDecimals(1)]
        public double? CowberryCover
        {
            get
            {
                return _cowberryCover;
            }
        }

        /// <summary>
        /// Calluna cover
        /// </summary>
        /// <remarks>Cover given in percent (i.e. 0.0..100.0)</remarks>
        [Browsable(true)]
        [Description("Heather cover")]
        [Unit("cover %")]
        [DisplayName("Heather cover")]
        [NumberOfDecimals(1)]
        public double? HeatherCover
        {
            get
            {
                return _heatherCover;
            }
        }
        #endregion Properties

        #region Constructors
        /// <summary>
        /// Constructor for derived classes, only setting the recreation model to use.
        /// </summary>
        /// <param name="model">The recreation model to use</param>
        protected RecreationData(IRecreationModel model = null)
        {
            // A null model is allowed here; no covers or index are calculated by this constructor.
            _recrModel = model;
        }
        
        /// <summary>
        /// The default constructor to use.
        /// </summary>
        /// <remarks>
        /// Calculates the recreation index and the shrub covers for the treatment unit in the given period,
        /// using the models selected in the recreation control table.
        /// </remarks>
        public RecreationData(Teldevex.Heureka.DomainLayer.Forest.TreatmentUnit tUnit, int period, bool before, IList<Result> results)
        {
            // Passing true to GetControlTable is relied on to return a table; the cast assumes it
            // is a RecreationControlTable.
            var control = (RecreationControlTable)tUnit.GetTreatmentControlCategory(period).GetControlTable(typeof(RecreationControlTable), true);

            // In this constructor the field is always null at this point, so the Lindhagen model
            // is always used.
            if (_recrModel == null)
            {
                _recrModel = new RecreationModelLindHagen();
            }
            
            // The index is calculated before the covers, so a failing shrub model throws after the
            // index is already computed and the object is never returned.
            RecreationIndex = _recrModel.Calculate(tUnit, period, before, results);

            switch (control.BilberryModel)
            {
                case BilberryModelType.Bohlin:
                    // Each case calls a different model class; the Hedwall class serves bilberry,
                    // cowberry and heather alike.
                    _bilberryCover = BilberryBririNia.CalculateBlueberryCover(tUnit, period, before);
                    break;
                case BilberryModelType.Hedwall:
                    _bilberryCover = ShrubCoverPerJalvoTor.CalculateBlueberryCover(tUnit, period, before);
                    break;
                default:
                    // An enum value without a case, such as one added later or read from bad data,
                    // aborts the whole result instead of leaving the cover empty.
                    throw new ArgumentException("No valid bilberry model selected.");
            }

            switch (control.CowberryModel)
            {
                case CowberryModelType.Bohlin:
                    _cowberryCover = CowberryBririNia.CalculateCowBerryCover(tUnit, period, before);
                    break;
                case CowberryModelType.Hedwall:
                    _cowberryCover = ShrubCoverPerJalvoTor.CalculateCowberryCover(tUnit, period, before);
                    break;
                default:
                    throw new ArgumentException("No valid cowberry model selected.");
            }
            
            // Only the Hedwall heather model exists; any other value throws.
            switch (control.HeatherModel)
            {
                case HeatherModelType.Hedwall:
                    _heatherCover = ShrubCoverPerJalvoTor.CalculateCallunaCover(tUnit, period, before);
                    break;
                default:
                    throw new ArgumentException("No valid heather model selected.");
            }
        }
        #endregion Constructors

        #region ICloneable implementation
        public RecreationData Clone()
        {
            // A shallow copy: the clone shares the same recreation model instance as the original.
            return (RecreationData)MemberwiseClone();
        }
        object ICloneable.Clone()
        {
            return Clone();
        }
        #endregion
    }
}
