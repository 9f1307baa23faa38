/*
 * Fails only when the input contains the space character, so tabs and other whitespace still pass.
 */
namespace Teldevex.Heureka.BaseLayer.Utilities.StringValidation.Validators {
    public class WhiteSpaceValidator : StringValidator {

        public WhiteSpaceValidator(string errorMessage) :base(errorMessage) {
        }

        public override ValidationResult Validate(string input) {
            return input.Contains(" ") ? ValidationResult.Fail(ErrorMessage) : ValidationResult.Success();
        }
    }
}
