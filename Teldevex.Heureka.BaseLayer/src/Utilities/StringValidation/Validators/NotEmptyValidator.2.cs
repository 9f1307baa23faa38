/*
 * Fails for null, empty or whitespace-only input such as "   ", and passes anything with a visible
 * character.
 */
namespace Teldevex.Heureka.BaseLayer.Utilities.StringValidation.Validators {
    public class NotEmptyValidator : StringValidator {
        public NotEmptyValidator(string errorMessage) : base(errorMessage) {

        }
        public override ValidationResult Validate(string input) {
            return string.IsNullOrWhiteSpace(input) ? ValidationResult.Fail(ErrorMessage) : ValidationResult.Success();
        }
    }
}
