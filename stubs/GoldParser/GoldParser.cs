// Calitha GOLD parser engine (com.calitha.goldparser), a plain stand-in: the compiled grammar
// tables (.cgt) that the engine loads are not in the project and cannot be built here, so the
// formula parsers stop in their own path, "The supplied resource is not found" (ParserEvent.Initialize throws
// ArgumentException when the grammar resource is missing). Should a table be given, the reader
// refuses with the same exception. Only the members the callers use.
using System.IO;

namespace com.calitha.goldparser
{
    public class CGTReader
    {
        public CGTReader(Stream stream)
            => throw new ArgumentException("Compiled GOLD grammar tables cannot be read: the parser engine is not available.", nameof(stream));

        public LALRParser CreateNewParser() => throw new InvalidOperationException("No grammar table is loaded.");
    }

    public class LALRParser
    {
        public enum StoreTokensMode { Always, NoUserObject, Never }

        public delegate void ReduceHandler(LALRParser parser, ReduceEventArgs args);
        public delegate void TokenReadHandler(LALRParser parser, TokenReadEventArgs args);
        public delegate void AcceptHandler(LALRParser parser, AcceptEventArgs args);
        public delegate void TokenErrorHandler(LALRParser parser, TokenErrorEventArgs args);
        public delegate void ParseErrorHandler(LALRParser parser, ParseErrorEventArgs args);

        LALRParser() { }

        public bool TrimReductions { get; set; }
        public StoreTokensMode StoreTokens { get; set; }

        public event ReduceHandler OnReduce { add { } remove { } }
        public event TokenReadHandler OnTokenRead { add { } remove { } }
        public event AcceptHandler OnAccept { add { } remove { } }
        public event TokenErrorHandler OnTokenError { add { } remove { } }
        public event ParseErrorHandler OnParseError { add { } remove { } }

        public NonterminalToken Parse(string input) => throw new InvalidOperationException("No grammar table is loaded.");
    }

    public class Symbol
    {
        public string Name { get; }
    }

    public class Location
    {
        public int Position { get; }
    }

    public abstract class Token
    {
        public object UserObject { get; set; }
        public Symbol Symbol { get; }
    }

    public class TerminalToken : Token
    {
        public string Text { get; }
        public Location Location { get; }

        public override string ToString() => Text;
    }

    public class NonterminalToken : Token
    {
        public Token[] Tokens { get; }
    }

    public class ReduceEventArgs : EventArgs
    {
        public NonterminalToken Token { get; }
        public bool Continue { get; set; }
    }

    public class TokenReadEventArgs : EventArgs
    {
        public TerminalToken Token { get; }
        public bool Continue { get; set; }
    }

    public class AcceptEventArgs : EventArgs
    {
    }

    public class TokenErrorEventArgs : EventArgs
    {
        public TerminalToken Token { get; }
    }

    public class ParseErrorEventArgs : EventArgs
    {
        public TerminalToken UnexpectedToken { get; }
    }
}
