/*
 * Dialog for picking one item from an XML-DA server and, for array values, one element index. On
 * load, ShowBrowseTreeList fills the branch tree and item list, and a non-empty starting path
 * narrows the tree to the node it names. Selecting a list item reads it once; an array value fills
 * the index list with one entry per element. OK copies the shown item text and chosen index into
 * SelectedNode and ArrayIndex for the caller.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using xmldanet;
using xmldanet.xmlda;
using System.Linq;

namespace StudioOpcManaged.XmlClient
{
    public partial class browseItemLst : System.Windows.Forms.Form
    {
        /// <summary>
        /// Null until OK is clicked.
        /// </summary>
        private string _selectedNode;
        private System.Windows.Forms.Button btnOK;
        private System.Windows.Forms.TreeView tvBranches;
        private System.Windows.Forms.ListView lvItems;
        private System.Windows.Forms.TextBox tbItem;
        /// <summary>
        /// Starting path: it narrows the tree on load and is removed from item names shown in the
        /// text box.
        /// </summary>
        private string _stpath;
        
        private XmlServer _xmlSrv;

        private Button btncancel;
        private ComboBox cmbIndex;
        private Label lblpath;
        private Label lblindex;

        
        public string SelectedNode
        {
            get { return _selectedNode; }
        }

        public string ArrayIndex
        {
            get {return _arrayIndex;}
        }
        /// <summary>
        /// Stays empty unless OK is clicked while the index list has a selection.
        /// </summary>
        private string _arrayIndex = "";

        public browseItemLst(XmlServer server, string pszStartingPath, string pszPath)
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();
            _xmlSrv = server;
            _stpath = pszStartingPath;
        }

        private void browseLst_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {

        }

        private void browseLst_Load(object sender, System.EventArgs e)
        {
            cmbIndex.Items.Clear();
            
                try
                {
                    // Fills tvBranches and lvItems from the server, starting at its URL.
                    ShowBrowseTreeList list = new ShowBrowseTreeList(_xmlSrv, tvBranches, lvItems);
                    list.Show(_xmlSrv.Url);
                    tvBranches.ExpandAll();

                    // Walks down the expanded tree one segment per level, starting below the node
                    // Show left selected. Segments may be split by '.', ',', '/' or '|'. E.g.
                    // "A/B" selects child A, then its child B. A segment with no such child ends
                    // the walk at the last node found.
                    if (_stpath != "")
                    {
                        // Placeholder only: Split returns at least one segment, so the loop
                        // replaces it on its first pass.
                        TreeNode tvNode = new TreeNode();
                        var paths = _stpath.Split('.', ',', '/', '|');
                        for (int i = 0; i < paths.Length; i++)
                        {
                            // Needs a selected node after Show; if there is none this throws and
                            // the catch below reports it.
                            tvNode = tvBranches.SelectedNode.Nodes.Cast<TreeNode>().Where(tg => tg.Text == paths[i]).FirstOrDefault();
                            if (tvNode == null)
                            {
                                // Fall back to the deepest node matched so far.
                                tvNode = tvBranches.SelectedNode;
                                break;
                            }
                            tvBranches.SelectedNode = tvNode;
                        }
                    // The tree is reduced to the reached node and its subtree, so browsing starts
                    // at the starting path.
                    tvBranches.Nodes.Clear();
                    tvBranches.Nodes.Add(tvNode);
                    }
            }
            catch (System.Exception ex)
                {
                    // Load errors are only shown in a message box; the form still opens.
                    MessageBox.Show(ex.Message,
                        string.Format(Strings.Studioopc));
                }
        }

        /// <summary>
        /// Every selected item is handled in turn, so the text box and index list end up reflecting
        /// the last one.
        /// </summary>
        private void lvItems_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            try
            {
                ListView.SelectedListViewItemCollection col = lvItems.SelectedItems;
                cmbIndex.Items.Clear();
                foreach (ListViewItem item in col)
                {
                    // retrieves the property to get the units
                    BrowseElement element = (BrowseElement)item.Tag;
                    Property prop = element.Properties[1];
                    string pszName = element.ItemName;
                    if (_stpath != "")
                    {
                        // Replace removes every occurrence, not just a prefix: with starting path
                        // "A/B", item name "A/B/C" becomes "/C".
                        pszName = pszName.Replace(_stpath, "");
                    }
                    tbItem.Text = pszName;
                    ReadRequestItemList itemlist = new ReadRequestItemList();
                    itemlist.Items = new ReadRequestItem[1];
                    itemlist.Items[0] = new ReadRequestItem();
                    itemlist.Items[0].ItemName = element.ItemName;
                    itemlist.Items[0].ItemPath = element.ItemPath;
                
                    // issue a READ request
                    RequestOptions options = new RequestOptions();
                    options.ReturnErrorText = true;

                    ReplyItemList replyItemList;
                    OPCError[] errors;
                    _xmlSrv.Read(options, itemlist, out replyItemList, out errors);
                    // Even when the read reports errors the item can still be accepted; the index
                    // list stays empty from the clear above.
                    if ((errors!=null)&&(errors.Length>0))
                    {
                        btnOK.DialogResult = DialogResult.OK;
                    }
                    else
                    {
                        // Items[0] answers the single requested item.
                        var ob = replyItemList.Items[0].Value;
                        if ((ob != null))
                        {
                            // Each element adds its index, e.g. a three-element array gives 0, 1,
                            // 2, with 0 selected.
                            if (ob.GetType().IsArray)
                            {
                                Array ar = ob as Array;
                                int i = 0;
                                if (ar != null) 
                                foreach (var array in ar)
                                {
                                    lblindex.Visible = true;
                                    cmbIndex.Visible = true;
                                        cmbIndex.Items.Add(i);
                                        cmbIndex.SelectedIndex = 0;
                                        i++;
                                }
                            }
                            else
                                {
                                    // A scalar hides the index controls and empties the list, so
                                    // ArrayIndex is not updated on OK.
                                    cmbIndex.Visible = false;
                                    lblindex.Visible = false;
                                cmbIndex.Items.Clear();
                            }
                        }
                        // Setting this makes a click on OK return DialogResult.OK to a modal
                        // caller; until a list item is selected the button has no result set.
                        btnOK.DialogResult = DialogResult.OK;
                    }
                }
            }
            catch (System.Exception ex)
            {
                MessageBox.Show(ex.Message,
                    string.Format(Strings.Studioopc));
            }
        }

        private void btnOK_Click(object sender, System.EventArgs e)
        {
            try
            {
                // The index is recorded only when one is selected; otherwise ArrayIndex keeps its
                // earlier value.
                if (cmbIndex.SelectedItem !=null)
                {
                _selectedNode = tbItem.Text;
                _arrayIndex = cmbIndex.SelectedItem.ToString();
                }
                    
                else
                    _selectedNode = tbItem.Text;
            }
            catch
            {
                
            }
            this.Close();

        }

        private void btncancel_Click(object sender, EventArgs e)
        {
            
            // The button's own DialogResult is Cancel, so a modal caller sees Cancel.
            this.Close();
        }
    }
}
