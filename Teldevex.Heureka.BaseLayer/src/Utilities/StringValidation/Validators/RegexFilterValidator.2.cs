/*
 * Passes only when the first regex match is as long as the whole input, meaning it covers it. For
 * example, [a-z]+ on "abc1" matches "abc", length 3 against 4, and fails.
 */
using System.Text.RegularExpressions;

namespace Teldevex.Heureka.BaseLayer.Utilities.StringValidation.Validators {
    public class RegexFilterValidator : StringValidator {
        private Regex _regex;
        public RegexFilterValidator(Regex regex, string errorMessage) :base(errorMessage) {
            _regex = regex;
        }

        public override ValidationResult Validate(string input) {
            return _regex.Match(input).Length == input.Length ? ValidationResult.Success() : ValidationResult.Fail(ErrorMessage);
        }
    }
}
