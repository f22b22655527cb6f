namespace BmFont
{
    // The "common" block of a BMFont description: line metrics and the page textures' layout.
    internal class FontCommon
    {
        public int LineHeight;
        public int Base;
        public int ScaleW;
        public int ScaleH;
        public int Pages;
        public int Packed;
        public int AlphaChannel;
        public int RedChannel;
        public int GreenChannel;
        public int BlueChannel;
    }
}
