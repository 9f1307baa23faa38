/*
 * Handles GOLD parser reduce events for the AMPL grammar. A reduced ArrayIndex rule goes to the
 * base class's indexed-identifier processing, together with a collector that picks out the index
 * expressions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using com.calitha.goldparser;

namespace Teldevex.Heureka.DomainLayer.LpOptimizationModelManagement.Parser
{
    public class ParserEventAmpl : ParserEvent<ParserEventAmpl>
    {
        /// <summary>
        /// Handles Gold.Parser engine events for Ampl grammar, inherits IParserEvent.
        /// </summary>
        public ParserEventAmpl()
            : base()
        {
            Initialize(Properties.Resources.GoldParserAmplFilename);
        }

        /// <summary>
        /// UserObject is cleared on every reduction before any processing. On an exception the
        /// parser is stopped through Continue and the exception is rethrown, so base.ReduceEvent
        /// runs only after a successful step.
        /// </summary>
        protected override void ReduceEvent(LALRParser parser, ReduceEventArgs args)
        {
            try
            {
                args.Token.UserObject = null;
                if (args.Token.Symbol.Name.Equals("ArrayIndex"))
                {
                    processIndexedIdentifier(args, collectValueTokens);
                }

            }
            catch (Exception)
            {
                args.Continue = false;
                throw;
            }

            base.ReduceEvent(parser, args);
        }

        /// <summary>
        /// Walks child nonterminals depth first, left to right. It adds each Arithmetic Expression
        /// and recurses into each Valid Indices, so nested index lists yield one flat list in
        /// source order.
        /// </summary>
        private static void collectValueTokens(List<NonterminalToken> valueTokens, NonterminalToken componentsToken)
        {
            foreach (var nonTerminalToken in componentsToken.Tokens.OfType<NonterminalToken>())
            {
                if (nonTerminalToken.Symbol.Name.Equals("Arithmetic Expression"))
                {
                    valueTokens.Add(nonTerminalToken);
                }
                if (nonTerminalToken.Symbol.Name.Equals("Valid Indices"))
                {
                    collectValueTokens(valueTokens, nonTerminalToken);
                }
            }
        }
    }
}
