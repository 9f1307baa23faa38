using System.ComponentModel;

namespace Teldevex.Heureka.Geoprocessing.Helpers
{
    /// <summary>
    /// Custom event arguments with added message
    /// </summary>
    public class CustomProgressChangedEventArgs : ProgressChangedEventArgs
    {
        /// <summary>
        /// Message defintion
        /// </summary>
        public string Message { get; set; }

        /// <summary>
        /// Progress percentage
        /// </summary>
        public new int ProgressPercentage { get; set; }

        /// <summary>
        /// Starts false and can be set by a handler.
        /// </summary>
        public bool Cancel { get; set; }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="progressPercentage">Progress percentage</param>
        /// <param name="message">Progress message</param>
        public CustomProgressChangedEventArgs(int progressPercentage, string message) : base(progressPercentage, message)
        {
            // Message holds the same value that is also passed to the base as UserState.
            Message = message;
            // Sets the writable hiding property. Code reading through a ProgressChangedEventArgs
            // reference still sees the value given to the base constructor.
            ProgressPercentage = progressPercentage;
        }
    }
}
