/*
 * Accepts input only when the supplied regular expression matches all of it, judged by the first
 * match found.
 */
using System;
using System.Text.RegularExpressions;

namespace Teldevex.Heureka.BaseLayer.Utilities.StringValidation.Validators
{
    /// <summary>
    /// A validator for validating the string input based on a regex pattern.
    /// </summary>
    public class RegexFilterValidator : StringValidator<RegexFilterValidator>
    {
        private readonly Regex _regex;

        /// <summary>
        /// Creates a new validator capable of validating whether or not a string
        /// matches a given regular expression.
        /// </summary>
        public RegexFilterValidator(Regex regex, Func<RegexFilterValidator, string> errorMessageFunc)
            : base(errorMessageFunc)
        {
            _regex = regex;
        }

        /// <summary>
        /// Validates a given <paramref name="input"/> against the
        /// constraints of the implementing class.
        /// </summary>
        /// <param name="input">The string value to be validated.</param>
        /// <returns>True if <paramref name="input"/> passed the validation, otherwise false.</returns>
        public override ValidationResult Validate(string input)
        {
            // The first match must be as long as the input, which forces it to span the whole
            // string. With [a-z]+, "abc" passes, while "abc1" and "1abc" fail because their match
            // length is 3 of 4. Empty input passes, since a failed or empty match both have length
            // 0.
            return _regex.Match(input).Length == input.Length
                   ? ValidationResult.Success()
                   : ValidationResult.Fail(ErrorMessageFunc(this));
        }
    }
}
