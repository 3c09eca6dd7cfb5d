using System.Collections.Generic;
using Assets.Services;
using UnityEngine;

namespace Assets.ServerConfig
{
	/// <summary>
	/// Promoted app class.
	/// </summary>
	public class PromotedApp
	{
		#region Constructors

		public PromotedApp()
		{
		}

		#endregion

		#region Public Methods

		/// <summary>
		/// Marks this promotion as clicked in persistent settings. The key is "AnotherAppClicked"
		/// plus the Title with spaces removed, so titles differing only in spaces share one flag.
		/// Title must not be null.
		/// </summary>
		public void SetAppClicked()
		{
			string key = Title.Replace(" ", string.Empty);
			Settings.Save("AnotherAppClicked" + key, true);
		}

		/// <summary>
		/// Reads the flag written by SetAppClicked, and is false if it was never saved.
		/// </summary>
		public bool IsAppClicked()
		{
			string key = Title.Replace(" ", string.Empty);
			return Settings.Load("AnotherAppClicked" + key, false);
		}

		#endregion

		#region Public Properties

		/// <summary>
		/// Gets or sets the title.
		/// </summary>
		/// <value>The title.</value>
		public string Title { get; set; }

		/// <summary>
		/// Gets or sets the icon.
		/// </summary>
		/// <value>The icon.</value>
		public string Icon { get; set; }

		/// <summary>
		/// Gets or sets the link.
		/// </summary>
		/// <value>The link.</value>
		public string Link { get; set; }

		/// <summary>
		/// Gets or sets the probability.
		/// </summary>
		/// <value>The probability.</value>
		public double Probability { get; set; }

		/// <summary>
		/// Gets or sets the probability accumulated.
		/// </summary>
		/// <value>The probability accumulated.</value>
		public double ProbabilityAccumulated { get; set; }

		/// <summary>
		/// Gets or sets the list of country codes.
		/// </summary>
		/// <value>The list of country codes.</value>
		public List<string> Countries { get; set; }

		/// <summary>
		/// Gets or sets the icon sprite.
		/// </summary>
		/// <value>The icon sprite.</value>
		public Sprite IconSprite { get; set; }

		/// <summary>
		/// Gets or sets amount of incentive for wathing video.
		/// </summary>
		/// <value>The coins.</value>
		public int IncentiveAmount { get; set; }

		#endregion
	}
}
