/*
 * Result manager contract that lists result headers, optionally by simulation type, deletes one
 * and exposes a change event. IOptimizationService joins it with IService and adds optimization
 * header queries.
 */
using System;
using System.Collections.Generic;
using Teldevex.Heureka.BaseLayer.DbHandling;
using Teldevex.Heureka.BaseLayer;
using Teldevex.Heureka.BaseLayer.Services;

namespace Teldevex.Heureka.DomainLayer.ResultHandling
{
	public interface IResultManager
	{
		event EventHandler<ResultChangedEventArgs> ResultChanged;

    List<IResultHeader> GetHeaders();
    List<IResultHeader> GetHeaders(SimulationType simulationType);

    void DeleteResult(IResultHeader header);
	}

	public interface IOptimizationService : IService, IResultManager
	{
    IList<IOptimization> GetOptimizationHeaders();
    IList<IOptimization> GetOptimizationHeaders(SimulationType simulationType);
	}
}
