/*
 * Lets the user edit one named connection kept in an XML file of serialized Connection objects.
 * The constructor stores the folder prefix and the name to edit. On Load, the first entry with
 * that name fills the text boxes. On OK, the list is read again, that entry is replaced or a new
 * one is appended, and the whole list is written back. Both paths go through ReadConnections, so a
 * missing file acts as an empty list.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Serialization;

namespace StudioOpcManaged.XmlClient
{
    /// <summary>
    /// Edits one saved connection of pszConfigPath + "OPCXMLCONFIG.xml"; OK writes the list back.
    /// </summary>
    public partial class ConnectionForm : System.Windows.Forms.Form
    {
        /// <summary>
        /// Folder prefix of the XML file. FilePath appends the file name directly, so this must end
        /// with a separator.
        /// </summary>
        private string _configPath;
        /// <summary>
        /// Name of the entry being edited. Load and OK both look entries up by this name, not by
        /// the text in tbConnectionName.
        /// </summary>
        private string _server;

        private Label lblConnectionName;
        private Label lblHostName;
        private Label lblSpectification;
        private Label lblServerName;
        private Label lblUserName;
        private Label lblPassWord;
        private Label lblSubscriptionPingRate;
        private Label lblSubscriptionTimeOut;
        private TextBox tbConnectionName;
        private TextBox tbHostName;
        private TextBox tbSpectification;
        private TextBox tbServerName;
        private TextBox tbUserName;
        private TextBox tbPassWord;
        private TextBox tbSubscriptionPingRate;
        private TextBox tbSubscriptionTimeOut;
        private Button btnOK;
        private Button btncancel;

        public ConnectionForm(string pszConfigPath, string pszServer)
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();
            _configPath = pszConfigPath;
            _server = pszServer;
        }

        private string FilePath
        {
            // Plain concatenation: "C:\cfg\" gives "C:\cfg\OPCXMLCONFIG.xml", while "C:\cfg" would
            // give "C:\cfgOPCXMLCONFIG.xml".
            get { return _configPath + "OPCXMLCONFIG.xml"; }
        }

        private List<Connection> ReadConnections()
        {
            // A missing file yields an empty list, so the first save creates the file; a malformed
            // file throws to the caller.
            if (!File.Exists(FilePath))
            {
                return new List<Connection>();
            }
            XmlSerializer xs = new XmlSerializer(typeof(List<Connection>));
            using (TextReader R = new StreamReader(FilePath))
            {
                return (List<Connection>)xs.Deserialize(R);
            }
        }

        private void ConnectionForm_Load(object sender, EventArgs e)
        {
            try
            {
                // An unknown or empty name opens the dialog with empty fields for a new connection.
                Connection cn = ReadConnections().Where(c => c.ConnectionName == _server).FirstOrDefault();
                if (cn != null)
                {
                    tbConnectionName.Text = cn.ConnectionName;
                    tbHostName.Text = cn.HostName;
                    tbSpectification.Text = cn.Spectification;
                    tbServerName.Text = cn.ServerName;
                    tbUserName.Text = cn.UserName;
                    tbPassWord.Text = cn.PassWord;
                    tbSubscriptionPingRate.Text = cn.SubscriptionPingRate;
                    tbSubscriptionTimeOut.Text = cn.SubscriptionTimeOut;
                }
            }
            catch (Exception ex)
            {
                // Read or parse errors end up here, and the form then opens with empty fields.
                MessageBox.Show(ex.Message, string.Format(Strings.Studioopc));
            }
        }

        /// <summary>
        /// Replaces the entry named pszServer with the edited one, or adds it; an empty connection
        /// name saves nothing and keeps the dialog open, a failure to write closes it with Abort.
        /// </summary>
        private void btnOK_Click(object sender, EventArgs e)
        {
            // A name of only whitespace counts as empty. Only the name is trimmed; the other
            // fields are saved exactly as typed.
            if (tbConnectionName.Text.Trim() == "")
            {
                return;
            }
            try
            {
                // The file is read again rather than reused from Load, so the written list starts
                // from the file's current contents.
                List<Connection> ncon = ReadConnections();
                Connection cn = new Connection();
                cn.ConnectionName = tbConnectionName.Text.Trim();
                cn.HostName = tbHostName.Text;
                cn.Spectification = tbSpectification.Text;
                cn.ServerName = tbServerName.Text;
                cn.UserName = tbUserName.Text;
                cn.PassWord = tbPassWord.Text;
                cn.SubscriptionPingRate = tbSubscriptionPingRate.Text;
                cn.SubscriptionTimeOut = tbSubscriptionTimeOut.Text;
                // Matching on _server means a renamed connection replaces its old entry. An entry
                // that already has the new name stays beside it.
                int index = ncon.FindIndex(c => c.ConnectionName == _server);
                if (index >= 0)
                {
                    ncon[index] = cn;
                }
                else
                {
                    ncon.Add(cn);
                }
                XmlSerializer xs = new XmlSerializer(typeof(List<Connection>));
                // StreamWriter truncates the file, so every entry, changed or not, is rewritten on
                // each save.
                using (TextWriter W = new StreamWriter(FilePath))
                {
                    xs.Serialize(W, ncon);
                }
                this.DialogResult = DialogResult.OK;
            }
            catch (Exception)
            {
                this.DialogResult = DialogResult.Abort;
            }
        }

        private void btncancel_Click(object sender, EventArgs e)
        {
            // The designer also gives btncancel DialogResult.Cancel, so the caller sees Cancel.
            this.Close();
        }
    }
}
