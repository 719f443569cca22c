/*
 * Exercises StudioXmlOpcClient against a local server, using a separate path for each test. It
 * covers loading connections, refusing bad group and item arguments, starting and stopping the
 * connection thread, sync and async reads and writes in chunks, writes to single array elements,
 * and subscriptions. Each test makes its own host, and most end with RemoveGroup so the client's
 * thread has no groups left. A sync call returns status 1 after its data has reached the host. An
 * async call returns 0 and delivers later, so those tests wait with WaitFor. Refused calls return
 * -1.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using StudioOpcManaged;
using StudioOpcManaged.XmlClient;
using Xunit;

namespace Tests
{
    // StudioXmlOpcClient makes a Windows Forms control.
    [Collection("Windows Forms")]
    public class StudioOpcClientTests
    {
        [Fact]
        public void GetServerListNamesEachSavedConnection()
        {
            StudioXmlOpcClient client = new StudioXmlOpcClient();
            // Connection names come back in file order, each followed by a tab, so an empty folder
            // gives an empty string.
            Assert.Equal("A\tB\t", client.GetServerList(OpcHost.ConfigFolder(OpcHost.Local("A", "a"), OpcHost.Local("B", "b"))));
            Assert.Equal("", client.GetServerList(OpcHost.ConfigFolder()));
        }

        [Fact]
        public void SetConfigLoadsTheNamedConnectionAndRefusesAnUnknownOne()
        {
            OpcHost host = new OpcHost();
            StudioXmlOpcClient client = new StudioXmlOpcClient();
            string folder = OpcHost.ConfigFolder(OpcHost.Local("A", "a"), new Connection { ConnectionName = "R", HostName = "plc1", ServerName = "Srv" });
            Assert.True(client.SetConfig(folder, "R", host));
            // A connection whose ServerName is not a URL gets one built from host and server, here
            // "//plc1/Srv". A local connection keeps its ServerName unchanged.
            Assert.Equal("//plc1/Srv", new OpcConfig().GetOpcConfig(folder, "R").ServerUrl);
            Assert.Equal("http://localhost/a", new OpcConfig().GetOpcConfig(folder, "A").ServerUrl);
            Assert.False(client.SetConfig(folder, "Nope", host));
            // The failure is also reported once through the host's Trace callback.
            Assert.Equal(1, host.Count("trace Connection Nope could not be loaded: No saved connection is named Nope."));
        }

        [Fact]
        public void GroupCallsRefuseDuplicateAndUnknownGroupsAndItemsOutOfRange()
        {
            OpcHost host = new OpcHost();
            StudioXmlOpcClient client = new StudioXmlOpcClient();
            client.SetConfig(OpcHost.ConfigFolder(OpcHost.Local("A", "refuse")), "A", host);
            Assert.True(client.AddGroup(1, 2, false, ""));
            // The second AddGroup with the same id returns false because group 1 already exists.
            Assert.False(client.AddGroup(1, 2, false, ""));
            // Group 5 was never added, so every call on it below is refused.
            Assert.False(client.SetItem(5, 0, "x", "", true));
            Assert.False(client.SetActive(5, new[] { 0 }, new[] { true }));
            Assert.False(client.SetSubscription(5, true, 100));
            Assert.False(client.EnableGroup(5, true));
            Assert.False(client.RemoveGroup(5));
            // Read and Write return a status instead of a bool: -1 marks the refusal, and IsBad is
            // set with it.
            IStudioOpcStatus refused = client.Read(5, 1, 0, false);
            Assert.Equal(-1, refused.StatusCode);
            Assert.True(refused.IsBad);
            Assert.Equal(-1, client.Write(5, 1, new[] { 0 }, new[] { new OpcValue { Value = "1" } }, false).StatusCode);
            client.SetItem(1, 0, "x", "", true);
            // Index 2 lies outside group 1's two items, 0 and 1, so SetActive refuses it.
            Assert.False(client.SetActive(1, new[] { 2 }, new[] { true }));
            Assert.Equal(8, host.Count("trace "));
        }

        [Fact]
        public void ReadOnADisabledGroupReportsStatusZero()
        {
            OpcHost host = new OpcHost();
            StudioXmlOpcClient client = new StudioXmlOpcClient();
            client.SetConfig(OpcHost.ConfigFolder(OpcHost.Local("A", "disabled")), "A", host);
            client.AddGroup(0, 1, false, "");
            // The group was added but never enabled, so no read takes place. It reports 0 rather
            // than -1, along with an eReadStatus 0 event.
            IStudioOpcStatus status = client.Read(0, 1, 0, false);
            Assert.Equal(0, status.StatusCode);
            Assert.False(status.IsBad);
            Assert.Equal(1, host.Count("eReadStatus 0"));
        }

        [Fact]
        public void EnablingStartsTheThreadAndDisablingTheLastGroupEndsIt()
        {
            OpcHost host = new OpcHost();
            StudioXmlOpcClient client = OpcHost.Connected(host, "enable");
            // "running" is the description the connection thread sends while it is checking the
            // server.
            Assert.True(host.WaitFor("eConnectionStatus 1 running"));
            client.EnableGroup(0, false);
            // The sleep gives the thread time to stop, and the clear drops earlier events, so the
            // count below sees only what CheckConnectionState causes.
            Thread.Sleep(100);
            host.Clear();
            client.CheckConnectionState();
            Thread.Sleep(200);
            // With no enabled group left the thread is gone, so CheckConnectionState produces no
            // status event at all.
            Assert.Equal(0, host.Count("eConnectionStatus"));
            // A read on the now disabled group reports 0, the same as a group that was never
            // enabled.
            Assert.Equal(0, client.Read(0, 4, 0, false).StatusCode);
        }

        [Fact]
        public void CheckConnectionStateChecksTheServerAtOnce()
        {
            OpcHost host = new OpcHost();
            StudioXmlOpcClient client = OpcHost.Connected(host, "check");
            host.Clear();
            client.CheckConnectionState();
            // The one-second limit is shorter than WaitFor's five-second default, which shows the
            // check runs at once rather than waiting for the next ping.
            Assert.True(host.WaitFor("eConnectionStatus 1 running", 1, 1000));
            // Removing the last group ends the client's thread, so it does not outlive the test.
            client.RemoveGroup(0);
        }

        [Fact]
        public void AnUnreachableServerIsReportedAsTheConnectionStatus()
        {
            OpcHost host = new OpcHost();
            StudioXmlOpcClient client = new StudioXmlOpcClient();
            // No server answers as plc1, so the connection thread reports -1 with an "Unable to
            // connect" description.
            client.SetConfig(OpcHost.ConfigFolder(new Connection { ConnectionName = "R", HostName = "plc1", ServerName = "Srv" }), "R", host);
            client.AddGroup(0, 1, false, "");
            client.SetItem(0, 0, "Plant/Tank1/Level", "", true);
            client.EnableGroup(0, true);
            Assert.True(host.WaitFor("eConnectionStatus -1 Unable to connect"));
            // Async: the thread holds a queued read until the server runs, and a sync read would
            // wait for it until its timeout.
            Assert.Equal(0, client.Read(0, 1, 0, true).StatusCode);
            client.RemoveGroup(0);
        }

        [Fact]
        public void SyncReadDeliversEveryItemInChunks()
        {
            OpcHost host = new OpcHost();
            StudioXmlOpcClient client = OpcHost.Connected(host, "read");
            // A chunk size of 3 over four items makes two requests, one of three items and one of
            // one. That gives two completeRead events but a single eReadStatus for the whole read.
            IStudioOpcStatus status = client.Read(0, 3, 0, false);
            Assert.Equal(1, status.StatusCode);
            Assert.False(status.IsBad);
            // These are the values the local server holds for the four items set up by
            // OpcHost.Connected. Item 1 is element 2 of Samples.
            Assert.Equal(42.5, host.Last(0));
            Assert.Equal(3, host.Last(1));
            Assert.Equal(true, host.Last(2));
            Assert.Equal(7, host.Last(3));
            Assert.Equal(2, host.Count("completeRead"));
            Assert.Equal(1, host.Count("eReadStatus 1"));
            // Each delivered value carries its OPC quality as its StatusCode.
            Assert.Equal((uint)Opc.Da.qualityBits.good, host.Data[0].Item2.StatusCode);
            client.RemoveGroup(0);
        }

        [Fact]
        public void AChunkSizeOfZeroReadsAndWritesEveryItemAtOnce()
        {
            OpcHost host = new OpcHost();
            StudioXmlOpcClient client = OpcHost.Connected(host, "zero");
            // A chunk size of 0 does not split anything: all four items go in one request.
            Assert.Equal(1, client.Read(0, 0, 0, false).StatusCode);
            Assert.Equal(new[] { 0, 1, 2, 3 }, host.Data.Select(d => d.Item1).OrderBy(i => i).ToArray());
            // Write takes parallel arrays of item indices and values. Each string is converted to
            // its item's type, so "5.5" arrives as the double 5.5 and "8" as the int 8.
            Assert.Equal(1, client.Write(0, 0, new[] { 0, 3 }, new[] { new OpcValue { Value = "5.5" }, new OpcValue { Value = "8" } }, false).StatusCode);
            Assert.Equal(5.5, host.Last(0));
            Assert.Equal(8, host.Last(3));
            client.RemoveGroup(0);
        }

        [Fact]
        public void AReadOrWriteThatFailsIsReportedAsFailed()
        {
            OpcHost host = new OpcHost();
            StudioXmlOpcClient client = OpcHost.Connected(host, "failed");
            // "abc" cannot be converted for item 0, whose value is a double, so the write reports
            // -1 with IsBad set.
            IStudioOpcStatus status = client.Write(0, 4, new[] { 0 }, new[] { new OpcValue { Value = "abc" } }, false);
            Assert.Equal(-1, status.StatusCode);
            Assert.True(status.IsBad);
            // A node id that is no number leaves the item unset, so the group can't be read.
            client.AddGroup(1, 2, false, "Plant/");
            client.SetItem(1, 0, "Tank1/Level", "", true);
            // SetItem returns false for the node id "x", and the slot for item 1 stays unset.
            Assert.False(client.SetItem(1, 1, "Tank1/Pump", "x", true));
            client.EnableGroup(1, true);
            // One unset item makes the read of group 1 fail with -1, even though item 0 is valid.
            Assert.Equal(-1, client.Read(1, 2, 0, false).StatusCode);
            client.RemoveGroup(0);
            client.RemoveGroup(1);
        }

        [Fact]
        public void WritingAnArrayElementKeepsTheOtherElements()
        {
            OpcHost host = new OpcHost();
            StudioXmlOpcClient client = new StudioXmlOpcClient();
            client.SetConfig(OpcHost.ConfigFolder(OpcHost.Local("Local", "arrays")), "Local", host);
            // Items 0 and 1 are elements 0 and 2 of Samples, and item 2 is element 1 of Limits.
            client.AddGroup(0, 3, false, "Plant/Counters/");
            client.SetItem(0, 0, "Samples", "0", true);
            client.SetItem(0, 1, "Samples", "2", true);
            client.SetItem(0, 2, "Limits", "1", true);
            client.EnableGroup(0, true);
            host.WaitFor("eConnectionStatus 1");
            // Item 2 gets 9.5, written to Limits[1], and item 1 gets 30, written to Samples[2].
            // Reading back shows Samples[0] still holds 1, so each write replaces only its own
            // element.
            Assert.Equal(1, client.Write(0, 3, new[] { 2, 1 }, new[] { new OpcValue { Value = "9.5" }, new OpcValue { Value = "30" } }, false).StatusCode);
            host.Clear();
            client.Read(0, 3, 0, false);
            Assert.Equal(1, host.Last(0));
            Assert.Equal(30, host.Last(1));
            Assert.Equal(9.5, host.Last(2));
            client.RemoveGroup(0);
        }

        [Fact]
        public void AsyncReadDeliversEveryItemInChunks()
        {
            OpcHost host = new OpcHost();
            StudioXmlOpcClient client = OpcHost.Connected(host, "asyncread");
            // The async read returns 0 at once. Its two chunks then arrive from the client's
            // thread, each with its own completeRead.
            Assert.Equal(0, client.Read(0, 3, 0, true).StatusCode);
            Assert.True(host.WaitFor("completeRead", 2));
            Assert.Equal(new[] { 0, 1, 2, 3 }, host.Data.Select(d => d.Item1).OrderBy(i => i).ToArray());
            client.RemoveGroup(0);
        }

        [Fact]
        public void SyncWriteConvertsStoresAndReportsEachValueUnderItsOwnItem()
        {
            OpcHost host = new OpcHost();
            StudioXmlOpcClient client = OpcHost.Connected(host, "write");
            // Items never read, three values at most two a write, given out of order.
            IStudioOpcStatus status = client.Write(0, 2, new[] { 3, 1, 2 },
                new[] { new OpcValue { Value = "11" }, new OpcValue { Value = "99" }, new OpcValue { Value = "0" } }, false);
            Assert.Equal(1, status.StatusCode);
            Assert.Equal(11, host.Last(3));
            Assert.Equal(99, host.Last(1));
            // "0" is converted to false for the boolean item 2.
            Assert.Equal(false, host.Last(2));
            // Item 0 was not written, so no value is reported for it.
            Assert.DoesNotContain(host.Data, d => d.Item1 == 0);
            host.Clear();
            // Reading back shows the values were stored on the server, not just echoed to the
            // host.
            client.Read(0, 4, 0, false);
            Assert.Equal(11, host.Last(3));
            Assert.Equal(99, host.Last(1));
            Assert.Equal(false, host.Last(2));
            client.RemoveGroup(0);
        }

        [Fact]
        public void AsyncWriteStoresTheValue()
        {
            OpcHost host = new OpcHost();
            StudioXmlOpcClient client = OpcHost.Connected(host, "asyncwrite");
            // The async write returns 0. The value is then echoed as data for item 0, and exactly
            // one completeWrite is reported.
            Assert.Equal(0, client.Write(0, 1, new[] { 0 }, new[] { new OpcValue { Value = "1.25" } }, true).StatusCode);
            Assert.True(host.WaitFor("data 0"));
            Assert.Equal(1.25, host.Last(0));
            Assert.True(host.WaitFor("completeWrite"));
            Assert.Equal(1, host.Count("completeWrite"));
            client.RemoveGroup(0);
        }

        [Fact]
        public void SubscriptionDeliversChangesUntilItIsTurnedOff()
        {
            OpcHost host = new OpcHost();
            StudioXmlOpcClient client = OpcHost.Connected(host, "subscribe");
            // A 50 ms subscription makes the client report a read status and then data for each of
            // the four items.
            client.SetSubscription(0, true, 50);
            Assert.True(host.WaitFor("eReadStatus 1"));
            Assert.True(host.WaitFor("data ", 4));
            host.Clear();
            client.Write(0, 4, new[] { 3 }, new[] { new OpcValue { Value = "21" } }, false);
            // Two "data 3" events are expected: the sync write's own echo, and the subscription
            // picking up the change.
            Assert.True(host.WaitFor("data 3", 2));
            Assert.Equal(21, host.Last(3));
            client.SetSubscription(0, false, 0);
            // The pause lets any poll already under way finish before the host is cleared.
            Thread.Sleep(100);
            host.Clear();
            client.Write(0, 4, new[] { 3 }, new[] { new OpcValue { Value = "22" } }, false);
            Thread.Sleep(200);
            // With the subscription off, only the write's own echo arrives, so the count stays at
            // 1.
            Assert.Equal(1, host.Count("data 3"));
            client.RemoveGroup(0);
        }
    }
}
