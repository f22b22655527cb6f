namespace BmFont
{
    // One page (texture file) of a BMFont.
    internal class FontPage
    {
        public int ID;
        public string File;
    }
}
