/*
 * Accepts input whose length does not exceed MaxLength. Otherwise it fails with a message built
 * from this validator, so the message can include MaxLength.
 */
using System;

namespace Teldevex.Heureka.BaseLayer.Utilities.StringValidation.Validators
{
    /// <summary>
    /// A validator for validating string inputs based on
    /// wether or not they are longer than a set maximum length.
    /// </summary>
    public class MaxLengthValidator : StringValidator<MaxLengthValidator>
    {
        /// <summary>
        /// Create a new validator capable of validate strings based on if they
        /// are longer than a given length.
        /// </summary>
        /// <param name="maxLength">The maximum allowed length of a string.</param>
        public MaxLengthValidator(int maxLength, Func<MaxLengthValidator, string> errorMessageFunc)
            : base(errorMessageFunc)
        {
            // No range check is made, so a negative maxLength rejects every string, even the empty
            // one.
            MaxLength = maxLength;
        }

        /// <summary>
        /// The maximum allowed length of a string to pass the validation.
        /// </summary>
        public int MaxLength { get; }

        /// <summary>
        /// Validates a given <paramref name="input"/> against the
        /// constraints of the implementing class.
        /// </summary>
        /// <param name="input">The string value to be validated.</param>
        /// <returns>True if <paramref name="input"/> passed the validation, otherwise false.</returns>
        public override ValidationResult Validate(string input)
        {
            // The limit is inclusive and counts UTF-16 chars. With MaxLength 5, "abcde" passes and
            // "abcdef" fails.
            return input.Length <= MaxLength
                   ? ValidationResult.Success()
                   : ValidationResult.Fail(ErrorMessageFunc(this));
        }
    }
}
