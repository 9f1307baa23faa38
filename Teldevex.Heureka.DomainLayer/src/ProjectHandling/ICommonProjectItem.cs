/*
 * Project item that also carries a serialization path and lets its Guid be set.
 */
using Teldevex.Heureka.BaseLayer.Projects;
using System;

namespace Teldevex.Heureka.DomainLayer.ProjectHandling
{
	public interface ICommonProjectItem : IProjectItem
	{
		string SerializationPath { get; set; }
		void SetGuid(Guid g);
	}
}
