/*
 * Reads a binary map file's header, tag index and tag path table into a 1-based array of tag
 * records, then fills WinForms controls from that array. LoadH2Map must run first, after
 * MapLocation is set: it converts each tag's stored meta offset to a file offset with mapMagic,
 * which the later methods rely on. ScanDependancysLoneIDsAndReflexives then walks one tag's meta
 * for tag references and pointer pairs, and fills three arrays whose final counts
 * LoadDepLoneIDAndReflexIntoListView displays. Halo2Map is a struct, so these methods change only
 * the instance they are called on, and results stored into a copy are lost.
 */
using System;
using System.Windows.Forms;
using System.IO;

namespace LoadHalo2MapC
{
    class H2Map
    {

        /// <summary>
        /// Holds the file path, header values and scan results shared by all the methods below;
        /// every array in it is used from index 1, with slot 0 left at default values.
        /// </summary>
        public struct Halo2Map
        {
            public string MapLocation;
            public H2Tag[] H2Tag;
            public bool MapLoaded;
            public long mapMagic;
            public long mapSecondaryMagic;
            public string mapName;
            public long indexOffset;
            public long indexSize;
            public long metaSize;
            public long fileTableOffset;
            public long primaryMagicConstantMagic;
            public long objectIndexOffset;
            public long objectCount;
            public H2Dependancy[] H2Dependancy;
            public int H2DependancyCount;
            public H2LoneID[] H2LoneID;
            public int H2LoneIDCount;
            public H2Reflexive[] H2Reflexive;
            public int H2ReflexiveCount;

            public void LoadH2Map()
            {
                // Uses the reader's default encoding for ReadChar and ReadChars; the scan method
                // below opens its own reader with ASCII.
                BinaryReader br = new BinaryReader(new FileStream(MapLocation, FileMode.Open, FileAccess.Read, FileShare.Read));

                //get index offset, index size, and meta size
                br.BaseStream.Position = 0x10;
                indexOffset = br.ReadInt32();
                indexSize = br.ReadInt32();
                metaSize = br.ReadInt32();

                //get file table offset
                br.BaseStream.Position = 0x2C4;
                fileTableOffset = br.ReadInt32();

                //get map name
                br.BaseStream.Position = 0x198;
                char ch;
                while ((ch = br.ReadChar()) != 0x00)
                {
                    // mapName starts as null, and concatenating a char onto null yields a
                    // one-character string, so no initialisation is needed.
                    mapName += ch;
                }

                //get object count
                br.BaseStream.Position = indexOffset;
                primaryMagicConstantMagic = br.ReadInt32();
                // Skips an int the code does not use, then after objectIndexOffset skips 12 more
                // bytes to reach the object count.
                br.BaseStream.Position += 4;
                objectIndexOffset = br.ReadInt32();
                br.BaseStream.Position += 12;
                objectCount = br.ReadInt32();

                // objectIndexOffset is stored relative to primaryMagicConstantMagic, and the index
                // data starts 32 bytes past indexOffset; e.g. indexOffset 1000 and a difference of
                // 64 give 1096.
                long objectIndexLocation = indexOffset + 32 + (objectIndexOffset - primaryMagicConstantMagic);

                // One extra slot so tags can be addressed 1..objectCount; slot 0 keeps TagID 0 and
                // null strings.
                H2Tag = new H2Tag[objectCount + 1];
                br.BaseStream.Position = objectIndexLocation;
                for (int j = 1; j <= objectCount; j++)
                {
                    // Each index entry is 16 bytes: four class characters stored in reverse order,
                    // then ID, raw meta offset and meta size.
                    H2Tag[j].TagClass = strReverse(new string(br.ReadChars(4)));
                    H2Tag[j].TagID = br.ReadInt32();
                    H2Tag[j].MetaOffset = br.ReadInt32();
                    H2Tag[j].MetaSize = br.ReadInt32();
                }
                // Takes the first tag's meta as starting right after the index; e.g. raw offset
                // 5000 with index end 3000 gives a magic of 2000, turning a raw 5200 into file
                // offset 3200.
                mapMagic = H2Tag[1].MetaOffset - (indexOffset + indexSize);
                mapSecondaryMagic = primaryMagicConstantMagic - indexOffset - 32;
                for (int j = 1; j <= objectCount; j++)
                {
                    H2Tag[j].MetaOffset = H2Tag[j].MetaOffset - mapMagic;
                }

                //load tagpath
                br.BaseStream.Position = fileTableOffset;
                // Paths are consecutive null-terminated strings in tag order; a zero-length path
                // leaves TagPath null.
                for (int tagIndex = 1; tagIndex <= objectCount; tagIndex++)
                {
                    while ((ch = br.ReadChar()) != 0x00)
                        H2Tag[tagIndex].TagPath += ch;
                }

                br.Close();
                MapLoaded = true;
            }

            public string strReverse(string strReverse)
            {
                string reversed = "";
                // Copies one character at a time from the end, so "abcd" becomes "dcba"; an empty
                // string returns "".
                for (int index = 1; index <= strReverse.Length; index++)
                    reversed += strReverse.Substring(strReverse.Length - index, 1);
                return reversed;
            }

            /// <summary>
            /// The hidden ListBox serves as a set of classes already seen, so each class gets one
            /// node even though BuildClassNode rescans all tags per class.
            /// </summary>
            public void LoadIntoTreeView(TreeView TreeView1, ProgressBar ProgressBar1)
            {
                TreeView1.Nodes.Add("Map(" + mapName + ")");
                TreeView1.Sorted = true;
                // Maximum is one above the count so Value can reach objectCount without hitting
                // Maximum.
                ProgressBar1.Maximum = (int)objectCount + 1;
                ProgressBar1.Minimum = 0;
                ProgressBar1.Value = 0;
                ListBox lstbox = new ListBox();
                for (int j = 1; j <= objectCount; j++)
                {
                    if (!lstbox.Items.Contains(H2Tag[j].TagClass))
                    {
                        lstbox.Items.Add(H2Tag[j].TagClass);
                        TreeView1.Nodes[0].Nodes.Add(BuildClassNode(H2Tag[j].TagClass));
                        // Lets the form repaint between class nodes during long loads.
                        Application.DoEvents();
                    }
                    ProgressBar1.Value += 1;
                }
                lstbox.Dispose();
                TreeView1.Nodes[0].Expand();
                ProgressBar1.Value = 0;
            }

            /// <summary>
            /// Returns a detached node holding the path of every tag of the class, in index order.
            /// </summary>
            private TreeNode BuildClassNode(string TagClass)
            {
                TreeNode Node = new TreeNode();
                Node.Text = "[" + TagClass + "]";
                for (int j = 1; j <= objectCount; j++)
                {
                    if (H2Tag[j].TagClass == TagClass)
                    {
                        Node.Nodes.Add(H2Tag[j].TagPath);
                    }
                }
                return Node;
            }

            public void LoadIntoListBox(ListBox Listbox1, ProgressBar ProgressBar1, string TagClass)
            {
                ProgressBar1.Maximum = (int)objectCount + 1;
                ProgressBar1.Minimum = 0;
                ProgressBar1.Value = 0;
                // An empty class string means list every tag; the list box is not cleared first,
                // so items are appended to whatever it holds.
                if (TagClass != "")
                {
                    for (int i = 1; i <= objectCount; i++)
                    {
                        if (H2Tag[i].TagClass == TagClass)
                        {
                            Listbox1.Items.Add(H2Tag[i].TagPath);
                        }
                        ProgressBar1.Value += 1;
                    }
                }
                else
                {
                    for (int i = 1; i <= objectCount; i++)
                    {
                        Listbox1.Items.Add(H2Tag[i].TagPath);
                        ProgressBar1.Value += 1;
                    }
                }
                ProgressBar1.Value = 0;
            }

            /// <summary>
            /// Returns the 1-based index of the first tag with this exact path, or 0 when none
            /// matches, which is safe to test because slot 0 holds no tag.
            /// </summary>
            public int FindTagIndexByPath(string TagPath)
            {
                int j = 0;
                for (int i = 1; i <= objectCount; i++)
                {
                    if (H2Tag[i].TagPath == TagPath)
                    { j = i; break; }
                }
                return j;
            }

            /// <summary>
            /// Rebuilds all three result arrays on each call; the counters start at 1 and are
            /// decremented at the end so each ends equal to the number of records found and to the
            /// last used index.
            /// </summary>
            public void ScanDependancysLoneIDsAndReflexives(int TagIndex)
            {
                long metaOffset = H2Tag[TagIndex].MetaOffset;
                long metaSize = H2Tag[TagIndex].MetaSize;

                // More than 999,999 records of one kind would run past the array and throw
                // IndexOutOfRangeException.
                H2Dependancy = new H2Dependancy[1000000];
                H2LoneID = new H2LoneID[1000000];
                H2Reflexive = new H2Reflexive[1000000];
                H2DependancyCount = 1;
                H2LoneIDCount = 1;
                H2ReflexiveCount = 1;

                BinaryReader br = new BinaryReader(new FileStream(MapLocation, FileMode.Open, FileAccess.Read, FileShare.Read), System.Text.Encoding.ASCII);

                br.BaseStream.Position = metaOffset;

                // Reads an 8-byte class-and-ID pair at every 4-byte step of the meta, so pairs may
                // overlap; the last pair starts at metaSize - 8.
                for (int i = 0; i <= metaSize - 8; i += 4)
                {
                    br.BaseStream.Position = metaOffset + i;

                    string tagclass = strReverse(new string(br.ReadChars(4)));
                    int tagID = br.ReadInt32();

                    // The first tag j meeting any branch decides the record; slot 0 never matches
                    // because its class and path are null.
                    for (int j = 0; j <= objectCount; j++)
                    {
                        if (tagID == H2Tag[j].TagID && tagclass == H2Tag[j].TagClass)
                        {
                            H2Dependancy[H2DependancyCount].OffsetFound = br.BaseStream.Position - 8;
                            H2Dependancy[H2DependancyCount].TagClass = tagclass;
                            H2Dependancy[H2DependancyCount].TagID = tagID;
                            H2Dependancy[H2DependancyCount].TagPath = H2Tag[j].TagPath;
                            H2DependancyCount += 1;
                            break;
                        }
                        else if (tagID == -1 && tagclass == H2Tag[j].TagClass)
                        {
                            H2Dependancy[H2DependancyCount].OffsetFound = br.BaseStream.Position - 8;
                            H2Dependancy[H2DependancyCount].TagClass = tagclass;
                            H2Dependancy[H2DependancyCount].TagID = -1;
                            H2Dependancy[H2DependancyCount].TagPath = "Null";
                            H2DependancyCount += 1;
                            break;
                        }
                        else if (tagID == H2Tag[j].TagID && tagclass != H2Tag[j].TagClass && H2Tag[j].TagPath != null)
                        {
                            H2LoneID[H2LoneIDCount].OffsetFound = br.BaseStream.Position - 8;
                            H2LoneID[H2LoneIDCount].TagID = tagID;
                            H2LoneID[H2LoneIDCount].TagClass = H2Tag[j].TagClass;
                            H2LoneID[H2LoneIDCount].TagPath = H2Tag[j].TagPath;
                            H2LoneIDCount += 1;
                            break;
                        }
                    }
                }

                br.BaseStream.Position = metaOffset;
                // Second pass reads every aligned 4-byte value as a possible pointer, converting
                // it with mapMagic like the tag offsets.
                for (int i = 0; i <= metaSize - 4; i += 4)
                {
                    br.BaseStream.Position = metaOffset + i;

                    long pointer = br.ReadInt32() - mapMagic;
                    // Accepts a pointer into this tag's own meta, end inclusive; e.g. metaOffset
                    // 3200 and size 256 accept 3200 through 3456.
                    if (pointer >= metaOffset && pointer <= metaOffset + metaSize)
                    {
                        // The 4 bytes before the pointer are read as the chunk count; at i = 0
                        // this is the last int before the tag's meta.
                        br.BaseStream.Position = metaOffset + i - 4;
                        int count = br.ReadInt32();

                        H2Reflexive[H2ReflexiveCount].Location = metaOffset + i - 4;
                        H2Reflexive[H2ReflexiveCount].ChunkCount = count;
                        H2Reflexive[H2ReflexiveCount].Translation = pointer;
                        H2ReflexiveCount += 1;
                    }
                }

                H2DependancyCount -= 1;
                H2LoneIDCount -= 1;
                H2ReflexiveCount -= 1;

                br.Close();
            }

            /// <summary>
            /// ListType 1 shows dependencies, 2 lone IDs and 3 reflexives; any other value leaves
            /// the cleared view empty. It uses the counts as finalised by the scan.
            /// </summary>
            public void LoadDepLoneIDAndReflexIntoListView(ListView ListView1, ProgressBar ProgressBar1, int ListType)
            {
                ListView1.Clear();
                ProgressBar1.Minimum = 0;
                ProgressBar1.Value = 0;

                if (ListType == 1)
                {
                    ProgressBar1.Maximum = H2DependancyCount + 1;

                    for (int i = 1; i <= H2DependancyCount; i++)
                    {
                        ListViewItem item = new ListViewItem();
                        item.Text = H2Dependancy[i].TagClass + "  -  " + H2Dependancy[i].TagPath;
                        // Tag stores the 1-based array index so a selected item can be mapped back
                        // to its record.
                        item.Tag = i;
                        ListView1.Items.Add(item);
                        ProgressBar1.Value += 1;
                    }
                }
                if (ListType == 2)
                {
                    ProgressBar1.Maximum = H2LoneIDCount + 1;

                    for (int i = 1; i <= H2LoneIDCount; i++)
                    {
                        ListViewItem item = new ListViewItem();
                        item.Text = H2LoneID[i].TagClass + "  -  " + H2LoneID[i].TagPath;
                        item.Tag = i;
                        ListView1.Items.Add(item);
                        ProgressBar1.Value += 1;
                    }
                }

                if (ListType == 3)
                {
                    ProgressBar1.Maximum = H2ReflexiveCount + 1;

                    for (int i = 1; i <= H2ReflexiveCount; i++)
                    {
                        ListViewItem item = new ListViewItem();
                        item.Text = "Location: 0x" + H2Reflexive[i].Location.ToString("X") + " Count: " + H2Reflexive[i].ChunkCount + " Translation: 0x" + H2Reflexive[i].Translation.ToString("X");
                        item.Tag = i;
                        ListView1.Items.Add(item);
                        ProgressBar1.Value += 1;
                    }
                }

                ProgressBar1.Value = 0;
            }

        }

        /// <summary>
        /// A tag reference found in meta whose class and ID match a loaded tag, or whose ID is -1;
        /// OffsetFound is the file offset of its class characters.
        /// </summary>
        public struct H2Dependancy
        {
            public long OffsetFound;
            public long TagID;
            public string TagClass;
            public string TagPath;
        }

        /// <summary>
        /// An ID found in meta without its matching class beside it; OffsetFound is the file offset
        /// of the 8 bytes read, four bytes before the ID.
        /// </summary>
        public struct H2LoneID
        {
            public long OffsetFound;
            public long TagID;
            public string TagClass;
            public string TagPath;
        }

        /// <summary>
        /// Location is the file offset of the count field, and Translation is the pointer after
        /// subtracting mapMagic.
        /// </summary>
        public struct H2Reflexive
        {
            public long Location;
            public int ChunkCount;
            public long Translation;
        }

        /// <summary>
        /// MetaOffset holds a file offset once LoadH2Map has subtracted mapMagic.
        /// </summary>
        public struct H2Tag
        {
            public long TagID;
            public string TagClass;
            public long MetaOffset;
            public long MetaSize;
            public string TagPath;
        }
    }
}
