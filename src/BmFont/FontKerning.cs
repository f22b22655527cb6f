namespace BmFont
{
    // A kerning pair of a BMFont; the generated fonts have none.
    internal class FontKerning
    {
    }
}
