// Stand-in for the Xi contracts library: only the types that the Xi client API classes use.
namespace Xi.Contracts.Data
{
    public class ServerDescription
    {
        public string ServerDiscoveryUrl;
    }

    public class ServerEntry
    {
        public ServerDescription ServerDescription;
    }

    /// <summary>
    /// Identifies an instance created on an Xi server.
    /// </summary>
    public class InstanceId
    {
    }
}

namespace Xi.Contracts.Constants
{
    public static class ResultCodes
    {
        public enum Xi_Op_Status : uint
        {
            s_ok = 0,
            s_warning = 1
        }
    }
}
