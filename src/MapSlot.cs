using System.Drawing;

namespace Menu_Menu_Menu
{
    /// <summary>
    /// Some names share a value (_2D with A8, _3D with Y8, Cubemap with AY8), so a switch on this
    /// type cannot tell those names apart.
    /// </summary>
    public enum BitmapFormat
    {
        A8 = 0,
        Y8 = 1,
        AY8 = 2,
        A8Y8 = 3,

        R5G6B5 = 6,
        A1R5G5B5 = 8,
        A4R4G4B4 = 9,
        X8R8G8B8 = 10,
        A8R8G8B8 = 11,

        DXT1 = 14,
        DXT2_3 = 15,
        DXT4_5 = 16,

        P8 = 17,
        _2D = 0,
        _3D = 1,
        Cubemap = 2,
        Lightmap = 18,
        Unknown = 22
    }

    /// <summary>
    /// One menu entry in the map; ImgOffset and ImgSize mark the slot that an injected image must
    /// fit inside.
    /// </summary>
    public struct MapSlot
    {
        public long MetaOffset;             // Where the map tag pointer resides in RAW headers
        public int StartValue;              // This was the initial value used to generate the map slot
        public byte[] bitmTag;              // Bitmap tag data.
        public int TagID;                   // Tag Identifier. (Not read, but still needed for function)
        public string[] Names;              // Name list for all the languages that the menu supports (10 total)
        public string internalName;         // Name that is used by the game map referance (PrimaryScenario)
        public string[] Descriptions;       // Description list for all the languages that the menu supports (10 total)
        public string internalDescription;  // Description that is used by the game map referance (PrimaryScenario)
        public string Scenario;             // The map path that the bitmap tag is referencing; that need not necceserily be it's maped tag path.
        public int EndValue;                // This was the declared value where a slot meta pointer structure ended.
        /// <summary>
        /// Only the values 4 (locked) and 0 (unlocked) are described here.
        /// </summary>
        public int Locked;                  // the 'type' value for the map. 04 00 00 00 is a lcoked map; 00 00 00 00 is an unlocked map. (This writes the data directly to the map itself.)
        public int TeamOptions;             // This is nor referanced, but is simply designated as a space for offsets.
        public BitmapInfo bInfo;            // Information pertaining to the bitmap tag tables ('tx-_' []).
        public int ImgOffset;               // Offset of the bitmap's image
        public long ImgSizePointer;         // Offset of the overall image size
        public int ImgSize;                 // Size of image
        public byte[] ImgBuffer;            // Image data buffer
        public Bitmap Image;                // Converted image.
    } // The information that is read by the exe during the main menu process if the game (and can also contain the reference image).

    public enum MapFilter
    {
        SinglePlayer = 0,
        MultiPlayer = 1
    } // A multiplayer/singleplayer base map to base the new map slots upon.

    public enum MapTypes
    {
        Single_Player_Map = 0,
        Multi_Player_Map = 1,
        MainMenu = 2,
        Shared = 3,
        Single_Player_Shared = 4
    } // Faux map types ... there is no actual "in the map data" for this. They should be, but they are not.
}
