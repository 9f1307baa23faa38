/*
 * Carries the item of a list that changed and how it changed (added, deleted, changed), for the
 * events a domain object raises for one of the items it holds.
 */
using System;
using System.ComponentModel;

namespace Teldevex.Heureka.BaseLayer.ComponentModel
{
	public class ItemChangedEventArgs<T> : EventArgs
	{
		public T Item { get; private set; }

		public ListChangedType ChangeType { get; private set; }

		public ItemChangedEventArgs(T item, ListChangedType changeType)
		{
			Item = item;
			ChangeType = changeType;
		}
	}
}
