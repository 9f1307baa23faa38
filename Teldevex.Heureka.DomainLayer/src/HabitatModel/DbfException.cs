/*
 * Exception that carries a caller-supplied message and nothing else.
 */
using System;

namespace Teldevex.Heureka.DomainLayer.HabitatModel
{
    public class DbfException : Exception
    {
        public DbfException(string message) : base(message){}
    }
}
