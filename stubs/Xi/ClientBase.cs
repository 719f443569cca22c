// Stand-in for the Xi client-base library: its exception and data value types, and plain
// stand-ins for the Xi discovery server and the Xi servers' endpoint queries (servers that
// can't be had here). Only servers on this machine answer; their list is read from
// XiDiscoveryServer.config in the application's folder, one server discovery URL a line.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.ServiceModel;
using Xi.Contracts.Data;

namespace Xi.Client.Base.API
{
    public class XiClientBaseException : Exception
    {
        public XiClientBaseException(string message)
            : base(message)
        {
        }

        public XiClientBaseException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }

    /// <summary>
    /// A value with its status code and timestamp.
    /// </summary>
    public class XiDataValue
    {
        protected uint _statusCode;
        protected DateTime _timeStamp;
        protected object _value;

        public uint StatusCode { get { return _statusCode; } }
        public DateTime TimeStamp { get { return _timeStamp; } }
        public object Value { get { return _value; } }
        public string DataTypeId { get; protected set; }

        public string ValueAsString()
        {
            return _value == null ? "null" : Convert.ToString(_value, CultureInfo.InvariantCulture);
        }

        public string StatusCodeAsString()
        {
            return "0x" + _statusCode.ToString("X8", CultureInfo.InvariantCulture);
        }

        public string TimeStampAsString()
        {
            return _timeStamp.ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture);
        }
    }
}

namespace Xi.Client.Base
{
    public static class XiDiscoveryServer
    {
        /// <summary>
        /// One entry for each server discovery URL that the discovery server at url lists.
        /// </summary>
        public static List<ServerEntry> GetServers(string url)
        {
            XiEndpointDiscovery.Reach(url);
            return Xi.Common.Support.ServerUrlConfigFile.Lines("XiDiscoveryServer.config").Select(XiEndpointDiscovery.Entry).ToList();
        }
    }

    public static class XiEndpointDiscovery
    {
        /// <summary>
        /// The entry of the server at url.
        /// </summary>
        public static ServerEntry GetServerEntry(string url)
        {
            Reach(url);
            return Entry(url);
        }

        internal static ServerEntry Entry(string url)
        {
            return new ServerEntry { ServerDescription = new ServerDescription { ServerDiscoveryUrl = url } };
        }

        // Only hosts on this machine answer; any other fails as an unreachable server does.
        internal static void Reach(string url)
        {
            Uri uri = new Uri(url);
            if (!(uri.IsLoopback || string.Equals(uri.Host, Dns.GetHostName(), StringComparison.OrdinalIgnoreCase)))
                throw new EndpointNotFoundException("Could not connect to " + url + ".",
                    new WebException("Unable to connect to the remote server", WebExceptionStatus.ConnectFailure));
        }
    }
}
