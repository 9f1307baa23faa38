/*
 * Base contract for application services: activation, deactivation, a name and a default path that
 * may be absent.
 */
namespace Teldevex.Heureka.BaseLayer.Services
{
    public interface IService
    {
        void Activate();

        void Deactivate();

        bool HasDefaultPath();

        string DefaultPath { get; }

        string Name { get; }
    }
}
