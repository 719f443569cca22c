using System;

namespace Xi.Client.ApiClasses
{
    /// <summary>
    /// The entry point of the Xi client API: it holds the one list of Xi Servers and the one
    /// list of subscriptions. Creating an instance refreshes the server list.
    /// </summary>
    public class XiClientClass
    {
        private static readonly XiServerList _serverList = new XiServerList();
        private static readonly XiSubscriptionList _subscriptions = new XiSubscriptionList();

        /// <summary>
        /// The URL of the Xi Discovery Server; when none is set, the mesh is searched.
        /// </summary>
        public static String DiscoveryServerUrl { get; set; }

        public static XiServerList ServerList
        {
            get { return _serverList; }
        }

        public static XiSubscriptionList Subscriptions
        {
            get { return _subscriptions; }
        }

        public XiClientClass()
        {
            RefreshServerList();
        }

        /// <summary>
        /// Refreshes the server list; see XiServerList.Refresh.
        /// </summary>
        public static void RefreshServerList()
        {
            _serverList.Refresh();
        }
    }
}
