/*
 * Exposes a string-keyed sorted list of upgrade scripts, calling initDbCommands on every read
 * before returning it.
 */
using System.Collections.Generic;






namespace Teldevex.Heureka.DomainLayer.Forest.DB
{
    public static partial class ForestDbUpgradeScripts
    {

        
        private static bool  _dbCommandsInitialized;

        private static SortedList<string, string> _dbUpgradeCmd;

        public static SortedList<string, string> UpgradeScripts
        {
            get
            {
                // This runs on every property access, so its setup must tolerate being called
                // repeatedly.
                initDbCommands();
                return _dbUpgradeCmd;
            }
        }

        

        
    }
}
