/*
 * Turns a parsed arithmetic syntax tree into an expression string in which each result variable is
 * a numbered placeholder. Build checks the tree and then hands one StringBuilder and one list to
 * makeExpression, which recurses over the tree. makeArithmeticExpression wraps each binary
 * operation in parentheses. Each qualified name appends "{n}" and adds its ResultProperty to the
 * list, so the list order matches the placeholder numbers.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Teldevex.Heureka.BaseLayer.Script;
using static Teldevex.Heureka.BaseLayer.Script.Parser;
using Teldevex.Heureka.DomainLayer.Forest;

namespace Teldevex.Heureka.DomainLayer
{
    public class SQLExpressionBuilder
    {
        #region Constants
        /// <summary>
        /// Only the four arithmetic operations are mapped, and makeExpression indexes this table
        /// only in those four cases; the spaces are part of the emitted text.
        /// </summary>
        private static Dictionary<Operation, string> _operatorLookup = new Dictionary<Operation, string>()
            {
                { Operation.Addition, " + " },
                { Operation.Subtraction, " - " },
                { Operation.Multiplication, " * " },
                { Operation.Division, " / " },
            };
        #endregion

        #region Public methods
        #region Build
        /// <summary>
        /// Builds a C# expression for calculation.
        /// </summary>
        /// <param name="syntaxTree">SyntaxTree</param>
        /// <param name="variables">Cache with variables that are known at the moment of computation.
        /// All variables in the C# expression argument are either found in the cache, or their syntax
        /// trees are yet to be gotten.</param>
        /// <param name="resultProperties">List with IResultProperties</param>
        /// <returns>A C# expression for calculation.</returns>
        public static string Build(SyntaxTree syntaxTree, ResultCollection variables, out IList<ResultProperty> resultProperties)
        {
			StringBuilder expressionBuilder = new StringBuilder();
            List<ResultProperty> list = new List<ResultProperty>();
            resultProperties = list;
            // A null tree throws a ScriptException at position 0,0 instead of producing an empty
            // expression.
            if (syntaxTree == null)
            {
                throw new ScriptException("The expression is empty.", 0, 0);
            }
            // For a + 2 * b this yields "({0} + (2 * {1}))", with a's property at list index 0 and
            // b's at index 1.
            makeExpression(syntaxTree, expressionBuilder, variables, list);
            return expressionBuilder.ToString();
        }
        #endregion
        #endregion

        #region Private methods
        private static void makeExpression(SyntaxTree tree, StringBuilder expressionBuilder, ResultCollection variables, List<ResultProperty> resultProperties)
        {
            switch (tree.Operation)
            {
                case Operation.Addition:
                case Operation.Subtraction:
                case Operation.Multiplication:
                case Operation.Division:
                    makeArithmeticExpression(tree, expressionBuilder, resultProperties, _operatorLookup[tree.Operation], variables);
                    break;

                case Operation.Number:
                    double number = double.Parse((string)tree.Value);
                    // The number is written back in invariant format, so 2.5 comes out as "2.5"
                    // whatever the current culture is.
                    expressionBuilder.Append(number.ToString(System.Globalization.NumberFormatInfo.InvariantInfo));
                    break;

                case Operation.QualifiedName:
                    // The placeholder index is the list count before the Add, so every occurrence
                    // of a name, even a repeated one, gets its own index and its own list entry.
                    expressionBuilder.Append("{");
					expressionBuilder.Append(resultProperties.Count);
					expressionBuilder.Append("}");
                    ResultProperty p;
                    if (variables.TryGetValue((List<string>)tree.Value, out p))
                    {
                        resultProperties.Add(p);
                    }
                    else
                    {
                        // An unknown name throws, leaving its placeholder already appended to the
                        // builder.
                        throw new ScriptException("The name \"" + Utilities.QualifiedNameFromComponents(((List<string>)tree.Value).ToArray()) + "\" does not correspond to any result variable.", tree);
                    }
                        break;
                default:
                    // Any other operation, such as a function call, is rejected here.
                    throw new ScriptException("Unsupported operation \"" + tree.Operation.ToString() + "\" in expression.", tree);
            }
        }
        /// <summary>
        /// Reads exactly two arguments; the parentheses keep the tree's grouping whatever the
        /// operator precedence.
        /// </summary>
        private static void makeArithmeticExpression(SyntaxTree tree, StringBuilder expressionBuilder, List<ResultProperty> resultProperties, string operation, ResultCollection variables)
        {
            expressionBuilder.Append('(');
            makeExpression(tree.Arguments[0], expressionBuilder, variables, resultProperties);
			expressionBuilder.Append(operation);
            makeExpression(tree.Arguments[1], expressionBuilder, variables, resultProperties);
			expressionBuilder.Append(')');
        }
        #endregion
    }
}
