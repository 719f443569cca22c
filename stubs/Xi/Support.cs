// Stand-in for the Xi common support library: the server URL config file and peer name
// resolution (this machine has no peer mesh: a peer name resolves from the file of that name,
// <peer name>.config, in the application's folder, and without one to nothing).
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
            return Lines("XiServerUrl.config");
        }

        /// <summary>
        /// The non-empty lines of a file in the application's folder; none when it is missing.
        /// </summary>
        internal static List<string> Lines(string fileName)
        {
            string file = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, fileName);
            if (!File.Exists(file))
                return new List<string>();
            return File.ReadAllLines(file).Select(l => l.Trim()).Where(l => l.Length > 0).ToList();
        }
    }

    public static class PNRPHelper
    {
        public static List<string> ResolveServices(string peerName)
        {
            return ServerUrlConfigFile.Lines(peerName + ".config");
        }
    }
}
