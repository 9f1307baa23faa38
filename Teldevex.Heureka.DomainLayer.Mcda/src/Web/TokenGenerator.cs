using System;
using Teldevex.Heureka.BaseLayer.AppSettings;

namespace Teldevex.Heureka.DomainLayer.Mcda.Web
{
	/// <summary>
	/// The registration links that invite a pending web user to the PlanEval web site.
	/// </summary>
	public static class TokenGenerator
	{
		/// <summary>
		/// The web site's registration page (ServerSettings.CompleteWebServer) with the token and
		/// the invited address.
		/// </summary>
		public static string GetCompleteURL(string token, string email)
		{
			return AppSettingsManager.Settings<ServerSettings>().CompleteWebServer + "/Account/Register?token=" + Uri.EscapeDataString(token)
				+ "&email=" + Uri.EscapeDataString(email);
		}
	}
}
