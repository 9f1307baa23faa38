using System;
using System.Collections.Generic;
using Teldevex.Heureka.BaseLayer.PluginHandling;
using Teldevex.Heureka.DomainLayer.Forest;
using Teldevex.Heureka.DomainLayer.CommonForestModels;

namespace Teldevex.Heureka.DomainLayer.ProductionModel
{
    /// <summary>
    /// This is the base class for tree volume models. This for contains all plugin handling stuff
    /// required by all classes implementing the ITreeVolume interface.
    /// </summary>
    public abstract class  TreeVolumeBase:ITreeVolume, IPlugin
    {
        public abstract void SetupForPredictionUnit(PredictionUnit p);

        public abstract double GetTreeVolume(ITree tree);

        public abstract double[] GetVolumeUnderBark(PredictionUnit pUnit, int period);

  
        #region IPlugin Members

        /// <summary>
        /// Display name required by IPlugin; each concrete model supplies its own text.
        /// </summary>
        public abstract string Name
        {
            get;
        }


        #endregion

        #region protected stuff

        /// <summary>
        /// Returns null unless a derived model overrides it, so callers must handle a missing
        /// coefficient table.
        /// </summary>
        protected virtual IDictionary<SpeciesGroupCode, Double[]> GetCoefficients(PredictionUnit p)
        {
            return null;
        }  
        #endregion
    }
}
