/*
 * Typed lookup through the shared ServiceManager; returns default(T), which is null for reference
 * types, when no manager instance exists yet.
 */
namespace Teldevex.Heureka.BaseLayer.Services
{
    public static class Service<T> where T : IService
    {
        public static T Get()
        {
            if (ServiceManager.Instance == null)
                return default(T);

            return ServiceManager.Instance.GetService<T>();
        }
    }
}
