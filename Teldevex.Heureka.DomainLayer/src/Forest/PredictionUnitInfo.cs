using System;
using Teldevex.Heureka.DomainLayer.CommonForestModels;

namespace Teldevex.Heureka.DomainLayer.Forest
{
    /// <summary>
    /// Infomation about a (sub-)prediction unit as prepared in the database result set. 
    /// See GetPredictionUnitsInfo in DataAccessHandler
    /// </summary>
    public class PredictionUnitInfo
    {
        /// <summary>
        /// The unique identifier of the prediction unit (or sub prediction unit)
        /// </summary>
        public Guid Guid { get; }

        /// <summary>
        /// The way data has been inventoried or generated
        /// </summary>
        public DataOrigin DataOrigin { get; }

        /// <summary>
        /// Constructs a prediction unit info object
        /// </summary>
        public PredictionUnitInfo(Guid guid, DataOrigin dataOrigin)
        {
            // The values are taken as given, with no check on the GUID or the origin.
            Guid = guid;
            DataOrigin = dataOrigin;
        }
    }


}
