using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Text;

using Xi.Client.Base;
using Xi.Contracts.Data;

namespace Xi.Client.ApiClasses
{
    /// <summary>
    /// The list of Xi Servers in your Xi System.
    /// 
    /// This list is automatically refreshed when you create a new XiClientClass instance
    /// and when you call XiClientClass.RefreshServerList.
    /// 
    /// Notification of when the list changes is provided.
    /// </summary>
    public class XiServerList : System.Collections.Generic.IEnumerable<XiServer>, INotifyCollectionChanged, INotifyPropertyChanged
    {
        #region Private Instance Fields
        private List<XiServer> _serverList = new List<XiServer>();
        #endregion

        #region Internal Constructors
        internal XiServerList() { }
        #endregion

        #region Public Interface
        /// <summary>
        /// The number of servers in the list.
        /// </summary>
        public int Count
        {
            get
            {
                return (_serverList == null) ? 0 : _serverList.Count;
            }
        }

        /// <summary>
        /// Notifies anyone listening for property change events that the indicated property has
        /// changed.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="propertyName"></param>
        internal void OnNotifyPropertyChanged(object sender, string propertyName)
        {
            PropertyChangedEventHandler tmp = this.PropertyChanged;
            if (null != tmp)
            {
                tmp(sender, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Refreshes the list of servers in the list. This is normally performed automatically
        /// when the XiServerList instance is initially contructed and when RefreshServerList is
        /// called.
        /// 
        /// Refresh uses the list of servrers obtained by querying the XiDiscoveryServer as well
        /// as the list of server URLs provided in the application's XiServerURL.config file.
        /// 
        /// XiServers whose Endpoints must be resolved by querying the XiDiscoveryServer are only
        /// added to the list if the Endpoint Query succeeds. Servers in the list that were obtained
        /// from the XiDiscoveryServer and are no longer available are removed from the list.
        /// 
        /// There are no guarantees that the XiServers in the list are actually running, have valid
        /// login credentials for this user.
        /// </summary>
        public void Refresh()
        {
            Exception refreshException = null;

            // The lock is held for the whole refresh, network calls included. Add, Remove and Find
            // take the same lock, so they wait until the refresh ends. Remove can still be called
            // inside because Monitor locks are re-entrant.
            lock (_serverList)
            {
                // Every entry starts as unobtainable. Each later step sets the flag back to true
                // for servers it finds, so anything still false at the end is stale.
                foreach (XiServer svr in _serverList)
                {
                    svr.ServerEntryObtainable = false;
                }

                ////////////////////////////////////////////////////////////////////////////////////
                // If no Discovery Server URL has been set, attempt to discovery the
                // UniqueXiDiscoveryServer in our domain (if connected) in the mesh
                // if there is one. Otherwise, attempt to discover any XiDiscovery server
                // in our doiman in the mesh. Use the first one found.
                if (String.IsNullOrEmpty(XiClientClass.DiscoveryServerUrl))
                {
                    try
                    {
                        // Peer name resolution errors are swallowed, so a machine with no mesh
                        // simply gets no discovered servers.
                        List<String> urlList = Xi.Common.Support.PNRPHelper.ResolveServices("XiDiscoveryServerMesh");
                        if ((urlList != null) && (urlList.Count > 0))
                        {
                            // A discovery server that fails is skipped, and its error reaches the
                            // caller as with a set Discovery Server URL.
                            foreach (String url in urlList)
                            {
                                try
                                {
                                    UpdateServerList(url);
                                }
                                catch (Exception e)
                                {
                                    refreshException = e;
                                }
                            }
                        }
                    }
                    catch { }
                }
                else
                {
                    try
                    {
                        // A failure here is kept rather than thrown at once, so the config file
                        // servers are still processed and stale entries removed before the error
                        // reaches the caller.
                        UpdateServerList(XiClientClass.DiscoveryServerUrl);
                    }
                    catch (Exception e)
                    {
                        refreshException = e;
                    }
                }

                ////////////////////////////////////////////////////////////////////////////////////
                // Now, look for any servers listed in the XiServerUrl.config file. This is
                // performed unconditionally.
                IEnumerable<String> serverUrls = Xi.Common.Support.ServerUrlConfigFile.GetServerUrls();

                foreach (String url in serverUrls)
                {
                    XiServer foundServer = FindServer(url);

                    if (null != foundServer)
                    {
                        foundServer.ServerEntryObtainable = true;
                        continue;
                    }

                    try
                    {
                        ServerEntry entry = XiEndpointDiscovery.GetServerEntry(url);

                        if (null != entry)
                        {
                            foundServer = new XiServer(entry);
                            foundServer.ServerEntryObtainable = true;
                        }
                    }
                    catch { }
                }

                ////////////////////////////////////////////////////////////////////////////////////
                // Now we need to rebuild the connection list.
                List<XiServer> discardList = new List<XiServer>();

                // Stale servers are collected first and removed afterwards, because removing from
                // _serverList while enumerating it would throw InvalidOperationException.
                foreach (XiServer svr in _serverList)
                {
                    // Only servers that came from discovery are dropped; an unobtainable server
                    // with Discovered false stays in the list.
                    if ((!svr.ServerEntryObtainable) && (svr.Discovered))
                        discardList.Add(svr);
                }

                foreach (XiServer svr in discardList)
                {
                    Remove(svr);
                    // Remove runs before Dispose, so CollectionChanged handlers still get a live
                    // server.
                    svr.Dispose();
                }
            }

            // Rethrown only after the lock is released and the list has been rebuilt.
            if (refreshException != null)
                throw refreshException;
        }

        /// <summary>
        /// Find the XiServer, if any, in the list whose discovery URL matches the
        /// specified url.
        /// </summary>
        /// <param name="serverUrl">The URL of the server we are attempting to find in the list.</param>
        /// <returns>The XiServer instance, or null if the server's URL does not appear in this list.</returns>
        public XiServer FindServer(String serverUrl)
        {
            XiServer foundServer = null;

            // A null or empty URL always yields null.
            if (!String.IsNullOrEmpty(serverUrl))
            {
                /////////////////////////////////////////////////////////////////////
                // First, see if the URL matches as-is.
                UriBuilder ub = new UriBuilder(serverUrl);
                String url = null;

                // A localhost URL is tried three ways: as given, with the machine name, then with
                // each IPv4 address of the machine. All comparisons ignore case and use the URL
                // rebuilt by UriBuilder, not the raw string.
                if (0 == String.Compare(ub.Host, "localhost"))
                {
                    //////////////////////////////////////////////////////////
                    // See if matches the machine name
                    foundServer = _serverList.Find(svr => (0 == String.Compare(svr.ServerEntry.ServerDescription.ServerDiscoveryUrl, ub.ToString(), true)));

                    if (null == foundServer)
                    {
                        ub.Host = System.Net.Dns.GetHostName();
                        url = ub.ToString();
                        foundServer = _serverList.Find(svr => (0 == String.Compare(svr.ServerEntry.ServerDescription.ServerDiscoveryUrl, url, true)));

                        if (null == foundServer)
                        {
                            String addrUrl = null;
                            // DNS failures are not caught here and propagate to the caller.
                            System.Net.IPHostEntry hostEntry = System.Net.Dns.GetHostEntry(ub.Host);

                            foreach (System.Net.IPAddress addr in hostEntry.AddressList)
                            {
                                if (addr.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork)
                                {
                                    ub.Host = addr.ToString();
                                    addrUrl = ub.ToString();
                                    foundServer = _serverList.Find(svr => (0 == String.Compare(svr.ServerEntry.ServerDescription.ServerDiscoveryUrl, addrUrl, true)));

                                    if (null != foundServer) break;
                                }
                            }
                        }
                    }
                }
                else
                {
                    url = ub.ToString();
                    foundServer = _serverList.Find(svr => (0 == String.Compare(svr.ServerEntry.ServerDescription.ServerDiscoveryUrl, url, true)));
                }
            }

            return foundServer;
        }

        /// <summary>
        /// When no match exists, a new XiServer is built from the URL; this method does not call
        /// Add.
        /// </summary>
        public XiServer AddOrFindServer(String serverUrl)
        {
            XiServer svr = FindServer(serverUrl);

            if (null == svr)
            {
                svr = new XiServer(serverUrl);
            }

            return svr;
        }

        internal void Add(XiServer server)
        {
            lock (_serverList)
            {
                // The Contains check keeps the list free of duplicates, and a duplicate raises no
                // event.
                if (!_serverList.Contains(server))
                {
                    _serverList.Add(server);
                    // The index is looked up after appending, so the Add notification carries the
                    // position the server actually landed at.
                    int idx = _serverList.FindIndex(svr => Object.ReferenceEquals(svr, server));
                    OnNotifyCollectionChanged(NotifyCollectionChangedAction.Add, server, idx);
                }
            }
        }

        internal void Remove(XiServer server)
        {
            lock (_serverList)
            {
                if (_serverList.Contains(server))
                {
                    // idx is taken before the removal, so it is the position the server had.
                    // Handlers run under the lock and no longer see the server in the list.
                    int idx = _serverList.FindIndex(srv => Object.ReferenceEquals(srv, server));
                    _serverList.Remove(server);
                    OnNotifyCollectionChanged(NotifyCollectionChangedAction.Remove, server, idx);
                }
            }
        }

        public XiServer Find(Predicate<XiServer> match)
        {
            lock (_serverList)
            {
                return _serverList.Find(match);
            }
        }
        #endregion

        #region Internal Methods
        private void UpdateServerList(String discoveryServerUrl)
        {
            // A null or empty discovery URL makes this a no-op.
            if (!String.IsNullOrEmpty(discoveryServerUrl))
            {
                List<ServerEntry> entries;

                /////////////////////////////////////////////////////////////////////
                // Get a list of servers from the XiDiscoveryServer.
                // If the entry list is null or has no entries, puke. THis shouldn't happen
                // because the XiDiscoveryServer should throw an exception of this happens,
                // but just in case, we test again here.
                try
                {
                    entries = XiDiscoveryServer.GetServers(discoveryServerUrl);

                    // An empty answer is turned into an exception. The catch below wraps it, so it
                    // reaches the caller as the inner exception of "Failed to connect".
                    if ((null == entries) || (0 == entries.Count))
                    {
                        StringBuilder sb = new StringBuilder("The Xi Discovery server at ");

                        sb.Append(discoveryServerUrl);
                        sb.Append(" did not provide any Xi Servers.");
                        throw new Xi.Client.Base.API.XiClientBaseException(sb.ToString());
                    }
                }
                catch (Exception e)
                {
                    throw new Xi.Client.Base.API.XiClientBaseException("Failed to connect to the Xi Discovery Server at " + discoveryServerUrl, e);
                }

                /////////////////////////////////////////////////////////////////////
                // For each entry, see if we already have a Xi Server for it, and if not,
                // create one.
                foreach (ServerEntry entry in entries)
                {
                    XiServer svr = FindServer(entry.ServerDescription.ServerDiscoveryUrl);

                    try
                    {
                        // The endpoint query runs even for servers already in the list. If it
                        // throws, the server stays unobtainable and, if discovered, is removed by
                        // Refresh.
                        ServerEntry entryWithEndpoint = XiEndpointDiscovery.GetServerEntry(entry.ServerDescription.ServerDiscoveryUrl);

                        if (null != svr)
                        {
                            svr.ServerEntryObtainable = true;
                        }
                        else
                        {
                            XiServer newServer = new XiServer(entryWithEndpoint);

                            newServer.ServerEntryObtainable = true;
                        }
                    }
                    catch { }
                }
            }
        }

        private void OnNotifyCollectionChanged(NotifyCollectionChangedAction action, XiServer server, int idx)
        {
            // The handler is copied to a local first, so an unsubscribe between the null check and
            // the call cannot cause a NullReferenceException.
            NotifyCollectionChangedEventHandler tmp = this.CollectionChanged;
            if (null != tmp)
            {
                tmp(this, new NotifyCollectionChangedEventArgs(action, server, idx));
            }
        }
        #endregion

        #region IEnumerable Interface
        IEnumerator IEnumerable.GetEnumerator()
        {
            // Returns the live list enumerator without the lock; a concurrent Add or Remove makes
            // the enumeration throw InvalidOperationException.
            return _serverList.GetEnumerator();
        }

        IEnumerator<XiServer> IEnumerable<XiServer>.GetEnumerator()
        {
            return _serverList.GetEnumerator();
        }

        public XiServer this[int idx]
        {
            get
            {
                // An index outside 0 to Count-1 throws ArgumentOutOfRangeException.
                return (_serverList == null) ? null : _serverList[idx];
            }
        }
        #endregion

        #region INotifyCollectionChanged Members
        public event NotifyCollectionChangedEventHandler CollectionChanged;
        #endregion

        #region INotifyPropertyChanged Members
        public event PropertyChangedEventHandler PropertyChanged;
        #endregion
    }
}
