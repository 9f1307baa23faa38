/*
 * Service contract that writes a forest domain template to a given path.
 */
using System.Xml.Serialization;
using Teldevex.Heureka.BaseLayer.Services;

namespace Teldevex.Heureka.DomainLayer.ForestDomainHandling
{
	public interface IForestDomainTemplateManager : IService
	{
		void Save(ForestDomainTemplate template, string path);
	}
}
