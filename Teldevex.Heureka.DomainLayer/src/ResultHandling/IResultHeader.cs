/*
 * Header of a stored result: its project, target database, simulation type and number, Guid,
 * display texts, creation date and Monte Carlo role. It hands out a ResultReader and exposes a
 * ResultChanged event.
 */
using System;
using Teldevex.Heureka.BaseLayer.DbHandling;
using Teldevex.Heureka.DomainLayer.MonteCarlo;

namespace Teldevex.Heureka.DomainLayer.ResultHandling
{
	public interface IResultHeader
	{
		Guid ProjectGuid { get; }
		DBInfo TargetDatabase { get; }
		SimulationType SimulationType { get; }
		int SimulationNo { get; }
		string Description { get; }
		Guid Guid { get; }

		ResultReader GetResultReader();

		event ResultChangedEventHandler ResultChanged;

		string DisplayName { get; }
		DateTime CreateDate { get; }
		MonteCarloType MonteCarloType { get; }
		int MonteCarloIndex { get; }
	}
}
