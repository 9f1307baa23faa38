/*
 * Exception helpers: one flattens an exception chain into text, the other sets a help link
 * fluently.
 */
using System;

namespace Teldevex.Heureka.BaseLayer.ErrorHandling {
    static public class ErrorHelper {

        /// <summary>
        /// Adds each message from exception down its inner chain, each after "\nInner Exception: ".
        /// For example, "Err" with A wrapping B gives "Err\nInner Exception: A\nInner Exception:
        /// B"; a null exception returns s unchanged.
        /// </summary>
        static public string CreateFriendlyExceptionRecursive(string s, Exception exception) {
            if (exception == null)
                return s;

            s += "\nInner Exception: " + exception.Message;
            if (exception.InnerException != null)
                s = CreateFriendlyExceptionRecursive(s, exception.InnerException);

            return s;
        }

        static public Exception SetHelpLink(this Exception ex, string helpLink) {
            ex.HelpLink = helpLink;
            // Returns the same instance, so it can be used inline in a throw.
            return ex;
        }
    }
}
