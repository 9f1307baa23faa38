/*
 * Fails input that contains a space character and passes anything else.
 */
using System;

namespace Teldevex.Heureka.BaseLayer.Utilities.StringValidation.Validators
{
    /// <summary>
    /// A validator for validating if a given string contains any whitespace
    /// </summary>
    public class WhiteSpaceValidator : StringValidator<WhiteSpaceValidator>
    {
        /// <summary>
        /// Creates a new validator capable of validating wether or not a given string
        /// contained any whitespace.
        /// </summary>
        public WhiteSpaceValidator(Func<WhiteSpaceValidator, string> errorMessageFunc)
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
            // Only the plain space ' ' is checked, so tabs, line breaks and other Unicode
            // whitespace pass. For example, "a b" fails and "a\tb" passes.
            return input.Contains(" ")
                   ? ValidationResult.Fail(ErrorMessageFunc(this))
                   : ValidationResult.Success();
        }
    }
}
