/*
 * Service contract for listing inventories and getting or setting the selected one, with events
 * for changes to the list or the selection.
 */
using Teldevex.Heureka.BaseLayer.Services;
using System;
using System.Collections.Generic;

namespace Teldevex.Heureka.DomainLayer.Inventory
{
	/// <summary>
	/// Service interface for inventory handling.
	/// </summary>
	public interface IInventoryService : IService
	{
		IList<Inventory> ListInventories();
		
		Inventory SelectedInventory { get; set;}
		
		event EventHandler InventoriesChanged;
		
		event EventHandler SelectedInventoryChanged;
	}
}
