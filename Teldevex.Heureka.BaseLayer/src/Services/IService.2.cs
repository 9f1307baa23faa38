/*
 * Declares what every service offers: activate, deactivate, a name and a default path.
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
