namespace Menu_Menu_Menu
{
    /// <summary>
    /// A tag entry: its type code and ident, its location and size, and the path it references, if
    /// there is one.
    /// </summary>
    public struct Tag
    {
        public string Type;             // The indent of the tag group data ([char Type[4]][int Ident][...])
        public int Ident;               // The illent of the tag group data ([...[int Ident][...]])
        public int RawMetaOffset;       // The address of the Tag.
        public int MetaOffset;          // The offset described where the tag is located.
        public int MetaSize;            // The size of the tag.
        public int PathOffset;          // The referanced path offset (mostly on the HUD tags).
        /// <summary>
        /// Paths are limited to 128 characters, and PathLength records the length that was read.
        /// </summary>
        public string Path;             // The referanced path (MaximumSize = 128).
        public int PathLength;          // The size of the path (if a tag was detected to have one).
    }
}
