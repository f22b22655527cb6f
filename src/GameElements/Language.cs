namespace TheBridge.GameElements
{
	/// <summary>
	/// The languages, by StringManager's language indices (compare with StringManager.CurrentLanguageIndex).
	/// </summary>
	internal enum Language
	{
		/// <summary>
		/// Each value comes from StringManager's constant, so a cast to int can be compared with
		/// CurrentLanguageIndex directly. A new language needs its constant there first.
		/// </summary>
		English = StringManager.English,
		Spanish = StringManager.Spanish,
		French = StringManager.French,
		German = StringManager.German,
		Italian = StringManager.Italian,
		Dutch = StringManager.Dutch,
		Portuguese = StringManager.Portuguese,
		Turkish = StringManager.Turkish,
		Hungarian = StringManager.Hungarian,
		Russian = StringManager.Russian,
		Romanian = StringManager.Romanian,
		Polish = StringManager.Polish,
		Japanese = StringManager.Japanese,
		SimplifiedChinese = StringManager.SimplifiedChinese,
		Korean = StringManager.Korean,
		Thai = StringManager.Thai,
		Arabic = StringManager.Arabic,
		Ukrainian = StringManager.Ukrainian,

		// Named by LoadingScreen, but not languages of this game: no language index matches them
		Greek = -1,
		Hebrew = -2
	}
}
