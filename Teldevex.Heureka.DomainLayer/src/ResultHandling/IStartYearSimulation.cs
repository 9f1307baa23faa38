/*
 * Summary of a start-year simulation: its Guid, description, start and reference years, and
 * whether it is empty. Every class already inherits ToString from object, so listing it here only
 * makes its text part of the contract.
 */
using System;
using Teldevex.Heureka.DomainLayer.Forest;
using System.ComponentModel;
using System.Data.SqlClient;
using Teldevex.Heureka.BaseLayer.DbHandling;
using Teldevex.Heureka.BaseLayer.Projects;
using Teldevex.Heureka.BaseLayer;
using Teldevex.Heureka.DomainLayer.MonteCarlo;

namespace Teldevex.Heureka.DomainLayer.ResultHandling
{
	public interface IStartYearSimulation
	{
    Guid SimulationGuid { get; }

    string ToString();

    string Description { get; }
    int StartYear { get; }
    int ReferenceYear { get; }
    bool IsEmptySimulation { get; }
  }
}
