/*
 * Rejects input that contains a reserved word as a whole space-separated token, matched
 * case-insensitively. It records the word it found so the error message function can show it.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Teldevex.Heureka.BaseLayer.Utilities.StringValidation.Validators
{
    /// <summary>
    /// A validator for validating string inputs based on if they contain certain keywords.
    /// </summary>
    public class KeyWordValidator : StringValidator<KeyWordValidator>
    {
        private readonly HashSet<string> _words;

        /// <summary>
        /// Create a new validator capable of validating any string containing certain keywords.
        /// </summary>
        /// <param name="keyWords">The keywords to validate against</param>
        public KeyWordValidator(IEnumerable<string> keyWords, Func<KeyWordValidator, string> errorMessageFunc)
            : base(errorMessageFunc)
        {
            // The case-insensitive comparer means keywords that differ only in case collapse into
            // one entry.
            _words = keyWords.ToHashSet(StringComparer.OrdinalIgnoreCase);
        }

        /// <summary>
        /// A string containing the keyword that the input string contained.
        /// </summary>
        public string? ReservedWord { get; private set; }

        /// <summary>
        /// Validates a given <paramref name="input"/> against the
        /// constraints of the implementing class.
        /// </summary>
        /// <param name="input">The string value to be validated.</param>
        /// <returns>True if <paramref name="input"/> passed the validation, otherwise false.</returns>
        public override ValidationResult Validate(string input)
        {
            // Only the space character splits tokens. With the keyword select, "Select all" sets
            // ReservedWord to Select, while "selected" and "a\tselect" pass. The first match in
            // input order wins.
            ReservedWord = input.Split(' ').FirstOrDefault(s => _words.Contains(s));
            // ReservedWord is set before ErrorMessageFunc runs, and it is reset to null on
            // success.
            return ReservedWord is null
                   ? ValidationResult.Success()
                   : ValidationResult.Fail(ErrorMessageFunc(this));
        }
    }
}
