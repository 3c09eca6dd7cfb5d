using System;
using System.Globalization;
using UnityEngine;

namespace Assets.Services
{
	/// <summary>
	/// The player's settings and progress, kept in PlayerPrefs.
	/// </summary>
	public static class Settings
	{
		#region Public Methods

		/// <summary>
		/// Loads the value saved under the key, or the default when there is none.
		/// </summary>
		/// <param name="key">Key.</param>
		/// <param name="defaultValue">Default value.</param>
		/// <typeparam name="T">int, float, long, bool or string.</typeparam>
		public static T Load<T>(string key, T defaultValue)
		{
			if (!PlayerPrefs.HasKey(key))
			{
				return defaultValue;
			}

			object value;
			if (typeof(T) == typeof(int))
			{
				value = PlayerPrefs.GetInt(key, (int)(object)defaultValue);
			}
			else if (typeof(T) == typeof(float))
			{
				value = PlayerPrefs.GetFloat(key, (float)(object)defaultValue);
			}
			else if (typeof(T) == typeof(bool))
			{
				value = PlayerPrefs.GetInt(key, (bool)(object)defaultValue ? 1 : 0) != 0;
			}
			else if (typeof(T) == typeof(long))
			{
				long number;
				value = long.TryParse(PlayerPrefs.GetString(key), NumberStyles.Integer, CultureInfo.InvariantCulture, out number) ? number : defaultValue;
			}
			else if (typeof(T) == typeof(string))
			{
				value = PlayerPrefs.GetString(key, (string)(object)defaultValue);
			}
			else
			{
				throw new NotSupportedException("Settings can't load " + typeof(T).Name);
			}

			return (T)value;
		}

		/// <summary>
		/// Saves the value under the key.
		/// </summary>
		/// <param name="key">Key.</param>
		/// <param name="value">Value.</param>
		/// <typeparam name="T">int, float, long, bool or string.</typeparam>
		public static void Save<T>(string key, T value)
		{
			object boxed = value;
			if (boxed is int)
			{
				PlayerPrefs.SetInt(key, (int)boxed);
			}
			else if (boxed is float)
			{
				PlayerPrefs.SetFloat(key, (float)boxed);
			}
			else if (boxed is bool)
			{
				PlayerPrefs.SetInt(key, (bool)boxed ? 1 : 0);
			}
			else if (boxed is long)
			{
				PlayerPrefs.SetString(key, ((long)boxed).ToString(CultureInfo.InvariantCulture));
			}
			else if (boxed is string)
			{
				PlayerPrefs.SetString(key, (string)boxed);
			}
			else
			{
				throw new NotSupportedException("Settings can't save " + typeof(T).Name);
			}

			PlayerPrefs.Save();
		}

		#endregion
	}
}
