/*
 * Carries a selected object and, optionally, the property of it to show. A handler that finds
 * the property sets PropertyFound, which the raiser reads back.
 */
using System;
using System.ComponentModel;

namespace Teldevex.Heureka.BaseLayer.ComponentModel
{
	public class ObjectEventArgs : EventArgs
	{
		public object Object { get; private set; }

		/// <summary>
		/// The property to select; null when the object as a whole is selected.
		/// </summary>
		public PropertyDescriptor PropertyDescriptor { get; private set; }

		public bool PropertyFound { get; set; }

		public ObjectEventArgs(object obj, PropertyDescriptor propertyDescriptor = null)
		{
			Object = obj;
			PropertyDescriptor = propertyDescriptor;
		}
	}
}
