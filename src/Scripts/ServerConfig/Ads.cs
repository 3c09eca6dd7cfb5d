using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Assets.Services.Android;
using UnityEngine;

namespace Assets.ServerConfig
{
	/// <summary>
	/// The server's configuration of ads: the banner, and the app promoted in the device's country.
	/// </summary>
	public class Ads
	{
		#region Singleton

		private static Ads _instance;

		public static Ads Instance
		{
			get { return _instance ?? (_instance = new Ads()); }
		}

		#endregion

		#region Public Methods

		/// <summary>
		/// Reads the ads element: banner="1", and an app element for each app to promote (title, icon, link,
		/// probability, countries, incentive); picks the app for the device's country by probability and loads its icon.
		/// </summary>
		/// <param name="ads">The ads element.</param>
		/// <param name="configUrl">Where the configuration came from; icons are found beside it.</param>
		public IEnumerator Load(XElement ads, string configUrl)
		{
			// A missing element changes nothing: IsBannerEnabled keeps its value and IsInitialized
			// stays false.
			if (ads == null)
			{
				yield break;
			}

			// A missing or non-numeric attribute turns the banner off.
			IsBannerEnabled = ads.AttributeSafeInt("banner") == 1;

			// A countries value of "us, gb" becomes US and GB. A missing or empty value gives an
			// empty list, which means every country.
			List<PromotedApp> apps = ads.Elements("app").Select(app => new PromotedApp
			{
				Title = app.AttributeSafeStr("title"),
				Icon = app.AttributeSafeStr("icon"),
				Link = app.AttributeSafeStr("link"),
				Probability = app.AttributeSafeDouble("probability") ?? 0,
				Countries = (app.AttributeSafeStr("countries") ?? string.Empty).Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(c => c.Trim().ToUpper()).ToList(),
				IncentiveAmount = app.AttributeSafeInt("incentive") ?? 0
			}).ToList();

			PromotedApp app = ChooseApp(apps, new AndroidPlatformServices().GetCountry());
			if (app == null)
			{
				yield break;
			}

			// The icon is resolved against the config URL: .../cfg/config.xml with icon a.png
			// gives .../cfg/a.png. An absolute icon URL is used as it is.
			WWW www = new WWW(new Uri(new Uri(configUrl), app.Icon).AbsoluteUri);
			yield return www;
			// On failure, PromotedApp and IsInitialized keep their earlier values.
			if (!string.IsNullOrEmpty(www.error))
			{
				Debug.Log("Promoted app's icon can't be loaded: " + www.error);
				www.Dispose();
				yield break;
			}

			Texture2D texture = www.texture;
			www.Dispose();
			app.IconSprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
			PromotedApp = app;
			IsInitialized = true;
		}

		/// <summary>
		/// Chooses, among the apps promoted in the country (or in every country), one by its probability.
		/// </summary>
		/// <returns>The app, or null when none is promoted there.</returns>
		private static PromotedApp ChooseApp(List<PromotedApp> apps, string country)
		{
			// The country must not be null. Apps without countries qualify everywhere.
			List<PromotedApp> candidates = apps.Where(a => a.Countries.Count == 0 || a.Countries.Contains(country.ToUpper())).ToList();
			double accumulated = 0;
			foreach (PromotedApp candidate in candidates)
			{
				accumulated += candidate.Probability;
				candidate.ProbabilityAccumulated = accumulated;
			}

			// Probabilities 1 and 3 accumulate to 1 and 4. A random value in [0,4) picks the first
			// below 1, otherwise the second. The last candidate covers a random value equal to the
			// total, including a total of 0. With no candidates, the result is null.
			double random = UnityEngine.Random.value * accumulated;
			return candidates.FirstOrDefault(a => random < a.ProbabilityAccumulated) ?? candidates.LastOrDefault();
		}

		#endregion

		#region Public Properties

		/// <summary>
		/// Gets or sets whether the promoted app is chosen and its icon loaded.
		/// </summary>
		public bool IsInitialized { get; set; }

		/// <summary>
		/// Gets or sets whether a banner is shown in the menus.
		/// </summary>
		public bool IsBannerEnabled { get; set; }

		/// <summary>
		/// Gets or sets the promoted app.
		/// </summary>
		public PromotedApp PromotedApp { get; set; }

		#endregion
	}
}
