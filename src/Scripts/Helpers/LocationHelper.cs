/*
 * A coroutine that starts Unity's location service and waits for a fix, then asks the Android
 * Geocoder for the country at the last position and raises OnCountryCodeReceived with it.
 * Subscribers must be attached to the static event before the coroutine runs. Nothing is raised
 * when location is off, times out or returns no address.
 */
using System;
using System.Collections;
using UnityEngine;

namespace Assets.Helpers
{
    public class CountryCodeEventArgs : EventArgs
    {
        public string CountryCode { get; set; }
    }

    /// <summary>
    /// Finds the country the device is in, from its location and the Android geocoder.
    /// </summary>
    public static class LocationHelper
    {
        private const float MaxWaitSeconds = 20f;

        public static event EventHandler<CountryCodeEventArgs> OnCountryCodeReceived;

        public static IEnumerator GetCountryCodeFromGps(bool stopLocationService)
        {
            if (!Input.location.isEnabledByUser)
            {
                yield break;
            }

            Input.location.Start();
            // The loop polls once a second, so a service stuck initializing is given up on after
            // 20 checks, about 20 seconds.
            for (float waited = 0; Input.location.status == LocationServiceStatus.Initializing && waited < MaxWaitSeconds; waited += 1f)
            {
                yield return new WaitForSeconds(1f);
            }

            if (Input.location.status == LocationServiceStatus.Running)
            {
                string countryCode = null;
                try
                {
                    AndroidJavaObject currentActivity = new AndroidJavaClass("com.unity3d.player.UnityPlayer").GetStatic<AndroidJavaObject>("currentActivity");
                    AndroidJavaObject geocoder = new AndroidJavaObject("android.location.Geocoder", currentActivity);
                    // Asks for at most one address; any exception from the Java calls is logged
                    // and leaves countryCode null.
                    AndroidJavaObject addresses = geocoder.Call<AndroidJavaObject>("getFromLocation", (double)Input.location.lastData.latitude, (double)Input.location.lastData.longitude, 1);
                    if (addresses.Call<int>("size") > 0)
                    {
                        countryCode = addresses.Call<AndroidJavaObject>("get", 0).Call<string>("getCountryCode");
                    }
                }
                catch (Exception e)
                {
                    Debug.Log("Geocoder: " + e.Message);
                }

                if (countryCode != null && OnCountryCodeReceived != null)
                {
                    OnCountryCodeReceived(null, new CountryCodeEventArgs { CountryCode = countryCode });
                }
            }

            // This is also reached after a timeout or failure, so the service is stopped then too
            // if asked; the early exit for disabled location never started it.
            if (stopLocationService)
            {
                Input.location.Stop();
            }
        }
    }
}
