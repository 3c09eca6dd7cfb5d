using System;
using System.Collections.Generic;
using Assets.Config;
using UnityEngine;

namespace Assets.Services.Android
{
	/// <summary>
	/// Ad manager Android.
	/// </summary>
	public class AdManagerAndroid : AppodealAds.Unity.Common.IRewardedVideoAdListener, IAdManager
	{
		#region Events

		/// <summary>
		/// Occurs when video ad cancelled.
		/// </summary>
		public event EventHandler<EventArgs> VideoAdCancelled;

		/// <summary>
		/// Occurs when video ad closed.
		/// </summary>
		public event EventHandler<EventArgs> VideoAdClosed;

		/// <summary>
		/// Occurs when video ad completed.
		/// </summary>
		public event EventHandler<EventArgs> VideoAdCompleted;

		/// <summary>
		/// Occurs when video ad errored.
		/// </summary>
		public event EventHandler<EventArgs> VideoAdError;

		/// <summary>
		/// Occurs when video ad ready.
		/// </summary>
		public event EventHandler<EventArgs> VideoAdReady;

		#endregion

		#region Public Methods

		/// <summary>
		/// Init this instance.
		/// </summary>
		public void Init()
		{
			// Repeated calls do nothing, so the app key and event list are set only once.
			if (_initialized)
			{
				return;
			}

			// The Amazon Underground build has its own app key, which must be chosen before
			// initialize below.
			if (GlobalSettings.Instance.IsAmazonUnderground)
			{
				_appId = "YOUR_APPODEAL_AMAZON_UNDERGROUND_APP_KEY";
			}

			// The list exists only after Init, so requests or load failures before Init would hit
			// a null list.
			_videoAdEvents = new List<AdEvent>();

			// The flag is set before the SDK calls, so if one throws, later Init calls still
			// return early.
			_initialized = true;

			AppodealAds.Unity.Api.Appodeal.disableLocationPermissionCheck();
			// With auto caching off, a rewarded video is fetched only when RequestVideoAd calls
			// cache.
			AppodealAds.Unity.Api.Appodeal.setAutoCache(AppodealAds.Unity.Api.Appodeal.REWARDED_VIDEO, false);
			// Routes the SDK's rewarded video callbacks to the on... methods of this instance.
			AppodealAds.Unity.Api.Appodeal.setRewardedVideoCallbacks(this);
			AppodealAds.Unity.Api.Appodeal.initialize(_appId, AppodealAds.Unity.Api.Appodeal.BANNER_BOTTOM | AppodealAds.Unity.Api.Appodeal.REWARDED_VIDEO);
		}

		/// <summary>
		/// Requests video ad.
		/// </summary>
		public void RequestVideoAd()
		{
			// If a video is already cached, VideoAdReady is raised at once. Otherwise the request
			// is logged and loading starts, and VideoAdReady follows from onRewardedVideoLoaded.
			if (AppodealAds.Unity.Api.Appodeal.isLoaded(AppodealAds.Unity.Api.Appodeal.REWARDED_VIDEO))
			{
				if (VideoAdReady != null)
				{
					VideoAdReady(this, EventArgs.Empty);
				}
			}
			else
			{
				_videoAdEvents.Add(new AdEvent
				{
					Provider = "Appodeal",
					EventType = AdEventType.Request
				});

				AppodealAds.Unity.Api.Appodeal.cache(AppodealAds.Unity.Api.Appodeal.REWARDED_VIDEO);
			}
		}

		/// <summary>
		/// Shows video ad.
		/// </summary>
		public void ShowVideoAd()
		{
			// Does nothing when no video is loaded, and no event is raised in that case.
			if (AppodealAds.Unity.Api.Appodeal.isLoaded(AppodealAds.Unity.Api.Appodeal.REWARDED_VIDEO))
			{
				AppodealAds.Unity.Api.Appodeal.show(AppodealAds.Unity.Api.Appodeal.REWARDED_VIDEO);
			}
		}

		/// <summary>
		/// Raises the rewarded video loaded event.
		/// </summary>
		public void onRewardedVideoLoaded()
		{
			if (VideoAdReady != null)
			{
				VideoAdReady(this, EventArgs.Empty);
			}
		}

		/// <summary>
		/// Raises the rewarded video failed to load event.
		/// </summary>
		public void onRewardedVideoFailedToLoad()
		{
			_videoAdEvents.Add(new AdEvent
			{
				Provider = "Appodeal",
				EventType = AdEventType.Error,
				Message = "Failed to load"
			});

			if (VideoAdError != null)
			{
				VideoAdError(this, EventArgs.Empty);
			}
		}

		/// <summary>
		/// Raises the rewarded video shown event.
		/// </summary>
		public void onRewardedVideoShown()
		{
		}

		/// <summary>
		/// Raises the rewarded video finished event.
		/// </summary>
		/// <param name="amount">Amount.</param>
		/// <param name="name">Name.</param>
		public void onRewardedVideoFinished(int amount, string name)
		{
			// The SDK's amount and name are dropped, so listeners only receive an empty EventArgs.
			if (VideoAdCompleted != null)
			{
				VideoAdCompleted(this, EventArgs.Empty);
			}
		}

		/// <summary>
		/// Raises the rewarded video closed event.
		/// </summary>
		public void onRewardedVideoClosed()
		{
			if (VideoAdClosed != null)
			{
				VideoAdClosed(this, EventArgs.Empty);
			}
		}

		/// <summary>
		/// Shows the banner ad.
		/// </summary>
		public void ShowBannerAd()
		{
			AppodealAds.Unity.Api.Appodeal.show(AppodealAds.Unity.Api.Appodeal.BANNER_BOTTOM);
		}

		/// <summary>
		/// Hides the banner ad.
		/// </summary>
		public void HideBannerAd()
		{
			AppodealAds.Unity.Api.Appodeal.hide(AppodealAds.Unity.Api.Appodeal.BANNER);
		}

		/// <summary>
		/// Shows the rectangle ad.
		/// </summary>
		public void ShowRectangleAd()
		{
			AppodealAds.Unity.Api.Appodeal.show(AppodealAds.Unity.Api.Appodeal.BANNER_BOTTOM);
		}

		/// <summary>
		/// Hides the rectangle ad.
		/// </summary>
		public void HideRectangleAd()
		{
			AppodealAds.Unity.Api.Appodeal.hide(AppodealAds.Unity.Api.Appodeal.BANNER);
		}

		/// <summary>
		/// Gets the video ad events.
		/// </summary>
		/// <returns>The video ad events.</returns>
		public List<AdEvent> GetVideoAdEvents()
		{
			// Returns the live list rather than a copy, so callers see later additions. It is null
			// before Init.
			return _videoAdEvents;
		}

		#endregion

		#region Private Fields

		private string _appId = "YOUR_APPODEAL_APP_KEY";
		private bool _initialized;
		private List<AdEvent> _videoAdEvents;

		#endregion
	}
}
