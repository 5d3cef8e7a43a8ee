using System.Windows.Forms;
using System.Drawing.Imaging;
using System.IO.Compression;

namespace Menu_Menu_Menu
{
    /// <summary>
    /// Holds the string table and the file offset of each string, matched by index.
    /// </summary>
    public  class Strings
    {
        public Map map;
        public string[] stringsList;
        public long[] offsetsList;
    }
}
