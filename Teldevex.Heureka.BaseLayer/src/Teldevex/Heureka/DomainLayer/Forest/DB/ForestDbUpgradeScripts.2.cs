/*
 * Holds one static field, shared by every part of this partial class.
 */
using System.Collections.Generic;

namespace Teldevex.Heureka.DomainLayer.Forest.DB
{
    public static partial class ForestDbUpgradeScripts
    {
	    #region Fields
	    /// <summary>
	    /// Null until assigned; SortedList keeps its entries ordered by their string keys.
	    /// </summary>
	    private static SortedList<string, string> _dbUpgradeCmd = null;
	    #endregion
    }
}
