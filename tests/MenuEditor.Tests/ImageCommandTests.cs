/*
 * Checks extracting a bitmap to a DDS file and replacing it from one, through Form1.ExtractImage
 * and Form1.ReplaceImage on maps from TestMap.Write. Extraction must give a 128-byte DDS header
 * followed by the pixels, in linear order even where the map stores them swizzled. Replacement
 * reads that layout back and restores the stored order. When two tags share image data,
 * replacement must give the replaced tag a copy of its own. WritePixels edits an extracted file in
 * place so a replacement brings in new pixels.
 */
using System;
using System.IO;
using System.Text;
using Menu_Menu_Menu;
using Xunit;

namespace MenuEditor.Tests
{
    public class ImageCommandTests
    {
        /// <summary>
        /// A fresh temp name on each call keeps tests from sharing output files.
        /// </summary>
        private static string DdsPath()
        {
            return Path.Combine(Path.GetTempPath(), "menu-" + Guid.NewGuid().ToString("N") + ".dds");
        }

        /// <summary>
        /// Entry 0 is the swizzled A8R8G8B8 image, written as an uncompressed 32-bit DDS with no
        /// FourCC; entry 1 is DXT1, written with that FourCC and a zero bit count.
        /// </summary>
        [Theory]
        [InlineData(0, 32, "\0\0\0\0")]
        [InlineData(1, 0, "DXT1")]
        public void ExtractWritesTheHeaderThenTheDecodedPixels(int entry, int bitCount, string fourCC)
        {
            string dds = DdsPath();
            using (Form1 form = TestMap.Open(TestMap.Write(), MapFilter.SinglePlayer))
            {
                form.entryList.SelectedIndex = entry;
                form.ExtractImage(dds);
            }
            byte[] file = File.ReadAllBytes(dds);
            Assert.Equal("DDS ", Encoding.ASCII.GetString(file, 0, 4));
            // After the magic comes a 124-byte header: height at 12, width at 16, the pixel
            // format's FourCC at 84 and its RGB bit count at 88. Pixels therefore start at 128.
            Assert.Equal(124, BitConverter.ToInt32(file, 4));
            Assert.Equal(TestMap.Side, BitConverter.ToInt32(file, 12));
            Assert.Equal(TestMap.Side, BitConverter.ToInt32(file, 16));
            Assert.Equal(fourCC, Encoding.ASCII.GetString(file, 84, 4));
            Assert.Equal(bitCount, BitConverter.ToInt32(file, 88));
            // The swizzled image is written in linear order; DXT1 blocks stay as they are.
            byte[] pixels = entry == 0 ? TestMap.Pattern32(0x40) : TestMap.Dxt1();
            // Everything after the header must equal the expected data, so the file has no
            // trailing bytes.
            Assert.Equal(pixels, new ArraySegment<byte>(file, 128, file.Length - 128));
        }

        [Theory]
        [InlineData(0)]
        [InlineData(1)]
        public void ReplacingWithTheExtractedImageLeavesTheMapAsItWas(int entry)
        {
            string path = TestMap.Write(), dds = DdsPath();
            byte[] before = File.ReadAllBytes(path);
            using (Form1 form = TestMap.Open(path, MapFilter.SinglePlayer))
            {
                form.entryList.SelectedIndex = entry;
                form.ExtractImage(dds);
                form.ReplaceImage(dds);
            }
            // An unchanged round trip must give back the map byte for byte, for both the swizzled
            // image and the DXT1 blocks.
            Assert.Equal(before, File.ReadAllBytes(path));
        }

        [Fact]
        public void ReplacedPixelsAreShownAndStoredSwizzled()
        {
            string path = TestMap.Write(), dds = DdsPath();
            using (Form1 form = TestMap.Open(path, MapFilter.SinglePlayer))
            {
                // No entry is selected, so this acts on entry 0, the one shown after opening, as
                // the later Slots[0] checks assume.
                form.ExtractImage(dds);
                // The new pixels are written linearly, as in a DDS file, with red 0xC0 instead of
                // 0x40.
                WritePixels(dds, TestMap.Pattern32(0xC0));
                form.ReplaceImage(dds);
                // The preview shows the new pixels at once, before the map is reopened.
                Assert.Equal(TestMap.PatternColor(5, 1, 0xC0).ToArgb(), ((System.Drawing.Bitmap)form.pictureBox.Image).GetPixel(5, 1).ToArgb());
            }
            using (Form1 form = TestMap.Open(path, MapFilter.SinglePlayer))
            {
                Assert.Equal(TestMap.PatternColor(6, 7, 0xC0).ToArgb(), form.menu.Slots[0].Image.GetPixel(6, 7).ToArgb());
                // Entry 0 keeps its swizzled layout, so the stored buffer is the swizzled pattern.
                Assert.Equal(TestMap.Swizzle(TestMap.Pattern32(0xC0)), form.menu.Slots[0].ImgBuffer);
            }
        }

        [Fact]
        public void ReplacingASharedImageLeavesTheOtherEntrysImage()
        {
            string path = TestMap.Write(), dds = DdsPath();
            using (Form1 form = TestMap.Open(path, MapFilter.MultiPlayer))
            {
                form.entryList.SelectedIndex = 1;
                // Multiplayer entries 1 and 2 (Echo and Foxtrot) both have Raws value 4, so they
                // point at the same image data.
                Assert.True(form.menu.RawIsInUseByOthers(1));
                form.ExtractImage(dds);
                WritePixels(dds, TestMap.Pattern32(0xC0));
                form.ReplaceImage(dds);
            }
            using (Form1 form = TestMap.Open(path, MapFilter.MultiPlayer))
            {
                // After the replace, entry 1 has data of its own. It is stored linearly because
                // its bitmap is not flagged swizzled, and entry 2 keeps the old red 0x80 pattern.
                Assert.False(form.menu.RawIsInUseByOthers(1));
                Assert.Equal(TestMap.Pattern32(0xC0), form.menu.Slots[1].ImgBuffer);
                Assert.Equal(TestMap.Pattern32(0x80), form.menu.Slots[2].ImgBuffer);
                Assert.Equal(TestMap.Dxt3(), form.menu.Slots[0].ImgBuffer);
                // Foxtrot's texts survive the move of the data.
                Assert.Equal("Foxtrot 1", form.menu.Slots[2].Names[1]);
                // The index and meta moved back behind the copy; the other kind's entries still load.
                form.filterBox.SelectedIndex = (int)MapFilter.SinglePlayer;
                // Single-player slot 2 is Charlie, whose P8 data must still be found where its tag
                // points.
                Assert.Equal(TestMap.P8(), form.menu.Slots[2].ImgBuffer);
                Assert.Equal("Alpha 0", form.nameBoxes[0].Text);
            }
        }

        private static void WritePixels(string dds, byte[] pixels)
        {
            using (FileStream fs = new FileStream(dds, FileMode.Open))
            {
                // Skipping the magic and the 124-byte header overwrites only pixel data; 256 bytes
                // over an 8x8 32-bit image keep the file length.
                fs.Position = 128;
                fs.Write(pixels, 0, pixels.Length);
            }
        }
    }
}
