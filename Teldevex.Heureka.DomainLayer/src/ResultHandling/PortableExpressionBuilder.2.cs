/*
 * Turns an arithmetic syntax tree into a format string by walking it depth-first, left operand
 * before right. Each number or result name becomes a placeholder {0}, {1} and so on in visiting
 * order, and its value is appended to the placeholder list at the same position: a parsed double
 * for a number and the matching ResultProperty for a name. For example, "a + 2" gives "{0} + {1}"
 * with the list holding a's result property and 2.0. Addition, subtraction, multiplication and
 * division nodes write their operator between the operands, and parentheses are added from the
 * operators' binding powers. Any other node type, an unknown name or a badly formatted number
 * raises a ScriptException.
 */
using Teldevex.Heureka.BaseLayer.Script;
using Teldevex.Heureka.BaseLayer.Script.Parser;
using Teldevex.Heureka.DomainLayer.Forest;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace Teldevex.Heureka.DomainLayer.ResultHandling
{
    /// <summary>
    /// Builder class that builds an expression string where all result variables have
    /// been replaced by placeholders and a list of the placeholder variables.
    /// </summary>
    public class PortableExpressionBuilder
    {
        /// <summary>
        /// The spaces around each operator are part of the output text.
        /// </summary>
        private static Dictionary<Operation, string> _operatorLookup = new Dictionary<Operation, string>
            {
                { Operation.Addition, " + " },
                { Operation.Subtraction, " - " },
                { Operation.Multiplication, " * " },
                { Operation.Division, " / " }
            };

        /// <summary>
        /// Numbers are parsed with formatInfo, which falls back to the current culture, so "2.5"
        /// only parses where the period is the decimal separator.
        /// </summary>
        public static string Build(SyntaxTree tree, ResultCollection variables, out IList<object> placeholders,
            NumberFormatInfo formatInfo = null)
        {
            if (tree == null)
            {
                throw new ScriptException("The expression is empty.", 0, 0);
            }

            if (formatInfo == null)
            {
                formatInfo = NumberFormatInfo.CurrentInfo;
            }

            var ph = new List<object>();
            placeholders = ph;
            var state = new BuilderState();
            if (formatInfo == null)
            {
                state.FormatInfo = NumberFormatInfo.CurrentInfo;
            }
            else
            {
                state.FormatInfo = formatInfo;
            }

            makeExpression(tree, variables, ph, state);
            return state.ExpressionBuilder.ToString();
        }

        private class BuilderState
        {
            public StringBuilder ExpressionBuilder = new StringBuilder();
            public NumberFormatInfo FormatInfo;
            /// <summary>
            /// Always equals the placeholder list's count, because each index written is followed
            /// by exactly one Add.
            /// </summary>
            public int NextFormatIndex;
        }

        private static void makeExpression(SyntaxTree tree, ResultCollection variables,
            List<object> placeholders, BuilderState state)
        {
            switch (tree.Operation)
            {
                case Operation.Addition:
                case Operation.Subtraction:
                case Operation.Multiplication:
                case Operation.Division:
                    makeArithmeticExpression(tree, variables, _operatorLookup[tree.Operation], placeholders, state);
                    break;

                case Operation.Number:
                    double val;
                    try
                    {
                        // The tree holds a number as unparsed text, so the culture of the parse
                        // decides what is accepted.
                        val = double.Parse((string)tree.Value, state.FormatInfo);
                    }
                    catch (System.FormatException)
                    {
                        throw new ScriptException("The presumed number \"" + ((string)tree.Value) +
                            "\" is not in a valid number format.", tree);
                    }

                    state.ExpressionBuilder.Append("{");
                    state.ExpressionBuilder.Append(state.NextFormatIndex);
                    state.NextFormatIndex++;
                    state.ExpressionBuilder.Append("}");
                    placeholders.Add(val);
                    break;

                case Operation.Name:
                    state.ExpressionBuilder.Append("{");
                    state.ExpressionBuilder.Append(state.NextFormatIndex);
                    state.NextFormatIndex++;
                    state.ExpressionBuilder.Append("}");

                    ResultProperty res;
                    // A name node holds its qualified name as a list of components used as the
                    // lookup key.
                    if (variables.TryGetValue((List<string>)tree.Value, out res))
                    {
                        placeholders.Add(res);
                    }
                    else
                    {
                        throw new ScriptException("The name \"" +
                            Utilities.QualifiedNameFromComponents(((List<string>)tree.Value).ToArray()) +
                            "\" does not correspond to any result variable.", tree);
                    }

                    break;

                default:
                    throw new ScriptException("Unsupported operation \"" + tree.Operation.ToString() +
                        "\" in expression.", tree);
            }
        }

        /// <summary>
        /// Parentheses go around the left operand only when the parent's left binding power is
        /// greater than the operand's own binding power.
        /// </summary>
        private static void makeArithmeticExpression(SyntaxTree tree, ResultCollection variables, string operation,
            List<object> placeholders, BuilderState state)
        {
            var treeBinding = OperatorBinding[tree.Operation];
            var leftBinding = OperatorBinding[tree.Arguments[0].Operation];
            var rightBinding = OperatorBinding[tree.Arguments[1].Operation];

            bool leftParen = treeBinding.LeftBindingPower > leftBinding.BindingPower;
            // The right side is compared with the same left power, and the right side of a
            // subtraction or division also at equal binding, so a / (b / c) keeps its brackets.
            bool rightParen = treeBinding.LeftBindingPower > rightBinding.BindingPower
                || ((tree.Operation == Operation.Subtraction || tree.Operation == Operation.Division)
                    && treeBinding.LeftBindingPower >= rightBinding.BindingPower);

            if (leftParen)
            {
                state.ExpressionBuilder.Append('(');
            }

            makeExpression(tree.Arguments[0], variables, placeholders, state);

            if (leftParen)
            {
                state.ExpressionBuilder.Append(')');
            }

            state.ExpressionBuilder.Append(operation);

            if (rightParen)
            {
                state.ExpressionBuilder.Append('(');
            }

            makeExpression(tree.Arguments[1], variables, placeholders, state);

            if (rightParen)
            {
                state.ExpressionBuilder.Append(')');
            }
        }
    }
}
