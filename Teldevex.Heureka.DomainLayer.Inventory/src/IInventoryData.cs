using System;
using System.Collections.Generic;
using System.Data;

namespace Teldevex.Heureka.DomainLayer.Inventory
{
	/// <summary>
	/// A node of inventory data that can be shown as a table and nested in a tree through Children.
	/// </summary>
	public interface IInventoryData
	{
		DataView GetData();

		String Name { get; }

		IList<IInventoryData> Children { get; }

		/// <summary>
		/// Check if the data state is valid
		/// </summary>
		DataState State { get; }

		/// <summary>
		/// If the data is in error state this property will display associated error message
		/// </summary>
		String ErrorMessage { get; }

		/// <summary>
		/// True when the item carries plot-level data.
		/// </summary>
		bool HasPlotData { get; }
	}
}
