using System.Net.Http;

namespace Teldevex.Heureka.BaseLayer.Utilities
{
  /// <summary>
  /// Wrapper around the .NET HttpClient that dispenses HttpClients as singletons
  /// and provides easy access to certain variables in the HttpClient.
  /// </summary>
  public static class HttpClientManager
  {
    private static HttpClient _instance;

    public static HttpClient Instance
    {
      get
      {
        if (_instance == null)
        {
          _instance = new HttpClient();
        }

        return _instance;
      }
    }
  }
}
