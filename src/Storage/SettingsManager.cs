/*
 * Keeps a list of named settings, each pairing a default text value with a setter and a getter.
 * The setter parses text into game state and returns false to reject it, and the getter turns
 * current state back into text. LoadSettings registers the settings, then feeds the first
 * non-empty saved "settings" entry to MakeFromString. MakeFromString lowercases and strips spaces,
 * upgrades old keys and applies each name:value pair to its matching setting. GetSaveString
 * refreshes each value from its getter and joins them for WriteFile.
 */
using Microsoft.Xna.Framework;
using System;
using System.Collections.Generic;
using TheBridge.Audio;
using TheBridge.GameElements;
using TheBridge.Input;
using TheBridge.Rendering;

namespace TheBridge.Storage
{
	internal static class SettingsManager
	{
		public static void LoadSettings()
		{
			int num = 0;
			// Retries screen-bound setup while the bounds are still zero, with at most 80
			// attempts.
			while (num++ < 80 && Drawer.CurrentScreenBounds.Equals(Point.Zero))
			{
				Drawer.SetCurrentScreenBounds();
			}
			SettingsManager.allSettings = new List<SettingsManager.Setting>();
			SettingsManager.allSettings.Add(new SettingsManager.Setting("Music Volume", ((int)(AudioManager.DefaultAudioVolume * 10f)).ToString(), delegate(string value)
			{
				float f = 0f;
				if (!float.TryParse(value, out f))
				{
					return false;
				}
				// The value is clamped to 0 to 10 and then truncated, so "7.9" gives 7 and a
				// volume of 0.7. The getter rounds 0.7 * 10 back to "7".
				f = MathHelper.Clamp(f, 0f, 10f);
				GameWorld.audioManager.MusicVolume = (int)f * 0.1f;
				return true;
			}, delegate
			{
				float num2 = (float)Math.Round((double)(GameWorld.audioManager.MusicVolume * 10f));
				return ((int)num2).ToString();
			}));
			SettingsManager.allSettings.Add(new SettingsManager.Setting("Sound Volume", ((int)(AudioManager.DefaultAudioVolume * 10f)).ToString(), delegate(string value)
			{
				float f = 0f;
				if (!float.TryParse(value, out f))
				{
					return false;
				}
				f = MathHelper.Clamp(f, 0f, 10f);
				GameWorld.audioManager.SoundVolume = (int)f * 0.1f;
				return true;
			}, delegate
			{
				float num2 = (float)Math.Round((double)(GameWorld.audioManager.SoundVolume * 10f));
				return ((int)num2).ToString();
			}));
			SettingsManager.allSettings.Add(new SettingsManager.Setting("Controller Rumble", "On", delegate(string value)
			{
				// Values arrive lowercased and space-free, so only "on" or "off" is accepted. Any
				// other text is rejected and the stored value stays.
				bool flag2 = SettingsManager.TrimValue(value).Equals("on");
				if (!flag2 && !SettingsManager.TrimValue(value).Equals("off"))
				{
					return false;
				}
				Controller.EnableRumbling = flag2;
				return true;
			}, () => Controller.EnableRumbling ? "On" : "Off"));
			SettingsManager.allSettings.Add(new SettingsManager.Setting("Language", StringManager.GetStartingLanguage(), delegate(string value)
			{
				// Always reports success, whatever index the conversion yields.
				StringManager.CurrentLanguageIndex = StringManager.ConvertFromLanguageToIndex(value.ToLower().Trim());
				return true;
			}, () => StringManager.ConvertFromIndexToEnglishLanguage(StringManager.CurrentLanguageIndex)));
			SettingsManager.ReadFile();
		}

		private static string ConvertBackwardsCompatibleOldString(string oldString)
		{
			// "windowedscreenwidth" contains "screenwidth", so renaming only when the new key is
			// absent avoids producing "windowedwindowedscreenwidth".
			if (!oldString.Contains("windowedscreenwidth"))
			{
				oldString = oldString.Replace("screenwidth", "windowedscreenwidth");
			}
			if (!oldString.Contains("windowedscreenheight"))
			{
				oldString = oldString.Replace("screenheight", "windowedscreenheight");
			}
			if (!oldString.Contains("windowedmodeborders"))
			{
				oldString = oldString.Replace("windowborders", "windowedmodeborders");
			}
			// One old flag expands into four custom key assignments.
			oldString = oldString.Replace("left-handedmode:on;", "walkleftcustomkey:left;walkrightcustomkey:right;rotatecounterclockwisecustomkey:a;rotateclockwisecustomkey:d;");
			oldString = oldString.Replace("left-handed mode:off;", string.Empty);
			return oldString;
		}

		private static void ReadFile()
		{
			string text = string.Empty;
			// The first non-empty entry wins. If there is none, the empty string leads
			// MakeFromString to apply defaults.
			List<string> list = GameWorld.gameSaver.ReadCustom("settings");
			foreach (string text2 in list)
			{
				if (!string.IsNullOrEmpty(text2))
				{
					text = text2;
					break;
				}
			}
			SettingsManager.MakeFromString(text);
		}

		public static void MakeFromString(string toUse)
		{
			string text = SettingsManager.TrimValue(toUse);
			text = SettingsManager.ConvertBackwardsCompatibleOldString(text);
			string[] array = text.Split(new char[]
			{
				';'
			});
			bool flag = false;
			foreach (string text2 in array)
			{
				string[] array3 = text2.Split(new char[]
				{
					':'
				});
				// An item must split into exactly two parts, so items with no ':' or with extra
				// ':' are skipped.
				if (array3.Length == 2)
				{
					// Set for any two-part item, even when no setting matches or the setter
					// rejects the value.
					flag = true;
					SettingsManager.UpdateSetting(array3[0], array3[1]);
				}
			}
			// With no usable pair, each setting reapplies its stored text, which on first load is
			// its default.
			if (!flag)
			{
				foreach (SettingsManager.Setting setting in SettingsManager.allSettings)
				{
					setting.UpdateValue(setting.Value);
				}
			}
		}

		public static string GetSaveString()
		{
			string text = string.Empty;
			foreach (SettingsManager.Setting setting in SettingsManager.allSettings)
			{
				if (!string.IsNullOrEmpty(text))
				{
					text += "; ";
				}
				// Refreshing from the getter makes the string reflect live state, e.g. "Music
				// Volume: 7; Sound Volume: 7; Controller Rumble: On; Language: ...". The spaces
				// are stripped again on reading.
				setting.ReloadValue();
				text += setting.ToString();
			}
			return text;
		}

		public static void WriteFile()
		{
			GameWorld.gameSaver.WriteCustom("settings", SettingsManager.GetSaveString());
		}

		private static string TrimValue(string input)
		{
			return input.ToLower().Replace(" ", string.Empty);
		}

		private static void UpdateSetting(string settingName, string value)
		{
			// Only the first matching setting is updated, and unknown names are ignored.
			foreach (SettingsManager.Setting setting in SettingsManager.allSettings)
			{
				if (setting.NameMatch(settingName))
				{
					setting.UpdateValue(value);
					break;
				}
			}
		}

		private static List<SettingsManager.Setting> allSettings;

		private class Setting
		{
			public Setting(string name, string value, SettingsManager.ValueSetterDelegate valueSetter, SettingsManager.ValueGetterDelegate valueGetter)
			{
				this.Name = name;
				this.Value = value;
				this.ValueSetter = valueSetter;
				this.ValueGetter = valueGetter;
			}

			/// <summary>
			/// Value keeps the last accepted text, because it changes only when the setter
			/// succeeds.
			/// </summary>
			public void UpdateValue(string value)
			{
				if (this.ValueSetter(value))
				{
					this.Value = value;
				}
			}

			public void ReloadValue()
			{
				this.Value = this.ValueGetter();
			}

			/// <summary>
			/// Ignores case and spaces, so "musicvolume" matches "Music Volume".
			/// </summary>
			public bool NameMatch(string otherName)
			{
				return this.Name.ToLower().Replace(" ", string.Empty).Equals(otherName.ToLower().Replace(" ", string.Empty));
			}

			public override string ToString()
			{
				return this.Name + ": " + this.Value;
			}

			public readonly string Name;

			public readonly SettingsManager.ValueGetterDelegate ValueGetter;

			public readonly SettingsManager.ValueSetterDelegate ValueSetter;

			public string Value;
		}

		private delegate bool ValueSetterDelegate(string value);

		private delegate string ValueGetterDelegate();
	}
}
