/*
 * Reads every string-ID entry from the map into parallel arrays, where offsetsList[i] is the
 * absolute file offset of stringsList[i].
 */
using System.IO;

namespace Menu_Menu_Menu
{
    public  class Strings
    {
        public Map map;
        public string[] stringsList;
        public long[] offsetsList;

        public Strings(Map map, BinaryReader br)
        {
            this.map = map;
            // Both arrays are sized from the header, so a count of zero leaves them empty and
            // reads nothing.
            stringsList = new string[map.header.stringIdCount];
            offsetsList = new long[map.header.stringIdCount];
            for (int i = 0; i < stringsList.Length; i++)
            {
                // The index holds each string's offset relative to the table; the string itself is
                // null-terminated ASCII.
                br.BaseStream.Position = map.header.stringIdIndexOffset + i * 4;
                // The stored offset is absolute, so callers can seek straight to the string.
                offsetsList[i] = map.header.stringIdTableOffset + br.ReadInt32();
                br.BaseStream.Position = offsetsList[i];
                stringsList[i] = string.Empty;
                char pc;
                while ((pc = (char)br.ReadByte()) != '\0') stringsList[i] += pc;
            }
        }
    }
}
