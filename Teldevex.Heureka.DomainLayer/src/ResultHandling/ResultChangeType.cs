/*
 * Kinds of result change (added, changed, deleted), plus a handler delegate that takes plain
 * EventArgs.
 */
using System;
namespace Teldevex.Heureka.DomainLayer.ResultHandling
{
	public enum ResultChangeType
	{
		ResultAdded = 0,
		ResultChanged = 1,
		ResultDeleted = 2
	}

	public delegate void ResultChangedEventHandler(object sender, EventArgs e);
}
