using System;
using System.Windows.Forms;

namespace Xi.Client.Credentials {
    /// <summary>
    /// Asks for the domain, user name and password. Cancel is true unless OK closed the dialog.
    /// </summary>
    public partial class UserNamePwdDlg : System.Windows.Forms.Form {
        private bool _cancel = true;

        private Label lblDomainName;
        private Label lblUserName;
        private Label lblUserPassword;
        private TextBox tbDomainName;
        private TextBox tbUserName;
        private TextBox tbUserPassword;
        private Button btnOK;
        private Button btncancel;

        public UserNamePwdDlg () {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent ();
        }

        /// <summary>
        /// "DOMAIN\user" fills both fields; a name without a backslash fills the user name alone.
        /// </summary>
        public UserNamePwdDlg (string domainBackslashUserName)
            : this () {
            if (domainBackslashUserName == null) {
                return;
            }
            int slash = domainBackslashUserName.IndexOf ('\\');
            if (slash >= 0) {
                tbDomainName.Text = domainBackslashUserName.Substring (0, slash);
                tbUserName.Text = domainBackslashUserName.Substring (slash + 1);
            } else {
                tbUserName.Text = domainBackslashUserName;
            }
        }

        public string DomainName {
            get { return tbDomainName.Text; }
        }

        public string UserName {
            get { return tbUserName.Text; }
        }

        public string UserPassword {
            get { return tbUserPassword.Text; }
        }

        public bool Cancel {
            get { return _cancel; }
        }

        private void btnOK_Click (object sender, EventArgs e) {
            _cancel = false;
            this.Close ();
        }

        private void btncancel_Click (object sender, EventArgs e) {
            this.Close ();
        }
    }
}
