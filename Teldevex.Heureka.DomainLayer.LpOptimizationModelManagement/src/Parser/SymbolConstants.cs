/*
 * Names the 109 symbol indices of the formula grammar, from 0 to 108 with no gaps, and pairs each
 * number with the terminal or nonterminal shown in its comment. The layout is fixed: six special
 * symbols first, then punctuation and operators, then keywords and token classes in alphabetical
 * order, and finally the angle-bracketed nonterminals that also appear in RuleConstants.
 */
namespace Teldevex.Heureka.DomainLayer.LpOptimizationModelManagement.Parser
{
    /// <summary>
    /// Internal and int-based, so a value can be cast directly to and from a symbol index number;
    /// inserting or removing an entry shifts every later value and breaks that correspondence.
    /// </summary>
    enum SymbolConstants : int
    {
        /// <summary>
        /// Indices 0 to 5 never appear as formula text: end of input, the error symbol, whitespace,
        /// and the three comment markers.
        /// </summary>
        SYMBOL_EOF = 0,                // (EOF)
        SYMBOL_ERROR = 1,              // (Error)
        SYMBOL_WHITESPACE = 2,         // (Whitespace)
        SYMBOL_COMMENTEND = 3,         // (Comment End)
        SYMBOL_COMMENTLINE = 4,        // (Comment Line)
        SYMBOL_COMMENTSTART = 5,       // (Comment Start)
        /// <summary>
        /// Operators and punctuation occupy 6 to 38 and are ordered by character rather than by
        /// meaning; for example, '-' is 6 while '-=' is 35.
        /// </summary>
        SYMBOL_MINUS = 6,              // '-'
        SYMBOL_EXCLAM = 7,             // '!'
        SYMBOL_EXCLAMEQ = 8,           // '!='
        SYMBOL_PERCENT = 9,            // '%'
        SYMBOL_PERCENTEQ = 10,          // '%='
        SYMBOL_AMPEQ = 11,              // '&='
        SYMBOL_LPARAN = 12,             // '('
        SYMBOL_RPARAN = 13,             // ')'
        SYMBOL_TIMES = 14,              // '*'
        SYMBOL_TIMESTIMES = 15,         // '**'
        SYMBOL_TIMESEQ = 16,            // '*='
        SYMBOL_COMMA = 17,              // ','
        SYMBOL_DIV = 18,                // '/'
        SYMBOL_DIVEQ = 19,              // '/='
        SYMBOL_COLONEQ = 20,            // ':='
        SYMBOL_SEMI = 21,               // ';'
        SYMBOL_LBRACKET = 22,           // '['
        SYMBOL_RBRACKET = 23,           // ']'
        SYMBOL_CARET = 24,              // '^'
        SYMBOL_CARETEQ = 25,            // '^='
        SYMBOL_LBRACE = 26,             // '{'
        SYMBOL_PIPE = 27,               // '|'
        SYMBOL_PIPEEQ = 28,             // '|='
        SYMBOL_RBRACE = 29,             // '}'
        SYMBOL_PLUS = 30,               // '+'
        SYMBOL_PLUSEQ = 31,             // '+='
        SYMBOL_LT = 32,                 // '<'
        SYMBOL_LTEQ = 33,               // '<='
        SYMBOL_EQ = 34,                 // '='
        SYMBOL_MINUSEQ = 35,            // '-='
        SYMBOL_EQEQ = 36,               // '=='
        SYMBOL_GT = 37,                 // '>'
        SYMBOL_GTEQ = 38,               // '>='
        /// <summary>
        /// Keywords run from 39 to 91 in alphabetical order, with token classes such as
        /// CHARLITERAL, DECLITERAL and STRINGLITERAL sorted in among them.
        /// </summary>
        SYMBOL_ABS = 39,                // ABS
        SYMBOL_AND = 40,                // AND
        SYMBOL_ARGMIN = 41,             // ARGMIN
        SYMBOL_BINARY = 42,             // BINARY
        SYMBOL_CARD = 43,               // CARD
        SYMBOL_CEIL = 44,               // CEIL
        SYMBOL_CHARLITERAL = 45,        // CHARLITERAL
        SYMBOL_CHECK = 46,              // CHECK
        SYMBOL_CHECKED = 47,            // CHECKED
        SYMBOL_CROSS = 48,              // CROSS
        SYMBOL_DECLITERAL = 49,         // DECLITERAL
        SYMBOL_DEFAULT = 50,            // DEFAULT
        SYMBOL_DO = 51,                 // DO
        SYMBOL_ELSE = 52,               // ELSE
        SYMBOL_END = 53,                // END
        SYMBOL_FALSE = 54,              // FALSE
        SYMBOL_FLOOR = 55,              // FLOOR
        SYMBOL_FORALL = 56,             // FORALL
        SYMBOL_HEXLITERAL = 57,         // HEXLITERAL
        /// <summary>
        /// Identifier is the only terminal written in mixed case; an identifier token carries index
        /// 58.
        /// </summary>
        SYMBOL_IDENTIFIER = 58,         // Identifier
        SYMBOL_IF = 59,                 // IF
        SYMBOL_IMPLICIT = 60,           // IMPLICIT
        SYMBOL_IN = 61,                 // IN
        SYMBOL_INDEX = 62,              // INDEX
        SYMBOL_INFINITY = 63,           // INFINITY
        SYMBOL_INTEGER = 64,            // INTEGER
        SYMBOL_INTER = 65,              // INTER
        SYMBOL_MAX = 66,                // MAX
        SYMBOL_MIN = 67,                // MIN
        SYMBOL_MOD = 68,                // MOD
        SYMBOL_NULL = 69,               // NULL
        SYMBOL_OR = 70,                 // OR
        SYMBOL_PRINT = 71,              // PRINT
        SYMBOL_PRIORITY = 72,           // PRIORITY
        SYMBOL_PROD = 73,               // PROD
        SYMBOL_PROJ = 74,               // PROJ
        SYMBOL_REAL = 75,               // REAL
        SYMBOL_REALLITERAL = 76,        // REALLITERAL
        SYMBOL_SGN = 77,                // SGN
        SYMBOL_SPAN = 78,               // SPAN
        SYMBOL_SQRT = 79,               // SQRT
        SYMBOL_STRINGLITERAL = 80,      // STRINGLITERAL
        SYMBOL_SUM = 81,                // SUM
        SYMBOL_SYMDIFF = 82,            // SYMDIFF
        SYMBOL_THEN = 83,               // THEN
        SYMBOL_TO = 84,                 // TO
        SYMBOL_TRUE = 85,               // TRUE
        SYMBOL_UNCHECKED = 86,          // UNCHECKED
        SYMBOL_UNION = 87,              // UNION
        SYMBOL_VABS = 88,               // VABS
        SYMBOL_VIF = 89,                // VIF
        SYMBOL_WITH = 90,               // WITH
        SYMBOL_WITHOUT = 91,            // WITHOUT
        /// <summary>
        /// Nonterminals take 92 to 108, again in alphabetical order, and match the left-hand sides
        /// named in the RuleConstants comments.
        /// </summary>
        SYMBOL_ADDEXP = 92,             // <AddExp>
        SYMBOL_ANDEXP = 93,             // <AndExp>
        SYMBOL_ARGLIST = 94,            // <ArgList>
        SYMBOL_ARGLISTOPT = 95,         // <ArgListOpt>
        SYMBOL_ARGUMENT = 96,           // <Argument>
        SYMBOL_COMPAREEXP = 97,         // <CompareExp>
        SYMBOL_EQUALITYEXP = 98,        // <EqualityExp>
        SYMBOL_EXPRESSION = 99,         // <Expression>
        SYMBOL_LITERAL = 100,            // <Literal>
        SYMBOL_MULTEXP = 101,            // <MultExp>
        SYMBOL_NEGATEEXP = 102,          // <NegateExp>
        SYMBOL_OREXP = 103,              // <OrExp>
        SYMBOL_PRIMARYEXP = 104,         // <PrimaryExp>
        SYMBOL_STATEMENT = 105,          // <Statement>
        SYMBOL_STATEMENTLIST = 106,      // <StatementList>
        SYMBOL_VALUE = 107,              // <Value>
        /// <summary>
        /// SYMBOL_XOREXP at 108 is the highest index, so a table indexed by symbol needs 109 slots.
        /// </summary>
        SYMBOL_XOREXP = 108              // <XorExp>
    }

}
