using System;
using System.Security.Cryptography;
using System.Text;

namespace Xi.Client.Credentials {
    /// <summary>
    /// Maintains credential information that is used in the communication
    /// with Derivative XI services.
    /// </summary>
    public sealed class XiUserInfo {

        #region Private Fields
        /// <summary>
        /// Each field holds RSA ciphertext of the UTF-16 bytes of its plain text, or stays null
        /// when the input was null or empty.
        /// </summary>
        private readonly byte[] _domainName;
        private readonly byte[] _userName;
        private readonly byte[] _password;
        private readonly byte[] _clientCertificateName;
        private readonly byte[] _serverCertificateName;
        private Guid _id;
        private string _PasswordExMsg = null;
        /// <summary>
        /// These two are static, so the last failure message is shared by every instance rather
        /// than kept per object.
        /// </summary>
        private static string _DomainNameExMsg = null;
        private static string _UserNameExMsg = null;
        private string _ClientCertificateNameExMsg = null;
        private string _ServerCertificateNameExMsg = null;
        /// <summary>
        /// A false flag means the value was never supplied; the matching accessor then returns null
        /// instead of decrypting.
        /// </summary>
        private readonly bool _domainNameValid = false;
        private readonly bool _userNameValid = false;
        private readonly bool _passwordValid = false;
        private readonly bool _clientCertificateNameValid = false;
        private readonly bool _serverCertificateNameValid = false;
        #endregion Private Fields

        #region Constructors
        /// <summary>
        /// </summary>
        /// <param name="encode">
        /// An object that contains the knowledge needed to encode
        /// plain text data
        /// </param>
        /// <param name="userName">
        /// The name of a user
        /// </param>
        /// <param name="password">
        /// The user's password
        /// </param>
        public XiUserInfo (RSAParameters encode, string userName,
            string password) {
            // Convert plain text to have a form that is
            // accepted by the encrypt method.
            UnicodeEncoding ByteConverter = new UnicodeEncoding ();
            //the "using" construct calls the Dispose method on
            //the RSACryptoServiceProvider - making sure the underlying
            //cryto objects are properly disposed.
            using (RSACryptoServiceProvider RSA = new RSACryptoServiceProvider ()) {
                // The key must carry at least the public modulus and exponent to encrypt;
                // decrypting later needs the private parameters of the same key pair.
                RSA.ImportParameters (encode);
                if (!string.IsNullOrEmpty (userName)) {
                    _userNameValid = true;
                    byte[] inUser = ByteConverter.GetBytes (userName);
                    // PKCS#1 v1.5 padding (false) limits plain text to the modulus size minus 11
                    // bytes; with a 1024-bit key that is 117 bytes, about 58 UTF-16 characters,
                    // and longer input throws CryptographicException here.
                    _userName = RSA.Encrypt (inUser, false);
                }
                if (!string.IsNullOrEmpty (password)) {
                    _passwordValid = true;
                    byte[] inPwd = ByteConverter.GetBytes (password);
                    _password = RSA.Encrypt (inPwd, false);
                }
            }//end using
        }//end of constructor:

        /// <summary>
        /// </summary>
        /// <param name="encode">
        /// An object that contains the knowledge needed to encode
        /// plain text data
        /// </param>
        /// <param name="domainName">
        /// The name of the domain in which the user is defined
        /// </param>
        /// <param name="userName">
        /// The name of a user
        /// </param>
        /// <param name="password">
        /// The user's password
        /// </param>
        public XiUserInfo (RSAParameters encode, string domainName,
            string userName, string password)
            : this (encode, userName, password) {
            // Convert plain text to have a form that is
            // accepted by the encrypt method.
            UnicodeEncoding ByteConverter = new UnicodeEncoding ();
            //the "using" construct calls the Dispose method on
            //the RSACryptoServiceProvider - making sure the underlying
            //cryto objects are properly disposed.
            using (RSACryptoServiceProvider RSA = new RSACryptoServiceProvider ()) {
                RSA.ImportParameters (encode);
                if (!string.IsNullOrEmpty (domainName)) {
                    _domainNameValid = true;
                    byte[] inDomain = ByteConverter.GetBytes (domainName);
                    _domainName = RSA.Encrypt (inDomain, false);
                }//end of if
                // Writes to the console on every construction with a domain name.
                Console.WriteLine("Update Copy");
            }//end of using
        }//end of constructor:

        /// <summary>
        /// </summary>
        /// <param name="encode">
        /// An object that contains the knowledge needed to encode
        /// plain text data
        /// </param>
        /// <param name="domainName">
        /// The name of the domain in which the user is defined
        /// </param>
        /// <param name="userName">
        /// The name of a user
        /// </param>
        /// <param name="password">
        /// The user's password
        /// </param>
        /// <param name="clientCertificateName">
        /// The name of the certificate that is used for authentication when
        /// connecting as a client to the service
        /// </param>
        /// <param name="serverCertificateName">
        /// The name of the certificate that is used for authentication when
        /// acting as a host for the service
        /// </param>
        public XiUserInfo (RSAParameters encode, string domainName,
            string userName, string password, string clientCertificateName,
            string serverCertificateName)
            : this (encode, domainName, userName, password) {
            // Convert plain text to have a form that is
            // accepted by the encrypt method.
            UnicodeEncoding ByteConverter = new UnicodeEncoding ();
            //the "using" construct calls the Dispose method on
            //the RSACryptoServiceProvider - making sure the underlying
            //cryto objects are properly disposed.
            using (RSACryptoServiceProvider RSA = new RSACryptoServiceProvider ()) {
                RSA.ImportParameters (encode);
                // Certificate names are subject to the same length limit as the other fields
                // because the same padding mode is used.
                if (!string.IsNullOrEmpty (clientCertificateName)) {
                    _clientCertificateNameValid = true;
                    byte[] inName
                        = ByteConverter.GetBytes (clientCertificateName);
                    _clientCertificateName = RSA.Encrypt (inName, false);
                }//end of if
                if (!string.IsNullOrEmpty (serverCertificateName)) {
                    _serverCertificateNameValid = true;
                    byte[] inName
                        = ByteConverter.GetBytes (serverCertificateName);
                    _serverCertificateName = RSA.Encrypt (inName, false);
                }//end of if
            }//end of using
        }//end of constructor:
        #endregion Constructors

        #region Public Methods
        /// <summary>
        /// Fails with XiClientCredentialsException when the key does not match the one used to
        /// encrypt or lacks private parameters; the cause is kept only in a private field.
        /// </summary>
        public string DomainName (RSAParameters decode) {
            if (_domainNameValid) {
                try {
                    byte[] plainBytes;

                    using (RSACryptoServiceProvider RSA = new RSACryptoServiceProvider ()) {
                        RSA.ImportParameters (decode);
                        plainBytes = RSA.Decrypt (_domainName, false);
                    }//end of using

                    UnicodeEncoding ByteConverter = new UnicodeEncoding ();
                    // UnicodeEncoding must match the encoding used in the constructors, otherwise
                    // the text would decode incorrectly.
                    return ByteConverter.GetString (plainBytes);
                } catch (Exception ex) {
                    _DomainNameExMsg = ex.Message;
                    throw new XiClientCredentialsException (
                        "The user info object has been corrupted.");
                }
            }
            // Null here means no domain was supplied, not a decryption failure.
            return null;
        }//end of public property:

        /// <summary>
        /// Each call creates a new provider and decrypts again; SetClientCredentials calls this
        /// twice per connection.
        /// </summary>
        public string UserName (RSAParameters decode) {
            if (_userNameValid) {
                try {
                    byte[] plainBytes;

                    using (RSACryptoServiceProvider RSA = new RSACryptoServiceProvider ()) {
                        RSA.ImportParameters (decode);
                        plainBytes = RSA.Decrypt (_userName, false);
                    }//end of using

                    UnicodeEncoding ByteConverter = new UnicodeEncoding ();
                    return ByteConverter.GetString (plainBytes);
                } catch (Exception ex) {
                    _UserNameExMsg = ex.Message;
                    throw new XiClientCredentialsException (
                        "The user info object has been corrupted.");
                }
            }
            return null;
        }//end of public property:

        /// <summary>
        /// The password is returned as an ordinary string and stays in managed memory until
        /// collected.
        /// </summary>
        public string Password (RSAParameters decode) {
            if (_passwordValid) {
                try {
                    byte[] plainBytes;

                    using (RSACryptoServiceProvider RSA = new RSACryptoServiceProvider ()) {
                        RSA.ImportParameters (decode);
                        plainBytes = RSA.Decrypt (_password, false);
                    }//end of using

                    UnicodeEncoding ByteConverter = new UnicodeEncoding ();
                    return ByteConverter.GetString (plainBytes);
                } catch (Exception ex) {
                    _PasswordExMsg = ex.Message;
                    throw new XiClientCredentialsException (
                        "The user info object has been corrupted.");
                }
            }
            return null;
        }//end of public property:

        /// <summary>
        /// Non-null only when the six-argument constructor received a non-empty client certificate
        /// name.
        /// </summary>
        public string ClientCertificateName (RSAParameters decode) {
            if (_clientCertificateNameValid) {
                try {
                    byte[] plainBytes;

                    using (RSACryptoServiceProvider RSA = new RSACryptoServiceProvider ()) {
                        RSA.ImportParameters (decode);
                        plainBytes = RSA.Decrypt (_clientCertificateName, false);
                    }//end of using

                    UnicodeEncoding ByteConverter = new UnicodeEncoding ();
                    return ByteConverter.GetString (plainBytes);
                } catch (Exception ex) {
                    _ClientCertificateNameExMsg = ex.Message;
                    throw new XiClientCredentialsException (
                        "The user info object has been corrupted.");
                }
            }
            return null;
        }//end of public property:

        /// <summary>
        /// Non-null only when the six-argument constructor received a non-empty server certificate
        /// name.
        /// </summary>
        public string ServerCertificateName (RSAParameters decode) {
            if (_serverCertificateNameValid) {
                try {
                    byte[] plainBytes;

                    using (RSACryptoServiceProvider RSA = new RSACryptoServiceProvider ()) {
                        RSA.ImportParameters (decode);
                        plainBytes = RSA.Decrypt (_serverCertificateName, false);
                    }//end of using

                    UnicodeEncoding ByteConverter = new UnicodeEncoding ();
                    return ByteConverter.GetString (plainBytes);
                } catch (Exception ex) {
                    _ServerCertificateNameExMsg = ex.Message;
                    throw new XiClientCredentialsException (
                        "The user info object has been corrupted.");
                }
            }
            return null;
        }//end of public property:

        #endregion Public Methods

        #region Public Properties
        /// <summary>
        /// Not set by any constructor, so it stays Guid.Empty until a caller assigns it.
        /// </summary>
        public Guid Id {
            get { return _id; }
            set { _id = value; }
        }//end of public property:
        #endregion Public Properties

    }//end of class:
}//end of namespace:
