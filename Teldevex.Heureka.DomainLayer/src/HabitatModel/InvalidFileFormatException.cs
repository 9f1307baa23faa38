/*
 * Exception offering three constructors: none, a message, or a message with an inner exception.
 */
using System;

namespace Teldevex.Heureka.DomainLayer.HabitatModel
{
    public class InvalidFileFormatException : Exception
    {
        public InvalidFileFormatException() { }
        public InvalidFileFormatException(string message) : base(message) { }
        public InvalidFileFormatException(string message, Exception exception) : base(message, exception) { }
    }
}
