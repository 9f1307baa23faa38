using System;

namespace Teldevex.Heureka.BaseLayer.Utilities
{
  public static class ExceptionExtension
  {
    /// <summary>
    /// Gets the inner most exception of a given exceptions InnerException
    /// tree.
    /// </summary>
    /// <param name="ex">The given exception from which to reach its deepest inner exception.</param>
    /// <returns>Returns the inner most described exception of a given</returns>
    public static Exception GetInnermostException(this Exception ex)
    {
      while (ex.InnerException != null)
        ex = ex.InnerException;

      return ex;
    }
  }
}
