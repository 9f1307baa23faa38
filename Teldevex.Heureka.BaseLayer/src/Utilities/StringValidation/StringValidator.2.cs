using Teldevex.Heureka.BaseLayer.Properties;

namespace Teldevex.Heureka.BaseLayer.Utilities.StringValidation
{
    /// <summary>
    /// Used for validating strings before commiting or updating to a database, usually used for database field validation.
    /// </summary>
    public abstract class StringValidator
    {
        protected string ErrorMessage;

        protected StringValidator(string errorMessage)
        {
            ErrorMessage = errorMessage;
        }

        /// <summary>
        /// Each subclass decides validity; ErrorMessage is the text set by its constructor for
        /// failing input.
        /// </summary>
        public abstract ValidationResult Validate(string input);
    }
}
