/*
 * Holds an open map file's path and its parsed header, index, tags, strings and bitmap helper, and
 * reports loading progress on a tool strip bar and label. Load reads the parts in a fixed order
 * from one reader and closes it even if a step throws; progress values are kept within the bar's
 * range.
 */
using System;
using System.IO;
using System.Windows.Forms;

namespace Menu_Menu_Menu
{
    public class Map
    {
        public string path;
        public Header header;
        public Index index;
        public Tags tags;
        public Strings strings;
        public BitmapSpecific bitm;
        public ToolStripProgressBar ProgressBar;
        public ToolStripStatusLabel ProgressLabel;

        public Map(ToolStripProgressBar progbar, ToolStripStatusLabel proglabel)
        {
            ProgressBar = progbar;
            ProgressLabel = proglabel;
        }

        public void Load(string mpath)
        {
            path = mpath;
            // Six is the bar maximum; Load itself reaches step 5 and leaves resetting to
            // EndProgress.
            StartProgress(6);
            BinaryReader mapfile = new BinaryReader(new FileStream(path, FileMode.Open, FileAccess.ReadWrite, FileShare.ReadWrite));
            try
            {
                UpdateProgress("Initializing...", 1);
                bitm = new BitmapSpecific(this);
                UpdateProgress("Reading Header...", 2);
                header = new Header(this, mapfile);
                UpdateProgress("Reading Index...", 3);
                index = new Index(this, mapfile);
                UpdateProgress("Reading Tags...", 4);
                tags = new Tags(this, mapfile);
                UpdateProgress("Reading Strings...", 5);
                strings = new Strings(this, mapfile);
            }
            finally
            {
                mapfile.Close();
            }
        }

        /// <summary>
        /// Returns the characters in reverse order, so "abc" gives "cba".
        /// </summary>
        public string Reverse(string str)
        {
            char[] charArray = str.ToCharArray();
            Array.Reverse(charArray);
            return new string(charArray);
        }

        public void StartProgress(int max)
        {
            ProgressBar.Value = 0;
            // A negative maximum becomes 0.
            ProgressBar.Maximum = max < 0 ? 0 : max;
        }

        public void UpdateProgress(string txt, int val)
        {
            ProgressLabel.Text = txt;
            ProgressBar.Value = val <= ProgressBar.Maximum ? val : ProgressBar.Maximum;
            // DoEvents lets the label and bar repaint while the load blocks the UI thread.
            Application.DoEvents();
        }

        public void EndProgress()
        {
            ProgressBar.Value = 0;
            ProgressLabel.Text = "Idle";
        }
    }
}
