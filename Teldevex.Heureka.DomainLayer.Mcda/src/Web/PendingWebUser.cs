using System;
using System.Runtime.Serialization;

namespace Teldevex.Heureka.DomainLayer.Mcda.Web
{
	/// <summary>
	/// A user invited to the web application who has not registered yet: the registration token
	/// that the invitation carries, and whether more than one user may register with it.
	/// </summary>
	[Serializable]
	public class PendingWebUser : WebUser
	{
		public PendingWebUser()
		{
		}

		public PendingWebUser(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
		}

		public string RegistrationToken { get; set; }

		public bool MultiUse { get; set; }

		public override StakeholderType StakeholderType
		{
			get { return StakeholderType.PendingWeb; }
		}
	}
}
