namespace StudioOpcManaged.XmlClient
{
    partial class browseItemLst
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.tvBranches = new System.Windows.Forms.TreeView();
            this.lvItems = new System.Windows.Forms.ListView();
            this.btnOK = new System.Windows.Forms.Button();
            this.tbItem = new System.Windows.Forms.TextBox();
            this.btncancel = new System.Windows.Forms.Button();
            this.cmbIndex = new System.Windows.Forms.ComboBox();
            this.lblpath = new System.Windows.Forms.Label();
            this.lblindex = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // tvBranches
            // 
            this.tvBranches.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)));
            this.tvBranches.Location = new System.Drawing.Point(12, 12);
            this.tvBranches.Name = "tvBranches";
            this.tvBranches.Size = new System.Drawing.Size(241, 447);
            this.tvBranches.TabIndex = 0;
            // 
            // lvItems
            // 
            this.lvItems.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.lvItems.Location = new System.Drawing.Point(270, 12);
            this.lvItems.Name = "lvItems";
            this.lvItems.Size = new System.Drawing.Size(184, 340);
            this.lvItems.TabIndex = 1;
            this.lvItems.UseCompatibleStateImageBehavior = false;
            this.lvItems.SelectedIndexChanged += new System.EventHandler(this.lvItems_SelectedIndexChanged);
            // 
            // btnOK
            // 
            this.btnOK.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.btnOK.Location = new System.Drawing.Point(283, 431);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(66, 28);
            this.btnOK.TabIndex = 2;
            this.btnOK.Text = "OK";
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            // 
            // tbItem
            // 
            this.tbItem.Location = new System.Drawing.Point(337, 358);
            this.tbItem.Name = "tbItem";
            this.tbItem.ReadOnly = true;
            this.tbItem.Size = new System.Drawing.Size(117, 20);
            this.tbItem.TabIndex = 3;
            // 
            // btncancel
            // 
            this.btncancel.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.btncancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btncancel.Location = new System.Drawing.Point(387, 431);
            this.btncancel.Name = "btncancel";
            this.btncancel.Size = new System.Drawing.Size(72, 29);
            this.btncancel.TabIndex = 5;
            this.btncancel.Text = "Cancel";
            this.btncancel.UseVisualStyleBackColor = true;
            this.btncancel.Click += new System.EventHandler(this.btncancel_Click);
            // 
            // cmbIndex
            // 
            this.cmbIndex.FormattingEnabled = true;
            this.cmbIndex.Location = new System.Drawing.Point(337, 390);
            this.cmbIndex.Name = "cmbIndex";
            this.cmbIndex.Size = new System.Drawing.Size(117, 21);
            this.cmbIndex.TabIndex = 6;
            this.cmbIndex.Visible = false;
            // 
            // lblpath
            // 
            this.lblpath.AutoSize = true;
            this.lblpath.Location = new System.Drawing.Point(267, 361);
            this.lblpath.Name = "lblpath";
            this.lblpath.Size = new System.Drawing.Size(49, 13);
            this.lblpath.TabIndex = 7;
            this.lblpath.Text = "ItemPath";
            // 
            // lblindex
            // 
            this.lblindex.AutoSize = true;
            this.lblindex.Location = new System.Drawing.Point(267, 393);
            this.lblindex.Name = "lblindex";
            this.lblindex.Size = new System.Drawing.Size(33, 13);
            this.lblindex.TabIndex = 8;
            this.lblindex.Text = "Index";
            this.lblindex.Visible = false;
            // 
            // browseItemLst
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.AutoSize = true;
            this.ClientSize = new System.Drawing.Size(476, 471);
            this.Controls.Add(this.lblindex);
            this.Controls.Add(this.lblpath);
            this.Controls.Add(this.cmbIndex);
            this.Controls.Add(this.btncancel);
            this.Controls.Add(this.tbItem);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.lvItems);
            this.Controls.Add(this.tvBranches);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.Name = "browseItemLst";
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Show;
            this.Text = "Select an Item ";
            this.Load += new System.EventHandler(this.browseLst_Load);
            this.Closing += new System.ComponentModel.CancelEventHandler(this.browseLst_Closing);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion


    }

}
