/*
 * Tests how XiClientCredentials gathers and encrypts user credentials with an RSA key, and how
 * XiUserInfo decrypts them. Each test makes a fresh key, scripts the user name and password dialog
 * with Type where needed, then checks the decrypted fields or the filled WCF ClientCredentials.
 * The tests share the "Windows Forms" collection, so xUnit does not run them in parallel with
 * other tests in that collection.
 */
using System.Security.Cryptography;
using System.ServiceModel.Description;
using System.Windows.Forms;
using Xi.Client.Credentials;
using Xunit;

namespace Tests
{
    [Collection("Windows Forms")]
    public class XiCredentialsTests
    {
        /// <summary>
        /// Exports a new RSA key of the given bit size; with withPrivate false only the public half
        /// is returned, which cannot decrypt.
        /// </summary>
        static RSAParameters NewKey(int size = 1024, bool withPrivate = true)
        {
            using (RSACryptoServiceProvider rsa = new RSACryptoServiceProvider(size))
                return rsa.ExportParameters(withPrivate);
        }

        /// <summary>
        /// Arranges for the next UserNamePwdDlg to be filled in and closed by the button named ok.
        /// It is called before the method that opens the dialog. A null domain or user leaves that
        /// box untouched, while the password box is always set.
        /// </summary>
        static void Type(string domain, string user, string password, string ok)
        {
            StudioOpcDialogTests.WhenOpen<UserNamePwdDlg>(f =>
            {
                if (domain != null) StudioOpcDialogTests.Find<TextBox>(f, "tbDomainName").Text = domain;
                if (user != null) StudioOpcDialogTests.Find<TextBox>(f, "tbUserName").Text = user;
                StudioOpcDialogTests.Find<TextBox>(f, "tbUserPassword").Text = password;
                StudioOpcDialogTests.Find<Button>(f, ok).PerformClick();
            });
        }

        [Fact]
        public void GetXiUserInfoEncryptsWhatTheDialogTook()
        {
            RSAParameters key = NewKey();
            Type("PLANT", "operator", "pw1", "btnOK");
            XiUserInfo info = XiClientCredentials.GetXiUserInfo(key);
            Assert.Equal("PLANT", info.DomainName(key));
            Assert.Equal("operator", info.UserName(key));
            Assert.Equal("pw1", info.Password(key));
        }

        [Fact]
        public void GetXiUserInfoSplitsTheGivenDomainAndUserName()
        {
            RSAParameters key = NewKey();
            Type(null, null, "pw2", "btnOK");
            // "PLANT\\operator" is split at the backslash into domain and user name, while "guest"
            // has no backslash and yields a null domain.
            XiUserInfo info = XiClientCredentials.GetXiUserInfo(key, "PLANT\\operator");
            Assert.Equal("PLANT", info.DomainName(key));
            Assert.Equal("operator", info.UserName(key));

            Type(null, null, "pw3", "btnOK");
            info = XiClientCredentials.GetXiUserInfo(key, "guest");
            Assert.Null(info.DomainName(key));
            Assert.Equal("guest", info.UserName(key));
        }

        [Fact]
        public void GetXiUserInfoGivesNullOnCancel()
        {
            // Clicking "btncancel" instead of "btnOK" makes GetXiUserInfo return null.
            Type("PLANT", "operator", "pw1", "btncancel");
            Assert.Null(XiClientCredentials.GetXiUserInfo(NewKey(), "PLANT\\operator"));
        }

        [Fact]
        public void UserInfoDecryptsOnlyWithTheMatchingKey()
        {
            RSAParameters key = NewKey();
            // The three-argument constructor takes no domain, so the domain and certificate name
            // decrypt to null.
            XiUserInfo info = new XiUserInfo(key, "operator", "pw1");
            Assert.Null(info.DomainName(key));
            Assert.Null(info.ClientCertificateName(key));
            // Under Mono a wrong key of the same size can decrypt to garbage without an error, so
            // the keys that don't match are one of another size and the public half of the right one.
            Assert.Throws<XiClientCredentialsException>(() => info.UserName(NewKey(512)));
            Assert.Throws<XiClientCredentialsException>(() => info.Password(NewKey(1024, false)));
        }

        [Fact]
        public void SetClientCredentialsFillsUserNameAndWindowsCredential()
        {
            RSAParameters key = NewKey();
            ClientCredentials credentials = new ClientCredentials();
            // One XiUserInfo fills both the UserName credential and the Windows client credential.
            XiClientCredentials.SetClientCredentials(key, null, credentials, new XiUserInfo(key, "PLANT", "operator", "pw1"));
            Assert.Equal("operator", credentials.UserName.UserName);
            Assert.Equal("pw1", credentials.UserName.Password);
            Assert.Equal("operator", credentials.Windows.ClientCredential.UserName);
            Assert.Equal("PLANT", credentials.Windows.ClientCredential.Domain);
            Assert.Equal("pw1", credentials.Windows.ClientCredential.Password);
        }
    }
}
