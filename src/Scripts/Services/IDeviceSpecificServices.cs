using Assets.Config;

namespace Assets.Services
{
	/// <summary>
	/// The device's services: sharing, reviews, support e-mail and the maker's other apps.
	/// </summary>
	public interface IDeviceSpecificServices
	{
		void GetMoreApps();
		void Review();
		void Share(string subject, string text);
		void SendSupportEmail(string recipient, string subject);

		/// <summary>
		/// Shares the game's store link.
		/// </summary>
		void Share()
		{
			Share(GlobalSettings.Instance.ShareSubject, GlobalSettings.Instance.ShareText);
		}

		/// <summary>
		/// Writes to the game's support.
		/// </summary>
		void SendSupportEmail()
		{
			SendSupportEmail(GlobalSettings.Instance.SupportEmail, GlobalSettings.Instance.SupportEmailSubject);
		}
	}
}
