using Teldevex.Heureka.BaseLayer.Services;

namespace Teldevex.Heureka.DomainLayer.Mcda
{
	/// <summary>
	/// The service that gives every new project its MCDA model.
	/// </summary>
	public interface IMcdaModelService : IService
	{
	}
}
