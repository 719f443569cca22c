using System;

namespace Xi.Client.ApiClasses
{
    /// <summary>
    /// A subscription on an Xi Server. It is listed in XiClientClass.Subscriptions from the time
    /// it is made until it is disposed.
    /// </summary>
    public class XiSubscription : IDisposable
    {
        private XiServer _server;

        public XiSubscription(XiServer server)
        {
            _server = server;
            XiClientClass.Subscriptions.Add(this);
        }

        public XiServer Server
        {
            get { return _server; }
        }

        public void Dispose()
        {
            XiClientClass.Subscriptions.Remove(this);
        }
    }
}
