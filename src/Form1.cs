/*
 * Builds the editor window and keeps its controls and the MainMenu slots in step. OpenMap creates
 * a Map and a MainMenu and reads the file. ShowEntries reloads the slots for the chosen filter and
 * lists them. ShowEntry copies one slot into the boxes, while the showing flag stops the change
 * handlers from writing back during that copy. Each keystroke or tick writes straight into
 * menu.Slots. Duplicate and delete change the file, then read the whole map again through ReadMap.
 */
using System;
using System.Windows.Forms;

namespace Menu_Menu_Menu
{
    /// <summary>
    /// The main window: opens a map, lists its single-player or multiplayer entries and edits the
    /// chosen one. Edits go into MainMenu.Slots as they are typed; Save and Save all write them.
    /// </summary>
    public partial class Form1 : Form
    {
        #region Fields
        /// <summary>
        /// Null until a map is opened; menu follows the same rule, and
        /// filterBox_SelectedIndexChanged checks for it.
        /// </summary>
        public Map map;
        public MainMenu menu;
        // Eight languages, then the internal name and description.
        internal TextBox[] nameBoxes = new TextBox[9];
        internal TextBox[] descriptionBoxes = new TextBox[9];
        // Set while the boxes are filled from an entry, so that filling them is not taken as an edit.
        private bool showing;
        /// <summary>
        /// Each pair in the filter is a description and a pattern, separated by '|'.
        /// </summary>
        private const string MapFiles = "Map files (*.map)|*.map|All files (*.*)|*.*";
        private const string DdsFiles = "DDS files (*.dds)|*.dds";
        #endregion

        #region Functions
        public Form1()
        {
            InitializeComponent();
            // Fills table rows 1 to 9 under the header row 0; the designer puts the scenario,
            // locked and picture controls at rows 10 to 12.
            for (int i = 0; i < 9; i++)
            {
                Label label = new Label();
                label.Text = i < 8 ? "Language " + (i + 1) : "Internal";
                label.AutoSize = true;
                label.Anchor = AnchorStyles.Left;
                // A name field holds 32 UTF-16 characters, a description 128.
                nameBoxes[i] = new TextBox();
                nameBoxes[i].MaxLength = 32;
                nameBoxes[i].Dock = DockStyle.Fill;
                // Both boxes of every row share one handler, and that handler copies all of them,
                // not just the one that changed.
                nameBoxes[i].TextChanged += entry_TextChanged;
                descriptionBoxes[i] = new TextBox();
                descriptionBoxes[i].MaxLength = 128;
                descriptionBoxes[i].Dock = DockStyle.Fill;
                descriptionBoxes[i].TextChanged += entry_TextChanged;
                textTable.Controls.Add(label, 0, i + 1);
                textTable.Controls.Add(nameBoxes[i], 1, i + 1);
                textTable.Controls.Add(descriptionBoxes[i], 2, i + 1);
            }
            // Setting the index raises filterBox_SelectedIndexChanged, which does nothing yet
            // because menu is still null.
            filterBox.SelectedIndex = 0;
            // No entry is chosen, so ShowEntry never touches the null menu and shows a blank slot
            // with the Entry and Save menus disabled.
            ShowEntry();
        }

        internal void OpenMap(string path)
        {
            // A second open replaces map and menu, so edits still held in the old menu's slots are
            // not written.
            map = new Map(progressBar, statusLabel);
            menu = new MainMenu(map);
            ReadMap(path);
        }

        private void ReadMap(string path)
        {
            // ShowEntries calls menu.Load, so the file must be loaded first; the progress bar ends
            // only after the list is built.
            map.Load(path);
            ShowEntries();
            map.EndProgress();
        }

        /// <summary>
        /// Reads the entries of the chosen kind and lists them, keeping the chosen place.
        /// </summary>
        private void ShowEntries()
        {
            // Kept so that a filter change or a reread after duplicate or delete stays near the
            // same place.
            int chosen = entryList.SelectedIndex;
            menu.MapFilter = (MapFilter)filterBox.SelectedIndex;
            menu.Load();
            entryList.Items.Clear();
            // If menu.Loaded is false, the list stays empty.
            for (int i = 0; menu.Loaded && i < menu.Slots.Length; i++) entryList.Items.Add(i + ": " + menu.Slots[i].Names[0]);
            // Clamps the old index: -1 becomes 0, and 5 with three items becomes 2. With no items
            // it gives Min(0, -1) = -1, so nothing is chosen.
            entryList.SelectedIndex = Math.Min(Math.Max(chosen, 0), entryList.Items.Count - 1);
            // Called directly because assigning an unchanged SelectedIndex may raise no event.
            ShowEntry();
        }

        private void ShowEntry()
        {
            // Without this flag, filling nameBoxes[0] would fire entry_TextChanged, which would
            // copy the other boxes, still holding the previous entry's text, into this slot.
            showing = true;
            bool chosen = entryList.SelectedIndex >= 0;
            // The blank slot's arrays hold eight nulls, which leave the boxes empty.
            MapSlot slot = chosen ? menu.Slots[entryList.SelectedIndex] : new MapSlot { Names = new string[8], Descriptions = new string[8] };
            for (int i = 0; i < 8; i++)
            {
                nameBoxes[i].Text = slot.Names[i];
                descriptionBoxes[i].Text = slot.Descriptions[i];
            }
            nameBoxes[8].Text = slot.internalName;
            descriptionBoxes[8].Text = slot.internalDescription;
            scenarioBox.Text = slot.Scenario;
            lockedBox.Checked = slot.Locked != 0;
            pictureBox.Image = slot.Image;
            // Scenario and Locked can be edited only for multiplayer entries.
            scenarioBox.Enabled = lockedBox.Enabled = chosen && menu.MapFilter == MapFilter.MultiPlayer;
            entryMenu.Enabled = saveMenuItem.Enabled = saveAllMenuItem.Enabled = chosen;
            showing = false;
        }

        private void entry_TextChanged(object sender, EventArgs e)
        {
            int s = entryList.SelectedIndex;
            // Skipped while ShowEntry fills the boxes, or when no entry is chosen.
            if (showing || s < 0) return;
            for (int i = 0; i < 8; i++)
            {
                menu.Slots[s].Names[i] = nameBoxes[i].Text;
                menu.Slots[s].Descriptions[i] = descriptionBoxes[i].Text;
            }
            menu.Slots[s].internalName = nameBoxes[8].Text;
            menu.Slots[s].internalDescription = descriptionBoxes[8].Text;
            // Single-player slots keep their Scenario untouched.
            if (menu.MapFilter == MapFilter.MultiPlayer) menu.Slots[s].Scenario = scenarioBox.Text;
        }

        private void lockedBox_CheckedChanged(object sender, EventArgs e)
        {
            if (showing || entryList.SelectedIndex < 0) return;
            // A checked box stores 4 and an unchecked one 0; ShowEntry shows any nonzero value as
            // checked.
            menu.Slots[entryList.SelectedIndex].Locked = lockedBox.Checked ? 4 : 0;
        }

        private void entryList_SelectedIndexChanged(object sender, EventArgs e)
        {
            ShowEntry();
        }

        private void filterBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (menu != null) ShowEntries();
        }

        private string AskPath(FileDialog dialog, string filter)
        {
            dialog.Filter = filter;
            // Returns null on cancel, and every caller then does nothing.
            return dialog.ShowDialog(this) == DialogResult.OK ? dialog.FileName : null;
        }

        private void openMenuItem_Click(object sender, EventArgs e)
        {
            string path = AskPath(new OpenFileDialog(), MapFiles);
            if (path != null) OpenMap(path);
        }

        internal void saveMenuItem_Click(object sender, EventArgs e)
        {
            // Writes only the chosen slot; Save all calls SaveAllChanges instead.
            menu.SaveMapSlot(entryList.SelectedIndex);
        }

        internal void saveAllMenuItem_Click(object sender, EventArgs e)
        {
            menu.SaveAllChanges();
        }

        private void importMenuItem_Click(object sender, EventArgs e)
        {
            string path = AskPath(new OpenFileDialog(), MapFiles);
            if (path != null) ImportName(path);
        }

        internal void ImportName(string path)
        {
            // Fills the chosen slot from another map file; ShowEntry then shows the new values.
            menu.ReadMapFile(path, entryList.SelectedIndex);
            ShowEntry();
        }

        internal void clearMenuItem_Click(object sender, EventArgs e)
        {
            menu.ClearMapSlot(entryList.SelectedIndex);
            ShowEntry();
        }

        internal void duplicateMenuItem_Click(object sender, EventArgs e)
        {
            menu.DuplicateMapSlot(entryList.SelectedIndex);
            // The bytes after the entries have moved, so the map is read again.
            ReadMap(map.path);
            // After the reread, the code takes the last slot as the new copy; its values are
            // generated and saved before it is selected.
            int last = menu.Slots.Length - 1;
            menu.GenStartEndValues(last);
            menu.SaveMapSlot(last);
            entryList.SelectedIndex = last;
        }

        internal void deleteMenuItem_Click(object sender, EventArgs e)
        {
            menu.DeleteMapSlot(entryList.SelectedIndex);
            // ShowEntries clamps the old index, so deleting the last entry selects the new last
            // one.
            ReadMap(map.path);
        }

        private void extractMenuItem_Click(object sender, EventArgs e)
        {
            string path = AskPath(new SaveFileDialog(), DdsFiles);
            if (path != null) ExtractImage(path);
        }

        internal void ExtractImage(string path)
        {
            MapSlot slot = menu.Slots[entryList.SelectedIndex];
            // Writes the slot's raw image buffer, described by its bInfo, out as a DDS file.
            map.bitm.dds.ExtractDDS(slot.bInfo, slot.ImgBuffer, path);
        }

        private void replaceMenuItem_Click(object sender, EventArgs e)
        {
            string path = AskPath(new OpenFileDialog(), DdsFiles);
            if (path != null) ReplaceImage(path);
        }

        internal void ReplaceImage(string path)
        {
            int s = entryList.SelectedIndex;
            // An image that other entries share is copied first, so that they keep theirs.
            if (menu.RawIsInUseByOthers(s)) menu.CreateNewRaw(s);
            // Only on success is the image decoded again from the slot's buffer and shown.
            if (map.bitm.dds.InjectDDS(menu.Slots[s].bInfo, path, menu, s))
            {
                menu.Slots[s].Image = map.bitm.DecodeByteArrayAndReturnBitmap(menu.Slots[s].ImgBuffer, menu.Slots[s].bInfo, 0, 0);
                pictureBox.Image = menu.Slots[s].Image;
            }
        }
        #endregion
    }
}
