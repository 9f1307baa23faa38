/*
 * Base class for validators whose error text is built by a function. Through the TSelf parameter,
 * that function receives the concrete validator itself, so the message can read subclass state
 * such as a limit or a matched word.
 */
#nullable enable

using System;

namespace Teldevex.Heureka.BaseLayer.Utilities.StringValidation
{
    /// <summary>
    /// Base class for all string validators
    /// </summary>
    public abstract class StringValidator<TSelf> : IStringValidator where TSelf : StringValidator<TSelf>
    {
        /// <summary>
        /// Function generating the error message telling the user why the validation.
        /// Was invalid.
        /// </summary>
        protected Func<TSelf, string> ErrorMessageFunc;

        /// <summary>
        /// Validation method, returning if the inputted value was valid or not.
        /// </summary>
        /// <param name="input">Value to be validated</param>
        /// <returns>True if the <paramref name="input"/> passed the validation, otherwise false.</returns>
        public abstract ValidationResult Validate(string input);

        /// <inheritdoc/>
        protected StringValidator(Func<TSelf, string> errorMessageFunc)
        {
            // The function is only stored here. Subclasses call it when a check fails.
            ErrorMessageFunc = errorMessageFunc;
        }

    }
}
