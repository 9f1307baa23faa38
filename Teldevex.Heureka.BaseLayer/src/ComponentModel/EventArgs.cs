/*
 * Provides a generic event argument carrying one value of type T, which handlers can read and also
 * replace through the setter.
 */
using System;

namespace Teldevex.Heureka.BaseLayer.ComponentModel
{
	/// <summary>
	/// Generic class for easy creation of event classes.
	/// </summary>
	/// <example>The following example presents a very simple implementation of a
	/// event class.
	/// <code>
	/// public class Event1 : EventArgs&lt;int&gt;
	/// {
	///		public Event1(int intValue) : base(intValue) {}
	/// }
	/// </code>
	/// </example>
	/// <typeparam name="T">The argument type.</typeparam>
	public class EventArgs<T> : EventArgs
	{
		/// <summary>
		/// Set by the constructor; the public setter lets a handler pass a changed value back to
		/// the code that raised the event.
		/// </summary>
		private T argument;

		/// <summary>
		/// Get or set the argument of the event.
		/// </summary>
		public T Argument
		{
			get { return argument; }
			set { argument = value; }
		}
		
		/// <summary>
		/// Constructor of the event argument class.
		/// </summary>
		/// <param name="arg">Argument to be passed to the event handler.</param>
		public EventArgs(T arg)
		{
			argument = arg;
		}
	}
}
