/*
 * Fails input that is null, empty or made only of whitespace, and passes everything else.
 */
using System;

namespace Teldevex.Heureka.BaseLayer.Utilities.StringValidation.Validators
{
    /// <summary>
    /// A validator for validating string inputs based on wether or not they are empty.
    /// </summary>
    public class NotEmptyValidator : StringValidator<NotEmptyValidator>
    {
        /// <summary>
        /// Creates a new validator capable of validating wether or not a given string was empty.
        /// </summary>
        public NotEmptyValidator(Func<NotEmptyValidator, string> errorMessageFunc)
            : base(errorMessageFunc)
        {
        }

        /// <summary>
        /// Validates a given <paramref name="input"/> against the
        /// constraints of the implementing class.
        /// </summary>
        /// <param name="input">The string value to be validated.</param>
        /// <returns>True if <paramref name="input"/> passed the validation, otherwise false.</returns>
        public override ValidationResult Validate(string input)
        {
            // IsNullOrWhiteSpace covers all three cases, so "  " and "\t" fail while " a " passes.
            // Unlike the other validators here, this one accepts null input without throwing.
            return string.IsNullOrWhiteSpace(input)
                   ? ValidationResult.Fail(ErrorMessageFunc(this))
                   : ValidationResult.Success();
        }
    }
}
