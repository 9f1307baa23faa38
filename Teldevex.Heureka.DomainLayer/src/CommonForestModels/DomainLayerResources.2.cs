/*
 * Exposes the project's generated Properties.Resources ResourceManager through a public static
 * property for resource lookups.
 */
using System.Resources;

namespace Teldevex.Heureka.DomainLayer.CommonForestModels
{
  public static class DomainLayerResources
  {
    public static ResourceManager ResourceManager
    {
      get { return Properties.Resources.ResourceManager; }
    }
  }
}
