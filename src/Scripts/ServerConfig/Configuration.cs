using System;
using System.Collections;
using System.Xml.Linq;
using Assets.Config;
using UnityEngine;

namespace Assets.ServerConfig
{
	/// <summary>
	/// The server's configuration of ads and in-app purchases.
	/// </summary>
	public class Configuration
	{
		#region Singleton

		private static Configuration _instance;

		public static Configuration Instance
		{
			get { return _instance ?? (_instance = new Configuration()); }
		}

		#endregion

		#region Public Methods

		/// <summary>
		/// Reads the server's configuration into Ads and IapsConfig. When it can't be had, ads stay uninitialised and the shop off.
		/// </summary>
		public IEnumerator Init()
		{
			WWW www = new WWW(GlobalSettings.Instance.ServerConfigUrl);
			yield return www;

			XElement root = null;
			// A download or parse failure leaves root null, so neither IAPs nor ads are loaded.
			if (string.IsNullOrEmpty(www.error))
			{
				try
				{
					root = XDocument.Parse(www.text).Root;
				}
				catch (Exception e)
				{
					Debug.Log("Server config can't be read: " + e.Message);
				}
			}
			else
			{
				Debug.Log("Server config can't be loaded: " + www.error);
			}

			if (root != null)
			{
				IapsConfig.Instance.Load(root.Element("iaps"));
				// Ads are awaited, so Init ends only after the icon load. www is disposed only
				// after its url has served as the base for icons.
				yield return Ads.Instance.Load(root.Element("ads"), www.url);
			}
			www.Dispose();
		}

		#endregion
	}
}
