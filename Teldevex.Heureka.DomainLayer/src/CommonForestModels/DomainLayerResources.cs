/*
 * Exposes the project's generated resource manager so other code can read its resources through
 * this class.
 */
using System.Resources;
using Teldevex.Heureka.DomainLayer.Properties;

namespace Teldevex.Heureka.DomainLayer.CommonForestModels;

public static class DomainLayerResources
{
    public static ResourceManager ResourceManager
    {
        get { return Resources.ResourceManager; }
    }
}
