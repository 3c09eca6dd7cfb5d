namespace Assets.Services
{
	/// <summary>
	/// Ad event.
	/// </summary>
	public class AdEvent
	{
		#region Constructors

		/// <summary>
		/// One rewarded video request or load error, kept in the ad manager's event list.
		/// </summary>
		public AdEvent()
		{
		}

		#endregion

		#region Public Properties

		/// <summary>
		/// Gets or sets the provider.
		/// </summary>
		/// <value>The provider.</value>
		public string Provider { get; set; }

		/// <summary>
		/// Gets or sets the event type.
		/// </summary>
		/// <value>The event type.</value>
		public AdEventType EventType { get; set; }

		/// <summary>
		/// Gets or sets the message.
		/// </summary>
		/// <value>The message.</value>
		public string Message { get; set; }

		#endregion
	}
}
