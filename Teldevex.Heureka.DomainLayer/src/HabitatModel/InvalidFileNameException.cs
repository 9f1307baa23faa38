/*
 * Exception offering three constructors: none, a message, or a message with an inner exception.
 */
using System;

namespace Teldevex.Heureka.DomainLayer.HabitatModel
{
    public class InvalidFileNameException : Exception
    {
        public InvalidFileNameException() { }
        public InvalidFileNameException(string message) : base(message) { }
        public InvalidFileNameException(string message, Exception exception) : base(message, exception) { }
    }
}
