/*
 * Drives the client's configuration and browse dialogs through their controls. The dialogs are
 * modal, so a test arms WhenOpen before making the call that shows one. WhenOpen's timer ticks
 * inside the dialog's message loop on the test thread, finds the visible form of the wanted type
 * and acts on it. The call then returns with the dialog's result. Answer does the same for a
 * message box and hands back its caption. Find looks up controls by their designer names, so
 * renaming a control breaks these tests.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using StudioOpcManaged.XmlClient;
using Xunit;

namespace Tests
{
    // Tests that use Windows Forms run one at a time: dialog tests find their forms among all
    // open forms, and Mono's Windows Forms is not to be used from two threads at once.
    [Collection("Windows Forms")]
    public class StudioOpcDialogTests
    {
        // Once a form of type T is open, runs act on it from a timer on the same thread.
        internal static void WhenOpen<T>(Action<T> act) where T : Form
        {
            // This is the Windows Forms timer, which ticks through the thread's message loop, so
            // the action runs only while a modal dialog or some other loop is pumping messages.
            Timer timer = new Timer { Interval = 50 };
            timer.Tick += (s, e) =>
            {
                // Only visible forms count, so a form that is still being set up or is already
                // hidden is skipped until a later tick.
                T form = Application.OpenForms.OfType<T>().FirstOrDefault(f => f.Visible);
                if (form == null)
                    return;
                // The timer is stopped before acting, so the action cannot run a second time if it
                // takes longer than one tick.
                timer.Stop();
                act(form);
            };
            timer.Start();
        }

        // Answers the next message box, whose caption is returned.
        static Func<string> Answer(DialogResult result)
        {
            string caption = null;
            // Any visible form matches here, so Answer must be armed just before the call that
            // shows the message box. Setting DialogResult on a modal form closes it with that
            // result.
            WhenOpen<Form>(f => { caption = f.Text; f.DialogResult = result; });
            return () => caption;
        }

        internal static T Find<T>(Form form, string name) where T : Control
        {
            // Controls[name] searches only the form's direct children and returns null for an
            // unknown name, so each control named here must sit directly on the form.
            return (T)form.Controls[name];
        }

        static void Edit(ConnectionForm form, string name, string server)
        {
            Find<TextBox>(form, "tbConnectionName").Text = name;
            Find<TextBox>(form, "tbHostName").Text = "localhost";
            Find<TextBox>(form, "tbServerName").Text = server;
            Find<TextBox>(form, "tbSubscriptionPingRate").Text = "1000";
        }

        [Fact]
        public void ConfigServerAddsAndEditsSavedConnections()
        {
            OpcHost host = new OpcHost();
            StudioXmlOpcClient client = new StudioXmlOpcClient();
            string folder = OpcHost.ConfigFolder();
            // An empty connection name makes ConfigServer add a new entry, and OK saves it into
            // the empty folder.
            WhenOpen<ConnectionForm>(f => { Edit(f, "First", "http://localhost/first"); Find<Button>(f, "btnOK").PerformClick(); });
            Assert.True(client.ConfigServer(null, folder, ""));
            Assert.Equal("First\t", client.GetServerList(folder));

            string loaded = null;
            // Opening the form with "First" loads that entry's fields. Renaming it and clicking OK
            // replaces the entry rather than adding one, so only "Renamed" is listed afterwards.
            WhenOpen<ConnectionForm>(f =>
            {
                loaded = Find<TextBox>(f, "tbServerName").Text;
                Find<TextBox>(f, "tbConnectionName").Text = "Renamed";
                Find<Button>(f, "btnOK").PerformClick();
            });
            Assert.True(client.ConfigServer(null, folder, "First"));
            Assert.Equal("http://localhost/first", loaded);
            Assert.Equal("Renamed\t", client.GetServerList(folder));
            // SetConfig succeeds, which shows the entry can be loaded under its new name.
            Assert.True(client.SetConfig(folder, "Renamed", host));
        }

        [Fact]
        public void ConfigServerKeepsTheFileOnCancelAndOnAnEmptyName()
        {
            StudioXmlOpcClient client = new StudioXmlOpcClient();
            string folder = OpcHost.ConfigFolder(OpcHost.Local("A", "a"));
            string before = File.ReadAllText(folder + "OPCXMLCONFIG.xml");
            bool stayedOpen = false;
            WhenOpen<ConnectionForm>(f =>
            {
                Find<TextBox>(f, "tbConnectionName").Text = "";
                // With an empty name, OK leaves the form open, which stayedOpen records, so Cancel
                // is needed to close it.
                Find<Button>(f, "btnOK").PerformClick();
                stayedOpen = f.Visible;
                Find<Button>(f, "btncancel").PerformClick();
            });
            // ConfigServer still returns true after the cancel; only the unchanged file shows that
            // nothing was saved.
            Assert.True(client.ConfigServer(null, folder, "A"));
            Assert.True(stayedOpen);
            Assert.Equal(before, File.ReadAllText(folder + "OPCXMLCONFIG.xml"));
        }

        [Fact]
        public void ConfigServerReportsAFailedWriteAsFalse()
        {
            StudioXmlOpcClient client = new StudioXmlOpcClient();
            // The folder "none" sits inside a folder that was never created, so saving fails and
            // ConfigServer returns false.
            string missing = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"), "none") + Path.DirectorySeparatorChar;
            WhenOpen<ConnectionForm>(f => { Edit(f, "X", "http://localhost/x"); Find<Button>(f, "btnOK").PerformClick(); });
            Assert.False(client.ConfigServer(null, missing, ""));
        }

        [Fact]
        public void DeleteServerRemovesTheEntryOnlyWhenConfirmed()
        {
            StudioXmlOpcClient client = new StudioXmlOpcClient();
            string folder = OpcHost.ConfigFolder(OpcHost.Local("A", "a"), OpcHost.Local("B", "b"));
            // DeleteServer asks for confirmation in a message box captioned "StudioOpc". Answering
            // No keeps both entries.
            Func<string> caption = Answer(DialogResult.No);
            Assert.False(client.DeleteServer(folder, "A"));
            Assert.Equal("StudioOpc", caption());
            Assert.Equal("A\tB\t", client.GetServerList(folder));
            Answer(DialogResult.Yes);
            Assert.True(client.DeleteServer(folder, "A"));
            Assert.Equal("B\t", client.GetServerList(folder));
        }

        [Fact]
        public void BrowseForFoldersGivesTheClickedBranch()
        {
            StudioXmlOpcClient client = new StudioXmlOpcClient();
            client.SetConfig(OpcHost.ConfigFolder(OpcHost.Local("A", "folders")), "A", new OpcHost());
            // The click handler is private, so the test calls it through reflection with a left
            // click on the Tank1 node, as a real click would.
            WhenOpen<browseLst>(f =>
            {
                TreeView tree = Find<TreeView>(f, "tvBranches");
                // Tank1 is looked up among the children of the root's first child, and the
                // returned path "Plant/Tank1" shows that child is the Plant branch.
                TreeNode node = tree.Nodes[0].Nodes[0].Nodes.Cast<TreeNode>().Single(n => n.Text == "Tank1");
                typeof(browseLst).GetMethod("tvBranches_NodeMouseClick", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                    .Invoke(f, new object[] { tree, new TreeNodeMouseClickEventArgs(node, MouseButtons.Left, 1, 0, 0) });
                Find<Button>(f, "btnOK").PerformClick();
            });
            string path = "", nodeId = "";
            // When browsing for folders, the path and the node id both come back as the full
            // branch path.
            Assert.True(client.Browse(null, "", ref path, ref nodeId, true));
            Assert.Equal("Plant/Tank1", path);
            Assert.Equal("Plant/Tank1", nodeId);

            WhenOpen<browseLst>(f => Find<Button>(f, "btncancel").PerformClick());
            // Cancelling the dialog makes Browse return false.
            Assert.False(client.Browse(null, "", ref path, ref nodeId, true));
        }

        [Fact]
        public void BrowseForItemsGivesThePathAndArrayIndexReadyForSetItem()
        {
            OpcHost host = new OpcHost();
            StudioXmlOpcClient client = new StudioXmlOpcClient();
            client.SetConfig(OpcHost.ConfigFolder(OpcHost.Local("A", "items")), "A", host);
            WhenOpen<browseItemLst>(f =>
            {
                TreeView tree = Find<TreeView>(f, "tvBranches");
                // Counters is found among the root's children, and Samples with index 2 is picked
                // from the item list.
                tree.SelectedNode = tree.Nodes[0].Nodes.Cast<TreeNode>().Single(n => n.Text == "Counters");
                ListView items = Find<ListView>(f, "lvItems");
                items.Items.Cast<ListViewItem>().Single(i => i.Text == "Samples").Selected = true;
                Find<ComboBox>(f, "cmbIndex").SelectedIndex = 2;
                Find<Button>(f, "btnOK").PerformClick();
            });
            // The group's starting node ends with a separator, so its last segment is empty.
            string path = "", nodeId = "";
            Assert.True(client.Browse(null, "Plant/", ref path, ref nodeId, false));
            Assert.Equal("Counters/Samples", path);
            Assert.Equal("2", nodeId);

            client.AddGroup(0, 1, false, "Plant/");
            // The browse result goes into SetItem unchanged, and the read returns 3, the value of
            // Samples[2].
            client.SetItem(0, 0, path, nodeId, true);
            client.EnableGroup(0, true);
            host.WaitFor("eConnectionStatus 1");
            client.Read(0, 1, 0, false);
            Assert.Equal(3, host.Last(0));
            client.RemoveGroup(0);
        }

        [Fact]
        public void BrowseOnAnUnreachableServerSaysSoAndReturnsFalse()
        {
            OpcHost host = new OpcHost();
            StudioXmlOpcClient client = new StudioXmlOpcClient();
            client.SetConfig(OpcHost.ConfigFolder(new Connection { ConnectionName = "R", HostName = "plc1", ServerName = "Srv" }), "R", host);
            // Browsing needs the server, so with the unreachable plc1 connection the client shows
            // a "StudioOpc" message box, answered OK here, and traces the failure.
            Func<string> caption = Answer(DialogResult.OK);
            string path = "", nodeId = "";
            Assert.False(client.Browse(null, "", ref path, ref nodeId, true));
            Assert.Equal("StudioOpc", caption());
            Assert.Equal(1, host.Count("trace Connection R: browsing failed"));
        }
    }
}
