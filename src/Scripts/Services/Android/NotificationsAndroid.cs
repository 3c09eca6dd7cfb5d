using Assets.Config;
using UnityEngine;

namespace Assets.Services.Android
{
	/// <summary>
	/// Local notifications, through the game's Android plugin.
	/// </summary>
	public class NotificationsAndroid
	{
		#region Public Methods

		/// <summary>
		/// Sets the reminder that the welcome-back coins are full.
		/// </summary>
		public void SetNotifications()
		{
			long delay = (long)GlobalSettings.Instance.OutsideGameMaxBonusTime.TotalMilliseconds;
			GetPlugin().CallStatic("SetNotification", _notificationId, delay, GlobalSettings.Instance.ShareSubject, "Your free coins are waiting for you!");
		}

		/// <summary>
		/// Cancels the reminder.
		/// </summary>
		public void CancelNotifications()
		{
			GetPlugin().CallStatic("CancelNotification", _notificationId);
		}

		#endregion

		#region Private Methods

		private AndroidJavaClass GetPlugin()
		{
			return new AndroidJavaClass("com.velrezo.androidplugins.AndroidServices");
		}

		#endregion

		#region Private Fields

		private int _notificationId = 1;

		#endregion
	}
}
