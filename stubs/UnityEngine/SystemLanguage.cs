// Stands in for UnityEngine.SystemLanguage (Unity engine, not available here): the languages StringManager
// tells apart, and Unknown for any other.
namespace UnityEngine
{
	internal enum SystemLanguage
	{
		Arabic,
		Chinese,
		Dutch,
		English,
		French,
		German,
		Hungarian,
		Italian,
		Japanese,
		Korean,
		Polish,
		Portuguese,
		Romanian,
		Russian,
		Spanish,
		Thai,
		Turkish,
		Ukrainian,
		Unknown
	}
}
