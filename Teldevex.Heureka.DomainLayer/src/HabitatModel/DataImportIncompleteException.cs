/*
 * Exception with no message or extra data.
 */
using System;

namespace Teldevex.Heureka.DomainLayer.HabitatModel
{
    public class DataImportIncompleteException : Exception
    {
        public DataImportIncompleteException() { }
    }
}
