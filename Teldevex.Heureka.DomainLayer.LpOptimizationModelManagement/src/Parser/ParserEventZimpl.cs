/*
 * Handles GOLD parser reduce events for the Zimpl grammar. Reductions of the "indexed numeric
 * value" rule go to the base class's indexed-identifier processing, together with a collector that
 * gathers the index values.
 */
using com.calitha.goldparser;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Teldevex.Heureka.DomainLayer.LpOptimizationModelManagement.Parser
{
    public class ParserEventZimpl : ParserEvent<ParserEventZimpl>
    {
        /// <summary>
        /// Handles Gold.Parser engine events for Zimpl grammar, inherits IParserEvent.
        /// </summary>
        public ParserEventZimpl()
            : base()
        {
            Initialize(Properties.Resources.GoldParserFileName);
        }

        /// <summary>
        /// Every reduction first clears UserObject. A failure stops the parser through Continue and
        /// is rethrown, so base.ReduceEvent runs only for successful steps.
        /// </summary>
        protected override void ReduceEvent(LALRParser parser, ReduceEventArgs args)
        {
            try
            {
                args.Token.UserObject = null;
                if (args.Token.Symbol.Name.Equals("indexed numeric value"))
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
        /// Walks child nonterminals depth first, left to right. It adds each "value" child and
        /// searches each "components" child recursively, flattening nested component lists into one
        /// list in source order.
        /// </summary>
        private static void collectValueTokens(List<NonterminalToken> valueTokens, NonterminalToken componentsToken)
        {
            foreach (var nonTerminalToken in componentsToken.Tokens.OfType<NonterminalToken>())
            {
                if (nonTerminalToken.Symbol.Name.Equals("value"))
                {
                    valueTokens.Add(nonTerminalToken);
                }
                if (nonTerminalToken.Symbol.Name.Equals("components"))
                {
                    collectValueTokens(valueTokens, nonTerminalToken);
                }
            }
        }
    }
}
