namespace Menu_Menu_Menu
{
    public class ImageLib
    {
        /// <summary>
        /// One colour with a byte for each channel.
        /// </summary>
        public struct RGBA_ByteColor
        {
            public byte r;
            public byte g;
            public byte b;
            public byte a;
        }
    }
}
