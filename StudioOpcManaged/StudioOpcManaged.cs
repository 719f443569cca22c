/*
 * Declares the contract a managed caller uses to drive an OPC client connection, and the status
 * object that reads, writes and path translations return. Servers are handled through a
 * configuration path and a server name. Items are addressed by a group number plus an item number
 * within that group.
 */
using System;
using System.Windows.Forms;

namespace StudioOpcManaged
{
    public interface IStudioOpcClientConnection
    {
        string GetServerList(string pszConfigPath);
        bool ConfigServer(
            NativeWindow parent,
            string pszConfigPath,
            string pszServer
        );
        bool DeleteServer(string pszConfigPath, string pszServer);
        bool SetConfig(
            string pszConfigPath,
            string pszServer,
            IStudioOpcClientCallBacks pCallBacks
        );
        /// <summary>
        /// Returns the chosen path and node id through the two ref strings, while the bool return
        /// reports how the call went.
        /// </summary>
        bool Browse(
            NativeWindow parent,
            string pszStartingPath,
            ref string pszPath,
            ref string pszNodeId,
            bool bFolderOnly
        );
        bool AddGroup(
            int nGroup,
            int numItems,
            bool bRefreshNodesOnStartup,
            string pszStartingNode
        );
        bool RemoveGroup(int nGroup);
        bool SetItem(
            int nGroup,
            int nItem,
            string pszItemPath,
            string pszNodeId,
            bool bActive
        );
        bool SetActive(int nGroup, int[] items, bool[] active);
        bool SetSubscription(int nGroup, bool bEnable, UInt32 dwPublishingRate);
        bool EnableGroup(int nGroup, bool bEnable);
        bool CheckConnectionState();
        IStudioOpcStatus Read(
            int nGroup,
            int nMaxItemsPerRead,
            int nMaxAging,
            bool bAsync
        );
        /// <summary>
        /// Item numbers and their values are passed as separate arrays, along with a limit on items
        /// per write.
        /// </summary>
        IStudioOpcStatus Write(
            int nGroup,
            int nMaxItemsPerWrite,
            int[] items,
            OpcValue[] values,
            bool bAsync
        );
        void RetryFailedItems();
        IStudioOpcStatus TranslateBrowsePathsToNodeIds(
            string pszRootNode,
            int nMaxItemsPerBrowse,
            string[] nodePaths,
            string[] nodeIds
        );
    }

    /// <summary>
    /// Distinguishes connection, read and write status.
    /// </summary>
    public enum StatusType
    {
        eConnectionStatus,
        eReadStatus,
        eWriteStatus
    };

    /// <summary>
    /// Each property has only a getter, so callers can read a status but not change it.
    /// </summary>
    public interface IStudioOpcStatus
    {
        string Description { get; }
        Int32 StatusCode { get; }
        bool IsBad { get; }
    };
}
