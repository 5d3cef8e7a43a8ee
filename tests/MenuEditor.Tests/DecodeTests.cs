/*
 * Checks DecodeDXT against hand-built blocks whose pixels can be worked out, and checks
 * BitmapSpecific and BitmapInfo against inputs built by TestMap. Each test decodes its input and
 * compares the pixels with the expected values: raw bytes in B, G, R, A order for DecodeDXT, ARGB
 * values for the bitmaps. Pixel and AlphasOf read values out of a decoder's byte array. Info
 * builds a BitmapInfo by writing a header with TestMap and reading it back.
 */
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Menu_Menu_Menu;
using Xunit;

namespace MenuEditor.Tests
{
    public class DecodeTests
    {
        private static byte[] Pixel(byte[] pixels, int x, int y, int width)
        {
            // Same offset DecodeDXT uses, so the result is in B, G, R, A order.
            int n = (y * width + x) * 4;
            return new[] { pixels[n], pixels[n + 1], pixels[n + 2], pixels[n + 3] };
        }

        [Fact]
        public void Dxt1FourColourModeInterpolatesThirds()
        {
            // An 8 by 8 image is four blocks, so pixels from each block are checked.
            byte[] pixels = new DecodeDXT().DecodeDXT1(8, 8, TestMap.Dxt1());

            // B, G, R, A: red, blue, then two thirds red, two thirds blue.
            Assert.Equal(new byte[] { 0, 0, 255, 255 }, Pixel(pixels, 4, 0, 8));
            Assert.Equal(new byte[] { 255, 0, 0, 255 }, Pixel(pixels, 5, 3, 8));
            // Mix(red, blue, 2, 1) gives R = 510 / 3 = 170 and B = 255 / 3 = 85.
            Assert.Equal(new byte[] { 85, 0, 170, 255 }, Pixel(pixels, 6, 6, 8));
            Assert.Equal(new byte[] { 170, 0, 85, 255 }, Pixel(pixels, 3, 7, 8));
        }

        [Fact]
        public void Dxt1ThreeColourModeHasHalfwayAndTransparent()
        {
            // The first colour (blue) is not above the second (red).
            byte[] block = { 0x1F, 0x00, 0x00, 0xF8, 0xE4, 0, 0, 0 };
            // Index byte 0xE4 is 11 10 01 00, giving indices 0, 1, 2 and 3 to the first four
            // pixels.
            byte[] pixels = new DecodeDXT().DecodeDXT1(4, 4, block);

            Assert.Equal(new byte[] { 255, 0, 0, 255 }, Pixel(pixels, 0, 0, 4));
            Assert.Equal(new byte[] { 0, 0, 255, 255 }, Pixel(pixels, 1, 0, 4));
            // The halfway colour uses integer division: 255 / 2 = 127.
            Assert.Equal(new byte[] { 127, 0, 127, 255 }, Pixel(pixels, 2, 0, 4));
            // Index 3 is never set in three-colour mode, so it keeps the struct's all-zero value.
            Assert.Equal(new byte[] { 0, 0, 0, 0 }, Pixel(pixels, 3, 0, 4));
        }

        [Fact]
        public void Dxt3TakesExplicitAlphaAndFourColourMode()
        {
            byte[] pixels = new DecodeDXT().DecodeDXT23(8, 8, TestMap.Dxt3());

            Assert.Equal(new byte[] { 0, 255, 0, 0 }, Pixel(pixels, 0, 0, 8));
            // Alpha nibbles are scaled by 17, so 15 gives 255 and 6 gives 102.
            Assert.Equal(new byte[] { 0, 255, 0, 17 * 6 }, Pixel(pixels, 6, 5, 8));
            Assert.Equal(new byte[] { 0, 255, 0, 255 }, Pixel(pixels, 7, 7, 8));

            // A DXT3 block whose first colour is not above the second stays in four-colour mode.
            byte[] block = { 0, 0, 0, 0, 0, 0, 0, 0, 0x1F, 0x00, 0x00, 0xF8, 0x03, 0, 0, 0 };
            // Index 3 is Mix(blue, red, 1, 2): B = 85 and R = 170. The alpha comes from the zero
            // alpha bytes.
            Assert.Equal(new byte[] { 85, 0, 170, 0 }, Pixel(new DecodeDXT().DecodeDXT23(4, 4, block), 0, 0, 4));
        }

        [Fact]
        public void Dxt5InterpolatesEightOrSixAlphas()
        {
            // Alpha indices 0..7 in the first eight pixels, then 7 in the rest; colour white.
            byte[] block = { 210, 0, 0x88, 0xC6, 0xFA, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0, 0, 0, 0 };
            // The 24 bits 0xFAC688, read three at a time from the low end, are 0 through 7. With
            // 210 above 0, the table is ((8 - i) * 210) / 7 for i from 2 to 7.
            byte[] eight = new DecodeDXT().DecodeDXT45(4, 4, block);
            Assert.Equal(new byte[] { 210, 0, 180, 150, 120, 90, 60, 30, 30 }, AlphasOf(eight, 9));
            // Pixel (0, 2) is pixel 8 of the block, whose index is 7, giving 30. Colour bytes of
            // 0xFFFF give white.
            Assert.Equal(new byte[] { 255, 255, 255, 30 }, Pixel(eight, 0, 2, 4));

            block[0] = 0;
            block[1] = 200;
            byte[] six = new DecodeDXT().DecodeDXT45(4, 4, block);
            // With 0 not above 200, the table is ((i - 1) * 200) / 5 for i from 2 to 5, then 0 and
            // 255.
            Assert.Equal(new byte[] { 0, 200, 40, 80, 120, 160, 0, 255, 255 }, AlphasOf(six, 9));
        }

        private static byte[] AlphasOf(byte[] pixels, int count)
        {
            byte[] alphas = new byte[count];
            // Alpha is the fourth byte of each pixel.
            for (int i = 0; i < count; i++) alphas[i] = pixels[i * 4 + 3];
            return alphas;
        }

        [Fact]
        public void SwizzledAndLinearImagesDecodeToTheSamePixels()
        {
            // Built on free-standing tool strip items, with no form around them.
            BitmapSpecific bitm = new BitmapSpecific(new Map(new ToolStripProgressBar(), new ToolStripStatusLabel()));
            Bitmap swizzled = bitm.DecodeByteArrayAndReturnBitmap(TestMap.Swizzle(TestMap.Pattern32(9)), Info(BitmapFormat.A8R8G8B8, true), 0, 0);
            Bitmap linear = bitm.DecodeByteArrayAndReturnBitmap(TestMap.Pattern32(9), Info(BitmapFormat.A8R8G8B8, false), 0, 0);

            for (int y = 0; y < TestMap.Side; y++)
                for (int x = 0; x < TestMap.Side; x++)
                {
                    Assert.Equal(TestMap.PatternColor(x, y, 9).ToArgb(), swizzled.GetPixel(x, y).ToArgb());
                    Assert.Equal(TestMap.PatternColor(x, y, 9).ToArgb(), linear.GetPixel(x, y).ToArgb());
                }
        }

        [Fact]
        public void P8TakesItsColoursFromThePalette()
        {
            BitmapSpecific bitm = new BitmapSpecific(new Map(new ToolStripProgressBar(), new ToolStripStatusLabel()));
            Bitmap image = bitm.DecodeByteArrayAndReturnBitmap(TestMap.P8(), Info(BitmapFormat.P8, false), 0, 0);

            // The stand-in palette's entry i is grey i; index 4 * (y * 8 + x) is stored at (x, y).
            Assert.Equal(Color.FromArgb(255, 0, 0, 0).ToArgb(), image.GetPixel(0, 0).ToArgb());
            // Index 4 * (3 * 8 + 3) = 108.
            Assert.Equal(Color.FromArgb(255, 108, 108, 108).ToArgb(), image.GetPixel(3, 3).ToArgb());
            // Index 4 * (7 * 8 + 7) = 252.
            Assert.Equal(Color.FromArgb(255, 252, 252, 252).ToArgb(), image.GetPixel(7, 7).ToArgb());
        }

        [Fact]
        public void UnknownFormatTakesAlphaThenGreyFromEachTwoBytes()
        {
            byte[] data = new byte[TestMap.Side * TestMap.Side * 2];
            for (int i = 0; i < data.Length / 2; i++)
            {
                data[i * 2] = 200;
                data[i * 2 + 1] = (byte)(i * 4);
            }
            BitmapSpecific bitm = new BitmapSpecific(new Map(new ToolStripProgressBar(), new ToolStripStatusLabel()));
            Bitmap image = bitm.DecodeByteArrayAndReturnBitmap(data, Info(BitmapFormat.Unknown, false), 0, 0);

            // The grey at (5, 2) is four times that pixel's row-order index, and the alpha is the
            // 200 stored first.
            Assert.Equal(Color.FromArgb(200, 84, 84, 84).ToArgb(), image.GetPixel(5, 2).ToArgb());
        }

        [Fact]
        public void ARecordIsWrittenBackWithTheWidthItWasReadWith()
        {
            MemoryStream read = new MemoryStream();
            TestMap.BitmapHeader(new BinaryWriter(read), BitmapFormat.DXT1, false);
            byte[] record = read.ToArray();
            // Changes the stored width byte to 12, yet the record reports 16. The write must still
            // give back every original byte, 12 included.
            record[4] = 12;
            BitmapInfo info = new BitmapInfo(new BinaryReader(new MemoryStream(record)));
            Assert.Equal(16, info.Width);

            MemoryStream written = new MemoryStream();
            info.WriteInfo(new BinaryWriter(written));
            Assert.Equal(record, written.ToArray());
        }

        private static BitmapInfo Info(BitmapFormat format, bool swizzled)
        {
            MemoryStream ms = new MemoryStream();
            BinaryWriter bw = new BinaryWriter(ms);
            TestMap.BitmapHeader(bw, format, swizzled);
            // Rewound because writing left the stream at its end.
            ms.Position = 0;
            return new BitmapInfo(new BinaryReader(ms));
        }
    }
}
