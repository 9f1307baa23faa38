/*
 * Provides an event argument holding an exception that cannot be replaced after construction; it
 * is null when the parameterless constructor is used.
 */
using System;

namespace Teldevex.Heureka.BaseLayer.ComponentModel
{
	/// <summary>
	/// Event args class used for all exceptions.
	/// </summary>
	public class ExceptionEventArgs : EventArgs
	{
		private Exception _exception;

		/// <summary>
		/// Get the exception.
		/// </summary>
		public Exception Exception
		{
			get { return _exception; }
		}

		/// <summary>
		/// Constructor for the case of a generic exception.
		/// </summary>
		public ExceptionEventArgs()
		{
			// Handlers must allow for a null Exception when this constructor is used.
			_exception = null;
		}

		/// <summary>
		/// Constructor for specified exception.
		/// </summary>
		public ExceptionEventArgs(Exception exception)
		{
			_exception = exception;
		}
	}
}
