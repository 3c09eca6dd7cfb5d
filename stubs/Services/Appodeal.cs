// Stand-in for the Appodeal ad network SDK (AppodealAds.Unity): not rebuilt, a plain stand-in. Banners are printed
// when shown or hidden; a rewarded video is cached a second after it is asked for (or fails to load, when LoadsFail
// is set by the host or a test); show plays it for VideoLength seconds, calling shown, finished and closed on the
// listener.
using System;

namespace AppodealAds.Unity.Common
{
    public interface IRewardedVideoAdListener
    {
        void onRewardedVideoLoaded();
        void onRewardedVideoFailedToLoad();
        void onRewardedVideoShown();
        void onRewardedVideoFinished(int amount, string name);
        void onRewardedVideoClosed();
    }
}

namespace AppodealAds.Unity.Api
{
    using AppodealAds.Unity.Common;
    using UnityEngine;

    public class Appodeal
    {
        public const int BANNER = 4;
        public const int BANNER_BOTTOM = 8;
        public const int REWARDED_VIDEO = 128;

        static IRewardedVideoAdListener _listener;
        static bool _videoLoaded;

        /// <summary>Stand-in: every load fails while set (no ad fill).</summary>
        public static bool LoadsFail;

        /// <summary>Stand-in: whether the banner is on screen.</summary>
        public static bool BannerShown;

        public static float VideoLength = 5f;

        static void Print(string line)
        {
            Console.WriteLine("appodeal: " + line);
        }

        public static void disableLocationPermissionCheck()
        {
        }

        public static void setAutoCache(int adTypes, bool autoCache)
        {
        }

        public static void setRewardedVideoCallbacks(IRewardedVideoAdListener listener)
        {
            _listener = listener;
        }

        public static void initialize(string appKey, int adTypes)
        {
            Print("initialize " + appKey);
        }

        public static bool isLoaded(int adTypes)
        {
            return adTypes == REWARDED_VIDEO && _videoLoaded;
        }

        public static void cache(int adTypes)
        {
            Engine.After(1f, () =>
            {
                _videoLoaded = !LoadsFail;
                Print(LoadsFail ? "rewarded video failed to load" : "rewarded video loaded");
                if (_listener == null)
                    return;
                if (LoadsFail)
                    _listener.onRewardedVideoFailedToLoad();
                else
                    _listener.onRewardedVideoLoaded();
            });
        }

        public static bool show(int adTypes)
        {
            if (adTypes != REWARDED_VIDEO)
            {
                BannerShown = true;
                Print("banner shown");
                return true;
            }
            if (!_videoLoaded)
                return false;
            _videoLoaded = false;
            Print("playing a rewarded video");
            _listener.onRewardedVideoShown();
            Engine.After(VideoLength, () =>
            {
                Print("rewarded video finished");
                _listener.onRewardedVideoFinished(1, "bonus");
                _listener.onRewardedVideoClosed();
            });
            return true;
        }

        public static void hide(int adTypes)
        {
            if (BannerShown)
                Print("banner hidden");
            BannerShown = false;
        }
    }
}
