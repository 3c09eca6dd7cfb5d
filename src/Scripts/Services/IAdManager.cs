/*
 * Rewarded videos and banners behind one interface, with events for a video becoming ready,
 * failing, completing and closing.
 */
using System;
using System.Collections.Generic;

namespace Assets.Services
{
	/// <summary>
	/// Ad manager: rewarded videos and banners.
	/// </summary>
	public interface IAdManager
	{
		event EventHandler<EventArgs> VideoAdClosed;
		event EventHandler<EventArgs> VideoAdCompleted;
		event EventHandler<EventArgs> VideoAdError;
		event EventHandler<EventArgs> VideoAdReady;

		/// <summary>
		/// GameDirector calls this once, when its AdManager is first read.
		/// </summary>
		void Init();
		void RequestVideoAd();
		void ShowVideoAd();
		void ShowBannerAd();
		void HideBannerAd();
		List<AdEvent> GetVideoAdEvents();
	}
}
