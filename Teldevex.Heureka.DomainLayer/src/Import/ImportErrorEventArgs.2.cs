using System;

namespace Teldevex.Heureka.DomainLayer.Import
{
	using System;

	/// <summary>
	/// Event arguements which are sent with an import error event
	/// </summary>
	public class ImportErrorEventArgs : System.EventArgs
	{
		/// <summary>
		/// Cancel indicates if the current import process should be stopped/canceled or not.
		/// </summary>
		public bool Cancel { get; set; }

		/// <summary>
		/// Message indicates what caused the error event to be triggered
		/// </summary>
		public string Message { get; private set; }

		/// <summary>
		/// Initializes a new instance of the <see cref="ImportErrorEventArgs"/> class.
		/// </summary>
		/// <param name="message">The message.</param>
		public ImportErrorEventArgs(string message)
			: base()
		{
			// Defaults to continuing the import; a handler sets Cancel to true to stop it.
			Cancel = false;
			Message = message;
		}
	}
}
