/*
 * Immutable record that holds either a value or an error, flagged by IsSuccess. Success and
 * Failure leave the unused side at its default.
 */
namespace Teldevex.Heureka.BaseLayer.Utilities
{
    public record Result<TValue, TError>(TValue? Value, TError? Error, bool IsSuccess)
    {

        public static Result<TValue, TError> Success(TValue value)
            => new(value, default(TError), true);

        public static Result<TValue, TError> Failure(TError error) 
            => new(default, error, false);
    }
}
