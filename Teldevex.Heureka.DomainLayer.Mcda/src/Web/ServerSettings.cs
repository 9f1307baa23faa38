using System.ComponentModel;
using Teldevex.Heureka.BaseLayer.AppSettings;
using Teldevex.Heureka.DomainLayer.Mcda.Properties;

namespace Teldevex.Heureka.DomainLayer.Mcda.Web
{
	/// <summary>
	/// The PlanEval web server a model is published to (its address and the account that logs in)
	/// and the mail server that sends the registration links to invited users.
	/// </summary>
	public class ServerSettings : AppSettingsCategorySimple
	{
		public override string GetCategoryName()
		{
			return Resources.ServerSettings_Title;
		}

		/// <summary>
		/// The address of the web site, scheme included; images are posted to its /Upload.
		/// </summary>
		[DefaultValue("")]
		public string CompleteWebServer { get; set; }

		[DefaultValue("")]
		public string Login { get; set; }

		[DefaultValue("")]
		[PasswordPropertyText(true)]
		public string Password { get; set; }

		[DefaultValue(false)]
		public bool SmtpEnableSendout { get; set; }

		[DefaultValue("")]
		public string SmtpServer { get; set; }

		public int SmtpPort { get; set; }

		[DefaultValue(false)]
		public bool SmtpSsl { get; set; }

		[DefaultValue("")]
		public string SmtpLogin { get; set; }

		[DefaultValue("")]
		[PasswordPropertyText(true)]
		public string SmtpPassword { get; set; }

		/// <summary>
		/// The sender of the registration mails; the SMTP login when empty.
		/// </summary>
		[DefaultValue("")]
		public string SmtpSenderAddress { get; set; }

		[DefaultValue("")]
		public string SmtpDisplayName { get; set; }
	}
}
