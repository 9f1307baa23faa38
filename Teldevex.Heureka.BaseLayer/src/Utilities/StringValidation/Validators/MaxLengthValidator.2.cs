/*
 * Passes when the input length is at most the limit. For example, a limit of 10 accepts exactly 10
 * characters and rejects 11.
 */
namespace Teldevex.Heureka.BaseLayer.Utilities.StringValidation.Validators {
    public class MaxLengthValidator : StringValidator {
        private readonly int _maxLength;

        public MaxLengthValidator(int maxLength, string errorMessage) : base(errorMessage) {
            _maxLength = maxLength;
        }
        public override ValidationResult Validate(string input) {
            if (input.Length <= _maxLength) return ValidationResult.Success();
            else return ValidationResult.Fail(ErrorMessage);
        }
    }
}
