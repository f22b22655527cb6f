/*
 * Names font choices; values follow declaration order from zero.
 */
namespace BmFont
{
    public enum BMFontTypes
    {
        segoearabic,
        segoechinese,
        segoejapanese,
        segoekorean,
        segoerussian,
        segoespecial,
        segoethai,
        sketchy,
        sketchyb,
    }
}
