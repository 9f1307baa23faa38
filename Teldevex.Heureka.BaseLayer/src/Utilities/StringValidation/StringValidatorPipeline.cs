/*
 * Runs a chain of string validators over one input in the order they were added and reports the
 * first failure. Add and AddRange return the same pipeline, so validators can be chained before
 * Validate is called.
 */
using System.Collections.Generic;

namespace Teldevex.Heureka.BaseLayer.Utilities.StringValidation
{
    /// <summary>
    /// Pipeline capable of validating string inputs by using the
    /// <see cref="IStringValidator"/> classes
    /// </summary>
    public class StringValidatorPipeline
    {
        private readonly List<IStringValidator> _validators = new List<IStringValidator>();

        /// <summary>
        /// Adds a validator to the list of validators used by the validation pipeline
        /// </summary>
        /// <param name="validator">The validator to add to the pipeline</param>
        public StringValidatorPipeline Add(IStringValidator validator)
        {
            _validators.Add(validator);
            return this;
        }

        /// <summary>
        /// Adds a validator to the list of validators used by the validation pipeline
        /// </summary>
        /// <param name="validators">An IEnumerable to add to the pipeline</param>
        public StringValidatorPipeline AddRange(params IStringValidator[] validators)
        {
            // Duplicates are kept, and each occurrence runs once.
            foreach (var validator in validators)
                _validators.Add(validator);
            return this;
        }

        /// <summary>
        /// Validates a given <paramref name="input"/> against the pipeline.
        /// </summary>
        /// <param name="input">The string to be validated.</param>
        /// <returns>An object containing information about wether or not the
        ///          validation was successful, and what error messages were
        ///          raised.</returns>
        public ValidationResult Validate(string input)
        {
            foreach (var validator in _validators)
            {
                // Validation stops at the first failing validator, so later validators never run
                // and only one error message comes back. The order in which validators were added
                // decides which message wins.
                var result = validator.Validate(input);
                if (!result.IsValid)
                    return result;
            }
            // An empty pipeline accepts every input.
            return ValidationResult.Success();
        }
    }
}
