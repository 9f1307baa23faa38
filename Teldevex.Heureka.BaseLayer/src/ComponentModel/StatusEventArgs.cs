/*
 * Carries a new status of a long running operation: the text to show and the number of progress
 * steps that the operation will report for that status before the next one.
 */
using System;

namespace Teldevex.Heureka.BaseLayer.ComponentModel
{
	/// <summary>
	/// Event args of ILongRunningOperation.StatusChanged.
	/// </summary>
	public class StatusEventArgs : EventArgs
	{
		/// <summary>
		/// Text describing the stage that starts.
		/// </summary>
		public string Status { get; private set; }

		/// <summary>
		/// Number of ProgressChanged calls the stage will make.
		/// </summary>
		public int Steps { get; private set; }

		public StatusEventArgs(string status, int steps = 1)
		{
			Status = status;
			Steps = steps;
		}
	}
}
