using System.IO;

namespace Menu_Menu_Menu
{
    /// <summary>
    /// The map file's header: where the index, the meta, the string-id tables and the tag paths
    /// lie in the file.
    /// </summary>
    public class Header
    {
        #region Fields
        public Map map;

        public int indexOffset;
        public int metaStart;
        public int metaSize;
        public int nonRawSize;

        public int stringIdCount;
        public int stringIdIndexOffset;
        public int stringIdTableOffset;

        public int fileTableOffset;
        #endregion

        #region Functions
        public Header(Map map, BinaryReader br)
        {
            this.map = map;

            br.BaseStream.Position = 0x10;
            indexOffset = br.ReadInt32();
            // The index size follows the index offset, and the meta starts right after the index.
            metaStart = indexOffset + br.ReadInt32();
            metaSize = br.ReadInt32();
            nonRawSize = br.ReadInt32();

            br.BaseStream.Position = 0x164;
            stringIdCount = br.ReadInt32();
            br.BaseStream.Position += 4;
            stringIdIndexOffset = br.ReadInt32();
            stringIdTableOffset = br.ReadInt32();

            br.BaseStream.Position = 0x2C4;
            fileTableOffset = br.ReadInt32();
        }
        #endregion
    }
}
