using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;

namespace Teldevex.Heureka.BaseLayer.Script {
	/// <summary>
	/// Splits formula text into located tokens. Whitespace runs become WhiteSpace tokens, so every
	/// input character lands in exactly one token.
	/// </summary>
	public class Lexer {
		public enum Token {
			WhiteSpace = 0, Name, Number,
			Add, Subtract, Multiply, Divide, Scope,
			BeginBlock, EndBlock
		}

		/// <summary>
		/// Each operator is a single character, so a punctuation token only matches here when it
		/// was finalized alone.
		/// </summary>
		private static Dictionary<string, Token> _keywords = new Dictionary<string, Token> {
			{ "+", Token.Add },
			{ "-", Token.Subtract },
			{ "*", Token.Multiply },
			{ "/", Token.Divide },
			{ ".", Token.Scope },
			{ "(", Token.BeginBlock },
			{ ")", Token.EndBlock }
		};

		public class LocatedToken {
			public Token Token;
			public string Representation;
			public int Row;
			public int Column;
		}

		/// <summary>
		/// Returns an empty list for empty text. A null nfi falls back to the current culture, so
		/// the same text can lex differently on machines with different decimal separators.
		/// </summary>
		public static IList<LocatedToken> Tokenize(string text, NumberFormatInfo nfi = null) {
			List<LocatedToken> result = new List<LocatedToken>();
			LexerState state = new LexerState();

			if (nfi == null) {
				state.FormatInfo = CultureInfo.CurrentCulture.NumberFormat;
			} else {
				state.FormatInfo = nfi;
			}

			// Counts nested '[' so that "[a [b] c]" stays one name. While it is above zero,
			// whitespace and punctuation are kept inside the token.
			int verbatimNameLevel = 0;
			bool tokenIsName = false;
			int currentRow = 1;
			int currentColumn = 1;

			foreach (char character in text) {
				bool isWhiteSpace = char.IsWhiteSpace(character);
				bool isPunctuation = char.IsPunctuation(character);
				bool isLetterOrDigit = char.IsLetterOrDigit(character);
				bool isNameCharacter = isLetterOrDigit || character == '_';

				// Are we transitioning into or out of a block of whitespace?
				if (isWhiteSpace != state.ReadingWhiteSpace && verbatimNameLevel == 0) {
					finalizeToken(result, state, currentRow, currentColumn);
					state.ReadingWhiteSpace = isWhiteSpace;
				}

				// If we are not in whitespace or in a verbatim name then get ready to classify the next token
				if (!isWhiteSpace || verbatimNameLevel != 0) {
					// If this is a verbatim name character then do that
					if (character == '[') {
						// A '[' opening a new name ends whatever token came before it, for example
						// "a[b c]" yields "a" and then "[b c]".
						if (verbatimNameLevel == 0) {
							// If we weren't in a verbatim name and we got another [ then
							// we should stop building the token that we started
							finalizeToken(result, state, currentRow, currentColumn);
							// Continue building a name
						}
						verbatimNameLevel++;
						// Brackets count as name characters so the bracketed text is later
						// classified as Name and not as punctuation.
						isLetterOrDigit = true;
						isNameCharacter = true;
					} else if (character == ']') {
						if (verbatimNameLevel > 0) {
							verbatimNameLevel--;
						} else {
							throw new ScriptException("Unmatched closing verbatim brace.", currentRow, currentColumn);
						}
						isLetterOrDigit = true;
						isNameCharacter = true;
					}

					// If the buffer is empty then we're just starting out. We should set the tokenIsName flag first
					if (state.Builder.Length == 0) {
						// A number is only recognised by its first character being a digit. A
						// token starting with a letter, such as "e5", is a name.
						tokenIsName = isLetterOrDigit;
						if (char.IsDigit(character)) {
							state.ReadingNumber = true;
						}
					} else if (!isWhiteSpace && verbatimNameLevel == 0) {
						// If tokenIsName is different from this character then we should stop
						// building what we have accumulated thus far because this character
						// is part of a new token
						if (tokenIsName != isNameCharacter || !isNameCharacter) {
							// Punctuation might continue to count as part of a number, 
							// with format lenience (e.g. "123.456.789" is a single number)
							if (!state.ReadingNumber || !isNumericalSymbol(character, state.FormatInfo)) {
								// Ok, this is definitely a new token

								// Finalize and add what we have accumulated thus far to the list of snippets
								finalizeToken(result, state, currentRow, currentColumn);

								// Character will be added once we exit if statement
								// Update the tokenIsName flag and start number mode if a digit begins the token
								tokenIsName = isNameCharacter;
								if (char.IsDigit(character)) {
									state.ReadingNumber = true;
								}
							}
						}
					}
				}
				// Update row and column information
				if (character == '\n') {
					currentRow++;
					currentColumn = 1;
				} else {
					currentColumn++;
				}

				// Add character to current snipped
				state.Builder.Append(character);
			}

			// Flushes the last token. Note that an unclosed '[' reaches classify as a token
			// without a closing ']'.
			finalizeToken(result, state, currentRow, currentColumn);

			return result;
		}

		/// <summary>
		/// Only the decimal separator and a lowercase 'e' extend a number. Group separators and 'E'
		/// start a new token.
		/// </summary>
		private static bool isNumericalSymbol(char c, NumberFormatInfo nfi) {
			return c.ToString() == nfi.NumberDecimalSeparator || c == 'e';
		}

		private class LexerState {
			public StringBuilder Builder = new StringBuilder();
			public bool ReadingWhiteSpace;
			public bool ReadingNumber;
			public NumberFormatInfo FormatInfo;
		}

		private static void finalizeToken(List<LocatedToken> result, LexerState state, int row, int column) {
			if (state.Builder.Length > 0) {
				string tokenString = state.Builder.ToString();
				// The column is the column after the last character minus the length, for example
				// "abc" ending before column 4 starts at column 1. This is only exact when the
				// token does not span a newline.
				result.Add(classify(tokenString, state.FormatInfo, row, column - tokenString.Length));
			}
			state.Builder.Clear();
			// Number mode must reset here; otherwise the next token could absorb separators.
			state.ReadingNumber = false;
		}


		private static LocatedToken classify(string stringToken, NumberFormatInfo nfi, int row, int column) {

			if (char.IsWhiteSpace(stringToken[0])) {
				return new LocatedToken() { Token = Token.WhiteSpace, Representation = stringToken, Row = row, Column = column };
			}

			Token keywordType;

			if (_keywords.TryGetValue(stringToken, out keywordType)) {
				return new LocatedToken() { Token = keywordType, Representation = stringToken, Row = row, Column = column };
			}

			// The brackets are stripped, so the Representation of a verbatim name holds only the
			// inner text.
			if (stringToken.StartsWith("[") && stringToken.EndsWith("]")) {
				// Is this a verbatim name?
				return new LocatedToken() { Token = Token.Name, Representation = stringToken.Substring(1, stringToken.Length - 2), Row = row, Column = column };
			} else if (char.IsDigit(stringToken[0])) {
				double number;
				// NumberStyles.Any also accepts group and currency symbols, but the lexer has
				// already split those off before this point.
				if (double.TryParse(stringToken, NumberStyles.Any, nfi, out number)) {
					return new LocatedToken() { Token = Token.Number, Representation = stringToken, Row = row, Column = column };
				} else {
					throw new ScriptException("Encountered invalid number or name \"" + stringToken + "\".", row, column);
				}
			} else if (char.IsLetter(stringToken[0])) {
				return new LocatedToken() { Token = Token.Name, Representation = stringToken, Row = row, Column = column };
			} else {
				throw new ScriptException("Encountered unknown token \"" + stringToken + "\".", row, column);
			}
		}
	}

	public class LocalizableExpressionBuilder {
		/// <summary>
		/// Produces a culture-free template by replacing each number with "{i}" in order and
		/// returning the parsed values in numbers. The formatInfo must match the one used to
		/// tokenize, or double.Parse can throw or misread.
		/// </summary>
		public static string Build(IList<Lexer.LocatedToken> tokens, out List<object> numbers, NumberFormatInfo formatInfo = null) {
			if (formatInfo == null) {
				formatInfo = CultureInfo.CurrentCulture.NumberFormat;
			}
			StringBuilder builder = new StringBuilder();
			int numbersIndex = 0;
			numbers = new List<object>();
			foreach (Lexer.LocatedToken locatedToken in tokens) {
				if (locatedToken.Token == Lexer.Token.Number) {
					builder.Append("{");
					builder.Append(numbersIndex);
					builder.Append("}");
					numbers.Add(double.Parse(locatedToken.Representation, formatInfo));
					numbersIndex++;
				} else if (locatedToken.Token == Lexer.Token.Name) {
					// Names are re-bracketed when they would not lex back as one name.
					builder.Append(Utilities.EncapsulateName(locatedToken.Representation));
				} else {
					builder.Append(locatedToken.Representation);
				}
			}
			return builder.ToString();
		}
	}
}
