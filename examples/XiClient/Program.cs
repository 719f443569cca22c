/*
 * Sets the static discovery URL from the first argument, constructs XiClientClass and then reads
 * its static ServerList, printing each server's discovery URL. When a server is listed, it exports
 * a new 1024-bit RSA key pair and gets user info for that key. It then passes the key, an endpoint
 * at the first server's URL and an empty ClientCredentials to SetClientCredentials, and prints the
 * resulting user name and domain. Exit code 1 means no server or no user info; 0 means success.
 */
using System;
using System.Security.Cryptography;
using System.ServiceModel;
using System.ServiceModel.Description;
using Xi.Client.ApiClasses;
using Xi.Client.Base.API;
using Xi.Client.Credentials;

namespace XiClient
{
    // Lists the Xi servers that discovery finds, asks for credentials and fills the WCF client
    // credentials for the first server. Started with the discovery server URL as its argument.
    class Program
    {
        [STAThread]
        static int Main(string[] args)
        {
            if (args.Length > 0)
                XiClientClass.DiscoveryServerUrl = args[0];
            try
            {
                new XiClientClass();
            }
            catch (XiClientBaseException ex)
            {
                // A discovery failure is printed but does not end the program: the server list is
                // still read, and an empty list ends with exit code 1 below.
                Console.WriteLine("discovery: " + ex.Message + (ex.InnerException == null ? "" : " (" + ex.InnerException.Message + ")"));
            }
            foreach (XiServer server in XiClientClass.ServerList)
                Console.WriteLine("server: " + server.ServerEntry.ServerDescription.ServerDiscoveryUrl);
            if (XiClientClass.ServerList.Count == 0)
                return 1;

            RSAParameters key;
            // ExportParameters(true) includes the private part of the key; the provider is
            // disposed right away, so only the exported parameters remain.
            using (RSACryptoServiceProvider rsa = new RSACryptoServiceProvider(1024))
                key = rsa.ExportParameters(true);
            XiUserInfo userInfo = XiClientCredentials.GetXiUserInfo(key);
            if (userInfo == null)
            {
                Console.WriteLine("credentials: cancelled");
                return 1;
            }
            string url = XiClientClass.ServerList[0].ServerEntry.ServerDescription.ServerDiscoveryUrl;
            ServiceEndpoint endpoint = new ServiceEndpoint(new ContractDescription("IServerDiscovery"), new BasicHttpBinding(), new EndpointAddress(url));
            ClientCredentials credentials = new ClientCredentials();
            XiClientCredentials.SetClientCredentials(key, endpoint, credentials, userInfo);
            Console.WriteLine("credentials for {0}: user={1} domain={2}", url, credentials.UserName.UserName, credentials.Windows.ClientCredential.Domain);
            return 0;
        }
    }
}
