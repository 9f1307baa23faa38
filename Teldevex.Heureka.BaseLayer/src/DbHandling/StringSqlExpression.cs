/*
 * Holds SQL text that GenerateSql returns unchanged; the formatting constructor runs String.Format
 * once when the object is built, so argument values are inserted as they are, with no quoting.
 */
using System;


namespace Teldevex.Heureka.BaseLayer.DbHandling {
	public class StringSqlExpression : ISqlExpression {
		
		private string _expression;

		public StringSqlExpression(string expression) {
			if (expression == null) {
				throw new ArgumentNullException("expression");
			}

			_expression = expression;
		}

		public StringSqlExpression(string formatExpression, params object[] args) {
			if (formatExpression == null) {
				throw new ArgumentNullException("expression");
			}

			_expression = String.Format(formatExpression, args);
		}

		public string GenerateSql() {
			return _expression;
		}
	}
}
