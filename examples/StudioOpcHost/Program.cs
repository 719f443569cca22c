/*
 * Console host for an IStudioOpcClientConnection. On each input line the first word picks a client
 * call, and its result or status is printed. The same object is handed to SetConfig as the
 * callback sink. A ManualResetEvent links the command loop to those callbacks.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using StudioOpcManaged;
using StudioOpcManaged.XmlClient;

namespace StudioOpcHost
{
    // Does the design tool's part: creates the connection, makes one call a command line and
    // prints each callback as it arrives. Started with the config folder as its argument.
    class Program : IStudioOpcClientCallBacks
    {
        /// <summary>
        /// Starts unset. Only OnUpdateStatus sets it, and only the enable command resets it.
        /// </summary>
        readonly ManualResetEvent _connected = new ManualResetEvent(false);

        [STAThread]
        static void Main(string[] args)
        {
            // Without an argument the current folder is used. The separator is appended so that
            // "cfg" becomes "cfg\" on Windows and a file name can be added directly.
            string folder = args.Length > 0 ? args[0] : ".";
            if (!folder.EndsWith(Path.DirectorySeparatorChar.ToString()))
                folder += Path.DirectorySeparatorChar;
            new Program().Run(folder, new StudioXmlOpcClient());
            // The communication thread runs while a group is enabled.
            Environment.Exit(0);
        }

        void Run(string folder, IStudioOpcClientConnection client)
        {
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                // Repeated spaces give no empty words, so "read  1 2" parses like "read 1 2", and
                // blank lines are skipped.
                string[] a = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                if (a.Length == 0)
                    continue;
                try
                {
                    switch (a[0])
                    {
                        case "servers":
                            Console.WriteLine("servers: " + client.GetServerList(folder).Replace('\t', ' '));
                            break;
                        case "connect":
                            Console.WriteLine("connect: " + client.SetConfig(folder, a[1], this));
                            break;
                        case "config":
                            Console.WriteLine("config: " + client.ConfigServer(null, folder, a[1]));
                            break;
                        case "delete":
                            Console.WriteLine("delete: " + client.DeleteServer(folder, a[1]));
                            break;
                        case "browse":
                            string path = "", nodeId = "";
                            // Usage: browse folders|other [start]. Only the literal word folders
                            // sets the last flag, and a missing start passes an empty string.
                            bool ok = client.Browse(null, a.Length > 2 ? a[2] : "", ref path, ref nodeId, a[1] == "folders");
                            Console.WriteLine("browse: {0} path={1} nodeid={2}", ok, path, nodeId);
                            break;
                        case "group":
                            Console.WriteLine("group: " + client.AddGroup(int.Parse(a[1]), int.Parse(a[2]), false, a.Length > 3 ? a[3] : ""));
                            break;
                        case "item":
                            Console.WriteLine("item: " + client.SetItem(int.Parse(a[1]), int.Parse(a[2]), a[3], a.Length > 4 ? a[4] : "", true));
                            break;
                        case "active":
                            Console.WriteLine("active: " + client.SetActive(int.Parse(a[1]), new[] { int.Parse(a[2]) }, new[] { a[3] == "on" }));
                            break;
                        case "enable":
                            _connected.Reset();
                            // The event is reset before the call so that a status left from an
                            // earlier enable cannot end the wait early.
                            Console.WriteLine("enable: " + client.EnableGroup(int.Parse(a[1]), a[2] == "on"));
                            // The host waits for the connection status before it reads or writes.
                            if (a[2] == "on")
                                _connected.WaitOne(5000);
                            break;
                        case "remove":
                            Console.WriteLine("remove: " + client.RemoveGroup(int.Parse(a[1])));
                            break;
                        case "read":
                            Print("read", client.Read(int.Parse(a[1]), int.Parse(a[2]), 0, a.Last() == "async"));
                            break;
                        case "write":
                            // Example: "write 1 2 0=5 3=a=b async" skips the first three words and
                            // yields the pairs (0,"5") and (3,"a=b"). Words without '=', such as
                            // async, are dropped, and the limit of 2 keeps any later '=' in the
                            // value.
                            List<string[]> pairs = a.Skip(3).Where(p => p.Contains('=')).Select(p => p.Split(new[] { '=' }, 2)).ToList();
                            Print("write", client.Write(int.Parse(a[1]), int.Parse(a[2]), pairs.Select(p => int.Parse(p[0])).ToArray(),
                                pairs.Select(p => new OpcValue { Value = p[1] }).ToArray(), a.Last() == "async"));
                            break;
                        case "subscribe":
                            // "subscribe 1 off" passes false and 0. "subscribe 1 500" passes true
                            // and 500, and any other word fails in uint.Parse.
                            Console.WriteLine("subscribe: " + client.SetSubscription(int.Parse(a[1]), a[2] != "off", a[2] == "off" ? 0 : uint.Parse(a[2])));
                            break;
                        case "check":
                            Console.WriteLine("check: " + client.CheckConnectionState());
                            break;
                        case "quit":
                            return;
                        default:
                            Console.WriteLine("unknown command: " + a[0]);
                            break;
                    }
                }
                catch (Exception ex)
                {
                    // Missing words throw IndexOutOfRangeException and bad numbers
                    // FormatException. Both are printed with the command name, and the loop goes
                    // on.
                    Console.WriteLine("{0}: {1}", a[0], ex.Message);
                }
            }
        }

        static void Print(string call, IStudioOpcStatus status)
        {
            Console.WriteLine("{0}: status {1} {2}", call, status.StatusCode, status.Description);
        }

        static string Show(object value)
        {
            Array array = value as Array;
            // Arrays print as their elements, e.g. [1,2,3], and a null value prints as an empty
            // string.
            return array == null ? Convert.ToString(value) : "[" + string.Join(",", array.Cast<object>()) + "]";
        }

        public void OnDataChange(int nGroup, int nItem, OpcValue value)
        {
            // The status is shown in hex with at least two digits, so 10 prints as 0x0A; the time
            // uses the O format string.
            Console.WriteLine("OnDataChange group={0} item={1} value={2} status=0x{3:X2} time={4:O}", nGroup, nItem, Show(value.Value), value.StatusCode, value.TimeStamp);
        }

        public void OnUpdateStatus(int nGroup, StatusType type, IStudioOpcStatus status)
        {
            Console.WriteLine("OnUpdateStatus group={0} {1} {2} {3}", nGroup, type, status.StatusCode, status.Description);
            // Any connection status, good or bad, releases a waiting enable command; other status
            // types are only printed.
            if (type == StatusType.eConnectionStatus)
                _connected.Set();
        }

        public void OnCompleteRead(int nGroup)
        {
            Console.WriteLine("OnCompleteRead group={0}", nGroup);
        }

        public void OnCompleteWrite(int nGroup)
        {
            Console.WriteLine("OnCompleteWrite group={0}", nGroup);
        }

        public void Trace(string pszMessage)
        {
            Console.WriteLine("Trace: " + pszMessage);
        }
    }
}
