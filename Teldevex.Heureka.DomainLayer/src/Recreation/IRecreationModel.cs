namespace Teldevex.Heureka.DomainLayer.Recreation {
	using System.Collections.Generic;
	using Forest;

	/// <summary>
	/// Defines the functionality that must exist in a recreation model, that calculates a recreation index
	/// </summary>
	public interface IRecreationModel {
		/// <summary>
		/// results defaults to null, so implementations must handle a call made without other
		/// results.
		/// </summary>
		double Calculate(TreatmentUnit tUnit, int period, bool before, IList<Result> results = null);
	}
}
