/*
 * Carries a list of missing table names, copied at construction so the caller's list can change
 * afterwards. MissingTables returns that copy itself, and a null argument makes the foreach throw.
 */
using System;
using System.Collections.Generic;

namespace Teldevex.Heureka.DomainLayer.HabitatModel
{
    public class ResultDbTablesMissingException : Exception
    {
        private List<string> _missingTables = new List<string>();        

        public ResultDbTablesMissingException() { }
        public ResultDbTablesMissingException(List<string> missingTables)
        {
            foreach (string table in missingTables)
            {
                _missingTables.Add(table);
            }
        }

        public List<string> MissingTables
        {
            get { return _missingTables; }
        }
    }
}
