using System;

namespace Menu_Menu_Menu
{
    /// <summary>
    /// Decodes the first level of a block-compressed image into width * height * 4 bytes in the
    /// order Format32bppArgb keeps in memory (B, G, R, A). Each 4x4 block ends with two RGB565
    /// colours and sixteen 2-bit colour indices; DXT2/3 and DXT4/5 blocks put 8 bytes of alpha
    /// before them.
    /// </summary>
    public class DecodeDXT
    {
        #region Functions
        public byte[] DecodeDXT1(int height, int width, byte[] data)
        {
            return Decode(height, width, data, 8, null);
        }

        public byte[] DecodeDXT23(int height, int width, byte[] data)
        {
            return Decode(height, width, data, 16, ExplicitAlpha);
        }

        public byte[] DecodeDXT45(int height, int width, byte[] data)
        {
            return Decode(height, width, data, 16, InterpolatedAlpha);
        }

        private byte[] Decode(int height, int width, byte[] data, int blockSize, Func<byte[], int, byte[]> readAlpha)
        {
            byte[] pixels = new byte[width * height * 4];
            int offset = 0;
            for (int by = 0; by < height; by += 4)
            {
                for (int bx = 0; bx < width; bx += 4, offset += blockSize)
                {
                    // Data that ends early leaves the rest of the image blank.
                    if (offset + blockSize > data.Length) return pixels;
                    byte[] alpha = readAlpha == null ? null : readAlpha(data, offset);
                    // Only DXT1 blocks have the three-colour mode with a transparent fourth colour.
                    ImageLib.RGBA_ByteColor[] colors = ReadColors(data, offset + blockSize - 8, readAlpha == null);
                    uint indices = BitConverter.ToUInt32(data, offset + blockSize - 4);
                    for (int p = 0; p < 16; p++)
                    {
                        int x = bx + p % 4, y = by + p / 4;
                        if (x >= width || y >= height) continue;
                        ImageLib.RGBA_ByteColor c = colors[(indices >> (2 * p)) & 3];
                        int n = (y * width + x) * 4;
                        pixels[n] = c.b;
                        pixels[n + 1] = c.g;
                        pixels[n + 2] = c.r;
                        pixels[n + 3] = alpha == null ? c.a : alpha[p];
                    }
                }
            }
            return pixels;
        }

        private ImageLib.RGBA_ByteColor[] ReadColors(byte[] data, int offset, bool threeColorMode)
        {
            int c0 = BitConverter.ToUInt16(data, offset), c1 = BitConverter.ToUInt16(data, offset + 2);
            ImageLib.RGBA_ByteColor[] colors = new ImageLib.RGBA_ByteColor[4];
            colors[0] = FromRGB565(c0);
            colors[1] = FromRGB565(c1);
            if (threeColorMode && c0 <= c1)
            {
                colors[2] = Mix(colors[0], colors[1], 1, 1);
                // colors[3] stays transparent black.
            }
            else
            {
                colors[2] = Mix(colors[0], colors[1], 2, 1);
                colors[3] = Mix(colors[0], colors[1], 1, 2);
            }
            return colors;
        }

        private ImageLib.RGBA_ByteColor FromRGB565(int c)
        {
            ImageLib.RGBA_ByteColor color = new ImageLib.RGBA_ByteColor();
            int r = (c >> 11) & 0x1F, g = (c >> 5) & 0x3F, b = c & 0x1F;
            color.r = (byte)((r << 3) | (r >> 2));
            color.g = (byte)((g << 2) | (g >> 4));
            color.b = (byte)((b << 3) | (b >> 2));
            color.a = 255;
            return color;
        }

        private ImageLib.RGBA_ByteColor Mix(ImageLib.RGBA_ByteColor c0, ImageLib.RGBA_ByteColor c1, int w0, int w1)
        {
            ImageLib.RGBA_ByteColor color = new ImageLib.RGBA_ByteColor();
            color.r = (byte)((c0.r * w0 + c1.r * w1) / (w0 + w1));
            color.g = (byte)((c0.g * w0 + c1.g * w1) / (w0 + w1));
            color.b = (byte)((c0.b * w0 + c1.b * w1) / (w0 + w1));
            color.a = 255;
            return color;
        }

        /// <summary>
        /// DXT2/3: sixteen 4-bit alpha values, low nibble first.
        /// </summary>
        private byte[] ExplicitAlpha(byte[] data, int offset)
        {
            byte[] alpha = new byte[16];
            for (int p = 0; p < 16; p++) alpha[p] = (byte)(((data[offset + p / 2] >> (4 * (p % 2))) & 0xF) * 17);
            return alpha;
        }

        /// <summary>
        /// DXT4/5: two alpha values and sixteen 3-bit indices into the eight alphas made from them;
        /// when the first is not above the second, six are made and the last two are 0 and 255.
        /// </summary>
        private byte[] InterpolatedAlpha(byte[] data, int offset)
        {
            int a0 = data[offset], a1 = data[offset + 1];
            int[] table = new int[8];
            table[0] = a0;
            table[1] = a1;
            if (a0 > a1)
            {
                for (int i = 2; i < 8; i++) table[i] = ((8 - i) * a0 + (i - 1) * a1) / 7;
            }
            else
            {
                for (int i = 2; i < 6; i++) table[i] = ((6 - i) * a0 + (i - 1) * a1) / 5;
                table[6] = 0;
                table[7] = 255;
            }
            ulong bits = 0;
            for (int i = 0; i < 6; i++) bits |= (ulong)data[offset + 2 + i] << (8 * i);
            byte[] alpha = new byte[16];
            for (int p = 0; p < 16; p++) alpha[p] = (byte)table[(bits >> (3 * p)) & 7];
            return alpha;
        }
        #endregion
    }
}
