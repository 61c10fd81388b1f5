/*
 * Keeps user settings in an in-memory cache loaded from PlayerPrefs when the component starts, and
 * applies them to the audio players. Settings are written back only when SaveSettings is called.
 * Volume is the only setting, and SetVolumeSetting updates the cache and applies it at once.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace SolriVio.Client.Olympus
{
	/// <summary>
	/// Manage the global setting which is in the pause panel like music playing, etc.
	/// </summary>
	public class GlobalSettingManager : MonoBehaviour
	{
		public const string SETTING_VOLUME = "SettingVolume";
		
		/// <summary>
		/// Assigned in Start, so Instance is null until the component's Start has run.
		/// </summary>
		private static GlobalSettingManager instance = null;
		
		private Dictionary<string, object> cachedSettings;
		
		public static GlobalSettingManager Instance
		{
			get
			{
				return GlobalSettingManager.instance;
			}
		}
		
		private void Start()
		{
			OlympusDebug.Assert(GlobalSettingManager.instance == null);
			GlobalSettingManager.instance = this; 
			this.cachedSettings = new Dictionary<string, object>();
			this.loadSettings();
			this.applySettings();
		}
		
		public void SaveSettings()
		{
			foreach (var kv in this.cachedSettings)
			{
				this.saveSetting(kv.Key, kv.Value);
			}
		}
		
		public float GetVolumeSetting()
		{
			// Returns 0 when the setting is not cached, as before Start. The unbox requires the
			// cached value to be a float.
			object result = this.getCurrentSetting(SETTING_VOLUME);
			if (result != null)
			{
				return (float)result;
			}
			
			return 0f;
		}
		
		public void SetVolumeSetting(float value)
		{
			// Stored unclamped: a value of 1.4 is applied as 1, but 1.4 is what SaveSettings
			// writes.
			this.cachedSettings[SETTING_VOLUME] = value;
			this.applyVolumeSetting();
		}
		
		private void applySettings()
		{
			this.applyVolumeSetting();
		}
		
		private void applyVolumeSetting()
		{
			float volume = this.GetVolumeSetting();
			volume = Mathf.Clamp01(volume);
			BGMusicPlayer.Instance.SetBGMVolume(volume);
			AudioPlayer.SoundVolume = volume;
			NGUITools.soundVolume = volume;
		}
		
		private bool saveSetting(string settingName, object value)
		{
			// Only float, int and string values can be written. Any other type returns false, and
			// SaveSettings ignores that result.
			if (value.GetType() == typeof(float))
			{
				PlayerPrefs.SetFloat(settingName, (float)value);
			}
			else if (value.GetType() == typeof(int))
			{
				PlayerPrefs.SetInt(settingName, (int)value);
			}
			else if (value.GetType() == typeof(string))
			{
				PlayerPrefs.SetString(settingName, (string)value);
			}
			else
			{
				// invalid type
				return false;
			}
			return true;
		}
		
		private void loadSettings(string settingName, object defaultValue)
		{
			object result = null;
			if (!PlayerPrefs.HasKey(settingName))
			{
				result = defaultValue;
			}
			else
			{
				// load from player prefs
				Type type = defaultValue.GetType();
				// The default value's type decides which PlayerPrefs getter reads the stored
				// value.
				if (type == typeof(float))
				{
					result = PlayerPrefs.GetFloat(settingName);
				}
				else if (type == typeof(int))
				{
					result = PlayerPrefs.GetInt(settingName);
				}
				else if (type == typeof(string))
				{
					result = PlayerPrefs.GetString(settingName);
				}
			}
			// Add throws if the same setting is loaded twice.
			this.cachedSettings.Add(settingName, result);
		}
		
		private object getCurrentSetting(string name)
		{
			if (this.cachedSettings.ContainsKey(name))
			{
				return this.cachedSettings[name];
			}
			return null;
		}
		
		private void loadFloatSetting(string settingName, float defaultValue)
		{
			object value = defaultValue;
			this.loadSettings(settingName, value);
		}
		
		private void loadSettings()
		{
			this.loadVolumeSetting();
		}
		
		private void loadVolumeSetting()
		{
			// Defaults to full volume when no value has been stored.
			this.loadFloatSetting(GlobalSettingManager.SETTING_VOLUME, 1f);
		}
	}
}
