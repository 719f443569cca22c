/*
 * Dialog for picking one branch node from an XML-DA server. Load fills the tree through
 * ShowBrowseTreeList and reports the first returned error or any exception; clicking a node stores
 * its item name in SelectedNode and lets the OK button close the dialog with OK.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using xmldanet;
using xmldanet.xmlda;

namespace StudioOpcManaged.XmlClient
{
    public partial class browseLst : System.Windows.Forms.Form
    {
        /// <summary>
        /// Null until a node is clicked; a later click replaces it.
        /// </summary>
        private string _selectedNode;
        private System.Windows.Forms.Button btnOK;
        private string stpath;
        private string _path;
        private XmlServer _xmlSrv;

        private Button btncancel;
        private TreeView tvBranches;

        
        public string SelectedNode
        {
            get { return _selectedNode; }
        }

        
        private void browseLst_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (_xmlSrv != null)
                _xmlSrv.Dispose();

        }

        public browseLst(XmlServer server, string pszStartingPath, string pszPath)
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();
            _xmlSrv = server;
            stpath = pszStartingPath;
            _path = pszPath;
        }

        private void browseLst_Load(object sender, System.EventArgs e)
        {

            // ShowBrowseTreeList also takes a list view; this one is never added to the form, so
            // only the tree is shown.
            ListView list = new ListView();
            ShowBrowseTreeList showList= new ShowBrowseTreeList(_xmlSrv, tvBranches, list);
            
            try
            {
                OPCError[] errors = showList.Show(_xmlSrv.Url);
                if ((errors!=null)&& (errors.Length>0))
                {
                    // Only the first error is shown.
                    MessageBox.Show(errors[0].Text,string.Format(Strings.Studioopc));
                }
            }
            catch (System.Exception ex)
            {
                MessageBox.Show(ex.Message,string.Format(Strings.Studioopc));
            }
        }

        private void btncancel_Click(object sender, EventArgs e)
        {
            
            this.Close();
        }

        /// <summary>
        /// A node whose Tag is not a BrowseElement is ignored, leaving the previous selection and
        /// OK result in place.
        /// </summary>
        private void tvBranches_NodeMouseClick(object sender, TreeNodeMouseClickEventArgs e)
        {
            try
            {
                // get the selected node and determine the type of the leaf
                BrowseElement element = (BrowseElement)e.Node.Tag;
                string pszPath = element.ItemName;
                _selectedNode = pszPath;
                // btnOK has no Click handler, so it closes a modal dialog only once this result is
                // set.
                btnOK.DialogResult = DialogResult.OK;

            }
            catch (System.Exception ex)
            {
            }

        }
    }
}
