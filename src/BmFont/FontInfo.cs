namespace BmFont
{
    // The "info" block of a BMFont description: how the font was rendered.
    internal class FontInfo
    {
        public string Face;
        public int Size;
        public int Bold;
        public int Italic;
        public string CharSet;
        public int Unicode;
        public int StretchHeight;
        public int Smooth;
        public int SuperSampling;
        public string Padding;
        public string Spacing;
        public int OutLine;
    }
}
