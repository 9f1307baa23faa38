/*
 * One optimization outcome: a proportion for an alternative number of a treatment unit.
 */
using System;

namespace Teldevex.Heureka.DomainLayer.ResultHandling
{
	public interface IOptimizationResult
	{
		double Proportion
		{ get; }

		Guid TreatmentUnitGUID
		{ get; }

		int AlternativeNo
		{ get; }
	}
}
