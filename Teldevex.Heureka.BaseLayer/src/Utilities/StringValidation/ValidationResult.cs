/*
 * Holds the outcome of one string check: a validity flag and, on failure, a message. The
 * constructor is private, so the two factory methods are the only way to create one, and the flag
 * always matches the way the result was made.
 */
#nullable enable

namespace Teldevex.Heureka.BaseLayer.Utilities.StringValidation
{
    /// <summary>
    /// A succinct object containing the result of a string validation.
    /// </summary>
    public class ValidationResult
    {
        /// <summary>
        /// A boolean denoting whether or not the inputted string was valid.
        /// </summary>
        public bool IsValid { get; }

        /// <summary>
        /// A string containing information about why the input failed.
        /// Null if <see cref="IsValid"/> is true.
        /// </summary>
        public string? ErrorMessage { get; }

        private ValidationResult(bool isValid, string? errorMessage = null)
        {
            IsValid = isValid;
            // Both properties are set only here, so a result never changes after creation.
            ErrorMessage = errorMessage;
        }

        /// <summary>
        /// Creates a validation object signifying that the provided input was valid.
        /// </summary>
        public static ValidationResult Success() => new ValidationResult(true, null);

        /// <summary>
        /// Creater a validation object signifying that the provided string failed the
        /// validation and hints to the cause of the failure.
        /// </summary>
        /// <param name="errorMessage">A message describing why the string was invalid.</param>
        public static ValidationResult Fail(string errorMessage) => new ValidationResult(false, errorMessage);
    }
}
