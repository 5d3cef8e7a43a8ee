/*
 * Builds the test map file in memory and writes it to a fresh temp path; it also provides the
 * pixel data and expected colours the tests compare against. Write lays out a 0x800-byte header,
 * the tag path table, the string index and table, the images on 512-byte boundaries, the tag
 * index, the menu meta, the six bitmap metas and trailing padding. It then goes back to fill the
 * header, whose fields need those offsets and the final length. Write also stores IndexOffset and
 * MetaStart in static fields, which hold the latest map's values, and the assembly attribute runs
 * all tests one at a time.
 */
using System;
using System.Drawing;
using System.IO;
using System.Text;
using Menu_Menu_Menu;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace MenuEditor.Tests
{
    /// <summary>
    /// Writes a small map after shared/FORMAT.md: tag 0 holds three single-player entries, then
    /// three multiplayer ones; each entry has a bitmap tag of its own with one 8x8 image. The
    /// last two multiplayer entries' tags point at the same image data.
    /// </summary>
    internal static class TestMap
    {
        /// <summary>
        /// Pointers inside the index carry PrimaryMagic, and pointers to meta carry SecondaryMagic;
        /// Side is the width and height of every image.
        /// </summary>
        public const int PrimaryMagic = 0x20000000, SecondaryMagic = 0x10000000, Side = 8;
        /// <summary>
        /// Indexes 0 to 2 are the single-player entries and 3 to 5 the multiplayer ones, in file
        /// order.
        /// </summary>
        public static readonly string[] Names = { "Alpha", "Bravo", "Charlie", "Delta", "Echo", "Foxtrot" };
        public static readonly string[] TagPaths = { "ui\\main_menu", "ui\\alpha", "ui\\bravo", "ui\\charlie", "ui\\delta", "ui\\echo", "ui\\foxtrot" };
        public static readonly string[] StringIds = { "none", "alpha", "multiplayer" };
        /// <summary>
        /// Formats and Raws are indexed by entry, and Raws picks which element of Images the
        /// entry's bitmap points at; entries 4 and 5 both pick 4.
        /// </summary>
        public static readonly BitmapFormat[] Formats = { BitmapFormat.A8R8G8B8, BitmapFormat.DXT1, BitmapFormat.P8, BitmapFormat.DXT2_3, BitmapFormat.A8R8G8B8, BitmapFormat.A8R8G8B8 };
        public static readonly int[] Raws = { 0, 1, 2, 3, 4, 4 };
        /// <summary>
        /// Both are overwritten each time Write runs.
        /// </summary>
        public static int IndexOffset, MetaStart;

        public static byte[][] Images()
        {
            // Only entry 0's image is stored swizzled, matching the flag BitmapHeader gets for e
            // == 0.
            return new byte[][] { Swizzle(Pattern32(0x40)), Dxt1(), P8(), Dxt3(), Pattern32(0x80) };
        }

        /// <summary>
        /// 32-bit pixels, stored B, G, R, A, that tell their place: blue 32 * x, green 32 * y.
        /// </summary>
        public static byte[] Pattern32(int red)
        {
            // At four bytes per pixel, an 8x8 image takes 256 bytes.
            byte[] data = new byte[Side * Side * 4];
            for (int i = 0; i < Side * Side; i++)
            {
                // i % Side is x and i / Side is y; for example, i = 13 gives x 5 and y 1, so blue
                // 160 and green 32.
                data[i * 4] = (byte)(i % Side * 32);
                data[i * 4 + 1] = (byte)(i / Side * 32);
                data[i * 4 + 2] = (byte)red;
                data[i * 4 + 3] = 255;
            }
            return data;
        }

        public static Color PatternColor(int x, int y, int red)
        {
            // Gives the colour Pattern32 stores at (x, y), for comparing decoded pixels.
            return Color.FromArgb(255, red, y * 32, x * 32);
        }

        /// <summary>
        /// The swizzled order: the bits of x and y interleaved, x in the lowest bit.
        /// </summary>
        public static byte[] Swizzle(byte[] linear)
        {
            byte[] data = new byte[linear.Length];
            for (int y = 0; y < Side; y++)
                for (int x = 0; x < Side; x++)
                {
                    int m = 0;
                    // Three bits per axis cover Side 8; for example, x = 5 (101) and y = 1 (001)
                    // give m = 1 + 2 + 16 = 19.
                    for (int b = 0; b < 3; b++) m |= ((x >> b) & 1) << (2 * b) | ((y >> b) & 1) << (2 * b + 1);
                    // Each 4-byte pixel is moved whole, so this fits only 32-bit data.
                    Array.Copy(linear, (y * Side + x) * 4, data, m * 4, 4);
                }
            return data;
        }

        /// <summary>
        /// Four DXT1 blocks of red and blue in four-colour mode; each row takes colours 0, 1, 2, 3.
        /// </summary>
        public static byte[] Dxt1()
        {
            // An 8x8 image has four 4x4 blocks of 8 bytes each.
            byte[] data = new byte[32];
            // In little-endian RGB565, colour 0 is 0xF800 (red) and colour 1 is 0x001F (blue).
            // Colour 0 being larger picks four-colour mode, and the index byte 0xE4 is 11 10 01 00
            // in binary, so pixels 0 to 3 use colours 0 to 3.
            for (int b = 0; b < 4; b++) Array.Copy(new byte[] { 0x00, 0xF8, 0x1F, 0x00, 0xE4, 0xE4, 0xE4, 0xE4 }, 0, data, b * 8, 8);
            return data;
        }

        /// <summary>
        /// Four DXT2/3 blocks of green; pixel p of a block has alpha 17 * p.
        /// </summary>
        public static byte[] Dxt3()
        {
            // Each 16-byte block holds 8 bytes of 4-bit alpha, then an 8-byte colour block.
            byte[] data = new byte[64];
            for (int b = 0; b < 4; b++)
            {
                // Byte i holds pixel 2i's alpha in its low nibble and pixel 2i + 1's in its high
                // one, so byte 0 is 0x10.
                for (int i = 0; i < 8; i++) data[b * 16 + i] = (byte)(2 * i | (2 * i + 1) << 4);
                // Colour 0 is 0x07E0, pure green; the rest of the block is zero, so every index
                // picks colour 0.
                data[b * 16 + 8] = 0xE0;
                data[b * 16 + 9] = 0x07;
            }
            return data;
        }

        public static byte[] P8()
        {
            // There is one index byte per pixel, and i * 4 runs from 0 to 252 without wrapping.
            byte[] data = new byte[Side * Side];
            for (int i = 0; i < data.Length; i++) data[i] = (byte)(i * 4);
            return data;
        }

        public static string Write(string mapName = "testmap")
        {
            string path = Path.Combine(Path.GetTempPath(), "menu-" + Guid.NewGuid().ToString("N") + ".map");
            BinaryWriter bw = new BinaryWriter(new MemoryStream());
            // This reserves space for the header, which is filled in at the end once the offsets
            // are known.
            bw.Write(new byte[0x800]);

            int fileTable = Pos(bw);
            // Paths are null-terminated and stored back to back in tag order, with no offsets.
            foreach (string tagPath in TagPaths) bw.Write(Encoding.ASCII.GetBytes(tagPath + "\0"));
            int fileTableSize = Pos(bw) - fileTable;
            int stringIndex = Pos(bw), stringTable = stringIndex + 4 * StringIds.Length;
            // The string index holds each id's offset relative to the table start: 0, 5 and 11
            // here.
            for (int i = 0, offset = 0; i < StringIds.Length; offset += StringIds[i++].Length + 1) bw.Write(offset);
            foreach (string id in StringIds) bw.Write(Encoding.ASCII.GetBytes(id + "\0"));

            byte[][] images = Images();
            int[] imageOffsets = new int[images.Length];
            for (int i = 0; i < images.Length; i++)
            {
                // Each image starts on a 512-byte boundary, and its offset is kept for the bitmap
                // records.
                Align(bw, 512);
                imageOffsets[i] = Pos(bw);
                bw.Write(images[i]);
            }
            Align(bw, 512);

            // The menu meta has 0x3DD4 bytes before its entries, then three 0xB50-byte
            // single-player and three 0xC64-byte multiplayer entries; each bitmap meta is 0xC4
            // bytes.
            int tagCount = TagPaths.Length, menuSize = 0x3DD4 + 3 * 0xB50 + 3 * 0xC64, bitmSize = 0xC4;
            // The index has 32 bytes of header, 12 per tag type and 16 per tag, and the meta
            // follows right after it.
            int indexSize = 32 + 2 * 12 + 16 * tagCount;
            IndexOffset = Pos(bw);
            MetaStart = IndexOffset + indexSize;
            // The eight-word index header holds the type list pointer, the type count, the tag
            // list pointer, tag 0's ident, -1, 0, the tag count and the tags code.
            bw.Write(IndexOffset + 32 + PrimaryMagic);
            bw.Write(2);
            bw.Write(IndexOffset + 32 + 24 + PrimaryMagic);
            bw.Write(Ident(0));
            bw.Write(-1);
            bw.Write(0);
            bw.Write(tagCount);
            bw.Write(FourCC("tags"));
            foreach (string type in new[] { "bitm", "menu" })
            {
                bw.Write(FourCC(type));
                bw.Write(-1);
                bw.Write(-1);
            }
            for (int t = 0; t < tagCount; t++)
            {
                bw.Write(FourCC(t == 0 ? "menu" : "bitm"));
                bw.Write(Ident(t));
                // Metas follow in tag order: the menu first, then each bitmap meta one bitmSize
                // after the last.
                bw.Write(MetaStart + (t == 0 ? 0 : menuSize + (t - 1) * bitmSize) + SecondaryMagic);
                bw.Write(t == 0 ? menuSize : bitmSize);
            }

            int spStart = MetaStart + 0x3DD4, mpStart = spStart + 3 * 0xB50;
            // The menu meta is zero up to 0x3DC4, then two count and pointer pairs end at 0x3DD4,
            // where the entries start.
            bw.Write(new byte[0x3DC4]);
            bw.Write(3);
            bw.Write(spStart + SecondaryMagic);
            bw.Write(3);
            bw.Write(mpStart + SecondaryMagic);
            for (int e = 0; e < 6; e++)
            {
                // Single-player entries begin with an extra zero word, which gives 16 bytes before
                // nine 0x40-byte names and nine 0x100-byte descriptions, 0xB50 in all.
                if (e < 3) bw.Write(0);
                // Start values are 10, 20 and 30 within each kind.
                bw.Write(10 * (e % 3 + 1));
                bw.Write(FourCC("bitm"));
                bw.Write(Ident(e + 1));
                // Eight display names come first, then a lower-case internal name, each UTF-16
                // padded to 0x40 bytes; descriptions follow the same way at 0x100.
                for (int i = 0; i < 8; i++) Text(bw, Names[e] + " " + i, 0x40);
                Text(bw, Names[e].ToLower(), 0x40);
                for (int i = 0; i < 8; i++) Text(bw, Names[e] + " description " + i, 0x100);
                Text(bw, Names[e].ToLower() + " description", 0x100);
                if (e < 3) continue;
                // The scenario path is ASCII padded to 0x100: 16 characters of prefix plus the
                // name, with zeros filling the rest.
                bw.Write(Encoding.ASCII.GetBytes("scenarios\\multi\\" + Names[e].ToLower()));
                bw.Write(new byte[0x100 - 16 - Names[e].Length]);
                // The end value is the start value plus 5, and the lock word is 4 only for Echo;
                // 16 zero bytes then close the 0xC64-byte entry.
                bw.Write(10 * (e % 3 + 1) + 5);
                bw.Write(e == 4 ? 4 : 0);
                bw.Write(new byte[16]);
            }

            for (int e = 0; e < 6; e++)
            {
                int meta = Pos(bw);
                // Each 0xC4-byte meta has a count of 1 at 0x44 and, at 0x48, a pointer to the
                // record at 0x50.
                bw.Write(new byte[0x44]);
                bw.Write(1);
                bw.Write(meta + 0x50 + SecondaryMagic);
                bw.Write(0);
                // The 24-byte record header is followed by a zero, the image's file offset at
                // 0x6C, five -1 words and the data length at 0x84.
                BitmapHeader(bw, Formats[e], e == 0);
                bw.Write(0);
                bw.Write(imageOffsets[Raws[e]]);
                for (int i = 0; i < 5; i++) bw.Write(-1);
                bw.Write(images[Raws[e]].Length);
                // Zeros fill the meta up to 0xC0, where its last word goes.
                bw.Write(new byte[16 + 0x74 - 0x4C]);
                // A pointer at the end of the meta, back to the record.
                bw.Write(meta + 0x50 + SecondaryMagic);
            }

            // The file ends the way MainMenu pads it.
            int padding = 512 - Pos(bw) % 512;
            // An aligned end gets 512 + 0xA00 bytes; otherwise padding reaches the next boundary
            // and adds 0xC00. Either way the file ends on a 512-byte boundary.
            padding += padding == 512 ? 0xA00 : 0xC00;
            for (int i = 0; i < padding; i++) bw.Write((byte)0xCD);
            int length = Pos(bw);

            // The header starts with the head code, 8 and the file length; at 0x10 come the index
            // offset and size, then the lengths from MetaStart and from IndexOffset to the end.
            bw.BaseStream.Position = 0;
            bw.Write(FourCC("head"));
            bw.Write(8);
            bw.Write(length);
            bw.BaseStream.Position = 0x10;
            bw.Write(IndexOffset);
            bw.Write(indexSize);
            bw.Write(length - MetaStart);
            bw.Write(length - IndexOffset);
            bw.BaseStream.Position = 0x160;
            // At 0x160 come the string table offset, the id count, the table's size up to the
            // index, then the index and table offsets.
            bw.Write(stringTable);
            bw.Write(StringIds.Length);
            bw.Write(IndexOffset - stringTable);
            bw.Write(stringIndex);
            bw.Write(stringTable);
            bw.BaseStream.Position = 0x198;
            // The map name at 0x198 and the scenario path at 0x1BC are what the import test
            // expects to be taken from another map.
            bw.Write(Encoding.ASCII.GetBytes(mapName));
            bw.BaseStream.Position = 0x1BC;
            bw.Write(Encoding.ASCII.GetBytes("scenarios\\multi\\" + mapName));
            bw.BaseStream.Position = 0x2C0;
            // Tag count, path table offset and path table size go at 0x2C0; MapTests uses the
            // offset stored at 0x2C4.
            bw.Write(tagCount);
            bw.Write(fileTable);
            bw.Write(fileTableSize);
            bw.BaseStream.Position = 0x7FC;
            // The foot code sits in the last word of the 0x800-byte header.
            bw.Write(FourCC("foot"));

            File.WriteAllBytes(path, ((MemoryStream)bw.BaseStream).ToArray());
            return path;
        }

        public static int Ident(int tag)
        {
            // unchecked lets the constant above int.MaxValue become a negative int, and tag n gets
            // that base plus n.
            return unchecked((int)0xE1740000) + tag;
        }

        /// <summary>
        /// Opens the map in the main window, as File > Open does, with the kind of entries chosen first.
        /// </summary>
        public static Form1 Open(string path, MapFilter filter)
        {
            Form1 form = new Form1();
            // The kind is chosen before the map is opened, so tests start with the entries of that
            // kind.
            form.filterBox.SelectedIndex = (int)filter;
            form.OpenMap(path);
            return form;
        }

        /// <summary>
        /// The start of a bitmap record: 'bitm', then an 8x8 size, depth 1, the format and the
        /// swizzled flag.
        /// </summary>
        public static void BitmapHeader(BinaryWriter bw, BitmapFormat format, bool swizzled)
        {
            bw.Write(FourCC("bitm"));
            // Each field is written as 16 bits, so with the code the header takes 24 bytes, ending
            // at 0x68 of the meta.
            foreach (int v in new[] { Side, Side, 1, 0, (int)format, swizzled ? 8 : 0, 0, 0, 0, 0 }) bw.Write((ushort)v);
        }

        private static int Pos(BinaryWriter bw)
        {
            return (int)bw.BaseStream.Position;
        }

        /// <summary>
        /// Pads with zero bytes, and writes nothing when the stream is already aligned.
        /// </summary>
        private static void Align(BinaryWriter bw, int size)
        {
            while (Pos(bw) % size != 0) bw.Write((byte)0);
        }

        private static byte[] FourCC(string code)
        {
            // The bytes are the letters in reverse, so as a little-endian 32-bit word the first
            // letter is the most significant byte.
            char[] c = code.ToCharArray();
            Array.Reverse(c);
            return Encoding.ASCII.GetBytes(c);
        }

        private static void Text(BinaryWriter bw, string text, int size)
        {
            // The text is UTF-16LE, two bytes per character, followed by zeros up to size; a text
            // longer than size / 2 characters makes the pad length negative and throws.
            byte[] bytes = Encoding.Unicode.GetBytes(text);
            bw.Write(bytes);
            bw.Write(new byte[size - bytes.Length]);
        }
    }
}
