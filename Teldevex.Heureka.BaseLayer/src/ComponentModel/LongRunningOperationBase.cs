/*
 * Base of the long running operations run by ProgressForm. A subclass does its work in DoWork,
 * starts each of its NumberOfBigSteps stages with OnStatusChanged and reports each small step with
 * OnProgressChanged, which returns true when a listener asked the work to stop.
 */
using System;
using System.ComponentModel;

namespace Teldevex.Heureka.BaseLayer.ComponentModel
{
	public abstract class LongRunningOperationBase : ILongRunningOperation
	{
		public event CancelEventHandler ProgressChanged;
		public event CancelEventHandler WorkChanged;
		public event EventHandler<StatusEventArgs> StatusChanged;

		public abstract int NumberOfBigSteps { get; }

		public abstract void DoWork();

		/// <summary>
		/// Starts a new stage with the given text, which will take numberOfSteps progress steps.
		/// </summary>
		protected void OnStatusChanged(string status, int numberOfSteps)
		{
			StatusChanged?.Invoke(this, new StatusEventArgs(status, numberOfSteps));
		}

		/// <summary>
		/// Reports one step; true when a listener set Cancel.
		/// </summary>
		protected bool OnProgressChanged()
		{
			var e = new CancelEventArgs();
			ProgressChanged?.Invoke(this, e);
			return e.Cancel;
		}
	}
}
