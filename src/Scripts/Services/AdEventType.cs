namespace Assets.Services
{
	/// <summary>
	/// Ad event type.
	/// </summary>
	public enum AdEventType
	{
		/// <summary>
		/// The underlying values follow declaration order: Request is 0, Error is 1.
		/// </summary>
		Request,
		Error
	}
}
