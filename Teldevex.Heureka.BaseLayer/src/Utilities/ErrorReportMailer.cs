using System.Collections.Generic;
using System.Net.Http;

namespace Teldevex.Heureka.BaseLayer.Utilities
{
  /// <summary>
  /// Sends error reports to our web server.
  /// </summary>
  public static class ErrorReportMailer
  {
    /// <summary>
    /// Sends an error report table with a given name, email, title and body 
    /// to the server.
    /// </summary>
    /// <param name="name">The sender's name.</param>
    /// <param name="email">The sender's contact email.</param>
    /// <param name="description">The description provided by the sender.</param>
    /// <param name="stacktrace">Stack trace of the exception.</param>
    /// <returns>The HTTP response to the sent error report.</returns>
    public static HttpResponseMessage SendData(string name, string email, string description, string stacktrace)
    {
      HttpClient client = HttpClientManager.Instance;

      var values = new[]
      {
        new KeyValuePair<string, string>("name", name),
        new KeyValuePair<string, string>("from", email),
        new KeyValuePair<string, string>("body", description + "\n\n" + stacktrace)
      };

      var content = new FormUrlEncodedContent(values);
      var response = client.PostAsync("https://www.bugreports.example/bugreport.php", content).Result;
      var responseString = response.Content.ReadAsStringAsync().Result;
      response.ReasonPhrase = responseString;

      return response;
    }
  }
}
