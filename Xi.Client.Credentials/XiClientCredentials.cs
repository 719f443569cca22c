using System.Security.Cryptography;
using System.ServiceModel;
using System.ServiceModel.Description;
using System.Net;

namespace Xi.Client.Credentials {
    /// <summary>
    /// Exposes methods that allow the caller to send user credential
    /// information to Derivative XI services.
    /// </summary>
    public sealed class XiClientCredentials {
        /// <summary>
        /// Sends user credential informaiton to Derivative XI services.
        /// </summary>
        /// <param name="decode">
        /// An object that contains the knowledge needed to decode
        /// encrypted data
        /// </param>
        /// <param name="sep">
        /// The service endpoint where the user credential informaiton is to
        /// be sent
        /// </param>
        /// <param name="credentials">
        /// An object that is used to send user credential informaiton
        /// </param>
        /// <param name="xiUserInfo">
        /// An object that contains user credential informaiton
        /// </param>
        public static void SetClientCredentials (RSAParameters decode,
            ServiceEndpoint sep, ClientCredentials credentials,
            XiUserInfo xiUserInfo) {
            // The same decrypted values fill both the user-name token and the Windows credential,
            // so whichever the endpoint's binding uses is populated.
            credentials.UserName.UserName = xiUserInfo.UserName (decode);
            credentials.UserName.Password = xiUserInfo.Password (decode);
            // A field that was never set decrypts to null, so NetworkCredential may receive null
            // user name, password or domain.
            credentials.Windows.ClientCredential = new NetworkCredential (
                xiUserInfo.UserName (decode),
                xiUserInfo.Password (decode),
                xiUserInfo.DomainName (decode)
                );
        }

        /// <summary>
        /// Prompts the user for credential information.
        /// </summary>
        /// <param name="encode">
        /// An object that contains the knowledge needed to encode
        /// plain text data
        /// </param>
        public static XiUserInfo GetXiUserInfo (RSAParameters encode) {
            // ShowDialog blocks until the user closes the dialog, so this must run on a thread
            // that can show Windows Forms UI.
            using (UserNamePwdDlg dlg = new UserNamePwdDlg ()) {
                dlg.ShowDialog ();
                // Returning null on cancel means callers must check for null before passing the
                // result to SetClientCredentials.
                if (!dlg.Cancel) {
                    return new XiUserInfo (
                        encode, dlg.DomainName, dlg.UserName, dlg.UserPassword
                        );
                } else {
                    return null;
                }
            }
        }

        /// <summary>
        /// Prompts the user for credential information.
        /// </summary>
        /// <param name="encode">
        /// An object that contains the knowledge needed to encode
        /// plain text data
        /// </param>
        public static XiUserInfo GetXiUserInfo (RSAParameters encode,
            string domainBackslashUserName) {
            using (UserNamePwdDlg dlg = new UserNamePwdDlg (domainBackslashUserName)) {
                dlg.ShowDialog ();
                if (!dlg.Cancel) {
                    return new XiUserInfo (
                        encode, dlg.DomainName, dlg.UserName, dlg.UserPassword
                        );
                } else {
                    return null;
                }
            }
        }
    }
}
