namespace BmFont
{
    // One glyph of a BMFont: where it is on its page and how it is placed.
    internal class FontChar
    {
        public int ID;
        public int X;
        public int Y;
        public int Width;
        public int Height;
        public int XOffset;
        public int YOffset;
        public float XAdvance;
        public int Page;
        public int Channel;
    }
}
