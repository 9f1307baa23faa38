/*
 * Carries the pane that an OutputWindow event refers to. It is fixed at construction and read-only
 * afterwards.
 */
namespace Teldevex.Heureka.BaseLayer.EnvironmentHandling
{
	using System;

	public class OutputWindowEventArgs : EventArgs
	{
		private OutputWindowPane _outputWindowPane;

		public OutputWindowPane OutputWindowPane
		{
			get { return _outputWindowPane; }
		}

		public OutputWindowEventArgs(OutputWindowPane outputWindowPane)
		{
			_outputWindowPane = outputWindowPane;
		}
	}
}
