using System;

namespace Teldevex.Heureka.DomainLayer.Mcda
{
	/// <summary>
	/// An alternative that the criteria tree scores: a plan from a result project, or a dummy plan
	/// whose values are entered by hand.
	/// </summary>
	public interface IPlan
	{
		Guid Guid { get; }

		string Description { get; }

		/// <summary>
		/// The name shown to users.
		/// </summary>
		string Alias { get; set; }

		bool Selected { get; set; }

		/// <summary>
		/// Sets the selection without a change notification or an undo step.
		/// </summary>
		void SetSelected(bool selected);
	}
}
