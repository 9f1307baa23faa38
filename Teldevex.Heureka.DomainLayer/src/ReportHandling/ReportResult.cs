/*
 * Holds a result header, fixed at construction, together with a map from integer keys to domain
 * name strings that starts empty and can be replaced.
 */
using Teldevex.Heureka.DomainLayer.ResultHandling;
using System.Collections.Generic;


namespace Teldevex.Heureka.DomainLayer.ReportHandling
{
    public class ReportResult
    {
        private IResultHeader _resultHeader;
        private Dictionary<int, string> _forestDomains;

         #region Constructor
         public ReportResult(IResultHeader resultHeader)
         {
              _resultHeader = resultHeader;
              _forestDomains = new Dictionary<int, string>();
         }
         #endregion

         #region Properties

		  public IResultHeader ResultHeader
		  {
				get { return _resultHeader; }
		  }

          public Dictionary<int, string> ForestDomains
          {
              get { return _forestDomains; }
              // Assigning swaps the whole map, so the constructor's empty dictionary is discarded.
              set { _forestDomains = value; }
          }
      #endregion
    }
}
