/*
 * Records every callback from the OPC client so tests can assert on them, and builds the fixtures
 * those tests share. Callbacks can arrive from the client's own thread, so each write and each
 * query locks on the host. WaitFor polls Count until enough events with a given prefix have
 * arrived or the time runs out. Events keeps one string per callback, and Data keeps each
 * delivered value with its item index for Last. ConfigFolder writes a connection file into a fresh
 * temp folder, and Connected uses it to build a client whose group 0 is enabled and reported
 * connected.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using StudioOpcManaged;
using StudioOpcManaged.XmlClient;

namespace Tests
{
    // Stands in for the design tool: records every callback.
    class OpcHost : IStudioOpcClientCallBacks
    {
        /// <summary>
        /// Each entry starts with a fixed word or a status type name, so tests match entries by
        /// prefix, such as "data 3" or "eConnectionStatus 1".
        /// </summary>
        public readonly List<string> Events = new List<string>();
        public readonly List<Tuple<int, OpcValue>> Data = new List<Tuple<int, OpcValue>>();

        public void OnDataChange(int nGroup, int nItem, OpcValue value)
        {
            lock (this) { Data.Add(Tuple.Create(nItem, value)); Events.Add("data " + nItem); }
        }

        public void OnUpdateStatus(int nGroup, StatusType type, IStudioOpcStatus status)
        {
            // A status event is stored as type, code and description, so a connection status of 1
            // described as running becomes "eConnectionStatus 1 running".
            lock (this) Events.Add(type + " " + status.StatusCode + " " + status.Description);
        }

        public void OnCompleteRead(int nGroup) { lock (this) Events.Add("completeRead"); }
        public void OnCompleteWrite(int nGroup) { lock (this) Events.Add("completeWrite"); }
        public void Trace(string pszMessage) { lock (this) Events.Add("trace " + pszMessage); }

        public int Count(string prefix)
        {
            lock (this) return Events.Count(e => e.StartsWith(prefix));
        }

        public object Last(int item)
        {
            // Returns the value most recently delivered for the item. Enumerable.Last throws if
            // none was delivered, so tests call it only after a read or write has reported that
            // item.
            lock (this) return Data.Last(d => d.Item1 == item).Item2.Value;
        }

        /// <summary>
        /// Polls every 10 ms for up to ms milliseconds. On timeout it returns false rather than
        /// throwing, so a caller that ignores the result simply carries on after the wait.
        /// </summary>
        public bool WaitFor(string prefix, int count = 1, int ms = 5000)
        {
            DateTime end = DateTime.Now.AddMilliseconds(ms);
            while (Count(prefix) < count && DateTime.Now < end)
                Thread.Sleep(10);
            return Count(prefix) >= count;
        }

        public void Clear()
        {
            lock (this) { Events.Clear(); Data.Clear(); }
        }

        // A config folder, ending with a separator, that holds the given connections.
        public static string ConfigFolder(params Connection[] connections)
        {
            // A new GUID name gives each test its own folder, so connections saved by one test
            // never show up in another. The trailing separator lets callers append a file name
            // directly.
            string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N")) + Path.DirectorySeparatorChar;
            Directory.CreateDirectory(folder);
            // With no connections the folder is left empty, which is how tests get a configuration
            // with no saved file.
            if (connections.Length > 0)
            {
                using (TextWriter w = new StreamWriter(folder + "OPCXMLCONFIG.xml"))
                    new System.Xml.Serialization.XmlSerializer(typeof(List<Connection>)).Serialize(w, connections.ToList());
            }
            return folder;
        }

        public static Connection Local(string name, string path)
        {
            // ServerName holds the whole URL, so the path argument gives each test its own
            // endpoint on the local host.
            return new Connection { ConnectionName = name, HostName = "localhost", ServerName = "http://localhost/" + path, SubscriptionPingRate = "10000" };
        }

        // A client connected to a server of its own, with group 0 of four items enabled:
        // 0 Tank1/Level, 1 Counters/Samples[2], 2 Tank1/Pump, 3 Counters/Count.
        public static StudioXmlOpcClient Connected(OpcHost host, string path)
        {
            StudioXmlOpcClient client = new StudioXmlOpcClient();
            client.SetConfig(ConfigFolder(Local("Local", path)), "Local", host);
            // Group 0 holds four items under the root "Plant/", and each item path below is
            // relative to that root.
            client.AddGroup(0, 4, false, "Plant/");
            client.SetItem(0, 0, "Tank1/Level", "", true);
            client.SetItem(0, 1, "Counters/Samples", "2", true);
            client.SetItem(0, 2, "Tank1/Pump", "", true);
            client.SetItem(0, 3, "Counters/Count", "", true);
            client.EnableGroup(0, true);
            // The result of the wait is ignored, so a client that never connects still comes back
            // after five seconds, and the calling test then fails on its own assertions.
            host.WaitFor("eConnectionStatus 1");
            return client;
        }
    }
}
