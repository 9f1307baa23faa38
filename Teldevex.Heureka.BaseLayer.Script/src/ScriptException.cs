/*
 * Keeps a script error's row and column as fields and writes them ahead of the message, whether
 * they are passed directly or taken from a lexer token or a syntax tree node.
 */
using System;

namespace Teldevex.Heureka.BaseLayer.Script {
	public class ScriptException : ApplicationException {
		public int Row;
		public int Column;
		public ScriptException(string message, int row, int column) : base(createMessage(message, row, column)) {
			Row = row;
			Column = column;
		}

		public ScriptException(string message, Lexer.LocatedToken token) : base(createMessage(message, token.Row, token.Column)) {
			Row = token.Row;
			Column = token.Column;
		}

		public ScriptException(string message, Parser.SyntaxTree tree) : base(createMessage(message, tree.Row, tree.Column)) {
			Row = tree.Row;
			Column = tree.Column;
		}

		private static string createMessage(string message, int row, int column) {
			// For row 2, column 5 the text starts "At row 2, column 5:", then a CRLF line break,
			// then the message.
			return string.Format("At row {0}, column {1}:\r\n{2}", row, column, message);
		}
	}
}
