/*
 * Drives the main window's entry commands (duplicate, delete, clear and name import) on a fresh
 * map from TestMap.Write, once for each kind of entry, then reopens the file to check what was
 * stored. Each theory's filter picks the kind, and first is the index in TestMap.Names of that
 * kind's first entry. So first + n names its n-th entry, and 3 - first names the other kind's
 * first one. AssertImagesDecode is the shared check that every slot's bitmap tag still reads with
 * the expected format after tags have moved.
 */
using System;
using System.IO;
using Menu_Menu_Menu;
using Xunit;

namespace MenuEditor.Tests
{
    public class EntryCommandTests
    {
        /// <summary>
        /// entries holds one index into TestMap.Formats for each slot, in order. The slot count
        /// must match exactly, so a lost or extra entry fails before any image is compared.
        /// </summary>
        private static void AssertImagesDecode(MainMenu menu, params int[] entries)
        {
            Assert.Equal(entries.Length, menu.Slots.Length);
            // The pointer check reads the saved file from disk, so it tests what was written
            // rather than what is held in memory.
            byte[] file = File.ReadAllBytes(menu.Map.path);
            for (int i = 0; i < entries.Length; i++)
            {
                // Formats is indexed by entry number, not by slot, so a copy can be checked
                // against its source's number.
                Assert.Equal(TestMap.Formats[entries[i]], menu.Slots[i].bInfo.bitmFormat);
                Assert.NotNull(menu.Slots[i].Image);
                // The pointer at the end of the bitmap tag's meta moved with the tag.
                Tag tag = menu.Map.tags.tagsList[menu.Map.tags.IndexOf(menu.Slots[i].TagID)];
                Assert.Equal(tag.RawMetaOffset + 0x50, BitConverter.ToInt32(file, tag.MetaOffset + 0xC0));
            }
        }

        [Theory]
        [InlineData(MapFilter.SinglePlayer, 0)]
        [InlineData(MapFilter.MultiPlayer, 3)]
        public void DuplicateAppendsACopyThatSortsLast(MapFilter filter, int first)
        {
            string path = TestMap.Write();
            using (Form1 form = TestMap.Open(path, filter))
            {
                form.entryList.SelectedIndex = 1;
                // Duplicating entry 1 of three appends the copy at index 3 and selects it; name
                // box 5 then shows the source's sixth name.
                form.duplicateMenuItem_Click(null, null);
                Assert.Equal(3, form.entryList.SelectedIndex);
                Assert.Equal(TestMap.Names[first + 1] + " 5", form.nameBoxes[5].Text);
            }
            using (Form1 form = TestMap.Open(path, filter))
            {
                // The reopened map has four entries of this kind, and the copy's descriptions are
                // the source's.
                Assert.Equal(4, form.menu.Slots.Length);
                Assert.Equal(TestMap.Names[first + 1] + " description 2", form.menu.Slots[3].Descriptions[2]);
                // 10 above the highest value of the others (30, or the end value 35 for multiplayer).
                Assert.Equal(filter == MapFilter.SinglePlayer ? 40 : 45, form.menu.Slots[3].StartValue);
                // The copy has the source's format (first + 1), and the three originals keep
                // theirs.
                AssertImagesDecode(form.menu, first, first + 1, first + 2, first + 1);
                // For single player, slot 0 is the swizzled A8R8G8B8 image with red 0x40; for
                // multiplayer, slot 1 is Echo's linear one with red 0x80. Pixel (2, 6) shows
                // whether the moved data still decodes.
                Assert.Equal(TestMap.PatternColor(2, 6, first == 0 ? 0x40 : 0x80).ToArgb(), form.menu.Slots[first == 0 ? 0 : 1].Image.GetPixel(2, 6).ToArgb());

                // The other kind's entries are still found where tag 0 points.
                form.filterBox.SelectedIndex = 1 - (int)filter;
                // 3 - first picks the other kind's first name: Delta (3) after single player,
                // Alpha (0) after multiplayer.
                Assert.Equal(TestMap.Names[3 - first] + " 0", form.nameBoxes[0].Text);
                AssertImagesDecode(form.menu, 3 - first, 4 - first, 5 - first);
            }
        }

        [Theory]
        [InlineData(MapFilter.SinglePlayer, 0)]
        [InlineData(MapFilter.MultiPlayer, 3)]
        public void DeleteRemovesTheEntryAndKeepsTheOthers(MapFilter filter, int first)
        {
            string path = TestMap.Write();
            using (Form1 form = TestMap.Open(path, filter))
            {
                form.entryList.SelectedIndex = 0;
                // After entry 0 is deleted, the next entry moves up to index 0 and is shown.
                form.deleteMenuItem_Click(null, null);
                Assert.Equal(TestMap.Names[first + 1] + " 0", form.nameBoxes[0].Text);
            }
            using (Form1 form = TestMap.Open(path, filter))
            {
                // The old entry 2 is now slot 1, with its texts intact.
                Assert.Equal(TestMap.Names[first + 2] + " 4", form.menu.Slots[1].Names[4]);
                AssertImagesDecode(form.menu, first + 1, first + 2);
                form.filterBox.SelectedIndex = 1 - (int)filter;
                AssertImagesDecode(form.menu, 3 - first, 4 - first, 5 - first);
                // The other kind keeps all three entries, and its third slot keeps the lower-case
                // internal name TestMap.Write gave it.
                Assert.Equal(TestMap.Names[5 - first].ToLower(), form.menu.Slots[2].internalName);
            }
        }

        [Theory]
        [InlineData(MapFilter.SinglePlayer)]
        [InlineData(MapFilter.MultiPlayer)]
        public void ClearEmptiesTheTexts(MapFilter filter)
        {
            string path = TestMap.Write();
            using (Form1 form = TestMap.Open(path, filter))
            {
                form.entryList.SelectedIndex = 0;
                // Unlike duplicate and delete, this test saves explicitly before reopening.
                form.clearMenuItem_Click(null, null);
                Assert.Equal("", form.nameBoxes[0].Text);
                form.saveMenuItem_Click(null, null);
            }
            using (Form1 form = TestMap.Open(path, filter))
            {
                MapSlot slot = form.menu.Slots[0];
                Assert.All(slot.Names, n => Assert.Equal("", n));
                Assert.All(slot.Descriptions, d => Assert.Equal("", d));
                // Joining the two strings checks the internal name and the internal description in
                // one assert.
                Assert.Equal("", slot.internalName + slot.internalDescription);
                // Single-player records have no scenario field, so Scenario stays null; a cleared
                // multiplayer entry holds an empty string.
                Assert.Equal(filter == MapFilter.MultiPlayer ? "" : null, slot.Scenario);
                // Delta is written with a zero lock word and shows unchecked, yet after clearing
                // the box must be checked; for single player it must stay unchecked.
                Assert.Equal(filter == MapFilter.MultiPlayer, form.lockedBox.Checked);
                // The first entry's start value, written as 10, is kept by clearing.
                Assert.Equal(10, slot.StartValue);
            }
        }

        [Theory]
        [InlineData(MapFilter.SinglePlayer)]
        [InlineData(MapFilter.MultiPlayer)]
        public void ImportTakesTheOtherMapsNameAndScenario(MapFilter filter)
        {
            string path = TestMap.Write();
            using (Form1 form = TestMap.Open(path, filter))
            {
                form.entryList.SelectedIndex = 2;
                // TestMap.Write("lockout") writes a second map whose header holds the name lockout
                // and the scenario path scenarios\multi\lockout.
                form.ImportName(TestMap.Write("lockout"));
                Assert.Equal("lockout", form.nameBoxes[6].Text);
                form.saveMenuItem_Click(null, null);
            }
            using (Form1 form = TestMap.Open(path, filter))
            {
                form.entryList.SelectedIndex = 2;
                // After the reload, every name box, the internal name in box 8 included, holds the
                // imported map name.
                Assert.All(form.nameBoxes, box => Assert.Equal("lockout", box.Text));
                // The import leaves descriptions untouched.
                Assert.EndsWith("description 0", form.descriptionBoxes[0].Text);
                // Only multiplayer entries take the other map's scenario path; single-player ones
                // show an empty box.
                Assert.Equal(filter == MapFilter.MultiPlayer ? "scenarios\\multi\\lockout" : "", form.scenarioBox.Text);
            }
        }
    }
}
