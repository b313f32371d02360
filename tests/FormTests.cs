/*
 * Builds a tiny map file in memory and drives Form1 through its public controls. Setting
 * SelectedNode, SelectedItem and SelectedIndex raises the same events a user would, so each check
 * follows the form's own path: opening builds the tree, selecting a node fills the list box, and
 * selecting a tag scans it and refreshes the list view for the chosen kind.
 */
using System.Collections;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using LoadHalo2MapC;
using Xunit;

public class FormTests
{
    /// <summary>
    /// Stored meta offsets and block translations include this value; the form shows 0x3C8 for a
    /// stored 0x3C8 + Magic, so the loader subtracts it.
    /// </summary>
    const int Magic = 0x10000;

    // The layout LoadH2Map reads: the file table at 0x300, the index at 0x340 (32-byte header,
    // four 16-byte entries), then each tag's meta from 0x3A0, the last one ending the file.
    static string WriteMap(int secondId)
    {
        MemoryStream ms = new MemoryStream();
        BinaryWriter bw = new BinaryWriter(ms, Encoding.ASCII);
        ms.Position = 0x10;
        // 0x60 is the index length, its 32-byte header plus four 16-byte entries, which puts the
        // first meta at 0x3A0.
        bw.Write(0x340); bw.Write(0x60); bw.Write(56);
        ms.Position = 0x198;
        bw.Write("testmap\0".ToCharArray());
        ms.Position = 0x2C4;
        bw.Write(0x300);
        ms.Position = 0x300;
        bw.Write("textures\\a\0textures\\b\0shaders\\s\0shaders\\t\0".ToCharArray());
        ms.Position = 0x340;
        bw.Write(0x5000); bw.Write(0); bw.Write(0x5000);
        ms.Position = 0x358;
        bw.Write(4);
        ms.Position = 0x360;
        // Class codes are stored reversed; the form shows mtib as bitm and dahs as shad.
        string[] classes = { "mtib", "mtib", "dahs", "dahs" };
        int[] ids = { 0x00010001, secondId, 0x00030003, 0x00040004 };
        int[] metaSizes = { 4, 4, 40, 8 };
        for (int j = 0, meta = 0x3A0; j < 4; meta += metaSizes[j++])
        {
            // Each entry holds the class code, the ID, the meta offset plus Magic and the meta
            // size. The metas run back to back: 0x3A0, 0x3A4, 0x3A8 (40 bytes, to 0x3D0) and
            // 0x3D0.
            bw.Write(classes[j].ToCharArray()); bw.Write(ids[j]); bw.Write(meta + Magic); bw.Write(metaSizes[j]);
        }
        // Tag 3's meta: a reference to tag 2, a null reference, tag 1's ID alone, a block of 2 at 0x3C8.
        ms.Position = 0x3A8;
        bw.Write("mtib".ToCharArray()); bw.Write(secondId);
        bw.Write("dahs".ToCharArray()); bw.Write(-1);
        bw.Write(0); bw.Write(0x00010001);
        // The count 2 sits at 0x3C0, the Location the form shows for this block, and its
        // translation points at the 8 zero bytes that follow.
        bw.Write(2); bw.Write(0x3C8 + Magic);
        bw.Write(0L);
        // Tag 4's meta, ending the file: a reference to tag 1.
        bw.Write("mtib".ToCharArray()); bw.Write(0x00010001);
        string path = Path.GetTempFileName();
        File.WriteAllBytes(path, ms.ToArray());
        return path;
    }

    static Form1 Open(int secondId)
    {
        Form1 form = new Form1();
        form.OpenMap(WriteMap(secondId));
        return form;
    }

    static string[] Texts(IEnumerable items)
    {
        // Returns each item's displayed text, whether the item is a tree node, a list view item or
        // a plain string.
        return items.Cast<object>().Select(o => o is TreeNode ? ((TreeNode)o).Text : o is ListViewItem ? ((ListViewItem)o).Text : o.ToString()).ToArray();
    }

    static string[] ScanOf(Form1 form, string tagPath)
    {
        // Selecting the root lists every tag, so any path can then be selected; that selection
        // scans the tag and fills the list view for the combo box's current kind.
        form.TreeView1.SelectedNode = form.TreeView1.Nodes[0];
        form.ListBox1.SelectedItem = tagPath;
        return Texts(form.ListView1.Items);
    }

    [Fact]
    public void OpenFillsTheTreeWithOneNodePerClass()
    {
        Form1 form = Open(0x00010002);
        // A second open on the same form must still leave one root with the plain map name.
        form.OpenMap(WriteMap(0x00010002));
        TreeNode root = Assert.Single(form.TreeView1.Nodes.Cast<TreeNode>());
        Assert.Equal("Map(testmap)", root.Text);
        // Tags are grouped by class, with one node per distinct class in the order the classes
        // first appear.
        Assert.Equal(new[] { "[bitm]", "[shad]" }, Texts(root.Nodes));
        Assert.Equal(new[] { "textures\\a", "textures\\b" }, Texts(root.Nodes[0].Nodes));
    }

    [Fact]
    public void SelectingAClassListsItsTagsAndTheRootListsAll()
    {
        Form1 form = Open(0x00010002);
        form.TreeView1.SelectedNode = form.TreeView1.Nodes[0].Nodes[1];
        Assert.Equal(new[] { "shaders\\s", "shaders\\t" }, Texts(form.ListBox1.Items));
        form.TreeView1.SelectedNode = form.TreeView1.Nodes[0];
        Assert.Equal(4, form.ListBox1.Items.Count);
    }

    [Fact]
    public void SelectingATagListsItsDependenciesLoneIDsAndReflexives()
    {
        Form1 form = Open(0x00010002);
        Assert.Equal(new[] { "bitm  -  textures\\b", "shad  -  Null" }, ScanOf(form, "shaders\\s"));
        form.ComboBox1.SelectedIndex = 1;
        Assert.Equal(new[] { "bitm  -  textures\\a" }, Texts(form.ListView1.Items));
        form.ComboBox1.SelectedIndex = 2;
        // The block's count field is at 0x3C0, and the translation is shown with Magic removed.
        Assert.Equal(new[] { "Location: 0x3C0 Count: 2 Translation: 0x3C8" }, Texts(form.ListView1.Items));
        // No selected tag: nothing is scanned and the list stays.
        form.ListBox1.ClearSelected();
        // Clearing the selection raises the handler again, yet the list view keeps its one
        // reflexive item.
        Assert.Single(form.ListView1.Items);
    }

    [Fact]
    public void ScanReadsClassCodesAfterAnyIDBytes()
    {
        // This ID differs from 0x00010002 only in its top byte, yet the reference still resolves
        // to textures\b and the null reference after it is still read as shad.
        Form1 form = Open(unchecked((int)0xE1010002));
        Assert.Equal(new[] { "bitm  -  textures\\b", "shad  -  Null" }, ScanOf(form, "shaders\\s"));
    }

    [Fact]
    public void ScanOfTheLastTagStaysInsideTheFile()
    {
        // Tag 4's meta is the last bytes of the file, and its single reference is still found.
        Assert.Equal(new[] { "bitm  -  textures\\a" }, ScanOf(Open(0x00010002), "shaders\\t"));
    }
}
