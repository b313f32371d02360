namespace LoadHalo2MapC
{
    partial class Form1
    {
        private void InitializeComponent()
        {
            this.Button1 = new System.Windows.Forms.Button();
            this.ComboBox1 = new System.Windows.Forms.ComboBox();
            this.TreeView1 = new System.Windows.Forms.TreeView();
            this.ListBox1 = new System.Windows.Forms.ListBox();
            this.ListView1 = new System.Windows.Forms.ListView();
            this.ProgressBar1 = new System.Windows.Forms.ProgressBar();
            this.OpenFileDialog1 = new System.Windows.Forms.OpenFileDialog();
            this.SuspendLayout();
            // 
            // Button1
            // 
            this.Button1.Location = new System.Drawing.Point(12, 12);
            this.Button1.Size = new System.Drawing.Size(90, 23);
            this.Button1.Text = "Open...";
            this.Button1.Click += new System.EventHandler(this.Button1_Click);
            // 
            // ComboBox1
            // 
            this.ComboBox1.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.ComboBox1.Items.AddRange(new object[] { "Dependencies", "Lone IDs", "Reflexives" });
            this.ComboBox1.Location = new System.Drawing.Point(548, 12);
            this.ComboBox1.Size = new System.Drawing.Size(150, 21);
            this.ComboBox1.SelectedIndexChanged += new System.EventHandler(this.ComboBox1_SelectedIndexChanged);
            // 
            // TreeView1
            // 
            this.TreeView1.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
            this.TreeView1.HideSelection = false;
            this.TreeView1.Location = new System.Drawing.Point(12, 41);
            this.TreeView1.Size = new System.Drawing.Size(260, 480);
            this.TreeView1.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.TreeView1_AfterSelect);
            // 
            // ListBox1
            // 
            this.ListBox1.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
            this.ListBox1.Location = new System.Drawing.Point(280, 41);
            this.ListBox1.Size = new System.Drawing.Size(260, 480);
            this.ListBox1.SelectedIndexChanged += new System.EventHandler(this.ListBox1_SelectedIndexChanged);
            // 
            // ListView1
            // 
            this.ListView1.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.ListView1.Location = new System.Drawing.Point(548, 41);
            this.ListView1.Size = new System.Drawing.Size(340, 480);
            this.ListView1.View = System.Windows.Forms.View.List;
            // 
            // ProgressBar1
            // 
            this.ProgressBar1.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.ProgressBar1.Location = new System.Drawing.Point(12, 529);
            this.ProgressBar1.Size = new System.Drawing.Size(876, 20);
            // 
            // Form1
            // 
            this.ClientSize = new System.Drawing.Size(900, 561);
            this.Controls.Add(this.Button1);
            this.Controls.Add(this.ComboBox1);
            this.Controls.Add(this.TreeView1);
            this.Controls.Add(this.ListBox1);
            this.Controls.Add(this.ListView1);
            this.Controls.Add(this.ProgressBar1);
            this.Text = "LoadHalo2MapC";
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.Button Button1;
        public System.Windows.Forms.ComboBox ComboBox1;
        public System.Windows.Forms.TreeView TreeView1;
        public System.Windows.Forms.ListBox ListBox1;
        public System.Windows.Forms.ListView ListView1;
        public System.Windows.Forms.ProgressBar ProgressBar1;
        private System.Windows.Forms.OpenFileDialog OpenFileDialog1;
    }
}
