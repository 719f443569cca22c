// Stand-in for the Xi common support library: the server URL config file and peer name
// resolution (this machine has no peer mesh, so no name resolves).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Xi.Common.Support
{
    public static class ServerUrlConfigFile
    {
        /// <summary>
        /// The URLs listed one a line in XiServerUrl.config in the application's folder.
        /// </summary>
        public static IEnumerable<string> GetServerUrls()
        {
            string file = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "XiServerUrl.config");
            if (!File.Exists(file))
                return new List<string>();
            return File.ReadAllLines(file).Select(l => l.Trim()).Where(l => l.Length > 0).ToList();
        }
    }

    public static class PNRPHelper
    {
        public static List<string> ResolveServices(string peerName)
        {
            return new List<string>();
        }
    }
}
