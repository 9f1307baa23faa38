/*
 * Holds a fixed piece of SQL text, given as is or formatted once from a template and arguments,
 * and GenerateSql returns that same text on every call.
 */
namespace Teldevex.Heureka.BaseLayer.DbHandling
{
	using System;

	/// <summary>
	/// Summary description for StringExpression.
	/// </summary>
	public class StringSqlExpression :
		ISqlExpression
	{
		private string _expression;
		

		public StringSqlExpression(string expression)
		{
			if (expression==null) { throw new System.ArgumentNullException("expression");}
			_expression = expression;
		}

		public StringSqlExpression(string formatExpression, params object[] args)
		{
			if (formatExpression==null) { throw new System.ArgumentNullException("expression");}
			// Formatting happens once, here; a placeholder index beyond the supplied arguments
			// makes string.Format throw a FormatException.
			_expression = string.Format(formatExpression, args);
		}

		public string GenerateSql()
		{
			return _expression;
		}

	}
}
