/*
 * Checks an input string and returns a ValidationResult that describes the outcome.
 */
namespace Teldevex.Heureka.BaseLayer.Utilities.StringValidation
{
    public interface IStringValidator
    {
        ValidationResult Validate(string input);
    }
}
