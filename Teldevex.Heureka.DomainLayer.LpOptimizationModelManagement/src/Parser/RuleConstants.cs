using System;

namespace Teldevex.Heureka.DomainLayer.LpOptimizationModelManagement.Parser
{
    /// <summary>
    /// Rule indices from the compiled GOLD Parser grammar table. The numbers must match the table
    /// exactly, so a rebuilt grammar means this list has to be regenerated, not edited by hand.
    /// </summary>
    enum RuleConstants : int
    {
        RULE_LITERAL_TRUE = 0, // <Literal> ::= TRUE
		RULE_LITERAL_FALSE = 1, // <Literal> ::= FALSE
		RULE_LITERAL_DECLITERAL = 2, // <Literal> ::= DECLITERAL
		RULE_LITERAL_HEXLITERAL = 3, // <Literal> ::= HEXLITERAL
		RULE_LITERAL_REALLITERAL = 4, // <Literal> ::= REALLITERAL
		RULE_LITERAL_CHARLITERAL = 5, // <Literal> ::= CHARLITERAL
		RULE_LITERAL_STRINGLITERAL = 6, // <Literal> ::= STRINGLITERAL
		RULE_LITERAL_NULL = 7, // <Literal> ::= NULL
		RULE_STATEMENTLIST = 8, // <StatementList> ::= <Statement> <StatementList>
		/// <summary>
		/// The empty production, which allows an empty statement list.
		/// </summary>
		RULE_STATEMENTLIST2 = 9, // <StatementList> ::= 
		RULE_STATEMENT_SEMI = 10, // <Statement> ::= <Expression> SEMI
		RULE_STATEMENT_IDENTIFIER_EQ_SEMI = 11, // <Statement> ::= IDENTIFIER '=' SEMI
		RULE_STATEMENT_FORALL_LT_GT_IN_DO = 12, // <Statement> ::= FORALL '<' <Literal> '>' IN <Value> DO <Statement>
		RULE_STATEMENT_FORALL_LT_GT_IN_WITH_DO = 13, // <Statement> ::= FORALL '<' <Literal> '>' IN <Value> WITH <Expression> DO <Statement>       
		RULE_STATEMENT_FORALL_LT_GT_IN_WITH_GT_DO = 14, // <Statement> ::= FORALL '<' <Literal> '>' IN <Value> WITH '<' <Value> '>' DO <Statement>  
		RULE_STATEMENT_FORALL_LT_GT_IN_WITH_LT_DO = 15, // <Statement> ::= FORALL '<' <Literal> '>' IN <Value> WITH <Value> '<' DO <Statement>      
		RULE_STATEMENT_SUM_LT_GT_IN_DO = 16, // <Statement> ::= SUM '<' <Literal> '>' IN <Value> DO <Statement>
		RULE_STATEMENT_PROD_LT_GT_IN_DO = 17, // <Statement> ::= PROD '<' <Literal> '>' IN <Value> DO <Statement>
		RULE_STATEMENT_ARGMIN_LT_GT_IN_DO = 18, // <Statement> ::= ARGMIN '<' <Literal> '>' IN <Value> DO <Statement>
		RULE_STATEMENT_INTER_LT_GT_IN_DO = 19, // <Statement> ::= INTER '<' <Literal> '>' IN <Value> DO <Statement>
		RULE_STATEMENT_MIN_LT_GT_IN = 20, // <Statement> ::= MIN '<' <Literal> '>' IN <Value> <Statement>
		RULE_STATEMENT_MIN_LT_GT_IN_DO = 21, // <Statement> ::= MIN '<' <Literal> '>' IN <Value> DO <Statement>
		RULE_STATEMENT_MAX_LT_GT_IN = 22, // <Statement> ::= MAX '<' <Literal> '>' IN <Value> <Statement>
		RULE_STATEMENT_MAX_LT_GT_IN_DO = 23, // <Statement> ::= MAX '<' <Literal> '>' IN <Value> DO <Statement>
		RULE_STATEMENT_IF_THEN_END = 24, // <Statement> ::= IF <Expression> THEN <Statement> END
		RULE_STATEMENT_IF_THEN_ELSE_END = 25, // <Statement> ::= IF <Expression> THEN <Statement> ELSE <Statement> END
		RULE_STATEMENT_VIF_THEN_END = 26, // <Statement> ::= VIF <Expression> THEN <Statement> END
		RULE_STATEMENT_VIF_THEN_ELSE_END = 27, // <Statement> ::= VIF <Expression> THEN <Statement> ELSE <Statement> END
		RULE_STATEMENT_LBRACKET_LT_INDEX_GT_IN_RBRACKET_COLONEQ = 28, // <Statement> ::= '[' '<' <Literal> '>' ':' IN ']' ':=' SEMI
		RULE_STATEMENT_LBRACKET_INDEX_RBRACKET_COLONEQ = 29, // <Statement> ::= '[' INDEX ']' ':=' SEMI
		RULE_STATEMENT_LBRACKET_RBRACKET_COLONEQ = 30, // <Statement> ::= '[' ']' ':=' SEMI
		RULE_STATEMENT_LBRACKET_RBRACKET_REAL = 31, // <Statement> ::= '[' ']' REAL SEMI
		RULE_STATEMENT_LBRACKET_INDEX_RBRACKET = 32, // <Statement> ::= '[' INDEX ']' SEMI
		RULE_STATEMENT_LBRACKET_LT_GT_IN_INDEX_RBRACKET = 33, // <Statement> ::= '[' '<' <Value> '>' IN <Value> ']' SEMI
		RULE_EXPRESSION_EQ = 34, // <Expression> ::= <Expression> '=' <Expression>
		RULE_EXPRESSION_PLUSEQ = 35, // <Expression> ::= <Expression> '+=' <Expression>
		RULE_EXPRESSION_MINUSEQ = 36, // <Expression> ::= <Expression> '-=' <Expression>
		RULE_EXPRESSION_TIMESEQ = 37, // <Expression> ::= <Expression> '*=' <Expression>
		RULE_EXPRESSION_DIVEQ = 38, // <Expression> ::= <Expression> '/=' <Expression>
		RULE_EXPRESSION_CARETEQ = 39, // <Expression> ::= <Expression> '^=' <Expression>
		RULE_EXPRESSION_AMPEQ = 40, // <Expression> ::= <Expression> '&=' <Expression>
		RULE_EXPRESSION_PIPEEQ = 41, // <Expression> ::= <Expression> '|=' <Expression>
		RULE_EXPRESSION_PERCENTEQ = 42, // <Expression> ::= <Expression> '%=' <Expression>
		RULE_EXPRESSION_MOD = 43, // <Expression> ::= <Expression> MOD <Expression>
		RULE_EXPRESSION_WITH = 44, // <Expression> ::= <Expression> WITH <Expression>
		RULE_EXPRESSION_WITHOUT = 45, // <Expression> ::= <Expression> WITHOUT <Expression>
		RULE_EXPRESSION_CROSS = 46, // <Expression> ::= <Expression> CROSS <Expression>
		RULE_EXPRESSION_TO = 47, // <Expression> ::= <Expression> TO <Expression>
		RULE_EXPRESSION_UNION = 48, // <Expression> ::= <Expression> UNION <Expression>
		RULE_EXPRESSION_INTER = 49, // <Expression> ::= <Expression> INTER <Expression>
		RULE_EXPRESSION_SYMDIFF = 50, // <Expression> ::= <Expression> SYMDIFF <Expression>
		RULE_EXPRESSION_INTEGER = 51, // <Expression> ::= <Statement> INTEGER <Statement>
		RULE_EXPRESSION_REAL = 52, // <Expression> ::= <Statement> REAL <Statement>
		RULE_EXPRESSION_IMPLICIT = 53, // <Expression> ::= <Statement> IMPLICIT <Statement>
		RULE_EXPRESSION_PRIORITY = 54, // <Expression> ::= <Statement> PRIORITY <Statement>
		RULE_EXPRESSION_DEFAULT = 55, // <Expression> ::= <Statement> DEFAULT <Statement>
		RULE_EXPRESSION_BINARY = 56, // <Expression> ::= <Statement> BINARY <Statement>
		RULE_EXPRESSION_INFINITY = 57, // <Expression> ::= <Statement> INFINITY <Statement>
		RULE_EXPRESSION_CHECK = 58, // <Expression> ::= <Statement> CHECK <Statement>
		/// <summary>
		/// From here on, each precedence level passes through to the one below; levels closer to
		/// the primary expression bind tighter.
		/// </summary>
		RULE_EXPRESSION = 59, // <Expression> ::= <OrExp>
		RULE_OREXP_OR = 60, // <OrExp> ::= <OrExp> '|' <AndExp>
		RULE_OREXP = 61, // <OrExp> ::= <AndExp>
		RULE_ANDEXP_AND = 62, // <AndExp> ::= <AndExp> '&' <XorExp>
		RULE_ANDEXP = 63, // <AndExp> ::= <XorExp>
		RULE_XOREXP_CARET = 64, // <XorExp> ::= <XorExp> '^' <EqualityExp>
		RULE_XOREXP_TIMESTIMES = 65, // <XorExp> ::= <XorExp> '**' <EqualityExp>
		RULE_XOREXP = 66, // <XorExp> ::= <EqualityExp>
		RULE_EQUALITYEXP_EQEQ = 67, // <EqualityExp> ::= <EqualityExp> '==' <CompareExp>
		RULE_EQUALITYEXP_EXCLAMEQ = 68, // <EqualityExp> ::= <EqualityExp> '!=' <CompareExp>
		RULE_EQUALITYEXP = 69, // <EqualityExp> ::= <CompareExp>
		RULE_COMPAREEXP_LTEQ = 70, // <CompareExp> ::= <CompareExp> '<=' <AddExp>
		RULE_COMPAREEXP_GTEQ = 71, // <CompareExp> ::= <CompareExp> '>=' <AddExp>
		RULE_COMPAREEXP = 72, // <CompareExp> ::= <AddExp>
		RULE_ADDEXP_PLUS = 73, // <AddExp> ::= <AddExp> '+' <MultExp>
		RULE_ADDEXP_MINUS = 74, // <AddExp> ::= <AddExp> '-' <MultExp>
		RULE_ADDEXP = 75, // <AddExp> ::= <MultExp>
		RULE_MULTEXP_TIMES = 76, // <MultExp> ::= <MultExp> '*' <NegateExp>
		RULE_MULTEXP_DIV = 77, // <MultExp> ::= <MultExp> '/' <NegateExp>
		RULE_MULTEXP_PERCENT = 78, // <MultExp> ::= <MultExp> '%' <NegateExp>
		RULE_MULTEXP = 79, // <MultExp> ::= <NegateExp>
		RULE_PRIMARYEXP_CHECKED_LPARAN_RPARAN = 80, // <PrimaryExp> ::= CHECKED '(' <Expression> ')'
		RULE_PRIMARYEXP_UNCHECKED_LPARAN_RPARAN = 81, // <PrimaryExp> ::= UNCHECKED '(' <Expression> ')'
		RULE_PRIMARYEXP_PRINT = 82, // <PrimaryExp> ::= PRINT <Statement>
		RULE_PRIMARYEXP_VABS_LPARAN_RPARAN = 83, // <PrimaryExp> ::= VABS '(' <Expression> ')'
		RULE_PRIMARYEXP_ABS_LPARAN_RPARAN = 84, // <PrimaryExp> ::= ABS '(' <Expression> ')'
		RULE_PRIMARYEXP_SGN_LPARAN_RPARAN = 85, // <PrimaryExp> ::= SGN '(' <Expression> ')'
		RULE_PRIMARYEXP_FLOOR_LPARAN_RPARAN = 86, // <PrimaryExp> ::= FLOOR '(' <Expression> ')'
		RULE_PRIMARYEXP_CEIL_LPARAN_RPARAN = 87, // <PrimaryExp> ::= CEIL '(' <Expression> ')'
		RULE_PRIMARYEXP_PROJ_LPARAN_RPARAN = 88, // <PrimaryExp> ::= PROJ '(' <Expression> ')'
		RULE_PRIMARYEXP_CARD_LPARAN_RPARAN = 89, // <PrimaryExp> ::= CARD '(' <Expression> ')'
		RULE_PRIMARYEXP_SQRT_LPARAN_RPARAN = 90, // <PrimaryExp> ::= SQRT '(' <Expression> ')'
		RULE_PRIMARYEXP_PIPE_PIPE = 91, // <PrimaryExp> ::= '|' <Expression> '|'
		RULE_PRIMARYEXP_PIPE = 92, // <PrimaryExp> ::= '|' '|'
		RULE_PRIMARYEXP = 93, // <PrimaryExp> ::= <Expression> DO <Expression>
		RULE_NEGATEEXP_MINUS = 94, // <NegateExp> ::= '-' <Value>
		RULE_NEGATEEXP_EXCLAM = 95, // <NegateExp> ::= '!' <Value>
		RULE_NEGATEEXP = 96, // <NegateExp> ::= <Expression> IN <Expression>
		RULE_VALUE_IDENTIFIER = 97, // <Value> ::= IDENTIFIER
		RULE_VALUE_LPARAN_RPARAN = 98, // <Value> ::= '(' <LIST> ')'
		RULE_VALUE_LBRACE_RBRACE = 99, // <Value> ::= '{' <COLON> '}'
		RULE_VALUE_IDENTIFIER_LBRACKET_RBRACKET = 100, // <Value> ::= IDENTIFIER '[' <Index> ']'
		RULE_VALUE_IDENTIFIER_LBRACKET_RBRACKET_LBRACKET_RBRACKET = 101, // <Value> ::= IDENTIFIER '[' <Index> ']' '[' <Index> ']'
		RULE_VALUE_LBRACKET_RBRACKET = 102, // <Value> ::= '[' <SEMI> ']'
		RULE_VALUE_LT_GT = 103, // <Value> ::= '<' <ArgListOpt> '>'
		RULE_VALUE_LBRACE_RBRACE2 = 104, // <Value> ::= '{' <ArgListOpt> '}'
		RULE_VALUE_INDEX = 105, // <Value> ::= INDEX
		RULE_VALUE_SPAN = 106, // <Value> ::= SPAN
		RULE_VALUE = 107, // <Value> ::= <Literal>
		RULE_ARGLISTOPT = 108, // <ArgListOpt> ::= <ArgList>
		/// <summary>
		/// The empty production, which allows an empty argument list.
		/// </summary>
		RULE_ARGLISTOPT2 = 109, // <ArgListOpt> ::= 
		RULE_ARGLIST_COMMA = 110, // <ArgList> ::= <ArgList> ',' <Argument>
		RULE_ARGLIST_SPAN = 111, // <ArgList> ::= <ArgList> SPAN <Argument>
		RULE_ARGLIST_PIPE = 112, // <ArgList> ::= <ArgList> '|' <Argument>
		RULE_ARGLIST_PIPE_COMMA = 113, // <ArgList> ::= <ArgList> '|' <Argument> ',' <Argument>
		RULE_ARGLIST = 114, // <ArgList> ::= <Argument>
		RULE_ARGUMENT = 115  // <Argument> ::= <Expression>
    }
}
