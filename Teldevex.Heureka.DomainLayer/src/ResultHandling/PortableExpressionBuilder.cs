/*
 * Turns a parsed arithmetic syntax tree into an infix expression string in which every number and
 * result variable is replaced by a numbered "{n}" placeholder, and returns the replaced values
 * separately. Build sets up a shared BuilderState and starts a recursive descent: makeExpression
 * handles leaves and hands the four arithmetic operations to makeArithmeticExpression, which
 * recurses into both operands left to right. One StringBuilder and one running index are shared
 * across the whole walk. Each placeholder written is paired with exactly one entry in the output
 * list, so "{n}" always refers to placeholders[n].
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using Teldevex.Heureka.BaseLayer.Script;
using static Teldevex.Heureka.BaseLayer.Script.Parser;
using Teldevex.Heureka.DomainLayer.Forest;


namespace Teldevex.Heureka.DomainLayer.ResultHandling
{

  /// <summary>
  ///  Builds expressions suitable for evaluation in the full heureka library.
  /// </summary>

  public class PortableExpressionBuilder
  {

    /// <summary>
    /// Build a data validity expression that is portable across all Heureka code bases.
    /// </summary>
    /// <param name="tree">Syntax tree of expression</param>
    /// <param name="variables">List of all variables</param>
    /// <param name="formatInfo">Culture info to use when parsing floating point numbers; current culture used 
    /// if null.</param>
    public static string Build(SyntaxTree tree, ResultCollection variables, out IList<object> placeholders, NumberFormatInfo formatInfo = null)
    {
      // A null tree is rejected up front, so the recursion can assume every node it visits is
      // non-null.
      if (tree == null)
        throw new ScriptException("The expression is empty.", 0, 0);

      if (formatInfo == null)
        formatInfo = NumberFormatInfo.CurrentInfo;

      // The caller receives the list before the walk starts, so it holds the values added before
      // any ScriptException interrupts the walk.
      List<object> placeholderList = new List<object>();
      placeholders = placeholderList;
      BuilderState state = new BuilderState();
      if (formatInfo == null)
        state.FormatInfo = NumberFormatInfo.CurrentInfo;
      else
        state.FormatInfo = formatInfo;

      makeExpression(tree, variables, placeholderList, state);

      return state.ExpressionBuilder.ToString();
    }

    private static void makeExpression(SyntaxTree tree, ResultCollection variables, List<object> placeholders,
    BuilderState state)
    {
      switch (tree.Operation)
      {
        case Operation.Addition:
        case Operation.Subtraction:
        case Operation.Multiplication:
        case Operation.Division:
          // Only these four operations reach makeArithmeticExpression, so _operatorLookup always
          // has an entry for them.
          makeArithmeticExpression(tree, variables, _operatorLookup[tree.Operation], placeholders, state);
          break;
        case Operation.Number:
          {
            double parsed;
            try
            {
              // Numbers are parsed with the chosen culture, so "1.5" fails under a comma-decimal
              // culture and surfaces as a ScriptException naming the text.
              parsed = double.Parse((string)tree.Value, state.FormatInfo);
            }
            catch (FormatException)
            {
              throw new
                  ScriptException("The presumed number \"" + (string)tree.Value + "\" is not in a valid number format.", tree);
            }

            // For 2 * x this yields "{0} * {1}" with placeholders [2.0, the property for x],
            // because indexes are handed out in the order operands are visited.
            state.ExpressionBuilder.Append("{");
            state.ExpressionBuilder.Append(state.NextFormatIndex);
            state.NextFormatIndex++;
            state.ExpressionBuilder.Append("}");
            placeholders.Add(parsed);
          }
          break;
        case Operation.QualifiedName:
          {
            state.ExpressionBuilder.Append("{");
            state.ExpressionBuilder.Append(state.NextFormatIndex);
            state.NextFormatIndex++;
            state.ExpressionBuilder.Append("}");
            ResultProperty property;
            // The variable name arrives as a list of name components and is looked up as a whole;
            // an unknown name stops the build.
            if (variables.TryGetValue((List<string>)tree.Value, out property))
              placeholders.Add(property);
            else
              throw new ScriptException("The name \"" + Utilities.QualifiedNameFromComponents(((List<string>)tree.Value).ToArray())
                  + "\" does not correspond to any result variable.", tree);
            break;
          }
        default:
          throw new ScriptException("Unsupported operation \"" + tree.Operation.ToString() + "\" in expression.",
              tree);
      }
    }

    private static void makeArithmeticExpression(SyntaxTree tree, ResultCollection variables, string
        operation, List<object> placeholders, BuilderState state)
    {
      // Precedence comes from the parser's OperatorBinding table, so output grouping follows the
      // same rules the parser used.
      BindingDescription parentOperation = OperatorBinding[tree.Operation];
      BindingDescription leftHandOperation = OperatorBinding[tree.Arguments[0].Operation];
      BindingDescription rightHandOperation = OperatorBinding[tree.Arguments[1].Operation];

      // An operand is wrapped when the parent binds more tightly on its left than the operand
      // binds, and a right operand of a subtraction or division is also wrapped at equal binding.
      // This keeps the printed text grouped like the tree without adding brackets
      // everywhere.
      bool parenthesizeLeftHand = parentOperation.LeftBindingPower > leftHandOperation.BindingPower;
      bool parenthesizeRightHand = parentOperation.LeftBindingPower > rightHandOperation.BindingPower
        || ((tree.Operation == Operation.Subtraction || tree.Operation == Operation.Division)
            && parentOperation.LeftBindingPower >= rightHandOperation.BindingPower);

      if (parenthesizeLeftHand)
        state.ExpressionBuilder.Append('(');
      makeExpression(tree.Arguments[0], variables, placeholders, state);
      if (parenthesizeLeftHand)
        state.ExpressionBuilder.Append(')');

      state.ExpressionBuilder.Append(operation);

      if (parenthesizeRightHand)
        state.ExpressionBuilder.Append('(');
      makeExpression(tree.Arguments[1], variables, placeholders, state);
      if (parenthesizeRightHand)
        state.ExpressionBuilder.Append(')');
    }

    /// <summary>
    /// The operators are padded with spaces, so the output reads "{0} + {1}".
    /// </summary>
    private static Dictionary<Operation, string> _operatorLookup = new Dictionary<Operation, string>()
    {
      { Operation.Addition, " + " },
      { Operation.Subtraction, " - " },
      { Operation.Multiplication, " * " },
      { Operation.Division, " / " },
    };

    /// <summary>
    /// One instance lives for a single Build call. NextFormatIndex starts at zero and grows by one
    /// per leaf.
    /// </summary>
    class BuilderState
    {
      public StringBuilder ExpressionBuilder = new StringBuilder(); // the build expression
      public NumberFormatInfo FormatInfo;                           //numberformaterings specs
      public int NextFormatIndex;
    }


  }
}
