// Stand-in for the OPC XML-DA client library's browse helper: fills a tree with the server's
// branches and a list with the items of the selected branch.
using System.Collections.Generic;
using System.Windows.Forms;
using xmldanet.xmlda;

namespace xmldanet
{
    public class ShowBrowseTreeList
    {
        readonly XmlServer _server;
        readonly TreeView _tree;
        readonly ListView _list;

        public ShowBrowseTreeList(XmlServer server, TreeView tree, ListView list)
        {
            _server = server;
            _tree = tree;
            _list = list;
            _tree.AfterSelect += OnAfterSelect;
        }

        /// <summary>
        /// One root node for the server with the branches below it; the root is selected.
        /// </summary>
        public OPCError[] Show(string url)
        {
            List<OPCError> errors = new List<OPCError>();
            _tree.Nodes.Clear();
            TreeNode root = new TreeNode(url);
            root.Tag = new BrowseElement { Name = url, ItemName = "", ItemPath = "", HasChildren = true };
            AddBranches(root, errors);
            _tree.Nodes.Add(root);
            _tree.SelectedNode = root;
            return errors.ToArray();
        }

        void AddBranches(TreeNode node, List<OPCError> errors)
        {
            BrowseElement[] elements;
            OPCError[] browseErrors;
            _server.Browse(((BrowseElement)node.Tag).ItemName, out elements, out browseErrors);
            errors.AddRange(browseErrors);
            foreach (BrowseElement element in elements)
            {
                if (element.IsItem)
                    continue;
                TreeNode child = new TreeNode(element.Name);
                child.Tag = element;
                node.Nodes.Add(child);
                AddBranches(child, errors);
            }
        }

        void OnAfterSelect(object sender, TreeViewEventArgs e)
        {
            _list.Items.Clear();
            BrowseElement branch = e.Node == null ? null : e.Node.Tag as BrowseElement;
            if (branch == null)
                return;
            BrowseElement[] elements;
            OPCError[] errors;
            _server.Browse(branch.ItemName, out elements, out errors);
            foreach (BrowseElement element in elements)
            {
                if (!element.IsItem)
                    continue;
                ListViewItem item = new ListViewItem(element.Name);
                item.Tag = element;
                _list.Items.Add(item);
            }
        }
    }
}
