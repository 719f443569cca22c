// Helper Callbacks for Studio OPC client
namespace StudioOpcManaged
{
    /// <summary>
    /// Notifications a client connection raises; the XML client calls OnUpdateStatus and Trace both
    /// from its communication thread and from the caller's own thread.
    /// </summary>
    public interface IStudioOpcClientCallBacks
    {
        void OnDataChange(int nGroup, int nItem, OpcValue value);
        void OnUpdateStatus(int nGroup, StatusType type, IStudioOpcStatus status);
        void OnCompleteRead(int nGroup);
        void OnCompleteWrite(int nGroup);

        void Trace(string pszMessage);
    }
}
