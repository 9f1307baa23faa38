/*
 * Fails when any space-separated word exactly matches a keyword, using the HashSet's default
 * case-sensitive comparison. The error message is a format string, and {0} receives the first
 * matching word. For example, "select from x" with the keyword "from" fails and passes "from".
 */
using System.Collections.Generic;
using System.Linq;

namespace Teldevex.Heureka.BaseLayer.Utilities.StringValidation.Validators {
    public class KeyWordValidator : StringValidator {
        private readonly HashSet<string> _words;

        public KeyWordValidator(IEnumerable<string> keyWords, string errorMessage) :base(errorMessage) {           
            _words = keyWords.ToHashSet();
        }

        public override ValidationResult Validate(string input) {
            string keyword = input.Split(' ').FirstOrDefault(s => _words.Contains(s));
            if (keyword == null) return ValidationResult.Success();
            else return ValidationResult.Fail(string.Format(ErrorMessage, keyword));            
        }
    }
}
