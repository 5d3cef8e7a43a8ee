/*
 * Checks that Map.Load reads a TestMap.Write file, that the main window lists and shows entries of
 * both kinds, and that single-entry and whole-map saves persist. Map is built directly with its
 * own progress bar and status label, and Form1 is opened through TestMap.Open. Expected values
 * come from what TestMap.Write lays out, such as tag paths, string ids and the DXT1 and DXT2/3
 * test blocks.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Menu_Menu_Menu;
using Xunit;

namespace MenuEditor.Tests
{
    public class MapTests
    {
        [Fact]
        public void LoadReadsHeaderIndexTagPathsAndStrings()
        {
            Map map = new Map(new ToolStripProgressBar(), new ToolStripStatusLabel());
            map.Load(TestMap.Write());

            Assert.Equal(TestMap.IndexOffset, map.header.indexOffset);
            Assert.Equal(TestMap.MetaStart, map.header.metaStart);
            // TestMap adds PrimaryMagic to pointers inside the index and SecondaryMagic to meta
            // pointers; the loader must end up with the same two values.
            Assert.Equal(TestMap.PrimaryMagic, map.index.primaryMagic);
            Assert.Equal(TestMap.SecondaryMagic, map.index.secondaryMagic);
            Assert.Equal("tags", map.index.tags);
            // TestMap.FourCC stores type codes with their letters reversed, and they must read
            // back in normal order.
            Assert.Equal(new[] { "bitm", "menu" }, map.tags.tagTypes);
            Assert.Equal(TestMap.TagPaths.Length, map.tags.tagsList.Length);
            for (int i = 0; i < TestMap.TagPaths.Length; i++) Assert.Equal(TestMap.TagPaths[i], map.tags.tagsList[i].Path);
            // Tag 0's meta pointer was written as MetaStart + SecondaryMagic, so a MetaOffset of
            // MetaStart means the magic was taken off.
            Assert.Equal(TestMap.MetaStart, map.tags.tagsList[0].MetaOffset);
            // Tags are looked up both by ident (TestMap.Ident(2) is tag 2) and by class and path.
            Assert.Equal(2, map.tags.IndexOf(TestMap.Ident(2)));
            Assert.Equal(3, map.tags.IndexOf("bitm", "ui\\charlie"));
            Assert.Equal(TestMap.StringIds, map.strings.stringsList);
            // Each offset points at its own string in the file.
            byte[] file = File.ReadAllBytes(map.path);
            // The string index holds 0, 5 and 11 relative to the table, and offsetsList must hold
            // file positions: entry 2 lands on the m of multiplayer and entry 1 on the a of alpha.
            Assert.Equal((byte)'m', file[map.strings.offsetsList[2]]);
            Assert.Equal((byte)'a', file[map.strings.offsetsList[1]]);
        }

        [Fact]
        public void AnEmptyTagPathIsReadAsEmpty()
        {
            string path = TestMap.Write();
            byte[] file = File.ReadAllBytes(path);
            // 0x2C4 holds the offset of the tag path table, so this zeroes the first byte of
            // ui\main_menu.
            file[BitConverter.ToInt32(file, 0x2C4)] = 0;
            File.WriteAllBytes(path, file);
            Map map = new Map(new ToolStripProgressBar(), new ToolStripStatusLabel());
            map.Load(path);

            Assert.Equal("", map.tags.tagsList[0].Path);
            // Paths are split at each terminator in turn, so the rest of the first path,
            // i\main_menu, becomes tag 1's path.
            Assert.Equal("i\\main_menu", map.tags.tagsList[1].Path);
        }

        [Fact]
        public void WindowListsSinglePlayerThenMultiplayerEntries()
        {
            using (Form1 form = TestMap.Open(TestMap.Write(), MapFilter.SinglePlayer))
            {
                // Each list item is the entry's index followed by its first name.
                Assert.Equal(new[] { "0: Alpha 0", "1: Bravo 0", "2: Charlie 0" }, ItemsOf(form.entryList));
                form.entryList.SelectedIndex = 1;
                Assert.Equal("Bravo 7", form.nameBoxes[7].Text);
                // Name box 8 shows the internal name and description box 8 the internal
                // description, both lower case in TestMap.
                Assert.Equal("bravo", form.nameBoxes[8].Text);
                Assert.Equal("Bravo description 3", form.descriptionBoxes[3].Text);
                Assert.Equal("bravo description", form.descriptionBoxes[8].Text);
                // Single-player entries have no scenario, so the scenario box is disabled.
                Assert.False(form.scenarioBox.Enabled);
                // Bravo's DXT1 rows use colour i for pixel i; colour 1 is 0x001F, pure blue, so
                // pixel (1, 0) is opaque blue.
                Assert.Equal(Color.FromArgb(255, 0, 0, 255).ToArgb(), ((Bitmap)form.pictureBox.Image).GetPixel(1, 0).ToArgb());

                form.filterBox.SelectedIndex = (int)MapFilter.MultiPlayer;
                Assert.Equal(new[] { "0: Delta 0", "1: Echo 0", "2: Foxtrot 0" }, ItemsOf(form.entryList));
                // The selected index, 1, carries over the switch, so Echo is shown.
                Assert.Equal("Echo 0", form.nameBoxes[0].Text);
                Assert.Equal("scenarios\\multi\\echo", form.scenarioBox.Text);
                // Echo is written with a lock word of 4 and Delta with 0, and the box follows
                // that.
                Assert.True(form.lockedBox.Checked);
                // Echo's end value is its start value, 20, plus 5.
                Assert.Equal(25, form.menu.Slots[1].EndValue);
                form.entryList.SelectedIndex = 0;
                Assert.False(form.lockedBox.Checked);
                // Delta's DXT2/3 blocks are all colour 0x07E0, green, and pixel p has alpha nibble
                // p, read as 17 * p. Pixel (1, 0) therefore has alpha 17.
                Assert.Equal(Color.FromArgb(17, 0, 255, 0).ToArgb(), ((Bitmap)form.pictureBox.Image).GetPixel(1, 0).ToArgb());
            }
        }

        [Fact]
        public void SavedEditsAreReadBackAndOtherEntriesStay()
        {
            string path = TestMap.Write();
            using (Form1 form = TestMap.Open(path, MapFilter.MultiPlayer))
            {
                form.entryList.SelectedIndex = 1;
                form.nameBoxes[2].Text = "Renamed";
                form.scenarioBox.Text = "scenarios\\multi\\other";
                form.lockedBox.Checked = false;
                // Foxtrot and Echo's other names must come back as written; only the edited fields
                // change.
                form.saveMenuItem_Click(null, null);
            }
            using (Form1 form = TestMap.Open(path, MapFilter.MultiPlayer))
            {
                form.entryList.SelectedIndex = 1;
                Assert.Equal("Renamed", form.nameBoxes[2].Text);
                Assert.Equal("Echo 3", form.nameBoxes[3].Text);
                Assert.Equal("scenarios\\multi\\other", form.scenarioBox.Text);
                Assert.False(form.lockedBox.Checked);
                Assert.Equal("Foxtrot 2", form.menu.Slots[2].Names[2]);
                // Echo shares its image with Foxtrot, and saving texts must leave that data
                // readable where it was.
                Assert.Equal(TestMap.PatternColor(3, 5, 0x80).ToArgb(), form.menu.Slots[1].Image.GetPixel(3, 5).ToArgb());
            }
        }

        [Fact]
        public void SaveAllWritesEveryEditedEntry()
        {
            string path = TestMap.Write();
            using (Form1 form = TestMap.Open(path, MapFilter.SinglePlayer))
            {
                // Entry 0 is shown after opening, so this edits its first name before moving to
                // entry 2.
                form.nameBoxes[0].Text = "First";
                form.entryList.SelectedIndex = 2;
                form.descriptionBoxes[8].Text = "Third";
                // Save all must store the edit made before the selection changed as well as the
                // current one.
                form.saveAllMenuItem_Click(null, null);
            }
            using (Form1 form = TestMap.Open(path, MapFilter.SinglePlayer))
            {
                Assert.Equal(new[] { "0: First", "1: Bravo 0", "2: Charlie 0" }, ItemsOf(form.entryList));
                Assert.Equal("Third", form.menu.Slots[2].internalDescription);
            }
        }

        /// <summary>
        /// ListBox items are copied into an array so Assert.Equal can compare them with an expected
        /// array.
        /// </summary>
        private static object[] ItemsOf(ListBox list)
        {
            object[] items = new object[list.Items.Count];
            list.Items.CopyTo(items, 0);
            return items;
        }
    }
}
