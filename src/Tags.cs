/*
 * Builds the tag table from the map's object index: one entry per object with its type, ident,
 * meta offset and size, then each entry's path read from the file table. Entries keep their file
 * order, and the i-th null-terminated path belongs to the i-th entry. The map's header and index
 * must be loaded before this constructor runs. Both IndexOf overloads search tagsList linearly and
 * return -1 when nothing matches.
 */
using System.Collections.Generic;
using System.IO;

namespace Menu_Menu_Menu
{
    public class Tags
    {
        #region Fields
        public Map map;
        public Tag[] tagsList;
        public List<string> tagTypes;
        #endregion

        #region Functions
        public Tags(Map map, BinaryReader br)
        {
            this.map = map;

            #region Read Common Information
            br.BaseStream.Position = map.index.offsetOfObjectIndex;
            tagsList = new Tag[map.index.objectCount];
            tagTypes = new List<string>();
            for(int i = 0; i < map.index.objectCount; i++)
            {
                string tagFourCC = map.Reverse(new string(br.ReadChars(4)));
                // tagTypes holds each distinct type once and is sorted after the loop, while
                // tagsList keeps file order.
                if (!tagTypes.Contains(tagFourCC)) tagTypes.Add(tagFourCC);
                tagsList[i].Type = tagFourCC;
                tagsList[i].Ident = br.ReadInt32();
                tagsList[i].RawMetaOffset = br.ReadInt32();
                // Converts the stored meta offset to a file offset using the index's secondary
                // magic.
                tagsList[i].MetaOffset = tagsList[i].RawMetaOffset - map.index.secondaryMagic;
                tagsList[i].MetaSize = br.ReadInt32();
            }
            tagTypes.Sort();
            #endregion

            #region Read Tag Path
            br.BaseStream.Position = map.header.fileTableOffset;
            for (int i = 0; i < map.index.objectCount; i++)
            {
                // Paths are stored back to back, so each one starts where the previous terminator
                // ended.
                tagsList[i].PathOffset = (int)br.BaseStream.Position;
                tagsList[i].Path = string.Empty;
                while (true)
                {
                    char pc;
                    if ((pc = br.ReadChar()) == '\0') break;
                    tagsList[i].Path += pc;
                }
                tagsList[i].PathLength = tagsList[i].Path.Length;
            }
            #endregion
        }

        /// <summary>
        /// Returns the first entry whose Ident matches.
        /// </summary>
        public int IndexOf(int ID)
        {
            #region Calculate Tag Index from ID
            for (int i = 0; i < tagsList.Length; i++)
            {
                if (tagsList[i].Ident == ID)
                    return i;
            }
            return -1;
            #endregion
        }

        public int IndexOf(string type, string path)
        {
            #region Calculate Tag Index from Type/Path
            for (int i = 0; i < tagsList.Length; i++)
            {
                // Both comparisons use exact, case-sensitive string equality.
                if (tagsList[i].Type == type && tagsList[i].Path == path)
                    return i;
            }
            return -1;
            #endregion
        }
        #endregion
    }
}
