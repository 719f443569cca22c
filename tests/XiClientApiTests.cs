/*
 * Tests the Xi client's static server and subscription lists. The constructor writes two config
 * files next to the test assembly: one listing A and B for discovery and one listing C as a
 * directly configured server. It also points the client at a discovery server on the local host. A
 * refresh merges these sources into ServerList and raises collection change events. Dispose
 * empties the server file, clears the discovery URL and refreshes, so the next test starts from an
 * empty list.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using Xi.Client.ApiClasses;
using Xi.Client.Base.API;
using Xunit;

namespace Tests
{
    // The server and subscription lists are the process's own, so these tests run one by one.
    public class XiClientApiTests : IDisposable
    {
        /// <summary>
        /// A and B use the machine's name while C uses localhost, a difference the FindServer test
        /// relies on.
        /// </summary>
        static readonly string Host = Dns.GetHostName();
        static readonly string A = "http://" + Host + ":58080/Xi/ServerDiscovery";
        static readonly string B = "http://" + Host + ":58081/Xi/ServerDiscovery";
        static readonly string C = "http://localhost:58090/Xi/ServerDiscovery";

        static void Config(string file, params string[] urls)
        {
            File.WriteAllLines(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, file), urls);
        }

        static string[] Listed()
        {
            return XiClientClass.ServerList.Select(s => s.ServerEntry.ServerDescription.ServerDiscoveryUrl).ToArray();
        }

        public XiClientApiTests()
        {
            Config("XiDiscoveryServer.config", A, B);
            Config("XiServerUrl.config", C);
            XiClientClass.DiscoveryServerUrl = "http://localhost:58000/XiDiscovery";
        }

        public void Dispose()
        {
            // Empties the list: the mesh finds nothing and no file lists a server.
            Config("XiServerUrl.config");
            XiClientClass.DiscoveryServerUrl = null;
            XiClientClass.RefreshServerList();
        }

        [Fact]
        public void RefreshListsDiscoveredAndConfiguredServers()
        {
            // The server added is the changed item, at its index in the list.
            List<string> changes = new List<string>();
            NotifyCollectionChangedEventHandler handler = (s, e) =>
                changes.Add(e.Action + " " + ((XiServer)e.NewItems[0]).ServerEntry.ServerDescription.ServerDiscoveryUrl + " " + e.NewStartingIndex);
            XiClientClass.ServerList.CollectionChanged += handler;
            // Constructing XiClientClass refreshes the list, raising one Add for each of A, B and
            // C, in that order, at indices 0 to 2.
            new XiClientClass();
            XiClientClass.ServerList.CollectionChanged -= handler;
            Assert.Equal(new[] { A, B, C }, Listed());
            Assert.Equal(new[] { "Add " + A + " 0", "Add " + B + " 1", "Add " + C + " 2" }, changes);
            // A second refresh finds the same three servers and adds nothing.
            XiClientClass.RefreshServerList();
            Assert.Equal(3, XiClientClass.ServerList.Count);
        }

        [Fact]
        public void RefreshRemovesAndDisposesAServerThatIsNoLongerListed()
        {
            XiClientClass.RefreshServerList();
            XiServer stale = XiClientClass.ServerList[0];
            // Each new XiSubscription joins the static Subscriptions list.
            XiSubscription subscription = new XiSubscription(stale);
            XiSubscription other = new XiSubscription(XiClientClass.ServerList[1]);
            Assert.Equal(2, XiClientClass.Subscriptions.Count);
            List<string> changes = new List<string>();
            NotifyCollectionChangedEventHandler handler = (s, e) => changes.Add(e.Action + " " + (e.OldItems[0] == stale) + " " + e.OldStartingIndex);
            XiClientClass.ServerList.CollectionChanged += handler;
            // With A dropped from the discovery config, the next refresh removes it at index 0 and
            // takes its subscription off Subscriptions. B's subscription remains.
            Config("XiDiscoveryServer.config", B);
            XiClientClass.RefreshServerList();
            XiClientClass.ServerList.CollectionChanged -= handler;
            Assert.Equal(new[] { B, C }, Listed());
            Assert.Equal(new[] { "Remove True 0" }, changes);
            Assert.Same(other, XiClientClass.Subscriptions.Single());
            other.Dispose();
            Assert.Equal(0, XiClientClass.Subscriptions.Count);
        }

        [Fact]
        public void AnUnreachableDiscoveryServerThrowsAfterTheRestOfTheRefresh()
        {
            XiClientClass.RefreshServerList();
            // With an unreachable discovery server, the refresh still finishes its other sources,
            // leaving only C from the file. Only then is an exception naming the host thrown.
            XiClientClass.DiscoveryServerUrl = "http://plc.example.invalid:58000/XiDiscovery";
            XiClientBaseException ex = Assert.Throws<XiClientBaseException>(() => XiClientClass.RefreshServerList());
            Assert.Contains("plc.example.invalid", ex.Message);
            Assert.Equal(new[] { C }, Listed());
        }

        [Fact]
        public void TheMeshIsSearchedPastADiscoveryServerThatFails()
        {
            // With no DiscoveryServerUrl set, the client reads the mesh file and tries each URL in
            // order. It moves past the one that fails to the local one, so A, B and C are still
            // listed, and the failure is thrown afterwards.
            XiClientClass.DiscoveryServerUrl = null;
            Config("XiDiscoveryServerMesh.config", "http://plc.example.invalid:58000/XiDiscovery", "http://localhost:58000/XiDiscovery");
            try
            {
                XiClientBaseException ex = Assert.Throws<XiClientBaseException>(() => XiClientClass.RefreshServerList());
                Assert.Contains("plc.example.invalid", ex.Message);
                Assert.Equal(new[] { A, B, C }, Listed());
            }
            finally
            {
                // The mesh file is deleted so later tests fall back to the state that Dispose
                // expects.
                File.Delete(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "XiDiscoveryServerMesh.config"));
            }
        }

        [Fact]
        public void FindServerMatchesLocalhostToTheMachinesNameAndAddOrFindKeepsTheList()
        {
            XiClientClass.RefreshServerList();
            XiServerList list = XiClientClass.ServerList;
            // FindServer treats localhost as the machine's name, so this URL finds A, which is
            // listed under the host name.
            XiServer a = list.FindServer("http://localhost:58080/Xi/ServerDiscovery");
            Assert.Equal(A, a.ServerEntry.ServerDescription.ServerDiscoveryUrl);
            Assert.Same(a, list.AddOrFindServer(A));
            Assert.Null(list.FindServer("http://localhost:59999/Xi/ServerDiscovery"));
            // AddOrFindServer returned A itself for A's URL instead of adding a copy. An unknown
            // URL gives a server marked as not discovered.
            XiServer added = list.AddOrFindServer("http://localhost:59999/Xi/ServerDiscovery");
            Assert.False(added.Discovered);
            Assert.Equal(3, list.Count);
            Assert.Same(a, list.Find(s => s.ServerEntry.ServerDescription.ServerDiscoveryUrl == A));
        }

        [Fact]
        public void SubscriptionListHoldsTheLiveSubscriptions()
        {
            // A server built directly from C's URL is enough to attach subscriptions to.
            XiServer server = new XiServer(C);
            XiSubscription first = new XiSubscription(server);
            XiSubscription second = new XiSubscription(server);
            Assert.Equal(new[] { first, second }, XiClientClass.Subscriptions.ToArray());
            first.Dispose();
            // Disposing a subscription removes it from the list, and the remaining one moves up to
            // index 0.
            Assert.Same(second, XiClientClass.Subscriptions[0]);
            Assert.Equal(1, XiClientClass.Subscriptions.Count);
            second.Dispose();
        }

        [Fact]
        public void SubscriptionDataValueFormatsAndClones()
        {
            DateTime time = new DateTime(2026, 12, 14, 9, 30, 0, 250);
            // The status 0xC0 is printed by ToString padded to eight hex digits, and the timestamp
            // includes milliseconds.
            XiSubscriptionDataValue value = new XiSubscriptionDataValue(0xC0, time, 42.5);
            Assert.Equal("Value = 42.5 Status = 0x000000C0 Time Stamp = 2026-12-14 09:30:00.250", value.ToString());
            XiSubscriptionDataValue clone = value.Clone();
            // Clone returns a new object whose formatted content is the same.
            Assert.NotSame(value, clone);
            Assert.Equal(value.ToString(), clone.ToString());
        }
    }
}
