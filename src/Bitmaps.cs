/*
 * Converts texture pixel data between the map's stored formats and the 32-bit or 16-bit layouts
 * that GDI+ bitmaps use, and reads and writes the fixed-size header that describes each texture.
 * BitmapInfo supplies the format, size, depth, pixel offset and swizzle flag that each conversion
 * switches on. The two decode methods undo swizzling first and then widen narrow formats to four
 * bytes per pixel. EncodeByteArray narrows four-byte pixels first and swizzles last, so decoding
 * and encoding run the same steps in opposite order. The P8 paths share one 256-entry palette that
 * is loaded the first time it is needed.
 */
using System.IO;
using System.Drawing;
using System;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using Menu_Menu_Menu.Properties;

namespace Menu_Menu_Menu
{
    /// <summary>
    /// Holds one helper of each kind for the map it was built with; the palette fields stay empty
    /// until a P8 conversion calls LoadHalo2Palette.
    /// </summary>
    public class BitmapSpecific
    {
        #region Fields
        public Map map;

        public DecodeDXT decodeDXT;
        public Swizzler swizzler;
        public DDS dds;

        /// <summary>
        /// Indexed directly by P8 byte values, so it needs exactly 256 entries; null until
        /// LoadHalo2Palette runs.
        /// </summary>
        public ImageLib.RGBA_ByteColor[] H2Palette;
        /// <summary>
        /// Guards the lazy load in all three conversion methods; it is set only after all 256
        /// entries were read, so a failed read leaves it false and the next P8 call tries again.
        /// </summary>
        public bool H2PaletteLoaded;

        #endregion

        #region Functions
        public BitmapSpecific(Map map)
        {
            this.map = map;
            decodeDXT = new DecodeDXT();
            swizzler = new Swizzler();
            dds = new DDS(map);
        }

        /// <summary>
        /// Reads 1024 bytes from the embedded resource as 256 entries of four bytes in r, g, b, a
        /// order. A shorter resource makes ReadByte throw EndOfStreamException before the flag is
        /// set; calling the method again rebuilds the array.
        /// </summary>
        public void LoadHalo2Palette()
        {
            BinaryReader br = new BinaryReader(new MemoryStream(Resources.H2Palette));
            H2Palette = new ImageLib.RGBA_ByteColor[256];
            for (int i = 0; i < 256; i++)
            {
                H2Palette[i].r = br.ReadByte();
                H2Palette[i].g = br.ReadByte();
                H2Palette[i].b = br.ReadByte();
                H2Palette[i].a = br.ReadByte();
            }
            br.Close();
            H2PaletteLoaded = true;
        }

        /// <summary>
        /// Each case undoes swizzling when the header asks for it, widens the data to the pixel
        /// format chosen for GDI+, and turns stride into bytes per row; then the bytes are padded
        /// if short and copied into a new Bitmap. Formats with no case return null.
        /// </summary>
        public Bitmap DecodeByteArrayAndReturnBitmap(byte[] byteArray, BitmapInfo bitmapInfo, int visChunkIndx, int ID)
        {
            #region Handle Decoding and return a bitmap image
            // Starts as the width in pixels; each case multiplies it by the bytes per pixel of its
            // output, e.g. width 64 in a 32-bit case gives 256 bytes per row.
            int stride = (int)bitmapInfo.Width;
            PixelFormat pxFormat = PixelFormat.Undefined;
            switch (bitmapInfo.bitmFormat)
            {
                case BitmapFormat.DXT1:
                    // The DXT decoders take height before width, and their output is handled as
                    // four bytes per pixel; these cases do not check Swizzled.
                    byteArray = decodeDXT.DecodeDXT1(bitmapInfo.Height, bitmapInfo.Width, byteArray);
                    stride *= 4;
                    pxFormat = PixelFormat.Format32bppArgb;
                    break;
                case BitmapFormat.DXT2_3:
                    byteArray = decodeDXT.DecodeDXT23(bitmapInfo.Height, bitmapInfo.Width, byteArray);
                    stride *= 4;
                    pxFormat = PixelFormat.Format32bppArgb;
                    break;
                case BitmapFormat.DXT4_5:
                    byteArray = decodeDXT.DecodeDXT45(bitmapInfo.Height, bitmapInfo.Width, byteArray);
                    stride *= 4;
                    pxFormat = PixelFormat.Format32bppArgb;
                    break;

                case BitmapFormat.A8R8G8B8:
                    // The 32-bit cases use the Swizzle overload without a pixel offset; every
                    // decode path passes true as the last argument, and the encode method passes
                    // false to the same calls.
                    if (bitmapInfo.Swizzled) byteArray = swizzler.Swizzle(
                            byteArray,
                            (int)bitmapInfo.Width,
                            (int)bitmapInfo.Height,
                            (int)bitmapInfo.Depth, 32, true);
                    stride *= 4;
                    pxFormat = PixelFormat.Format32bppArgb;
                    break;
                case BitmapFormat.X8R8G8B8:
                    if (bitmapInfo.Swizzled) byteArray = swizzler.Swizzle(
                            byteArray,
                            (int)bitmapInfo.Width,
                            (int)bitmapInfo.Height,
                            -1, 32, true);
                    stride *= 4;
                    pxFormat = PixelFormat.Format32bppArgb;
                    break;

                case BitmapFormat.A4R4G4B4:
                    // The 16-bit and 8-bit cases use the overload that also takes PixelOffset.
                    if (bitmapInfo.Swizzled) byteArray = swizzler.Swizzle(
                        byteArray,
                        (int)bitmapInfo.PixelOffset,
                        (int)bitmapInfo.Width,
                        (int)bitmapInfo.Height,
                        -1, 16, true);
                    stride *= 2;
                    pxFormat = PixelFormat.Format16bppRgb565;
                    break;
                case BitmapFormat.Unknown:
                    // Unlike the other 16-bit cases, this one passes 0 as the pixel offset.
                    if (bitmapInfo.Swizzled) byteArray = swizzler.Swizzle(
                        byteArray,
                        0,
                        (int)bitmapInfo.Width,
                        (int)bitmapInfo.Height,
                        -1, 16, true);
                    // Each two-byte input pixel becomes four bytes, so the stride is four times
                    // the width even though the source is 16-bit.
                    stride *= 4;
                    pxFormat = PixelFormat.Format32bppArgb;
                    // count is the number of two-byte pixels; an odd trailing byte is dropped.
                    int count = byteArray.Length / 2;
                    byte[] tempByteArray = new byte[count * 4];
                    for (int i = 0; i < count; i++)
                    {
                        // n is the input index and n * 2 the output index. GDI+ stores 32bppArgb
                        // pixels in memory as blue, green, red, alpha, so the second input byte
                        // fills all three colour bytes as a grey level and the first byte becomes
                        // alpha: input 0x80, 0x40 gives 0x40, 0x40, 0x40, 0x80.
                        int n = i * 2;
                        tempByteArray[n * 2 + 0] = byteArray[n + 1];
                        tempByteArray[n * 2 + 1] = byteArray[n + 1];
                        tempByteArray[n * 2 + 2] = byteArray[n + 1];
                        tempByteArray[n * 2 + 3] = byteArray[n + 0];
                    }
                    byteArray = tempByteArray;
                    break;
                case BitmapFormat.A1R5G5B5:
                    if (bitmapInfo.Swizzled) byteArray = swizzler.Swizzle(
                        byteArray,
                        (int)bitmapInfo.PixelOffset,
                        (int)bitmapInfo.Width,
                        (int)bitmapInfo.Height,
                        -1, 16, true);
                    stride *= 2;
                    pxFormat = PixelFormat.Format16bppRgb555;
                    break;
                case BitmapFormat.R5G6B5:
                    if (bitmapInfo.Swizzled) byteArray = swizzler.Swizzle(
                        byteArray,
                        (int)bitmapInfo.PixelOffset,
                        (int)bitmapInfo.Width,
                        (int)bitmapInfo.Height,
                        -1, 16, true);
                    stride *= 2;
                    pxFormat = PixelFormat.Format16bppRgb565;
                    break;
                case BitmapFormat.A8Y8:
                    if (bitmapInfo.Swizzled) byteArray = swizzler.Swizzle(
                        byteArray,
                        (int)bitmapInfo.PixelOffset,
                        (int)bitmapInfo.Width,
                        (int)bitmapInfo.Height,
                        (int)bitmapInfo.Depth, 16, true);
                    stride *= 4;
                    pxFormat = PixelFormat.Format32bppArgb;
                    // Same widening as the Unknown case: the second byte of each pair is repeated
                    // as grey and the first byte becomes alpha.
                    count = byteArray.Length / 2;
                    tempByteArray = new byte[count * 4];
                    for (int i = 0; i < count; i++)
                    {
                        int n = i * 2;
                        tempByteArray[n * 2 + 0] = byteArray[n + 1];
                        tempByteArray[n * 2 + 1] = byteArray[n + 1];
                        tempByteArray[n * 2 + 2] = byteArray[n + 1];
                        tempByteArray[n * 2 + 3] = byteArray[n + 0];
                    }
                    byteArray = tempByteArray;
                    break;
                case BitmapFormat.P8:
                    if (bitmapInfo.Swizzled) byteArray = swizzler.Swizzle(
                       byteArray,
                       (int)bitmapInfo.PixelOffset,
                       (int)bitmapInfo.Width,
                       (int)bitmapInfo.Height,
                       (int)bitmapInfo.Depth, 8, true);
                    stride *= 4;
                    pxFormat = PixelFormat.Format32bppArgb;
                    // The palette is loaded here on first use, after unswizzling and before any
                    // lookup.
                    if (!H2PaletteLoaded) LoadHalo2Palette();
                    // Every index byte becomes four bytes; byte values run from 0 to 255, so each
                    // one falls inside the 256-entry palette.
                    tempByteArray = new byte[byteArray.Length * 4];
                    for (int i = 0; i < byteArray.Length; i++)
                    {
                        int n = i * 4;
                        // The entry's four bytes are written in the same order they were read from
                        // the resource.
                        tempByteArray[n] = H2Palette[byteArray[i]].r;
                        tempByteArray[n + 1] = H2Palette[byteArray[i]].g;
                        tempByteArray[n + 2] = H2Palette[byteArray[i]].b;
                        tempByteArray[n + 3] = H2Palette[byteArray[i]].a;
                    }
                    byteArray = tempByteArray;
                    break;
                case BitmapFormat.Y8:
                    if (bitmapInfo.Swizzled) byteArray = swizzler.Swizzle(
                       byteArray,
                       (int)bitmapInfo.PixelOffset,
                       (int)bitmapInfo.Width,
                       (int)bitmapInfo.Height,
                       (int)bitmapInfo.Depth, 8, true);
                    stride *= 4;
                    pxFormat = PixelFormat.Format32bppArgb;
                    // Each grey byte is written to all three colour bytes and alpha is set to 255,
                    // so every pixel is opaque.
                    tempByteArray = new byte[byteArray.Length * 4];
                    for (int i = 0; i < byteArray.Length; i++)
                    {
                        int n = i * 4;
                        tempByteArray[n] = byteArray[i];
                        tempByteArray[n + 1] = byteArray[i];
                        tempByteArray[n + 2] = byteArray[i];
                        tempByteArray[n + 3] = 255;
                    }
                    byteArray = tempByteArray;
                    break;

                default:
                    // Any other format value, including values outside the enum, yields null
                    // instead of a bitmap.
                    return null;
            }

            // Computed as a long so that width times height cannot overflow int before the check;
            // the byte count must fit in an int both for the array allocation and for the length
            // given to Marshal.Copy.
            long requiredLength = (long)stride * bitmapInfo.Height;
            if (requiredLength > int.MaxValue) return null;
            // Data shorter than a full image is zero-padded to stride times height, so the copy
            // below never reads past the array; longer data is cut short because only
            // requiredLength bytes are copied.
            if (byteArray.Length < requiredLength)
            {
                byte[] paddedByteArray = new byte[requiredLength];
                Buffer.BlockCopy(byteArray, 0, paddedByteArray, 0, byteArray.Length);
                byteArray = paddedByteArray;
            }

            // The pixels are copied into memory that the bitmap owns, so nothing is left to free.
            Bitmap bitmap = new Bitmap((int)bitmapInfo.Width, (int)bitmapInfo.Height, pxFormat);
            // The copy writes rows back to back and never reads bitmapData.Stride. GDI+ aligns
            // rows to four bytes, so the two layouts agree when stride is a multiple of four. For
            // the 16-bit formats that holds when Width is even, which the BitmapInfo reader
            // ensures by rounding it up to a multiple of eight.
            BitmapData bitmapData = bitmap.LockBits(new Rectangle(0, 0, bitmap.Width, bitmap.Height), ImageLockMode.WriteOnly, pxFormat);
            Marshal.Copy(byteArray, 0, bitmapData.Scan0, (int)requiredLength);
            // UnlockBits commits the written bytes to the bitmap; the caller owns the returned
            // Bitmap and must dispose it.
            bitmap.UnlockBits(bitmapData);
            return bitmap;
            #endregion
        }

        /// <summary>
        /// Runs the same unswizzle and widening steps as DecodeByteArrayAndReturnBitmap, but
        /// returns the bytes without building a Bitmap or padding them. There are no DXT cases, so
        /// DXT data and any other unlisted format come back unchanged, and the 32-bit and 16-bit
        /// colour formats only lose their swizzling.
        /// </summary>
        public byte[] DecodeByteArray(byte[] byteArray, BitmapInfo bitmapInfo, int visChunkIndx, int ID)
        {
            #region Handle Decoding only returns byte array
            switch (bitmapInfo.bitmFormat)
            {
                case BitmapFormat.A8R8G8B8:
                    if (bitmapInfo.Swizzled) byteArray = swizzler.Swizzle(
                            byteArray,
                            (int)bitmapInfo.Width,
                            (int)bitmapInfo.Height,
                            (int)bitmapInfo.Depth, 32, true);
                    break;
                case BitmapFormat.X8R8G8B8:
                    if (bitmapInfo.Swizzled) byteArray = swizzler.Swizzle(
                            byteArray,
                            (int)bitmapInfo.Width,
                            (int)bitmapInfo.Height,
                            (int)bitmapInfo.Depth, 32, true);
                    break;

                case BitmapFormat.A4R4G4B4:
                    if (bitmapInfo.Swizzled) byteArray = swizzler.Swizzle(
                        byteArray,
                        (int)bitmapInfo.PixelOffset,
                        (int)bitmapInfo.Width,
                        (int)bitmapInfo.Height,
                        -1, 16, true);
                    break;
                case BitmapFormat.Unknown:
                    if (bitmapInfo.Swizzled) byteArray = swizzler.Swizzle(
                        byteArray,
                        0,
                        (int)bitmapInfo.Width,
                        (int)bitmapInfo.Height,
                        -1, 16, true);
                    // Same widening as the bitmap path: two bytes per pixel become four, with grey
                    // repeated three times and alpha last.
                    int count = byteArray.Length / 2;
                    byte[] tempByteArray = new byte[count * 4];
                    for (int i = 0; i < count; i++)
                    {
                        int n = i * 2;
                        tempByteArray[n * 2 + 0] = byteArray[n + 1];
                        tempByteArray[n * 2 + 1] = byteArray[n + 1];
                        tempByteArray[n * 2 + 2] = byteArray[n + 1];
                        tempByteArray[n * 2 + 3] = byteArray[n + 0];
                    }
                    byteArray = tempByteArray;
                    break;
                case BitmapFormat.A1R5G5B5:
                    if (bitmapInfo.Swizzled) byteArray = swizzler.Swizzle(
                        byteArray,
                        (int)bitmapInfo.PixelOffset,
                        (int)bitmapInfo.Width,
                        (int)bitmapInfo.Height,
                        -1, 16, true);
                    break;
                case BitmapFormat.R5G6B5:
                    if (bitmapInfo.Swizzled) byteArray = swizzler.Swizzle(
                        byteArray,
                        (int)bitmapInfo.PixelOffset,
                        (int)bitmapInfo.Width,
                        (int)bitmapInfo.Height,
                        -1, 16, true);
                    break;
                case BitmapFormat.A8Y8:
                    if (bitmapInfo.Swizzled) byteArray = swizzler.Swizzle(
                        byteArray,
                        (int)bitmapInfo.PixelOffset,
                        (int)bitmapInfo.Width,
                        (int)bitmapInfo.Height,
                        (int)bitmapInfo.Depth, 16, true);
                    count = byteArray.Length / 2;
                    tempByteArray = new byte[count * 4];
                    for (int i = 0; i < count; i++)
                    {
                        int n = i * 2;
                        tempByteArray[n * 2 + 0] = byteArray[n + 1];
                        tempByteArray[n * 2 + 1] = byteArray[n + 1];
                        tempByteArray[n * 2 + 2] = byteArray[n + 1];
                        tempByteArray[n * 2 + 3] = byteArray[n + 0];
                    }
                    byteArray = tempByteArray;
                    break;
                case BitmapFormat.P8:
                    if (bitmapInfo.Swizzled) byteArray = swizzler.Swizzle(
                       byteArray,
                       (int)bitmapInfo.PixelOffset,
                       (int)bitmapInfo.Width,
                       (int)bitmapInfo.Height,
                       (int)bitmapInfo.Depth, 8, true);
                    // The palette is loaded lazily, as in the bitmap path.
                    if (!H2PaletteLoaded) LoadHalo2Palette();
                    tempByteArray = new byte[byteArray.Length * 4];
                    for (int i = 0; i < byteArray.Length; i++)
                    {
                        int n = i * 4;
                        tempByteArray[n] = H2Palette[byteArray[i]].r;
                        tempByteArray[n + 1] = H2Palette[byteArray[i]].g;
                        tempByteArray[n + 2] = H2Palette[byteArray[i]].b;
                        tempByteArray[n + 3] = H2Palette[byteArray[i]].a;
                    }
                    byteArray = tempByteArray;
                    break;
                case BitmapFormat.Y8:
                    if (bitmapInfo.Swizzled) byteArray = swizzler.Swizzle(
                       byteArray,
                       (int)bitmapInfo.PixelOffset,
                       (int)bitmapInfo.Width,
                       (int)bitmapInfo.Height,
                       (int)bitmapInfo.Depth, 8, true);
                    // Grey widens to three equal colour bytes plus an alpha of 255.
                    tempByteArray = new byte[byteArray.Length * 4];
                    for (int i = 0; i < byteArray.Length; i++)
                    {
                        int n = i * 4;
                        tempByteArray[n] = byteArray[i];
                        tempByteArray[n + 1] = byteArray[i];
                        tempByteArray[n + 2] = byteArray[i];
                        tempByteArray[n + 3] = 255;
                    }
                    byteArray = tempByteArray;
                    break;

            }
            // For an unlisted format, or for 32-bit or 16-bit data that is not swizzled, this is
            // the same array that was passed in.
            return byteArray;
            #endregion
        }

        /// <summary>
        /// Expects input in the layout DecodeByteArray produces. Four-byte pixels are narrowed to
        /// the stored size first, and swizzling is applied last; DXT and unlisted formats are
        /// returned unchanged.
        /// </summary>
        public byte[] EncodeByteArray(byte[] byteArray, BitmapInfo bitmapInfo, int visChunkIndx, int ID)
        {
            #region Handle Encoding
            switch (bitmapInfo.bitmFormat)
            {
                case BitmapFormat.A8R8G8B8:
                    if (bitmapInfo.Swizzled) byteArray = swizzler.Swizzle(
                            byteArray,
                            (int)bitmapInfo.Width,
                            (int)bitmapInfo.Height,
                            (int)bitmapInfo.Depth, 32, false);
                    break;
                case BitmapFormat.X8R8G8B8:
                    if (bitmapInfo.Swizzled) byteArray = swizzler.Swizzle(
                            byteArray,
                            (int)bitmapInfo.Width,
                            (int)bitmapInfo.Height,
                            (int)bitmapInfo.Depth, 32, false);
                    break;

                case BitmapFormat.A4R4G4B4:
                    if (bitmapInfo.Swizzled) byteArray = swizzler.Swizzle(
                        byteArray,
                        (int)bitmapInfo.PixelOffset,
                        (int)bitmapInfo.Width,
                        (int)bitmapInfo.Height,
                        -1, 16, false);
                    break;
                case BitmapFormat.Unknown:
                    // The output is half the input length; when the length is not a multiple of
                    // four, the last output byte can stay zero.
                    byte[] tempByteArray = new byte[byteArray.Length / 2];
                    for (int i = 0; i < byteArray.Length / 4; i++)
                    {
                        // Reverses the decode widening: input byte 4i+2 (a grey copy) becomes
                        // output byte 2i+1 and byte 4i+3 (alpha) becomes byte 2i, so 0x40, 0x40,
                        // 0x40, 0x80 packs back to 0x80, 0x40. Bytes 4i and 4i+1 are not read.
                        int n = i * 2;
                        tempByteArray[n + 1] = byteArray[n * 2 + 2];
                        tempByteArray[n + 0] = byteArray[n * 2 + 3];
                    }
                    byteArray = tempByteArray;
                    // Swizzling comes after narrowing because the call is told 16 bits per pixel.
                    if (bitmapInfo.Swizzled) byteArray = swizzler.Swizzle(
                        byteArray,
                        0,
                        (int)bitmapInfo.Width,
                        (int)bitmapInfo.Height,
                        -1, 16, false);
                    break;
                case BitmapFormat.A1R5G5B5:
                    if (bitmapInfo.Swizzled) byteArray = swizzler.Swizzle(
                        byteArray,
                        (int)bitmapInfo.PixelOffset,
                        (int)bitmapInfo.Width,
                        (int)bitmapInfo.Height,
                        -1, 16, false);
                    break;
                case BitmapFormat.R5G6B5:
                    if (bitmapInfo.Swizzled) byteArray = swizzler.Swizzle(
                        byteArray,
                        (int)bitmapInfo.PixelOffset,
                        (int)bitmapInfo.Width,
                        (int)bitmapInfo.Height,
                        -1, 16, false);
                    break;
                case BitmapFormat.A8Y8:
                    // Same narrowing as the Unknown case, then swizzling with this format's pixel
                    // offset and depth.
                    tempByteArray = new byte[byteArray.Length / 2];
                    for (int i = 0; i < byteArray.Length / 4; i++)
                    {
                        int n = i * 2;
                        tempByteArray[n + 1] = byteArray[n * 2 + 2];
                        tempByteArray[n + 0] = byteArray[n * 2 + 3];
                    }
                    byteArray = tempByteArray;
                    if (bitmapInfo.Swizzled) byteArray = swizzler.Swizzle(
                        byteArray,
                        (int)bitmapInfo.PixelOffset,
                        (int)bitmapInfo.Width,
                        (int)bitmapInfo.Height,
                        (int)bitmapInfo.Depth, 16, false);
                    break;
                case BitmapFormat.P8:
                    if (!H2PaletteLoaded) LoadHalo2Palette();
                    // One index byte per four-byte input pixel; a remainder of fewer than four
                    // bytes is ignored.
                    tempByteArray = new byte[byteArray.Length / 4];
                    ImageLib.RGBA_ByteColor fromRGB = new ImageLib.RGBA_ByteColor();
                    for (int i = 0; i < tempByteArray.Length; i++)
                    {
                        int n = i * 4;
                        fromRGB.r = byteArray[n];
                        fromRGB.g = byteArray[n + 1];
                        fromRGB.b = byteArray[n + 2];
                        fromRGB.a = byteArray[n + 3];

                        // Searches all 256 entries for every pixel.
                        byte nearest = 0;
                        float nearestDistance = float.MaxValue;
                        for (int paletteIndex = 0; paletteIndex < 256; paletteIndex++)
                        {
                            ImageLib.RGBA_ByteColor toRGB = H2Palette[paletteIndex];

                            // Squared RGB distance, computed in int; alpha takes no part, so
                            // entries that differ only in alpha tie. For pixel 10, 20, 30 and
                            // entry 12, 20, 27 it is 4 + 0 + 9 = 13. The largest possible value, 3
                            // × 255² = 195075, is held exactly by a float.
                            float distance = (
                                (fromRGB.r - toRGB.r) * (
                                fromRGB.r - toRGB.r) + (
                                fromRGB.g - toRGB.g) * (
                                fromRGB.g - toRGB.g) + (
                                fromRGB.b - toRGB.b) * (
                                fromRGB.b - toRGB.b));
                            // Because the test is <=, a later entry wins a tie, so the highest
                            // index among equal distances is chosen.
                            if (distance <= nearestDistance)
                            {
                                nearest = (byte)paletteIndex;
                                nearestDistance = distance;
                            }
                        }

                        tempByteArray[i] = nearest;
                    }
                    byteArray = tempByteArray;
                    if (bitmapInfo.Swizzled) byteArray = swizzler.Swizzle(
                       byteArray,
                       (int)bitmapInfo.PixelOffset,
                       (int)bitmapInfo.Width,
                       (int)bitmapInfo.Height,
                       (int)bitmapInfo.Depth, 8, false);
                    break;
                case BitmapFormat.Y8:
                    // Keeps one byte per four-byte pixel, taken from offset 2; after a Y8 decode
                    // that byte holds the grey value, since all three colour bytes are equal.
                    tempByteArray = new byte[byteArray.Length / 4];
                    for (int i = 0; i < tempByteArray.Length; i++)
                    {
                        int n = i * 4;
                        tempByteArray[i] = byteArray[n + 2];
                    }
                    byteArray = tempByteArray;
                    if (bitmapInfo.Swizzled) byteArray = swizzler.Swizzle(
                       byteArray,
                       (int)bitmapInfo.PixelOffset,
                       (int)bitmapInfo.Width,
                       (int)bitmapInfo.Height,
                       (int)bitmapInfo.Depth, 8, false);
                    break;


            }
            return byteArray;
            #endregion
        }
        #endregion
    }
    /// <summary>
    /// The header of one texture as it is laid out in the file: a four-byte tag type followed by
    /// ten unsigned 16-bit fields, 24 bytes in all, read and written in the same order.
    /// </summary>
    public struct BitmapInfo
    {
        /// <summary>
        /// Stream position where the header began; WriteInfo neither writes it nor seeks to it, so
        /// the caller must position the writer.
        /// </summary>
        public long mapOffset;
        public byte[] TagType;
        public ushort Width;
        /// <summary>
        /// The number of pixels the reader added to round Width up to a multiple of eight, or 0
        /// when none were needed.
        /// </summary>
        public ushort WidthRem;
        public ushort Height;
        public ushort Depth;
        public ushort Type;
        public BitmapFormat bitmFormat;
        /// <summary>
        /// Derived from Flags when the header is read and never written back, so changing it alone
        /// does not change what WriteInfo saves.
        /// </summary>
        public bool Swizzled;
        public ushort Flags; //Bit 3 determines whether bitmap is swizzled.
        public ushort RegPointX;
        public ushort RegPointY;
        public ushort MipMapCount;
        /// <summary>
        /// Passed to Swizzle by the 16-bit and 8-bit cases.
        /// </summary>
        public ushort PixelOffset;
        public BitmapInfo(BinaryReader br)
        {
            this.mapOffset = br.BaseStream.Position;
            this.TagType = br.ReadBytes(4);
            this.Width = br.ReadUInt16();
            // Rounds up to a multiple of eight: width 30 gives 30 % 8 = 6, so WidthRem is 2 and
            // Width becomes 32; width 32 or 0 gives a remainder of 8, which means no change.
            WidthRem = (ushort)(8 - (Width % 8));
            if (WidthRem != 8) Width += WidthRem;
            // WidthRem keeps what was added, so that WriteInfo writes the width that was read.
            if (WidthRem == 8) WidthRem = 0;
            this.Height = br.ReadUInt16();
            this.Depth = br.ReadUInt16();
            this.Type = br.ReadUInt16();
            this.bitmFormat = (BitmapFormat)br.ReadUInt16();
            this.Flags = br.ReadUInt16();
            this.Swizzled = ((this.Flags & (1 << 3)) == (1 << 3));
            this.RegPointX = br.ReadUInt16();
            this.RegPointY = br.ReadUInt16();
            this.MipMapCount = br.ReadUInt16();
            this.PixelOffset = br.ReadUInt16();
        }
        /// <summary>
        /// Writes the same 24-byte layout in the constructor's order, starting at the writer's
        /// current position, with WidthRem subtracted from Width.
        /// </summary>
        public void WriteInfo(BinaryWriter bw)
        {
            bw.Write(this.TagType);
            bw.Write((ushort)(this.Width - this.WidthRem));
            bw.Write(this.Height);
            bw.Write(this.Depth);
            bw.Write(this.Type);
            bw.Write((ushort)this.bitmFormat);
            bw.Write(this.Flags);
            bw.Write(this.RegPointX);
            bw.Write(this.RegPointY);
            bw.Write(this.MipMapCount);
            bw.Write(this.PixelOffset);
        }
    }
}
