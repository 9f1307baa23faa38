/*
 * A tree layer that adds nothing and starts with the base defaults.
 */
using Teldevex.Heureka.DomainLayer.CommonForestModels;

namespace Teldevex.Heureka.HeurekaAPI.Data
{
    public class EmptyLayer : ApiTreeLayerData
    {
        public EmptyLayer() 
        { 
        }
    }
}
