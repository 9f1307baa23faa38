/*
 * Runs string validators in the order they were added and returns the first failing result
 * unchanged. Later validators are skipped once one fails. An empty pipeline or a full pass yields
 * Success. Add and AddRange return the same instance, so calls can be chained.
 */
using Teldevex.Heureka.BaseLayer.Utilities.StringValidation.Validators;
using System.Collections.Generic;

namespace Teldevex.Heureka.BaseLayer.Utilities.StringValidation {
    public class StringValidatorPipeline {
        private readonly List<StringValidator> _validators = new List<StringValidator>();
        public StringValidatorPipeline Add(StringValidator validator) {
            _validators.Add(validator);
            return this;
        }
        public StringValidatorPipeline AddRange(params StringValidator[] validators) {
            foreach (var v in validators) { _validators.Add(v); }
            return this;
        }

        public ValidationResult Validate(string input) {
            foreach (var validator in _validators) {
                var result = validator.Validate(input);
                if (!result.IsValid) {
                    return result;
                }
            }
            return ValidationResult.Success();
        }
    }
}
