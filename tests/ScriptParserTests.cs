/*
 * Checks that tokenizing text with invariant number formatting and parsing it gives trees with the
 * expected precedence, left grouping, unary minus shape, decimal literals, qualified-name round
 * trip and error position. Each test goes through the one helper below and inspects Operation,
 * Arguments and Value of the resulting nodes.
 */
using System.Globalization;
using Teldevex.Heureka.BaseLayer.Script;
using Xunit;

namespace PlanStart.Tests
{
    // The expression lexer and parser of the script part (Teldevex.Heureka.BaseLayer.Script), which the domain layer uses for the left-hand side of conditions.
    public class ScriptParserTests
    {
        /// <summary>
        /// Uses invariant number formatting so "2.5" is read with a dot as decimal separator
        /// whatever the machine's culture is.
        /// </summary>
        private static Parser.SyntaxTree parse(string text) =>
            Parser.Parse(Lexer.Tokenize(text, CultureInfo.InvariantCulture.NumberFormat));

        [Fact]
        public void ProductBindsTighterThanSumAndSubtractionGroupsToTheLeft()
        {
            var tree = parse("a + b * 2.5");
            Assert.Equal(Parser.Operation.Addition, tree.Operation);
            Assert.Equal(Parser.Operation.QualifiedName, tree.Arguments[0].Operation);
            var product = tree.Arguments[1];
            Assert.Equal(Parser.Operation.Multiplication, product.Operation);
            Assert.Equal(2.5, System.Convert.ToDouble(product.Arguments[1].Value));

            // "a - b - c" must read as (a - b) - c, so the root's left argument is itself a
            // subtraction.
            var difference = parse("a - b - c");
            Assert.Equal(Parser.Operation.Subtraction, difference.Operation);
            Assert.Equal(Parser.Operation.Subtraction, difference.Arguments[0].Operation);
        }

        [Fact]
        public void NegationBindsTighterThanAProductAfterIt()
        {
            var tree = parse("a / -b * c");
            Assert.Equal(Parser.Operation.Multiplication, tree.Operation);
            var quotient = tree.Arguments[0];
            Assert.Equal(Parser.Operation.Division, quotient.Operation);
            // Unary minus appears as a Subtraction node with a single argument, so the tree is (a
            // / (-b)) * c.
            Assert.Equal(Parser.Operation.Subtraction, quotient.Arguments[1].Operation);
            Assert.Equal(Parser.Operation.QualifiedName, Assert.Single(quotient.Arguments[1].Arguments).Operation);
        }

        [Fact]
        public void NumberRightAfterAnOperatorKeepsItsDecimals()
        {
            // Without spaces the number follows the operator directly.
            var product = parse("b*2.5");
            Assert.Equal(Parser.Operation.Multiplication, product.Operation);
            Assert.Equal(2.5, System.Convert.ToDouble(product.Arguments[1].Value));
        }

        [Fact]
        public void QualifiedNameParsesBackIntoTheComponentsItWasBuiltFrom()
        {
            // Components hold a space, a dot, a hyphen and a leading digit; the parsed Value must
            // be a List<string> equal to them.
            var components = new[] { "Forest data", "Vol.", "Pine-Spruce", "3PG" };
            var tree = parse(Utilities.QualifiedNameFromComponents(components));
            Assert.Equal(Parser.Operation.QualifiedName, tree.Operation);
            Assert.Equal(components, tree.Value as System.Collections.Generic.List<string>);
        }

        [Fact]
        public void LeftoverClosingBracketIsReportedWithItsPosition()
        {
            // In "(a + b))" the eighth character is the extra ')', so rows and columns count from
            // 1.
            var error = Assert.Throws<ScriptException>(() => parse("(a + b))"));
            Assert.Equal(1, error.Row);
            Assert.Equal(8, error.Column);
        }
    }
}
