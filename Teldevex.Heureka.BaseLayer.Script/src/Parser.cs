using System.Collections.Generic;
using System.Linq;

namespace Teldevex.Heureka.BaseLayer.Script {
	public class Parser {
		public enum Operation {
			QualifiedName,
			Number,
			Addition,
			Subtraction,
			Multiplication,
			Division
		}

		/// <summary>
		/// Pratt-style binding powers. A right-associative operator lowers its right-hand power by
		/// one, so an equal-precedence operator on the right binds first.
		/// </summary>
		public struct BindingDescription {
			public int LeftBindingPower;
			public bool LeftAssociative;

			public BindingDescription(int leftbindingPower, bool leftAssociative) {
				LeftBindingPower = leftbindingPower;
				LeftAssociative = leftAssociative;
			}

			public int BindingPower {
				get {
					// For example a right-associative power of 10 gives 10 - 1 = 9, so in a chain
					// of such operators the inner parse takes the rest and the tree groups to the right.
					return LeftBindingPower - (LeftAssociative ? 0 : 1);
				}
			}
		}

		/// <summary>
		/// Tokens with power 0 never continue an expression, so ')' stops the loop in
		/// ParseExpression and returns control to parseBlock. Scope at 100 binds tighter than any
		/// arithmetic.
		/// </summary>
		private static Dictionary<Lexer.Token, BindingDescription> _tokenBinding = new Dictionary<Lexer.Token, BindingDescription> {
			{ Lexer.Token.WhiteSpace, new BindingDescription(0, true) },
			{ Lexer.Token.Name, new BindingDescription(0, true) },
			{ Lexer.Token.Number, new BindingDescription(0, true) },
			{ Lexer.Token.Add, new BindingDescription(10, true) },
			{ Lexer.Token.Subtract, new BindingDescription(10, true) },
			{ Lexer.Token.Multiply, new BindingDescription(20, true) },
			{ Lexer.Token.Divide, new BindingDescription(20, true) },
			{ Lexer.Token.Scope, new BindingDescription(100, true) },
			{ Lexer.Token.BeginBlock, new BindingDescription(0, true) },
			{ Lexer.Token.EndBlock, new BindingDescription(0, true) },
		};

		public static Dictionary<Operation, BindingDescription> OperatorBinding = new Dictionary<Operation, BindingDescription> {
			{ Operation.QualifiedName, new BindingDescription(100, true) },
			{ Operation.Number, new BindingDescription(100, true) },
			{ Operation.Addition, new BindingDescription(10, true) },
			{ Operation.Subtraction, new BindingDescription(10, false) },
			{ Operation.Multiplication, new BindingDescription(20, true) },
			{ Operation.Division, new BindingDescription(20, true) },
		};

		public class SyntaxTree {
			public Operation Operation;
			public object Value;
			public IList<SyntaxTree> Arguments = new List<SyntaxTree>();
			public int Row;
			public int Column;
		}

		/// <summary>
		/// Returns null for an empty token list. The top-level parse starts at power 0, so any
		/// operator may extend it.
		/// </summary>
		public static SyntaxTree Parse(IList<Lexer.LocatedToken> tokens) {
			PeekableEnumerator iterator = new PeekableEnumerator(tokens.GetEnumerator());

			if (iterator.MoveNext()) {
				SyntaxTree result = ParseExpression(iterator, new BindingDescription(0, true));
				Lexer.LocatedToken peekedToken = iterator.Peek();
				if (peekedToken != null) {
					// Leftover tokens such as an extra ')' are reported here, not inside the loop.
					throw new ScriptException("Unexpected end of expression, there are symbols left to process. Next token is \"" + peekedToken.Representation + "\".", peekedToken);
				} else {
					return result;
				}
			} else {
				return null;
			}
		}

		private class PeekableEnumerator {
			private IEnumerator<Lexer.LocatedToken> _enumerator;
			private Lexer.LocatedToken _currentItem;
			private bool _peekedEnd;

			public PeekableEnumerator(IEnumerator<Lexer.LocatedToken> enumerator) {
				_enumerator = enumerator;
			}

			/// <summary>
			/// Peek advances the underlying enumerator and parks the old current token in
			/// _currentItem. Current keeps returning the parked token until MoveNext releases it.
			/// </summary>
			public Lexer.LocatedToken Peek() {
				if (_currentItem == null) {
					// This assumes no token is null, because a null _currentItem means nothing is
					// peeked.
					_currentItem = _enumerator.Current;
					// If we are currently at the last snippet then there is no next, return null
					if (!moveNextIgnoreWhiteSpace()) {
						_peekedEnd = true;
						return null;
					}
				}
				// The current value in the enumeration has been peeked, return the second value of the two (which includes the first value of both)
				return _enumerator.Current;
			}

			public bool MoveNext() {
				// Is a value currently stored in this wrapper? Discard it and move to the next, preventing the underlying enumerator from "catching up"
				if (_currentItem != null) {
					_currentItem = null;
					// The enumerator is already on the peeked token, so releasing the parked one
					// is the entire move, unless the peek found the end.
					return !_peekedEnd;
				} else {
					// Nothing has been peeked, just move to the next value
					return moveNextIgnoreWhiteSpace();
				}
			}

			public Lexer.LocatedToken Current {
				get {
					if (_currentItem == null) {
						return _enumerator.Current;
					} else {
						return _currentItem;
					}
				}
			}

			private bool moveNextIgnoreWhiteSpace() {
				bool result = _enumerator.MoveNext();
				while(result && _enumerator.Current.Token == Lexer.Token.WhiteSpace) {
					result = _enumerator.MoveNext();
				}
				return result;
			}
		}

		private static SyntaxTree ParseExpression(PeekableEnumerator iterator, BindingDescription binding) {
			Lexer.LocatedToken token = iterator.Current;
			SyntaxTree left = NullDenotation(token, iterator);

			Lexer.LocatedToken next = iterator.Peek();
			// Continues only while the next operator binds tighter than the caller's power. This
			// is what makes "1 + 2 * 3" nest the multiplication under the addition.
			while (next != null && _tokenBinding[next.Token].LeftBindingPower > binding.BindingPower) {
				iterator.MoveNext();
				// Move the iterator "forward" to what was the next token
				token = iterator.Current;
				// Interpret this token now that we have actually retrieved it
				left = LeftDenotation(left, token, iterator);
				// Check once more to see if we should keep interpreting upwards
				next = iterator.Peek();
			}

			return left;
		}

		private static SyntaxTree NullDenotation(Lexer.LocatedToken token, PeekableEnumerator iterator) {
			SyntaxTree snippet = new SyntaxTree();
			snippet.Row = token.Row;
			snippet.Column = token.Column;
			// A prefix sign takes its operand at the power of a product, so it binds tighter than any
			// arithmetic after it: "-a * b" is (-a) * b and "a / -b * c" is (a / -b) * c.
			BindingDescription binding = _tokenBinding[Lexer.Token.Multiply];
			switch (token.Token) {
				case Lexer.Token.Name:
					snippet.Operation = Operation.QualifiedName;
					snippet.Value = new List<string> { token.Representation };
					break;
				case Lexer.Token.Number:
					snippet.Operation = Operation.Number;
					snippet.Value = token.Representation;
					break;
				case Lexer.Token.Add:
					snippet.Operation = Operation.Addition;
					if (iterator.MoveNext()) {
						// Prefix addition - essentially no change to the right side
						snippet.Arguments.Add(ParseExpression(iterator, binding));
					} else {
						throw new ScriptException("Unexpected end of expression.", token);
					}
					break;
				case Lexer.Token.Subtract:
					snippet.Operation = Operation.Subtraction;
					if (iterator.MoveNext()) {
						// Negation - equal to subtracting the right side from zero (i.e. "0 - x"
						snippet.Arguments.Add(ParseExpression(iterator, binding));
					} else {
						throw new ScriptException("Unexpected end of expression.", token);
					}
					break;
				case Lexer.Token.BeginBlock:
					snippet = parseBlock(token, iterator);
					break;
				default:
					throw new ScriptException("Unexpected token \"" + token.Representation + "\".", token);
			}
			return snippet;
		}

		private static SyntaxTree LeftDenotation(SyntaxTree left, Lexer.LocatedToken token, PeekableEnumerator iterator) {
			SyntaxTree snippet = new SyntaxTree();
			snippet.Row = token.Row;
			snippet.Column = token.Column;
			BindingDescription binding = _tokenBinding[token.Token];
			switch (token.Token) {
				case Lexer.Token.Name:
					// Two adjacent names, as in "a b", are merged into one qualified name.
					if (left.Operation == Operation.QualifiedName) {
						(left.Value as List<string>).Add(token.Representation);
					} else {
						throw new ScriptException("Expected a name component but found \"" + token.Representation + "\".", token);
					}
					return left;
				case Lexer.Token.Scope:
					if (left.Operation == Operation.QualifiedName) {
						if (iterator.MoveNext()) {
							if (iterator.Current.Token == Lexer.Token.Name) {
								(left.Value as List<string>).Add(iterator.Current.Representation);
							} else {
								throw new ScriptException("Expected a name component but found \"" + iterator.Current.Representation + "\".", iterator.Current);
							}
						} else {
							throw new ScriptException("Unexpected end of expression.", token);
						}
					} else {
						// Reaches here for "1.5" when the culture's separator is not '.', because
						// the number is cut off at the dot.
						throw new ScriptException("Expected a name component but found \"" + token.Representation + "\"." + (left.Operation == Operation.Number ? "\r\nIf this was intended to represent a number, check your system's decimal number separator." : ""), token);
					}
					return left;
				case Lexer.Token.Add:
					snippet.Operation = Operation.Addition;
					snippet.Arguments.Add(left);
					if (iterator.MoveNext()) {
						snippet.Arguments.Add(ParseExpression(iterator, binding));
					} else {
						throw new ScriptException("Unexpected end of expression.", token);
					}
					// The jump shares the single return used by the EndBlock case.
					goto case Lexer.Token.EndBlock;
				case Lexer.Token.Subtract:
					snippet.Operation = Operation.Subtraction;
					snippet.Arguments.Add(left);
					if (iterator.MoveNext()) {
						snippet.Arguments.Add(ParseExpression(iterator, binding));
					} else {
						throw new ScriptException("Unexpected end of expression.", token);
					}
					goto case Lexer.Token.EndBlock;
				case Lexer.Token.Multiply:
					snippet.Operation = Operation.Multiplication;
					snippet.Arguments.Add(left);
					if (iterator.MoveNext()) {
						snippet.Arguments.Add(ParseExpression(iterator, binding));
					} else {
						throw new ScriptException("Unexpected end of expression.", token);
					}
					goto case Lexer.Token.EndBlock;
				case Lexer.Token.Divide:
					snippet.Operation = Operation.Division;
					snippet.Arguments.Add(left);
					if (iterator.MoveNext()) {
						snippet.Arguments.Add(ParseExpression(iterator, binding));
					} else {
						throw new ScriptException("Unexpected end of expression.", token);
					}
					goto case Lexer.Token.EndBlock;
				case Lexer.Token.BeginBlock:
					// Blocks that follow a number or a name are rejected, but a block after any
					// other expression replaces left and discards it. The BeginBlock binding of 0
					// means the main loop never reaches this point.
					if (left.Operation != Operation.Number && left.Operation != Operation.QualifiedName) {
						snippet = parseBlock(token, iterator);
						goto case Lexer.Token.EndBlock;
					} else {
						throw new ScriptException("Unexpected token \"" + token.Representation + "\".", token);
					}
				case Lexer.Token.EndBlock:
					return snippet;
				default:
					throw new ScriptException("Unexpected token \"" + token.Representation + "\".", token);
			}
		}

		// Block handling
		private static SyntaxTree parseBlock(Lexer.LocatedToken token, PeekableEnumerator iterator) {
			BindingDescription binding = _tokenBinding[token.Token];
			if (iterator.MoveNext()) {
				// Parses at power 0, so everything up to the matching ')' is taken in.
				SyntaxTree result = ParseExpression(iterator, binding);
				if (iterator.MoveNext()) {
					if (iterator.Current.Token != Lexer.Token.EndBlock) {
						throw new ScriptException("Expected end of block parenthesis but got \"" + iterator.Current.Representation + "\".", iterator.Current);
					} else {
						return result;
					}
				}
			}
			// Reached for "(" with nothing after it, or for a block that is not closed.
			throw new ScriptException("Unexpected end of expression.", token);
		}
	}
}
