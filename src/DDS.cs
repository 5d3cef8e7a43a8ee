/*
 * Converts a bitmap between its stored form in the map file and a standalone DDS file, in both
 * directions. ExtractDDS decodes the stored bytes through map.bitm, builds a DDS header from the
 * BitmapInfo and writes the header followed by the pixel data. InjectDDS reads a DDS file, skips
 * its 128-byte header, encodes the rest through map.bitm and writes it over the slot's image in
 * the map file. It then refreshes the slot's in-memory buffer and rewrites the bitmap info record.
 * The nested structs mirror the DDS header layout, and each one reads, writes or fills its own
 * fields in file order.
 */
using System;
using System.IO;
using System.Windows.Forms;

namespace Menu_Menu_Menu
{
    /// <summary>
    /// Holds only the Map reference; all map-specific decoding, encoding and file paths come
    /// through it.
    /// </summary>
    public class DDS
    {
        // Since this class is not stand-alone, we need to access many things from the underlying class. Use this class constructor to pass it.

        public Map map;

        /// <summary>
        /// The map must already be loaded, because both extraction and injection use map.bitm and
        /// injection also uses map.path.
        /// </summary>
        public DDS(Map map)
        {
            this.map = map;
        }

        // extraction algorithm
        public void ExtractDDS(BitmapInfo inf, byte[] bChunk, string writePath)
        {
            // The writer is opened before the try block, so a failure to create the file throws
            // straight to the caller. Once it is open, the finally block closes it even if
            // decoding fails.
            BinaryWriter bw = new BinaryWriter(new FileStream(writePath, FileMode.Create, FileAccess.ReadWrite, FileShare.ReadWrite));
            DDS_Header header = new DDS_Header();
            try
            {
                // The buffer is decoded before the header is written, so the file receives the
                // converted bytes and not the stored ones.
                bChunk = map.bitm.DecodeByteArray(bChunk, inf, 0, 0);

                // The header is built entirely from inf; it reads nothing from the pixel data.
                header.Generate(ref inf);
                header.WriteStruct(ref bw);
                // The output is the 128-byte header (4 magic bytes plus the 124-byte surface
                // description) followed directly by the decoded bytes.
                bw.Write(bChunk);
            }
            finally
            {
                bw.Close();
            }
        }

        // injection algorithm
        public bool InjectDDS(BitmapInfo inf, string readPath, MainMenu menu, int mapSlotIndx)
        {
            BinaryReader br = null;
            try
            {
                // Any failure from here on, including a missing file or a short header, lands in
                // the catch block, which reports it and returns false.
                br = new BinaryReader(new FileStream(readPath, FileMode.Open, FileAccess.ReadWrite, FileShare.ReadWrite));
                DDS_Header header = new DDS_Header();
                header.ReadStruct(ref br);
                // Data starts at byte 128, the 4-byte magic plus the 124-byte surface description.
                // The position is set explicitly, so the header fields do not control where the
                // pixels are read from.
                br.BaseStream.Position = 128;
                // Every byte after the header is passed to the encoder, so any extra data at the
                // end of the file counts toward the size check below.
                byte[] bytes = map.bitm.EncodeByteArray(br.ReadBytes((int)br.BaseStream.Length - 128), inf, 0, 0);
                br.Close();

                // The encoded data must fit into the space the slot already takes in the map. For
                // example, an ImgSize of 65536 and 43690 encoded bytes leave 21846 bytes of room.
                int roomLeft = menu.Slots[mapSlotIndx].ImgSize - bytes.Length;

                // Anything larger would overwrite the data that follows the image in the map file,
                // so the injection is refused before the map is opened for writing.
                if (roomLeft < 0)
                {
                    MessageBox.Show("Invalid. Filesize is bigger than original", "", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    return false;
                }

                // The map file itself is opened and patched in place at the slot's image offset.
                BinaryWriter bw = new BinaryWriter(new FileStream(map.path, FileMode.Open, FileAccess.ReadWrite, FileShare.ReadWrite));
                bw.BaseStream.Position = menu.Slots[mapSlotIndx].ImgOffset;
                bw.Write(bytes);
                // Zero-filling the remaining space keeps old image bytes from surviving past the
                // end of a smaller image.
                if (roomLeft > 0)
                {
                    bw.Write(new byte[roomLeft]);
                }
                // write to new image buffer;
                Array.Clear(menu.Slots[mapSlotIndx].ImgBuffer, 0, menu.Slots[mapSlotIndx].ImgBuffer.Length);
                // The in-memory buffer is cleared first so that, like the file, it holds no
                // leftovers beyond the new data.
                bytes.CopyTo(menu.Slots[mapSlotIndx].ImgBuffer, 0);

                // The bitmap info record is rewritten at its own location in the map after the
                // pixel data has been written.
                bw.BaseStream.Position = inf.mapOffset;
                inf.WriteInfo(bw);
                bw.Close();
            }
            catch (Exception ex)
            {
                // The reader may still be open if the failure happened while reading, so it is
                // closed here.
                if (br != null) br.Close();
                MessageBox.Show(ex.Message, "", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Flag bits for the DDS header fields. Generate combines them with +=, which gives the
        /// same result as a bitwise OR only because each bit is added once per call.
        /// </summary>
        private enum DDSEnum
        {
            DDSD_CAPS = 0x00000001,
            DDSD_HEIGHT = 0x00000002,
            DDSD_WIDTH = 0x00000004,
            DDSD_PITCH = 0x00000008,
            DDSD_PIXELFORMAT = 0x00001000,
            DDSD_MIPMAPCOUNT = 0x00020000,
            DDSD_LINEARSIZE = 0x00080000,
            DDSD_DEPTH = 0x00800000,
            DDPF_ALPHAPIXELS = 0x00000001,
            DDPF_FOURCC = 0x00000004,
            DDPF_RGB = 0x00000040,
            DDSCAPS_COMPLEX = 0x00000008,
            DDSCAPS_TEXTURE = 0x00001000,
            DDSCAPS_MIPMAP = 0x00400000,
            DDSCAPS2_CUBEMAP = 0x00000200,
            DDSCAPS2_CUBEMAP_POSITIVEX = 0x00000400,
            DDSCAPS2_CUBEMAP_NEGATIVEX = 0x00000800,
            DDSCAPS2_CUBEMAP_POSITIVEY = 0x00001000,
            DDSCAPS2_CUBEMAP_NEGATIVEY = 0x00002000,
            DDSCAPS2_CUBEMAP_POSITIVEZ = 0x00004000,
            DDSCAPS2_CUBEMAP_NEGATIVEZ = 0x00008000,
            DDSCAPS2_VOLUME = 0x00200000
        }

        // DDS structures
        public struct DDS_Header
        {
            /// <summary>
            /// Written as four characters through the writer's encoding, so it must stay four
            /// single-byte characters for the header to remain 128 bytes.
            /// </summary>
            public string Magic;
            public DDS_SurfaceDesc dds_SurfaceDesc;

            /// <summary>
            /// Reads fields in file order, so the magic must come before the surface description.
            /// </summary>
            public void ReadStruct(ref BinaryReader br)
            {
                Magic = new string(br.ReadChars(4));
                dds_SurfaceDesc.ReadStruct(ref br);
            }
            public void WriteStruct(ref BinaryWriter bw)
            {
                bw.Write(Magic.ToCharArray());
                dds_SurfaceDesc.WriteStruct(ref bw);
            }
            public void Generate(ref BitmapInfo bi)
            {
                // The trailing space is part of the four-byte magic.
                this.Magic = "DDS ";
                dds_SurfaceDesc.Generate(ref bi);
            }
        }

        /// <summary>
        /// The 124-byte surface description: seven ints (28 bytes), eleven reserved ints (44), the
        /// pixel format (32), the caps (16) and one final int (4).
        /// </summary>
        public struct DDS_SurfaceDesc
        {
            public int size_of_structure;
            public int flags;
            public int height;
            public int width;
            public int PitchOrLinearSize;
            public int depth;
            public int MipMapCount;
            /// <summary>
            /// Always eleven entries. WriteStruct writes exactly eleven, so the array must be
            /// allocated by ReadStruct or Generate before writing.
            /// </summary>
            public int[] Reserved1;
            public DDS_PixelFormat dds_PixelFormat;
            public DDS_Caps dds_Caps;
            public int Reserved2;

            public void ReadStruct(ref BinaryReader br)
            {
                size_of_structure = br.ReadInt32();
                flags = br.ReadInt32();
                height = br.ReadInt32();
                width = br.ReadInt32();
                PitchOrLinearSize = br.ReadInt32();
                depth = br.ReadInt32();
                MipMapCount = br.ReadInt32();
                this.Reserved1 = new int[11];
                for (int i = 0; i < 11; i++)
                    this.Reserved1[i] = br.ReadInt32();
                this.dds_PixelFormat.ReadStruct(ref br);
                this.dds_Caps.ReadStruct(ref br);
                this.Reserved2 = br.ReadInt32();
            }
            public void WriteStruct(ref BinaryWriter bw)
            {
                bw.Write(this.size_of_structure);
                bw.Write(this.flags);
                bw.Write(this.height);
                bw.Write(this.width);
                bw.Write(this.PitchOrLinearSize);
                bw.Write(this.depth);
                bw.Write(this.MipMapCount);
                for (int i = 0; i < 11; i++)
                    bw.Write(this.Reserved1[i]);
                dds_PixelFormat.WriteStruct(ref bw);
                dds_Caps.WriteStruct(ref bw);
                bw.Write(this.Reserved2);
            }
            /// <summary>
            /// The four base flags total 0x1007. DXT formats add DDSD_LINEARSIZE (giving 0x81007)
            /// and every other format adds DDSD_PITCH (giving 0x100F).
            /// </summary>
            public void Generate(ref BitmapInfo bi)
            {
                this.Reserved1 = new int[11];

                // The size of this struct in bytes, which excludes the 4-byte magic.
                this.size_of_structure = 124;
                this.flags += (int)(DDSEnum.DDSD_CAPS);
                this.flags += (int)(DDSEnum.DDSD_PIXELFORMAT);
                this.flags += (int)(DDSEnum.DDSD_HEIGHT);
                this.flags += (int)(DDSEnum.DDSD_WIDTH);
                switch (bi.bitmFormat)
                {
                    case BitmapFormat.DXT1:
                    case BitmapFormat.DXT2_3:
                    case BitmapFormat.DXT4_5:
                        this.flags += (int)(DDSEnum.DDSD_LINEARSIZE);
                        break;
                    default:
                        this.flags += (int)(DDSEnum.DDSD_PITCH);
                        break;
                }
                this.height = bi.Height;
                this.width = bi.Width;

                // The bits per pixel used only for the pitch. DXT and any unlisted format keep 0
                // here, so their PitchOrLinearSize is written as 0.
                int stride = 0;
                switch (bi.bitmFormat)
                {
                    case BitmapFormat.R5G6B5: stride = 16; break;
                    case BitmapFormat.A1R5G5B5:
                    case BitmapFormat.A4R4G4B4: stride = 16; break;
                    case BitmapFormat.X8R8G8B8:
                    case BitmapFormat.A8R8G8B8: stride = 32; break;
                    case BitmapFormat.P8: stride = 32; break;
                }

                // The row size in bytes. For example, a 256-wide A8R8G8B8 image gives 256 * (32 /
                // 8) = 1024.
                this.PitchOrLinearSize = bi.Width * (stride / 8);
                this.depth = 0;
                this.MipMapCount = bi.MipMapCount;
                // The mipmap flag is set only when the count is positive, which matches the
                // DDSCAPS_MIPMAP check in DDS_Caps.Generate.
                if (this.MipMapCount > 0)
                    this.flags += (int)(DDSEnum.DDSD_MIPMAPCOUNT);
                
                dds_PixelFormat.Generate(bi);
                dds_Caps.Generate(ref bi);
            }
        }

        /// <summary>
        /// The 32-byte pixel format block: size, flags, the four-character code and five masks or
        /// counts.
        /// </summary>
        public struct DDS_PixelFormat
        {
            public int size;
            public int Flags;
            public string FourCC;
            public int RGBBitCount;
            public int RBitMask;
            public int GBitMask;
            public int BBitMask;
            public int RGBAlphaBitMask;

            public void ReadStruct(ref BinaryReader br)
            {
                size = br.ReadInt32();
                Flags = br.ReadInt32();
                FourCC = new string(br.ReadChars(4));
                RGBBitCount = br.ReadInt32();
                RBitMask = br.ReadInt32();
                GBitMask = br.ReadInt32();
                BBitMask = br.ReadInt32();
                RGBAlphaBitMask = br.ReadInt32();
            }
            public void WriteStruct(ref BinaryWriter bw)
            {
                bw.Write(size);
                bw.Write(Flags);
                bw.Write(FourCC.ToCharArray());
                bw.Write(RGBBitCount);
                bw.Write(RBitMask);
                bw.Write(GBitMask);
                bw.Write(BBitMask);
                bw.Write(RGBAlphaBitMask);
            }
            public void Generate(BitmapInfo bi)
            {
                // Reset on every call, so this block does not accumulate across repeated Generate
                // calls.
                size = 32;
                Flags = 0;

                // Compressed formats are identified by their four-character code alone. DXT2_3 is
                // written as "DXT3" and DXT4_5 as "DXT5".
                switch (bi.bitmFormat)
                {
                    case BitmapFormat.DXT1:
                        FourCC = "DXT1";
                        Flags += (int)(DDSEnum.DDPF_FOURCC);
                        break;
                    case BitmapFormat.DXT2_3:
                        FourCC = "DXT3"; 
                        Flags += (int)(DDSEnum.DDPF_FOURCC); 
                        break;
                    case BitmapFormat.DXT4_5:
                        FourCC = "DXT5"; 
                        Flags += (int)(DDSEnum.DDPF_FOURCC); 
                        break;
                    default:
                        // Four null characters fill the code field with zero bytes for
                        // uncompressed formats, which are marked DDPF_RGB instead.
                        FourCC = "\0\0\0\0"; 
                        Flags += (int)(DDSEnum.DDPF_RGB); 
                        break;
                }

                // The bit count and alpha flag are set by format. P8 is described as 32-bit with
                // alpha, the same as A8R8G8B8.
                switch (bi.bitmFormat)
                {
                    case BitmapFormat.R5G6B5: 
                        RGBBitCount = 16; 
                        break;
                    case BitmapFormat.A1R5G5B5:
                    case BitmapFormat.A4R4G4B4: 
                        RGBBitCount = 16; 
                        Flags += (int)(DDSEnum.DDPF_ALPHAPIXELS); 
                        break;
                    case BitmapFormat.X8R8G8B8: 
                        RGBBitCount = 32; 
                        break;
                    case BitmapFormat.A8R8G8B8:
                    case BitmapFormat.P8: 
                        Flags += (int)(DDSEnum.DDPF_ALPHAPIXELS);
                        RGBBitCount = 32; 
                        break;
                    default: RGBBitCount = 0; break;
                }

                // The masks select each channel's bits within a pixel. For R5G6B5, red is the top
                // 5 bits (0xF800), green the middle 6 (0x7E0) and blue the low 5 (0x1F).
                switch (bi.bitmFormat)
                {
                    case BitmapFormat.R5G6B5: 
                        RBitMask = 0xF800; 
                        GBitMask = 0x7E0; 
                        BBitMask = 0x1F;
                        RGBAlphaBitMask = 0; 
                        break;
                    case BitmapFormat.A1R5G5B5: 
                        RBitMask = 0x7C00; 
                        GBitMask = 0x3E0; 
                        BBitMask = 0x1F;
                        RGBAlphaBitMask = 0x8000; 
                        break;
                    case BitmapFormat.A4R4G4B4:
                        RBitMask = 0xF00; 
                        GBitMask = 0xF0; 
                        BBitMask = 0xF; 
                        RGBAlphaBitMask = 0xF000;
                        break;
                    case BitmapFormat.X8R8G8B8:
                        RBitMask = 0xFF0000;
                        GBitMask = 0xFF00;
                        BBitMask = 0xFF;
                        RGBAlphaBitMask = 0;
                        break;
                    case BitmapFormat.A8R8G8B8:
                    case BitmapFormat.P8:
                        RBitMask = 0xFF0000;
                        GBitMask = 0xFF00;
                        BBitMask = 0xFF;
                        // The literal 0xFF000000 is a uint in C# and does not convert implicitly
                        // to int. Parsing the hex string gives the int with that bit pattern,
                        // -16777216.
                        RGBAlphaBitMask = int.Parse("FF000000", System.Globalization.NumberStyles.HexNumber);
                        break;
                    default: 
                        RBitMask = 0; 
                        GBitMask = 0; 
                        BBitMask = 0;
                        RGBAlphaBitMask = 0; 
                        break;
                }
            }
        }

        /// <summary>
        /// The 16-byte caps block: two flag ints and two reserved ints.
        /// </summary>
        public struct DDS_Caps
        {
            public int caps1;
            public int caps2;
            public int[] Reserved;

            public void ReadStruct(ref BinaryReader br)
            {
                caps1 = br.ReadInt32();
                caps2 = br.ReadInt32();
                Reserved = new int[2];
                Reserved[0] = br.ReadInt32();
                Reserved[1] = br.ReadInt32();
            }
            public void WriteStruct(ref BinaryWriter bw)
            {
                bw.Write(this.caps1);
                bw.Write(this.caps2);
                // The reserved ints are always written as zero, whatever values ReadStruct stored
                // in Reserved.
                bw.Write(0);
                bw.Write(0);
            }

            public void Generate(ref BitmapInfo bi)
            {
                // The caps always include TEXTURE (0x1000) and COMPLEX (0x8), giving 0x1008, and
                // add MIPMAP (0x400000) when the count is positive, giving 0x401008.
                caps1 += (int)(DDSEnum.DDSCAPS_TEXTURE);

                if (bi.MipMapCount > 0)
                {
                    caps1 += (int)(DDSEnum.DDSCAPS_MIPMAP);
                }

                caps1 += (int)(DDSEnum.DDSCAPS_COMPLEX);
                caps2 = 0;
            }
        }
    }
}
