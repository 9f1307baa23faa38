/*
 * Follows InnerException links to the deepest exception, returning the argument itself when it has
 * none.
 */
using System;

namespace Teldevex.Heureka.BaseLayer.Utilities
{
    public static class ExceptionExtension
    {
        public static Exception GetInnermostException(this Exception ex)
        {
            for ( ; ex.InnerException != null; ex= ex.InnerException){}

            return ex;
        }
    }
}
