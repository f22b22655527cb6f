/*
 * Selects the interface language and reads translated phrases. The language constants serve as
 * indices into Languages and as keys for the resource file Content/Strings/<English name>, in
 * which each Phrase value is a line number. GetString loads the current language's file lazily
 * when the index differs from the last one queried, skips to the phrase's line, then rewinds the
 * shared reader. Initiallize must run first, because its -1 marker forces the first load.
 * Unrecognized names or indices fall back to English.
 */
using System;
using System.IO;
using System.Security.Principal;
using System.Threading;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using UnityEngine;
using String = System.String;

namespace TheBridge.GameElements
{
	public static class StringManager
	{
		public const int English = 0;
		public const int Spanish = 1;
		public const int French = 2;
		public const int German = 3;
		public const int Italian = 4;
		public const int Dutch = 5;
		public const int Portuguese = 6;
		public const int Turkish = 7;
		public const int Hungarian = 8;
		public const int Russian = 9;
		public const int Romanian = 10;
		public const int Polish = 11;
		public const int Japanese = 12;
		public const int SimplifiedChinese = 13;
		public const int Korean = 14;
		public const int Thai = 15;
		public const int Arabic = 16;
		public const int Ukrainian = 17;
        	
		/// <summary>
		/// Used as an index into Languages and to choose the string file; GetString notices a
		/// change on its next call.
		/// </summary>
		public static int CurrentLanguageIndex;

		/// <summary>
		/// Display names in constant order, e.g. the French constant 2 selects the entry at index
		/// 2.
		/// </summary>
		public static string[] Languages;

		private static Stream textStream;
		/// <summary>
		/// Shared by every GetString call; its position is reset after each lookup.
		/// </summary>
		private static TextReader textReader;
		private static object lockObject = new object();

		/// <summary>
		/// Expects lowercase English names. "brazilian" maps to Portuguese, and every Chinese
		/// spelling, simplified or traditional, maps to SimplifiedChinese. Any other input, null
		/// included, returns English.
		/// </summary>
		public static int ConvertFromLanguageToIndex(string englishLanguageLowerCase)
		{
			switch (englishLanguageLowerCase)
			{
				case "english":
					return StringManager.English;
				case "spanish":
					return StringManager.Spanish;
				case "french":
					return StringManager.French;
				case "german":
					return StringManager.German;
				case "italian":
					return StringManager.Italian;
				case "dutch":
					return StringManager.Dutch;
				case "brazilian":
				case "portuguese":
					return StringManager.Portuguese;
				case "turkish":
					return StringManager.Turkish;
				case "hungarian":
					return StringManager.Hungarian;
				case "russian":
					return StringManager.Russian;
				case "romanian":
					return StringManager.Romanian;
				case "polish":
					return StringManager.Polish;
				case "japanese":
					return StringManager.Japanese;
				case "simplifiedchinese":
				case "simplified chinese":
				case "traditionalchinese":
				case "traditional chinese":
				case "chinese":
					return StringManager.SimplifiedChinese;
				case "korean":
					return StringManager.Korean;
				case "thai":
					return StringManager.Thai;
				case "arabic":
					return StringManager.Arabic;
				case "ukrainian":
					return StringManager.Ukrainian;
			}
			///We should never hit here, so if we do, it's english string for crazy people
			return StringManager.English;
		}

		/// <summary>
		/// These names form the file path in LoadStream, and each one, lowercased, is accepted by
		/// ConvertFromLanguageToIndex, so the two methods round-trip for 0 through 17.
		/// </summary>
		public static string ConvertFromIndexToEnglishLanguage(int index)
		{
			switch (index)
			{
				case English:
					return "English";
				case Spanish:
					return "Spanish";
				case French:
					return "French";
				case German:
					return "German";
				case Italian:
					return "Italian";
				case Dutch:
					return "Dutch";
				case Portuguese:
					return "Portuguese";
				case Turkish:
					return "Turkish";
				case Hungarian:
					return "Hungarian";
				case Russian:
					return "Russian";
				case Romanian:
					return "Romanian";
				case Polish:
					return "Polish";
				case Japanese:
					return "Japanese";
				case SimplifiedChinese:
					return "SimplifiedChinese";
				case Korean:
					return "Korean";
				case Thai:
					return "Thai";
				case Arabic:
					return "Arabic";
				case Ukrainian:
					return "Ukrainian";
			}
			///We should never hit here, so if we do, it's english string for crazy people
			return "English";
		}

		/// <summary>
		/// Reads Unity's Application.systemLanguage. Chinese maps to SimplifiedChinese, and any
		/// unlisted language maps to English.
		/// </summary>
		public static string GetStartingLanguage()
		{
			SystemLanguage lang = Application.systemLanguage;

			switch (lang)
			{
				case SystemLanguage.English:
					return "English";
				case SystemLanguage.French:
					return "French";
				case SystemLanguage.Russian:
					return "Russian";
				case SystemLanguage.German:
					return "German";
				case SystemLanguage.Italian:
					return "Italian";
				case SystemLanguage.Portuguese:
					return "Portuguese";
				case SystemLanguage.Spanish:
					return "Spanish";
				case SystemLanguage.Dutch:
					return "Dutch";
				case SystemLanguage.Turkish:
					return "Turkish";
				case SystemLanguage.Hungarian:
					return "Hungarian";
				case SystemLanguage.Romanian:
					return "Romanian";
				case SystemLanguage.Polish:
					return "Polish";
				case SystemLanguage.Japanese:
					return "Japanese";
				case SystemLanguage.Chinese:
					return "SimplifiedChinese";
				case SystemLanguage.Korean:
					return "Korean";
				case SystemLanguage.Thai:
					return "Thai";
				case SystemLanguage.Arabic:
					return "Arabic";
				case SystemLanguage.Ukrainian:
					return "Ukrainian";
				default:
					return "English";
			}
		}

        
		/// <summary>
		/// True for indices 0 through 6, from English up to Portuguese.
		/// </summary>
		public static bool CurrentLanguageIsRomance()
		{
			return StringManager.CurrentLanguageIndex <= StringManager.Portuguese;
		}

		/// <summary>
		/// Resets to English and sets the last-queried marker to -1, which matches no language, so
		/// the next GetString loads a file.
		/// </summary>
		public static void Initiallize()
		{
			StringManager.CurrentLanguageIndex = StringManager.English;

			lastLanguageForStringQuery = -1;

			StringManager.Languages = new string[]
			{
				"English",
				"Español",
				"Français",
				"Deutsch",
				"Italiano",
				"Nederlands",
				"Português",
				"Türkçe",
				"Magyar",
				"Russian",
				"Româna",
				"Polski",
				"Japanese",
				"Chinese",
				"Korean",
				"Thai",
				"Arabic",
				"Ukrainian"
			};
		}

		public static string RemoveRomanceAccents(string input)
		{
			if (CurrentLanguageIndex != Thai)
			{
				return input;
			}

			return input.Replace("ñ", "n").Replace("ç", "c").Replace("ê", "e").Replace("ü", "u").Replace("â", "a").Replace("ö", "o").Replace("é", "e").Replace("Ö", "O");
		}

		/// <summary>
		/// Japanese prepends and Korean wraps the Press phrase with fixed text; other languages
		/// return it unchanged.
		/// </summary>
		public static string GetPressKeywordHackInToContinue()
		{
			if (CurrentLanguageIndex == Japanese)
			{
				return "を" + Phrase.Press.GetString();
			}
			else if (CurrentLanguageIndex == Korean)
			{
				return "을 " + Phrase.Press.GetString() + "하십시오.";
			}

			return Phrase.Press.GetString();
		}
        
		private static int lastLanguageForStringQuery;

		/// <summary>
		/// Keeps the previous stream and reader so that a failed load, such as a missing resource
		/// leaving asset null, restores them and earlier strings keep working.
		/// </summary>
		private static void LoadStream()
		{
			Stream oldTextStream = textStream;
			TextReader oldTextReader = textReader;

			try
			{
				String path = "Content/Strings/" + StringManager.ConvertFromIndexToEnglishLanguage(StringManager.CurrentLanguageIndex);

				TextAsset asset = (TextAsset)Resources.Load(path, typeof(TextAsset));

				// The asset bytes are wrapped in a MemoryStream, which is seekable, so GetString
				// can rewind it by setting Position to 0.
				textStream = new MemoryStream(asset.bytes);
				textReader = new StreamReader(textStream);

				if (oldTextStream != null || oldTextReader != null)
				{
					oldTextStream = null;
					oldTextReader = null;
					GC.Collect();
				}
			}
			catch
			{
				textReader = oldTextReader;
				textStream = oldTextStream;
			}
		}

		static Dictionary<String, Int32> dg;

		/// <summary>
		/// Phrase values act as zero-based line numbers: for a phrase with value 3, three lines are
		/// skipped and the fourth is returned. Every call reads from the top, so cost grows with
		/// the phrase's value.
		/// </summary>
		public static string GetString(this Phrase phrase)
		{

			String toReturn = String.Empty;

			// The reload check, the read and the rewind all run inside WorkQueue.Lock on
			// lockObject, since they move a reader shared by every call.
			WorkQueue.Lock(lockObject, () =>
			{
				if (StringManager.lastLanguageForStringQuery != StringManager.CurrentLanguageIndex)
				{
					StringManager.LoadStream();

					lastLanguageForStringQuery = StringManager.CurrentLanguageIndex;
				}

				if (StringManager.textReader != null)
				{
					for (int doWhile = (int)phrase, k = 0; k < doWhile; ++k)
					{
						StringManager.textReader.ReadLine();
					}

					toReturn = StringManager.textReader.ReadLine();

					StreamReader reader = StringManager.textReader as StreamReader;

					if (reader != null)
					{
						// Resetting the base stream alone is not enough; the reader's buffered
						// data must also be discarded, or the next ReadLine would continue from
						// the old buffer.
						reader.BaseStream.Position = 0;
						reader.DiscardBufferedData();
					}
				}
				else
				{
					// With no reader, the language falls back to English and reloads, and this
					// call returns an empty string. The marker was already set to the failed
					// index, so the next call reloads again.
					StringManager.CurrentLanguageIndex = StringManager.English;
					StringManager.LoadStream();
					toReturn = String.Empty;
				}
			});
            
			return toReturn;
		}
	}
}
