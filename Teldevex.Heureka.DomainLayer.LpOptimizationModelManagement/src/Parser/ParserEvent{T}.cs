namespace Teldevex.Heureka.DomainLayer.LpOptimizationModelManagement.Parser
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Reflection;

    using com.calitha.goldparser;

    /// <summary>
    /// Parser attempt
    /// </summary>
    /// <typeparam name="T">Object type</typeparam>
    public abstract class ParserEvent<T> : IGoldParser
        where T : ParserEvent<T>, new()
    {
        /// <summary>
        /// LALRParser
        /// </summary>
        protected LALRParser _parser;

        /// <summary>
        /// Static instance for singelton
        /// </summary>
        protected readonly static Lazy<IGoldParser> _instance = new Lazy<IGoldParser>(() => new T());

        /// <summary>
        /// Gets the instance of a AmplParser
        /// </summary>
        public static IGoldParser Instance { get { return _instance.Value; } }

        /// <summary>
        /// Default constructor
        /// </summary>
        protected ParserEvent()
        {
        }

        /// <summary>
        /// Handles the Errors in the YaccParser
        /// </summary>
        /// <see cref="LALRParser.ParseErrorHandler"/>
        public event LALRParser.ParseErrorHandler OnParseError;

        /// <summary>
        /// Handles the Errors in the YaccParser
        /// </summary>
        /// <see cref="LALRParser.TokenErrorHandler"/>
        public event LALRParser.TokenErrorHandler OnTokenError;

        /// <summary>
        /// IndexedIdentifierDetected
        /// </summary>
        public event EventHandler<IndexedIdentifierEventArgs> IndexedIdentifierDetected;

        /// <summary>
        /// IdentifierDetected
        /// </summary>
        public event EventHandler<IdentifierEventArgs> IdentifierDetected;

        /// <summary>
        /// SenseDetected
        /// </summary>
        public event EventHandler<IdentifierEventArgs> SenseDetected;

        /// <summary>
        /// Parse to start parsing
        /// </summary>
        /// <param name="source">Source</param>
        /// <returns><c>true</c> if success otherwise <c>false</c></returns>
        public bool Parse(string source)
        {
            // The parser yields null when parsing fails, so false means a token or parse error
            // occurred; the details reach callers only through OnTokenError and OnParseError.
            return this._parser.Parse(source) != null;
        }

        protected virtual void OnIndexedIdentifierDetected(IndexedIdentifierEventArgs args)
        {
            // The null-conditional invoke makes raising safe when nobody has subscribed; derived
            // classes can override to intercept before subscribers see the event.
            this.IndexedIdentifierDetected?.Invoke(this, args);
        }

        protected virtual void OnIdentifierDetected(IdentifierEventArgs args)
        {
            this.IdentifierDetected?.Invoke(this, args);
        }

        protected virtual void OnSenseDetected(IdentifierEventArgs args)
        {
            this.SenseDetected?.Invoke(this, args);
        }

        protected void Initialize(string resourceName)
        {
            Assembly assemblyInfo = Assembly.GetExecutingAssembly();

            string baseAssemblyName = assemblyInfo.GetName().Name;

            // The resource name must include the assembly name prefix, so a grammar table embedded
            // as "X.cgt" is looked up as "AssemblyName.X.cgt".
            Stream stream = assemblyInfo.GetManifestResourceStream($"{baseAssemblyName}.{resourceName}");

            if (stream == null)
            {
                // A missing grammar resource fails here at construction time rather than later
                // when Parse is called with no parser set.
                throw new ArgumentException("The supplied resource is not found", nameof(resourceName));
            }

            var ams = new byte[stream.Length];
            // The whole grammar table is copied into memory so the stream can be closed before the
            // reader starts; a single Read is trusted to return every byte.
            _ = stream.Read(ams, 0, (int)stream.Length);
            stream.Close();

            CGTReader reader = new CGTReader(new MemoryStream(ams));
            LALRParser parser = reader.CreateNewParser();
            // Reductions must not be trimmed, because ReduceEvent and processIndexedIdentifier
            // read child tokens by fixed index and trimming would remove the nonterminals they
            // expect.
            parser.TrimReductions = false; // Always leave it at the default value of FALSE!!!!
            parser.StoreTokens = LALRParser.StoreTokensMode.NoUserObject;

            // Register our event handlers
            parser.OnReduce += this.ReduceEvent;
            // Handlers must be attached before the parser is stored, so that every Parse call
            // raises the identifier, sense and error events.
            parser.OnTokenRead += this.TokenReadEvent;
            parser.OnAccept += this.AcceptEvent;
            parser.OnTokenError += this.TokenErrorEvent;
            parser.OnParseError += this.ParseErrorEvent;

            this._parser = parser;
        }

        private void TokenReadEvent(LALRParser parser, TokenReadEventArgs args)
        {
            try
            {
                // The user object is cleared on each token, since StoreTokens is set to
                // NoUserObject and nothing is attached to the tree.
                args.Token.UserObject = null;
                // Only terminals whose grammar symbol is named exactly "Identifier" are reported;
                // the comparison is case-sensitive and ordinal.
                if (args.Token.Symbol.Name.Equals("Identifier"))
                {
                    this.OnIdentifierDetected(new IdentifierEventArgs(args.Token.Text, args.Token.Location.Position, args.Token.Text.Length));
                }
            }
            catch (Exception)
            {
                // Stopping the parser before rethrowing keeps it from continuing on a token whose
                // handler has already failed.
                args.Continue = false;
                throw;
            }
        }

        /// <summary>
        /// Handles the YaccParser ReduceEvent
        /// </summary>
        /// <param name="parser">The parser</param>
        /// <param name="args">The event args</param>
        protected virtual void ReduceEvent(LALRParser parser, ReduceEventArgs args)
        {
            try
            {
                args.Token.UserObject = null;
                if (args.Token.Symbol.Name.Equals("sense"))
                {
                    // A "sense" reduction is expected to have a terminal as its first child; the
                    // cast throws when the grammar gives a nonterminal there, and that stops the
                    // parse.
                    Token tk = args.Token.Tokens[0];
                    TerminalToken ct = ((TerminalToken)tk);

                    this.OnSenseDetected(new IdentifierEventArgs(ct.ToString(), ct.Location.Position, ct.ToString().Length));
                }
            }
            catch (Exception)
            {
                args.Continue = false;
                throw;
            }
        }

        #region Search IndexedIdentifier

        /// <summary>
        /// Process and search for an indexed identifier
        /// </summary>
        /// <param name="args">The parse event args</param>
        /// <param name="collectValueTokensMethod">A method to select the value tokens</param>
        protected void processIndexedIdentifier(ReduceEventArgs args, Action<List<NonterminalToken>, NonterminalToken> collectValueTokensMethod)
        {
            // Child layout is assumed to be identifier, opening bracket, index list, closing
            // bracket at positions 0 to 3, and the casts rely on that shape.
            Token tk = args.Token.Tokens[0];
            TerminalToken tt = ((TerminalToken)tk);

            // Closing ] token
            TerminalToken closingToken = ((TerminalToken)args.Token.Tokens[3]);

            string identifierString = tt.ToString();
            NonterminalToken valueTokenList = ((NonterminalToken)args.Token.Tokens[2]);

            List<NonterminalToken> valueIdentifierList = new List<NonterminalToken>();
            collectValueTokensMethod(valueIdentifierList, valueTokenList);

            List<string> indices = new List<string>();
            foreach (NonterminalToken valueNode in valueIdentifierList)
            {
                // Now the value must be searched to the beginning
                // This is the case when someone uses a special record like:
                // :(t,f).s0.0.1.2.3.4.5

                Token actToken = valueNode.Tokens[0];
                // Each index value is followed down through first children until a terminal is
                // reached, so nested records still yield one leading string.
                while (actToken is NonterminalToken)
                {
                    actToken = ((NonterminalToken)actToken).Tokens[0];
                }

                indices.Add(actToken.ToString());
            }

            // Length covers everything from the identifier through the closing bracket; an
            // identifier at 10 with "]" at 17 gives length 8.
            this.OnIndexedIdentifierDetected(new IndexedIdentifierEventArgs(identifierString, tt.Location.Position, closingToken.Location.Position - tt.Location.Position + 1, indices));
        }

        #endregion // Search IndexedIdentifier

        /// <summary>
        /// Handles the YaccParser AcceptEvent
        /// </summary>
        /// <param name="parser">The parser</param>
        /// <param name="args">The event args</param>
        private void AcceptEvent(LALRParser parser, AcceptEventArgs args)
        {
        }

        /// <summary>
        /// Handles the YaccParser TokenErrorEvent
        /// </summary>
        /// <param name="parser">The parser</param>
        /// <param name="args">The event args</param>
        private void TokenErrorEvent(LALRParser parser, TokenErrorEventArgs args)
        {
            this.OnTokenError?.Invoke(parser, args);
        }

        /// <summary>
        /// Handles the YaccParser ParseError
        /// </summary>
        /// <param name="parser">The parser</param>
        /// <param name="args">The event args</param>
        private void ParseErrorEvent(LALRParser parser, ParseErrorEventArgs args)
        {
            this.OnParseError?.Invoke(parser, args);
        }
    }
}
