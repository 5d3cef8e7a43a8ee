/*
 * Reads, edits and writes back the list of map slots stored in the first tag's meta of an open map
 * file. MapFilter picks the single- or multiplayer record layout, and with it the place of the
 * slot count and pointer and the size of each record; it should stay the same between Load and any
 * later write, since slot reads and writes branch on it. Load reads every record with GetMapSlot
 * and then each slot's image. The other methods reopen Map.path and work from offsets cached in
 * Slots and in Map's header, index and tag list; those that move bytes add the same shift to those
 * cached offsets, so memory keeps matching the file.
 */
using System.Collections.Generic;
using System.Text;
using System.IO;

namespace Menu_Menu_Menu
{
    public class MainMenu
    {
        public Map Map;
        /// <summary>
        /// Loaded becomes true only after every slot and image has been read; a negative translated
        /// slot pointer leaves it false and leaves Slots as it was.
        /// </summary>
        public bool Loaded = false, Ready = false;
        /// <summary>
        /// SlotsCount is read from the file, and DuplicateMapSlot and DeleteMapSlot change it in
        /// step with the count they write back.
        /// </summary>
        public int SlotsOffset, SlotsCount;
        public MapSlot[] Slots;
        private MapFilter mapFilter;
        /// <summary>
        /// Offset inside the first tag's meta of a count followed by a pointer to the slot records.
        /// </summary>
        public int CurReflexiveInMeta;
        /// <summary>
        /// Bytes per slot record, used to copy or cut whole records; it equals exactly what
        /// GetMapSlot consumes for the current filter.
        /// </summary>
        public int CurSlotSize;
        public MapFilter MapFilter
        {
            get { return mapFilter; }
            set 
            { 
                // The value is stored before the switch, so any other enum value is kept but
                // leaves both offsets as they were.
                switch((mapFilter = value))
                {
                    case MapFilter.SinglePlayer:
                        CurReflexiveInMeta = 0x3dc4;
                        CurSlotSize = 0xb50;
                        break;
                    case MapFilter.MultiPlayer:
                        CurReflexiveInMeta = 0x3dcc;
                        CurSlotSize = 0xc64;
                        break;
                }
            }
        }

        public MainMenu(Map map)
        {
            Map = map;
            // Setting the property rather than the field fills CurReflexiveInMeta and CurSlotSize
            // before any Load.
            MapFilter = MapFilter.SinglePlayer;
        }

        public void Load()
        {
            BinaryReader br = new BinaryReader(new FileStream(Map.path, FileMode.Open, FileAccess.ReadWrite, FileShare.ReadWrite));

            br.BaseStream.Position = Map.tags.tagsList[0].MetaOffset + CurReflexiveInMeta;
            SlotsCount = br.ReadInt32();
            // The stored pointer minus secondaryMagic gives the file offset of the first record.
            SlotsOffset = br.ReadInt32() - Map.index.secondaryMagic;
            if (SlotsOffset < 0) { Loaded = false; }
            else
            {
                // Records are read back to back first, because GetMapSlot relies on the stream
                // sitting at the next record, while the image pass jumps elsewhere in the file.
                Slots = new MapSlot[SlotsCount];
                br.BaseStream.Position = SlotsOffset;
                for (int i = 0; i < SlotsCount; i++)
                {
                    Slots[i] = GetMapSlot(br);
                }
                for (int i = 0; i < SlotsCount; i++)
                {
                    ReadMapSlotImage(br, i);
                }
                Loaded = true;
            }

            br.Close();
        }

        /// <summary>
        /// Reads one record at the current position and leaves the stream at the start of the next.
        /// Single-player consumes 4+4+4+4 + 8*0x40 + 0x40 + 8*0x100 + 0x100 = 2896 = 0xb50 bytes;
        /// multiplayer drops the leading 4 and adds 0x100 + 12 + 12, giving 0xc64, matching
        /// CurSlotSize.
        /// </summary>
        public MapSlot GetMapSlot(BinaryReader br)
        {
            MapSlot tmpSlot = new MapSlot();
            // MetaOffset is taken before the single-player skip, so saveSlot must repeat the same
            // skip to land on StartValue.
            tmpSlot.MetaOffset = br.BaseStream.Position;
            if (MapFilter == MapFilter.SinglePlayer) br.BaseStream.Position += 4;
            tmpSlot.StartValue = br.ReadInt32();
            tmpSlot.bitmTag = br.ReadBytes(4);
            tmpSlot.TagID = br.ReadInt32();
            tmpSlot.Names = new string[8];
            // Each name is a 0x40-byte UTF-16 field, so at most 32 characters; text stops at the
            // first NUL.
            for (int i = 0; i < tmpSlot.Names.Length; i++) tmpSlot.Names[i] = Encoding.Unicode.GetString(br.ReadBytes(0x40)).Split('\0')[0];
            tmpSlot.internalName = Encoding.Unicode.GetString(br.ReadBytes(0x40)).Split('\0')[0];
            tmpSlot.Descriptions = new string[8];
            for (int i = 0; i < tmpSlot.Descriptions.Length; i++) tmpSlot.Descriptions[i] = Encoding.Unicode.GetString(br.ReadBytes(0x100)).Split('\0')[0];
            tmpSlot.internalDescription = Encoding.Unicode.GetString(br.ReadBytes(0x100)).Split('\0')[0];
            if (MapFilter == MapFilter.MultiPlayer)
            {
                tmpSlot.Scenario = Encoding.ASCII.GetString(br.ReadBytes(0x100)).Split('\0')[0];
                tmpSlot.EndValue = br.ReadInt32();
                tmpSlot.Locked = br.ReadInt32();
                tmpSlot.TeamOptions = br.ReadInt32();
                // Skips the 12 trailing bytes so the stream reaches the next record; saveSlot
                // leaves them untouched.
                br.BaseStream.Position += 12;
            }
            return tmpSlot;
        }

        /// <summary>
        /// Follows the slot's TagID to its bitmap tag, reads the pointer at meta +0x48 (the count
        /// sits at +0x44, as CreateNewRaw also reads), and uses only the first bitmap entry to load
        /// the image bytes and decode them.
        /// </summary>
        public void ReadMapSlotImage(BinaryReader br, int slotIndex)
        {
            int tagIndex = Map.tags.IndexOf(Slots[slotIndex].TagID);
            br.BaseStream.Position = Map.tags.tagsList[tagIndex].MetaOffset + 0x44 + 0x4;
            int startOfBitmap = br.ReadInt32() - Map.index.secondaryMagic;
            br.BaseStream.Position = startOfBitmap;
            Slots[slotIndex].bInfo = new BitmapInfo(br);
            br.BaseStream.Position += 4;
            Slots[slotIndex].ImgOffset = br.ReadInt32();
            br.BaseStream.Position += 0x14;
            // ImgSizePointer keeps the file position of the size field so it can be found again
            // later.
            Slots[slotIndex].ImgSizePointer = br.BaseStream.Position;
            Slots[slotIndex].ImgSize = br.ReadInt32();
            br.BaseStream.Position = Slots[slotIndex].ImgOffset;
            Slots[slotIndex].ImgBuffer = br.ReadBytes(Slots[slotIndex].ImgSize);
            Slots[slotIndex].Image = Map.bitm.DecodeByteArrayAndReturnBitmap(Slots[slotIndex].ImgBuffer, Slots[slotIndex].bInfo, 0, 0);
        }

        public void SaveMapSlot(int slotIndex)
        {
            BinaryWriter bw = new BinaryWriter(new FileStream(Map.path, FileMode.Open, FileAccess.ReadWrite, FileShare.ReadWrite));
            saveSlot(bw, slotIndex);
            bw.Close();
        }

        public void SaveAllChanges()
        {
            BinaryWriter bw = new BinaryWriter(new FileStream(Map.path, FileMode.Open, FileAccess.ReadWrite, FileShare.ReadWrite));
            for (int i = 0; i < Slots.Length; i++) saveSlot(bw, i);
            bw.Close();
        }

        /// <summary>
        /// Writes one record in the same layout GetMapSlot reads, padding each text field with
        /// zeros to its fixed size. For example a name "Bob" is 6 UTF-16 bytes, so 58 zero bytes
        /// follow. Names must stay within 32 characters and descriptions within 128, or the record
        /// grows past CurSlotSize.
        /// </summary>
        private void saveSlot(BinaryWriter bw, int slotIndex)
        {
            bw.BaseStream.Position = Slots[slotIndex].MetaOffset;
            // Skips the same 4 leading bytes GetMapSlot skipped, leaving them as they are in the
            // file.
            if (MapFilter == MapFilter.SinglePlayer) bw.BaseStream.Position += 4;
            bw.Write(Slots[slotIndex].StartValue);
            bw.Write(Slots[slotIndex].bitmTag);
            bw.Write(Slots[slotIndex].TagID);
            for (int i = 0; i < Slots[slotIndex].Names.Length; i++)
            {
                byte[] txt = Encoding.Unicode.GetBytes(Slots[slotIndex].Names[i]);
                bw.Write(txt);
                int fill = 0x40 - txt.Length;
                if (fill > 0) bw.Write(new byte[fill]);
            }
            {
                byte[] txt = Encoding.Unicode.GetBytes(Slots[slotIndex].internalName);
                bw.Write(txt);
                int fill = 0x40 - txt.Length;
                if (fill > 0) bw.Write(new byte[fill]);
            }
            for (int i = 0; i < Slots[slotIndex].Descriptions.Length; i++)
            {
                byte[] txt = Encoding.Unicode.GetBytes(Slots[slotIndex].Descriptions[i]);
                bw.Write(txt);
                int fill = 0x100 - txt.Length;
                if (fill > 0) bw.Write(new byte[fill]);
            }
            {
                byte[] txt = Encoding.Unicode.GetBytes(Slots[slotIndex].internalDescription);
                bw.Write(txt);
                int fill = 0x100 - txt.Length;
                if (fill > 0) bw.Write(new byte[fill]);
            }
            if (MapFilter == MapFilter.MultiPlayer)
            {
                // For ASCII text each char is written as one byte, so Scenario.Length equals the
                // bytes written and the fill reaches 0x100.
                bw.Write(Slots[slotIndex].Scenario.ToCharArray());
                int fill = 0x100 - Slots[slotIndex].Scenario.Length;
                if (fill > 0) bw.Write(new byte[fill]);

                bw.Write(Slots[slotIndex].EndValue);
                bw.Write(Slots[slotIndex].Locked);
                bw.Write(Slots[slotIndex].TeamOptions);
            }
        }

        /// <summary>
        /// Copies a name from another map file into every name and the internal name of a slot, and
        /// in multiplayer also the scenario text; only memory changes until a save, and
        /// descriptions are kept.
        /// </summary>
        public void ReadMapFile(string fileName, int slotIndex)
        {
            BinaryReader br = new BinaryReader(new FileStream(fileName, FileMode.Open, FileAccess.ReadWrite, FileShare.ReadWrite));
            br.BaseStream.Position = 0x198;
            string txt = Encoding.ASCII.GetString(br.ReadBytes(0x20)).Split('\0')[0];
            for (int i = 0; i < Slots[slotIndex].Names.Length; i++) Slots[slotIndex].Names[i] = txt;
            Slots[slotIndex].internalName = txt;
            if (MapFilter == MapFilter.MultiPlayer)
            {
                br.BaseStream.Position = 0x1BC;
                Slots[slotIndex].Scenario = Encoding.ASCII.GetString(br.ReadBytes(0x100)).Split('\0')[0];
            }
            br.Close();
        }

        /// <summary>
        /// Changes memory only, and multiplayer also sets Locked to 1; the loop bound from Names
        /// also covers Descriptions, since both arrays hold eight strings.
        /// </summary>
        public void ClearMapSlot(int slotIndex)
        {
            if (MapFilter == MapFilter.MultiPlayer) Slots[slotIndex].Locked = 1;
            for (int i = 0; i < Slots[slotIndex].Names.Length; i++)
            {
                Slots[slotIndex].Names[i] = string.Empty;
                Slots[slotIndex].Descriptions[i] = string.Empty;
            }
            Slots[slotIndex].internalName = string.Empty;
            if (MapFilter == MapFilter.MultiPlayer) Slots[slotIndex].Scenario = string.Empty;
            Slots[slotIndex].internalDescription = string.Empty;
        }

        /// <summary>
        /// Gives a slot its own copy of its bitmap tag's images: the images are written where the
        /// index began, the index and everything after it are moved up, and the header, magics, tag
        /// offsets and cached slot offsets are moved by the same shift. The file end is padded
        /// again afterwards.
        /// </summary>
        public void CreateNewRaw(int slotIndex)
        {
            FileStream fs = new FileStream(Map.path, FileMode.Open, FileAccess.ReadWrite, FileShare.ReadWrite);
            BinaryReader br = new BinaryReader(fs);
            BinaryWriter bw = new BinaryWriter(fs);

            br.BaseStream.Position = Map.header.indexOffset;
            // Everything from the index to the end is held in memory because the copied images are
            // written over its old place.
            byte[] rest = br.ReadBytes((int)(br.BaseStream.Length - br.BaseStream.Position));

            br.BaseStream.Position = Map.tags.tagsList[Map.tags.IndexOf(Slots[slotIndex].TagID)].MetaOffset + 0x44;
            int bitmCount = br.ReadInt32();
            int bitmStart = br.ReadInt32() - Map.index.secondaryMagic;

            bw.BaseStream.Position = Map.header.indexOffset;

            List<long> pointerPositions = new List<long>();
            List<int> newOffsets = new List<int>();

            for (int i = 0; i < bitmCount; i++)
            {
                for (int j = 0; j < 6; j++)
                {
                    int newOffset = (int)bw.BaseStream.Position;
                    // Entry i is 0x74 bytes long, with up to six image offsets from +0x1c; for
                    // example i=1, j=2 reads bitmStart+0x98.
                    br.BaseStream.Position = bitmStart + i * 0x74 + 0x1c + j * 4;
                    int oldOffset = br.ReadInt32();
                    if (oldOffset == -1) { bw.BaseStream.Position = newOffset; break; }
                    // The pointer's old file position is kept; the meta holding it moves, so the
                    // position is shifted before rewriting.
                    pointerPositions.Add(br.BaseStream.Position - 0x4);
                    newOffsets.Add(newOffset);
                    // The image size sits 0x14 bytes after the end of its offset field.
                    br.BaseStream.Position += 0x14;
                    int imageSize = br.ReadInt32();
                    br.BaseStream.Position = oldOffset;
                    byte[] image = br.ReadBytes(imageSize);
                    bw.BaseStream.Position = newOffset;
                    bw.Write(image);
                    // Pads each image to a multiple of 512: a 1000-byte image gets 24 zero bytes,
                    // so the next one starts 1024 bytes later; an exact multiple gets none.
                    byte[] fill = new byte[512 - (imageSize % 512)];
                    if (fill.Length != 512) bw.Write(fill);
                }
            }

            // shift is how far the index moved; every cached offset after it shifts by this
            // amount and both magics drop by it, so translated addresses stay the same.
            int shift = (int)bw.BaseStream.Position - Map.header.indexOffset;
            Map.header.indexOffset = (int)bw.BaseStream.Position;
            bw.Write(rest);
            bw.BaseStream.Position = 0x10;
            // The header's index offset field at 0x10 is updated on disk as well as in memory.
            bw.Write(Map.header.indexOffset);
            Map.header.metaStart += shift;
            Map.index.primaryMagic -= shift;
            Map.index.offsetOfObjectIndex += shift;
            Map.index.secondaryMagic -= shift;
            // The assignment also updates the stored position, then the new image offset is
            // written into the moved meta.
            for (int i = 0; i < pointerPositions.Count; i++) { bw.BaseStream.Position = pointerPositions[i] += shift; bw.Write(newOffsets[i]); }
            // newOffsets[0] is the new place of the first copied image; if the tag has no images
            // this index is out of range.
            Slots[slotIndex].ImgOffset = newOffsets[0];
            // Every slot's cached offsets lie past the index, so all of them move, not only the
            // one being given new images.
            for (int i = 0; i < SlotsCount; i++)
            {
                Slots[i].bInfo.mapOffset += shift;
                Slots[i].ImgSizePointer += shift;
                Slots[i].MetaOffset += shift;
            }
            for (int i = 0; i < Map.tags.tagsList.Length; i++)
                if (Map.tags.tagsList[i].Type != "sbsp" && Map.tags.tagsList[i].Type != "ltmp")//Has Reflexives
                    Map.tags.tagsList[i].MetaOffset += shift;
            bw.BaseStream.Position = Map.tags.tagsList[Map.tags.tagsList.Length - 1].MetaOffset +
                    Map.tags.tagsList[Map.tags.tagsList.Length - 1].MetaSize;
            // Rounds the end of the last tag's meta up to a multiple of 512 and adds 0xc00: an end
            // of 0x1234 gives 0x2000, and an aligned 0x1200 gives 0x1e00.
            int padding = 512 - ((int)bw.BaseStream.Position % 512);
            padding += padding == 512 ? 0xa00 : 0xc00;
            int pos = (int)bw.BaseStream.Position + padding;
            while (bw.BaseStream.Position < pos) bw.Write((byte)0xcd);
            bw.BaseStream.SetLength(pos);
            bw.BaseStream.Position = 0x8;
            bw.Write(pos);


            br.Close();
            bw.Close();
        }

        /// <summary>
        /// Gives the slot a value 10 above the largest StartValue or EndValue of the other slots;
        /// others at 5, 20 and 12 give 30, and with no other slots the result is 10.
        /// </summary>
        public void GenStartEndValues(int slotIndex)
        {
            int max = 0;
            for (int i = 0; i < Slots.Length; i++)
            {
                if (i == slotIndex) continue;

                if (Slots[i].StartValue > max) max = Slots[i].StartValue;
                if (Slots[i].EndValue > max) max = Slots[i].EndValue;
            }
            max += 10;
            Slots[slotIndex].StartValue = max;
            if (MapFilter == MapFilter.MultiPlayer) Slots[slotIndex].EndValue = max;
        }

        /// <summary>
        /// Compares image offsets only, so slots that share an image report true until CreateNewRaw
        /// gives one of them its own copy.
        /// </summary>
        public bool RawIsInUseByOthers(int slotIndex)
        {
            for (int i = 0; i < SlotsCount; i++)
            {
                if (i == slotIndex) continue;

                if (Slots[i].ImgOffset == Slots[slotIndex].ImgOffset) return true;
            }
            return false;
        }

        /// <summary>
        /// Copies a slot's record bytes to just after the last record, moves the rest of the file
        /// up by one record, and then fixes the count, tag pointers, tag offsets, index entries and
        /// header sizes by that shift. Slots is not grown, so SlotsCount exceeds Slots.Length until
        /// Load runs again.
        /// </summary>
        public void DuplicateMapSlot(int slotIndex)
        {
            FileStream fs = new FileStream(Map.path, FileMode.Open, FileAccess.ReadWrite, FileShare.ReadWrite);
            BinaryReader br = new BinaryReader(fs);
            BinaryWriter bw = new BinaryWriter(fs);

            br.BaseStream.Position = Slots[slotIndex].MetaOffset;
            byte[] slotBytes = br.ReadBytes(CurSlotSize);

            // The records are taken as contiguous, which is how Load reads them, so the last
            // record's end is the insertion point.
            br.BaseStream.Position = Slots[Slots.Length - 1].MetaOffset + CurSlotSize;
            byte[] rest = br.ReadBytes((int)(br.BaseStream.Length - br.BaseStream.Position));

            bw.BaseStream.Position = Slots[Slots.Length - 1].MetaOffset + CurSlotSize;
            bw.Write(slotBytes);
            bw.Write(rest);

            bw.BaseStream.Position = Map.tags.tagsList[0].MetaOffset + CurReflexiveInMeta;
            bw.Write(++SlotsCount);

            int shift = slotBytes.Length;
            if (MapFilter == MapFilter.SinglePlayer)
            {
                // In single-player the multiplayer count and pointer at 0x3dcc come after the
                // grown records, so that pointer moves by shift; br and bw share one stream, so
                // stepping back 4 rewrites the pointer just read.
                br.BaseStream.Position = Map.tags.tagsList[0].MetaOffset + 0x3dcc + 0x4;
                int multiplayerPointer = br.ReadInt32() + shift;
                bw.BaseStream.Position -= 0x4;
                bw.Write(multiplayerPointer);
            }

            moveTagPointers(br, bw, shift);
            for (int i = 1; i < Map.tags.tagsList.Length; i++)
            {
                if (Map.tags.tagsList[i].Type != "sbsp" && Map.tags.tagsList[i].Type != "ltmp")//Has Reflexives
                    Map.tags.tagsList[i].MetaOffset += shift;
            }
            // Index entries are 0x10 bytes with the meta offset value at +8 and the size at +0xc:
            // this writes the first tag's new size, and +8 then reaches the second entry's offset
            // field.
            bw.BaseStream.Position = Map.index.offsetOfObjectIndex + 0xc;
            bw.Write(Map.tags.tagsList[0].MetaSize += shift);
            bw.BaseStream.Position += 8;

            for (int i = 1; i < Map.index.objectCount; i++)
            {
                if (Map.tags.tagsList[i].Type == "sbsp" || Map.tags.tagsList[i].Type == "ltmp") bw.BaseStream.Position += 0x10;
                else
                {
                    bw.Write(Map.tags.tagsList[i].RawMetaOffset += shift);
                    bw.BaseStream.Position += 12;
                }
            }

            bw.BaseStream.Position = Map.tags.tagsList[Map.tags.tagsList.Length - 1].MetaOffset +
                    Map.tags.tagsList[Map.tags.tagsList.Length - 1].MetaSize;
            int padding = 512 - ((int)bw.BaseStream.Position % 512);
            padding += padding == 512 ? 0xa00 : 0xc00;
            int pos = (int)bw.BaseStream.Position + padding;
            while (bw.BaseStream.Position < pos) bw.Write((byte)0xCD);
            bw.BaseStream.SetLength(pos);
            bw.BaseStream.Position = 0x8;
            bw.Write(pos);
            bw.BaseStream.Position = 0x18;
            // The sizes at 0x18 and 0x1c both grow by exactly one record.
            bw.Write(Map.header.metaSize += slotBytes.Length);
            bw.Write(Map.header.nonRawSize += slotBytes.Length);

            br.Close();
            bw.Close();
        }

        /// <summary>
        /// Removes a slot's record by copying the rest of the file down over it, then fixes the
        /// same count, pointers, offsets and sizes as DuplicateMapSlot with a negative shift. Slots
        /// is not shrunk, so it keeps the removed entry until Load runs again.
        /// </summary>
        public void DeleteMapSlot(int slotIndex)
        {
            FileStream fs = new FileStream(Map.path, FileMode.Open, FileAccess.ReadWrite, FileShare.ReadWrite);
            BinaryReader br = new BinaryReader(fs);
            BinaryWriter bw = new BinaryWriter(fs);
            int shift = -CurSlotSize;


            br.BaseStream.Position = Slots[slotIndex].MetaOffset + CurSlotSize;
            byte[] rest = br.ReadBytes((int)(br.BaseStream.Length - br.BaseStream.Position));

            bw.BaseStream.Position = Slots[slotIndex].MetaOffset;
            // The old last CurSlotSize bytes stay on disk until SetLength cuts the file at the new
            // padded end.
            bw.Write(rest);

            bw.BaseStream.Position = Map.tags.tagsList[0].MetaOffset + CurReflexiveInMeta;
            bw.Write(--SlotsCount);
            if (MapFilter == MapFilter.SinglePlayer)
            {
                br.BaseStream.Position = Map.tags.tagsList[0].MetaOffset + 0x3dcc + 0x4;
                int multiplayerPointer = br.ReadInt32() + shift;
                bw.BaseStream.Position -= 0x4;
                bw.Write(multiplayerPointer);
            }

            moveTagPointers(br, bw, shift);
            for (int i = 1; i < Map.tags.tagsList.Length; i++)
            {
                if (Map.tags.tagsList[i].Type != "sbsp" && Map.tags.tagsList[i].Type != "ltmp")//Has Reflexives
                    Map.tags.tagsList[i].MetaOffset += shift;
            }
            bw.BaseStream.Position = Map.index.offsetOfObjectIndex + 0xC;
            bw.Write(Map.tags.tagsList[0].MetaSize += shift);
            bw.BaseStream.Position += 8;

            for (int i = 1; i < Map.index.objectCount; i++)
            {
                if (Map.tags.tagsList[i].Type == "sbsp" || Map.tags.tagsList[i].Type == "ltmp") bw.BaseStream.Position += 0x10;
                else
                {
                    bw.Write(Map.tags.tagsList[i].RawMetaOffset += shift);
                    bw.BaseStream.Position += 12;
                }
            }

            bw.BaseStream.Position = Map.tags.tagsList[Map.tags.tagsList.Length - 1].MetaOffset +
                    Map.tags.tagsList[Map.tags.tagsList.Length - 1].MetaSize;
            int padding = 512 - ((int)bw.BaseStream.Position % 512);
            padding += padding == 512 ? 0xa00 : 0xc00;
            int pos = (int)bw.BaseStream.Position + padding;
            while (bw.BaseStream.Position < pos) bw.Write((byte)0xcd);
            bw.BaseStream.SetLength(pos);
            bw.BaseStream.Position = 0x8;
            bw.Write(pos);
            bw.BaseStream.Position = 0x18;
            // Both sizes change by the gap between the new file end and the old end of meta:
            // metaStart 0x1000, metaSize 0x4000 and pos 0x4e00 give -0x200.
            int rawSize = pos - Map.header.metaStart - Map.header.metaSize;
            bw.Write(Map.header.metaSize += rawSize);
            bw.Write(Map.header.nonRawSize += rawSize);

            br.Close();
            bw.Close();
        }

        /// <summary>
        /// Moves the pointers inside every tag after the first by shift, once the bytes of those
        /// tags have been moved by it and before their offsets are.
        /// </summary>
        private void moveTagPointers(BinaryReader br, BinaryWriter bw, int shift)
        {
            for (int i = 1; i < Map.index.objectCount; i++)
            {
                if (Map.tags.tagsList[i].Type == "sbsp" || Map.tags.tagsList[i].Type == "ltmp") continue;//No Reflexives

                // The tag's meta has already moved, so it is scanned at its new place; a value
                // that points inside the tag's old range is taken as a pointer and moved by
                // shift too.
                br.BaseStream.Position = Map.tags.tagsList[i].MetaOffset + shift + 4;
                for (int j = 4; j < Map.tags.tagsList[i].MetaSize; j += 4)
                {
                    int value = br.ReadInt32();
                    int offset = value - Map.index.secondaryMagic;
                    // For example, with a tag at 0x2000 of size 0x100, a value of
                    // secondaryMagic+0x2040 gives offset 0x2040, which is in range, so value+shift
                    // is written in its place.
                    if (offset >= Map.tags.tagsList[i].MetaOffset && offset <= Map.tags.tagsList[i].MetaOffset + Map.tags.tagsList[i].MetaSize)
                    {
                        // br and bw share one stream, so stepping back 4 rewrites the word just
                        // read; the extra 4 and j += 4 then skip the word after each pointer.
                        bw.BaseStream.Position -= 0x4;
                        bw.Write(value + shift);
                        bw.BaseStream.Position += 4;
                        j += 4;
                    }
                }
            }
        }
    }
}
