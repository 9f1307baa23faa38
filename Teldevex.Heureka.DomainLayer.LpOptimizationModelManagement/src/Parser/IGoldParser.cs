/*
 * Contract for a parser generated from a GOLD grammar: Parse takes source text and returns a bool,
 * while identifiers, indexed identifiers, senses and parse or token errors are reported through
 * events.
 */
using System;

namespace Teldevex.Heureka.DomainLayer.LpOptimizationModelManagement.Parser
{
    /// <summary>
    /// Common interface to any parser build from Gold Parser
    /// </summary>
    public interface IGoldParser
    {
        bool Parse(string source);

        event EventHandler<IndexedIdentifierEventArgs> IndexedIdentifierDetected;

        event EventHandler<IdentifierEventArgs> IdentifierDetected;
        event EventHandler<IdentifierEventArgs> SenseDetected;

        event com.calitha.goldparser.LALRParser.ParseErrorHandler OnParseError;

        event com.calitha.goldparser.LALRParser.TokenErrorHandler OnTokenError;
    }
}
