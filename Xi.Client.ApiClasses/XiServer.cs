using System;
using System.Linq;

using Xi.Contracts.Data;

namespace Xi.Client.ApiClasses
{
    /// <summary>
    /// An Xi Server of the Xi System. A server made from a discovered ServerEntry joins
    /// XiClientClass.ServerList; one made from a URL joins no list.
    /// </summary>
    public class XiServer : IDisposable
    {
        private ServerEntry _serverEntry;
        private bool _discovered;

        public XiServer(ServerEntry serverEntry)
        {
            _serverEntry = serverEntry;
            _discovered = true;
            XiClientClass.ServerList.Add(this);
        }

        public XiServer(String serverUrl)
        {
            _serverEntry = new ServerEntry();
            _serverEntry.ServerDescription = new ServerDescription();
            _serverEntry.ServerDescription.ServerDiscoveryUrl = serverUrl;
        }

        public ServerEntry ServerEntry
        {
            get { return _serverEntry; }
        }

        /// <summary>
        /// Set by a refresh when the server's entry was obtained.
        /// </summary>
        public bool ServerEntryObtainable { get; set; }

        /// <summary>
        /// True when the server was found by discovery.
        /// </summary>
        public bool Discovered
        {
            get { return _discovered; }
        }

        /// <summary>
        /// The subscriptions made on this server end with it.
        /// </summary>
        public void Dispose()
        {
            foreach (XiSubscription subscription in XiClientClass.Subscriptions.Where(s => s.Server == this).ToList())
            {
                subscription.Dispose();
            }
        }
    }
}
