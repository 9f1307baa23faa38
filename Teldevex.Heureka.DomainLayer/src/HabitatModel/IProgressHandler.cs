/*
 * Progress contract with a method that takes a percent and a message, plus an event that listeners
 * subscribe to.
 */
using System;
using Teldevex.Heureka.DomainLayer.Forest;
using System.Windows.Forms;
using System.ComponentModel;

namespace Teldevex.Heureka.DomainLayer.HabitatModel
{
	public interface IProgressHandler
	{
		void NotifyProgress(int percent, string message);

		event EventHandler<ProgressChangedEventArgs> OnProgressChanged;
	}
}
