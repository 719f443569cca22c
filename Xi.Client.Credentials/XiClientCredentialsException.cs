/*
 * Exception type that XiUserInfo throws when decrypting a stored credential field fails; each
 * constructor only forwards its arguments to the matching Exception base constructor.
 */
using System;
using System.Runtime.Serialization;
using System.Security.Permissions;

namespace Xi.Client.Credentials {
    public class XiClientCredentialsException : Exception {

        // Constructors.
        public XiClientCredentialsException ()
            : base () {
        }

        public XiClientCredentialsException (string message)
            : base (message) {
        }

        /// <summary>
        /// Serialization constructor, used by the runtime to rebuild the exception from serialized
        /// data.
        /// </summary>
        protected XiClientCredentialsException (SerializationInfo info,
            StreamingContext context)
            : base (info, context) {
        }

        public XiClientCredentialsException (string message,
            Exception innerException)
            : base (message, innerException) {
        }
    }
}
