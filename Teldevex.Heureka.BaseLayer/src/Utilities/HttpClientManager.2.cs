/*
 * Hands out one HttpClient per process, created on the first read of Instance and reused after
 * that.
 */
using System.Net.Http;

namespace Teldevex.Heureka.BaseLayer.Utilities
{
    public static class HttpClientManager
    {
        static HttpClient _instance;
        public static HttpClient Instance
        {
            get
            {
                if (_instance == null)
                    _instance = new HttpClient();
                return _instance;
            }
        }
    }
}
