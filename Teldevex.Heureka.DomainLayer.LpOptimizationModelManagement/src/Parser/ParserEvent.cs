/*
 * Loads a compiled grammar table from an embedded resource into one shared instance, builds an
 * LALR parser from it and raises events while a source string is parsed. Each Identifier terminal
 * read raises IdentifierDetected, and each reduction of "indexed numeric value" raises
 * IndexedIdentifierDetected with the index strings gathered from its nested components. Each
 * reduction of "sense" raises SenseDetected. Token and parse errors are passed on to subscribers,
 * and every subscriber shares the single Instance. A handler that throws stops the parse, and its
 * exception escapes from Parse.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using com.calitha.goldparser;
using Teldevex.Heureka.DomainLayer.LpOptimizationModelManagement.Properties;

namespace Teldevex.Heureka.DomainLayer.LpOptimizationModelManagement.Parser
{
    public class ParserEvent : IGoldParser
    {
        /// <summary>
        /// Built once in the constructor, with all of this class's handlers attached in Initialize.
        /// </summary>
        private readonly LALRParser _parser;
        /// <summary>
        /// Built during type initialization, so a missing resource surfaces as a
        /// TypeInitializationException wrapping the ArgumentException on first use of the class.
        /// </summary>
        private static readonly ParserEvent _instance = createParser();

        private ParserEvent(string resourceName)
        {
            Assembly executingAssembly = Assembly.GetExecutingAssembly();
            // The prefix is the assembly's simple name, so a resource name R is looked up as
            // "<assembly name>.R".
            string namespaceName = executingAssembly.GetName().Name;
            Stream fileStream = executingAssembly.GetManifestResourceStream(namespaceName + "." + resourceName);
            if (fileStream == null)
            {
                throw new ArgumentException("The supplied resource is not found", "resourceName");
            }

            // The resource is copied into a byte array and its stream is closed before the grammar
            // reader sees it, so the reader works only on the in-memory copy.
            var byteArray = new byte[fileStream.Length];
            fileStream.Read(byteArray, 0, (int) fileStream.Length);
            fileStream.Close();

            var memoryStream = new MemoryStream(byteArray);
            _parser = Initialize(memoryStream);
        }

        /// <summary>
        /// Every caller gets the same parser, so event subscriptions made by one caller also fire
        /// for parses started by others.
        /// </summary>
        public static ParserEvent Instance
        {
            get { return _instance; }
        }

        /// <summary>
        /// Raised from ParseErrorEvent with the LALRParser as sender, not this object.
        /// </summary>
        public event LALRParser.ParseErrorHandler OnParseError;

        public event LALRParser.TokenErrorHandler OnTokenError;

        /// <summary>
        ///   Identifier with index
        /// </summary>
        public event EventHandler<IndexedIdentifierEventArgs> IndexedIdentifierDetected;

        /// <summary>
        ///   Identifier
        /// </summary>
        public event EventHandler<IdentifierEventArgs> IdentifierDetected;

        /// <summary>
        ///   Sense (&gt;|&lt;|=)
        /// </summary>
        public event EventHandler<IdentifierEventArgs> SenseDetected;

        /// <summary>
        /// All detection events fire synchronously inside this call, and it returns true only when
        /// the parser's result is not null.
        /// </summary>
        public bool Parse(string source)
        {
            return _parser.Parse(source) != null;
        }

        /// <summary>
        /// The delegate is copied to a local first, so a handler removed between the null check and
        /// the call cannot cause a null invocation.
        /// </summary>
        protected virtual void OnIndexedIdentifierDetected(IndexedIdentifierEventArgs args)
        {
            EventHandler<IndexedIdentifierEventArgs> handler = IndexedIdentifierDetected;
            if (handler != null)
            {
                handler(this, args);
            }
        }

        protected virtual void OnIdentifierDetected(IdentifierEventArgs args)
        {
            EventHandler<IdentifierEventArgs> handler = IdentifierDetected;
            if (handler != null)
            {
                handler(this, args);
            }
        }

        protected virtual void OnSenseDetected(IdentifierEventArgs args)
        {
            EventHandler<IdentifierEventArgs> handler = SenseDetected;
            if (handler != null)
            {
                handler(this, args);
            }
        }

        private static ParserEvent createParser()
        {
            return new ParserEvent(Resources.GoldParserFileName);
        }

        /// <summary>
        /// Walks only nonterminal children in order: each "value" child is added, and each
        /// "components" child is searched recursively, so values come out in the order they appear
        /// in the tree.
        /// </summary>
        private static void collectValueTokens(List<NonterminalToken> valueTokens, NonterminalToken componentsToken)
        {
            foreach (NonterminalToken token in componentsToken.Tokens.OfType<NonterminalToken>())
            {
                if (token.Symbol.Name.Equals("value"))
                {
                    valueTokens.Add(token);
                }

                if (token.Symbol.Name.Equals("components"))
                {
                    collectValueTokens(valueTokens, token);
                }
            }
        }

        /// <summary>
        /// With TrimReductions off, each reduction keeps its own nonterminal token, which the
        /// symbol-name checks in ReduceEvent and collectValueTokens depend on. This store mode
        /// works together with the UserObject cleared in both handlers to keep the child tokens
        /// that ReduceEvent reads.
        /// </summary>
        private LALRParser Initialize(Stream stream)
        {
            var cgtReader = new CGTReader(stream);
            LALRParser parser = cgtReader.CreateNewParser();
            parser.TrimReductions = false;
            parser.StoreTokens = LALRParser.StoreTokensMode.NoUserObject;
            parser.OnReduce += ReduceEvent;
            parser.OnTokenRead += TokenReadEvent;
            parser.OnAccept += AcceptEvent;
            parser.OnTokenError += TokenErrorEvent;
            parser.OnParseError += ParseErrorEvent;
            return parser;
        }

        /// <summary>
        /// For each Identifier terminal, reports its text, its start position and a length equal to
        /// its text length.
        /// </summary>
        private void TokenReadEvent(LALRParser parser, TokenReadEventArgs args)
        {
            try
            {
                args.Token.UserObject = null;

                if (args.Token.Symbol.Name.Equals("Identifier"))
                {
                    OnIdentifierDetected(new IdentifierEventArgs(
                                             args.Token.Text, args.Token.Location.Position,
                                             args.Token.Text.Length));
                }
            }
            catch (Exception)
            {
                // Stops the parser before rethrowing, so no later tokens are processed after a
                // handler fails.
                args.Continue = false;
                throw;
            }
        }

        private void ReduceEvent(LALRParser parser, ReduceEventArgs args)
        {
            try
            {
                args.Token.UserObject = null;

                if (args.Token.Symbol.Name.Equals("indexed numeric value"))
                {
                    // Relies on the rule's layout, with the identifier at child 0, the components
                    // at child 2 and the closing bracket at child 3.
                    var identifierToken = (TerminalToken) args.Token.Tokens[0];
                    var closeSquareBracketToken = (TerminalToken) args.Token.Tokens[3];
                    string identifierString = identifierToken.ToString();
                    var componentsToken = (NonterminalToken) args.Token.Tokens[2];

                    var valueTokens = new List<NonterminalToken>();
                    collectValueTokens(valueTokens, componentsToken);

                    var indices = new List<string>();
                    foreach (NonterminalToken valueToken in valueTokens)
                    {
                        // Follows first children down until a terminal is reached, and that
                        // terminal's text becomes the index string.
                        object valueObject = valueToken.Tokens[0];
                        while (valueObject is NonterminalToken)
                        {
                            valueObject = ((NonterminalToken) valueObject).Tokens[0];
                        }

                        indices.Add(valueObject.ToString());
                    }

                    // The length spans from the identifier through the closing bracket. For
                    // example, an identifier at position 10 and a bracket at 17 give 17 - 10 + 1 =
                    // 8.
                    OnIndexedIdentifierDetected(
                        new IndexedIdentifierEventArgs(
                            identifierString,
                            identifierToken.Location.Position,
                            closeSquareBracketToken.Location.Position - identifierToken.Location.Position + 1,
                            indices));
                }
                else if (args.Token.Symbol.Name.Equals("sense"))
                {
                    // The sense operator is the rule's first child, and its text length is
                    // reported as the span length.
                    var token = (TerminalToken) args.Token.Tokens[0];
                    OnSenseDetected(new IdentifierEventArgs(token.ToString(), token.Location.Position, token.ToString().Length));
                }
            }
            catch (Exception)
            {
                args.Continue = false;
                throw;
            }
        }

        private void AcceptEvent(LALRParser parser, AcceptEventArgs args)
        {
        }

        /// <summary>
        /// Passes the LALRParser through as sender and does nothing when nobody is subscribed.
        /// </summary>
        private void TokenErrorEvent(LALRParser parser, TokenErrorEventArgs args)
        {
            LALRParser.TokenErrorHandler handler = OnTokenError;
            if (handler != null)
            {
                handler(parser, args);
            }
        }

        private void ParseErrorEvent(LALRParser parser, ParseErrorEventArgs args)
        {
            LALRParser.ParseErrorHandler handler = OnParseError;
            if (handler != null)
            {
                handler(parser, args);
            }
        }
    }
}
