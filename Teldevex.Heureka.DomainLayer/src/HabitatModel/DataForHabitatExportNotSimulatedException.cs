/*
 * Carries the names of items missing for an export. The constructor copies them into its own list,
 * so later changes to the caller's list do not show here, while MissingItems hands that list out
 * directly.
 */
using System;
using System.Collections.Generic;

namespace Teldevex.Heureka.DomainLayer.HabitatModel
{
    public class DataForHabitatExportNotSimulatedException : Exception
    {
        private List<string> _missingItems = new List<string>();

        public DataForHabitatExportNotSimulatedException() { }
        public DataForHabitatExportNotSimulatedException(List<string> missingItems)
        {
            foreach(var item in missingItems)
            {
                _missingItems.Add(item);
            }
        }

        public List<string> MissingItems
        {
            get { return _missingItems; }
        }
    }
}
