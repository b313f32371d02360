using System;
using System.Windows.Forms;

namespace LoadHalo2MapC
{
    public partial class Form1 : Form
    {
        private H2Map.Halo2Map map;

        public Form1()
        {
            InitializeComponent();
            ComboBox1.SelectedIndex = 0;
        }

        private void Button1_Click(object sender, EventArgs e)
        {
            if (OpenFileDialog1.ShowDialog() == DialogResult.OK)
                OpenMap(OpenFileDialog1.FileName);
        }

        public void OpenMap(string path)
        {
            // mapName is appended to while loading, so each map gets a fresh Halo2Map.
            map = new H2Map.Halo2Map();
            map.MapLocation = path;
            map.LoadH2Map();
            TreeView1.Nodes.Clear();
            map.LoadIntoTreeView(TreeView1, ProgressBar1);
        }

        private void TreeView1_AfterSelect(object sender, TreeViewEventArgs e)
        {
            // The root lists every tag, a [class] node that class's tags; tag path nodes list nothing.
            if (e.Node.Level > 1)
                return;
            ListBox1.Items.Clear();
            map.LoadIntoListBox(ListBox1, ProgressBar1, e.Node.Level == 0 ? "" : e.Node.Text.Substring(1, e.Node.Text.Length - 2));
        }

        private void ListBox1_SelectedIndexChanged(object sender, EventArgs e)
        {
            int index = map.FindTagIndexByPath(ListBox1.Text);
            if (index == 0)
                return;
            map.ScanDependancysLoneIDsAndReflexives(index);
            ComboBox1_SelectedIndexChanged(sender, e);
        }

        private void ComboBox1_SelectedIndexChanged(object sender, EventArgs e)
        {
            // 1 dependencies, 2 lone IDs, 3 reflexives, in the chooser's order.
            map.LoadDepLoneIDAndReflexIntoListView(ListView1, ProgressBar1, ComboBox1.SelectedIndex + 1);
        }
    }
}
