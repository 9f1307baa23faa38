/*
 * Computes and stores a recreation index for one treatment unit and period by passing the
 * arguments, including the before flag and prior results, to RecreationModelLindHagen's Calculate.
 * The protected constructor stores a given model without calculating, leaving the index at zero.
 */
namespace Teldevex.Heureka.DomainLayer.Recreation {
	using System;
	using System.Collections.Generic;
	using System.ComponentModel;
	using CommonForestModels;
	using DeadWoodModel;
	using Teldevex.Heureka.BaseLayer.Utilities;
	using Teldevex.Heureka.DomainLayer.Forest;

	[TreatmentUnitResult(false, "Recreation", RequiresOtherResults = true, IncludeInInitialState = true)]
	[HelpPage("Recreation_Index_Results", HelpPageType.DataConfiguration)]
	public class RecreationData : ICloneable {
		private IRecreationModel _recrModel = null;

		public RecreationData(TreatmentUnit tUnit, Int32 period, Boolean before, IList<Result> results) {
			// The field is always null when this runs, so each instance creates its own model.
			if (_recrModel == null) _recrModel = new RecreationModelLindHagen();
			this.RecreationIndex = _recrModel.Calculate(tUnit, period, before, results);
		}

		/// <summary>
		/// Used for the default path when no recreation calculations is done
		/// </summary>
		protected RecreationData(IRecreationModel model = null) {
			_recrModel = model;
		}

		[Description("Recreation index (Lindhagen)")]
		[DisplayName("Recreation Index")]
		public Double RecreationIndex { get; private set; }

		#region ICloneable Members
		public RecreationData Clone() {
			// Shallow copy; the copy shares the model reference.
			return (RecreationData)this.MemberwiseClone();
		}

		Object ICloneable.Clone() {
			return this.Clone();
		}
		#endregion
	}
}
