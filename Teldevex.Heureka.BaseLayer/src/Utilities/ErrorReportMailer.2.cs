/*
 * Posts a bug report as the form fields name, from and body, using the shared HTTP client, and
 * blocks until the reply arrives. The body is the description, a blank line and the stack trace.
 */
using System.Collections.Generic;

namespace Teldevex.Heureka.BaseLayer.Utilities
{
    public static class ErrorReportMailer
    {
        public static System.Net.Http.HttpResponseMessage SendData(string name, string email, string description, string stacktrace)
        {
            var httpClient = HttpClientManager.Instance;

            var content = new System.Net.Http.FormUrlEncodedContent(new[]
            {
                new KeyValuePair<string, string>("name", name),
                new KeyValuePair<string, string>("from", email),
                new KeyValuePair<string, string>("body", description + "\n\n" + stacktrace),
            });

            var res = httpClient.PostAsync("https://www.bugreports.example/bugreport.php", content).Result;

            string resStr = res.Content.ReadAsStringAsync().Result;

            // The reply body replaces ReasonPhrase, so callers read the server's answer from it.
            res.ReasonPhrase = resStr;

            return res;
        }
    }
}
