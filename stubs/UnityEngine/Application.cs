// Stands in for UnityEngine.Application (Unity engine, not available here): the two members the game reads,
// answered by .NET: a per-user data folder for the saves, and the user's UI language.
using System;
using System.Globalization;
using System.IO;

namespace UnityEngine
{
	internal static class Application
	{
		/// <summary>
		/// The per-user folder that holds the game's saves: the user's local data folder (XDG data home on Linux) + "TheBridge", created if missing.
		/// </summary>
		public static string persistentDataPath
		{
			get
			{
				string path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "TheBridge");
				Directory.CreateDirectory(path);
				return path;
			}
		}

		/// <summary>
		/// The language of the current UI culture.
		/// </summary>
		public static SystemLanguage systemLanguage
		{
			get
			{
				switch (CultureInfo.CurrentUICulture.TwoLetterISOLanguageName)
				{
					case "en": return SystemLanguage.English;
					case "fr": return SystemLanguage.French;
					case "ru": return SystemLanguage.Russian;
					case "de": return SystemLanguage.German;
					case "it": return SystemLanguage.Italian;
					case "pt": return SystemLanguage.Portuguese;
					case "es": return SystemLanguage.Spanish;
					case "nl": return SystemLanguage.Dutch;
					case "tr": return SystemLanguage.Turkish;
					case "hu": return SystemLanguage.Hungarian;
					case "ro": return SystemLanguage.Romanian;
					case "pl": return SystemLanguage.Polish;
					case "ja": return SystemLanguage.Japanese;
					case "zh": return SystemLanguage.Chinese;
					case "ko": return SystemLanguage.Korean;
					case "th": return SystemLanguage.Thai;
					case "ar": return SystemLanguage.Arabic;
					case "uk": return SystemLanguage.Ukrainian;
					default: return SystemLanguage.Unknown;
				}
			}
		}
	}
}
