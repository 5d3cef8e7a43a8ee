/*
 * Reads the index header at map.header.indexOffset and derives two magic values that turn stored
 * pointers into file offsets: primaryMagic for pointers in this header, and secondaryMagic for the
 * raw meta offsets that Tags converts. The map header must be loaded before this runs.
 */
using System.IO;

namespace Menu_Menu_Menu
{
    public class Index
    {
        #region Fields
        public Map map;

        public int primaryMagicConstant;
        public int primaryMagic;

        public int objectIndexPointer;
        public int offsetOfObjectIndex;

        public int scnrID;
        public int firstID;
        public int objectCount;

        public int secondaryMagicConstant;
        public int secondaryMagic;

        public string tags;
        #endregion

        #region Functions
        public Index(Map map, BinaryReader br)
        {
            this.map = map;

            br.BaseStream.Position = map.header.indexOffset;
            primaryMagicConstant = br.ReadInt32();
            // The constant minus the header's own offset plus 32: indexOffset 1000 with a constant
            // of 5032 gives a magic of 4000, so pointer 5100 maps to offset 1100.
            primaryMagic = primaryMagicConstant - (map.header.indexOffset + 32);
            br.BaseStream.Position += 4;

            objectIndexPointer = br.ReadInt32();
            offsetOfObjectIndex = objectIndexPointer - primaryMagic;

            scnrID = br.ReadInt32();
            firstID = br.ReadInt32();
            br.BaseStream.Position += 4;

            objectCount = br.ReadInt32();
            tags = map.Reverse(new string(br.ReadChars(4)));

            // Offset + 8 is the raw meta offset of the first object entry, so that entry's
            // MetaOffset works out to metaStart.
            br.BaseStream.Position = offsetOfObjectIndex + 8;
            secondaryMagicConstant = br.ReadInt32();
            secondaryMagic = secondaryMagicConstant - map.header.metaStart;
        }
        #endregion
    }
}
