using System;

//API Wrapper for the C language
namespace NativeWrappers
{
    //Wrapper for the CEASY plc symbol description struct
    public class PlcSymbolDescWrapper
    {
        public string Name;
        public uint TypeId;
        public string Type;
        public UInt16 RefId;
        public uint Offset;
        public uint Size;
        public sbyte[] Access;
        public Byte SwapSize;

        //parse CEASY struct
        unsafe public PlcSymbolDescWrapper(PlcSymbolDesc* symbol)
        {
            // Both strings are built from native character buffers, so the struct's name and type
            // fields must be null-terminated or the copy reads past them.
            this.Name = new String(symbol->szName);
            this.TypeId = symbol->nTypeId;
            this.Type = new String(symbol->szType);
            this.RefId = symbol->nModRef;
            this.Offset = symbol->nOffsetInIo;
            this.Size = symbol->nSize;
            // Only the first two access bytes are copied; the array always has exactly two
            // entries.
            this.Access = new sbyte[2];
            this.Access[0] = symbol->acAccess[0];           
            this.Access[1] = symbol->acAccess[1];
            this.SwapSize = symbol->cSwapSize;
        }

        public PlcSymbolDescWrapper()
        {
        }
    };

    public enum PLCHandlerProtocol
    {
        L4 = 1,
        L2 = 0
    }
    //Wrapper for the CEASY_PLC_HANDLER class
    public partial class PLCHanlderWrapper : IDisposable
    {
        //store the reference
        protected static PLCHanlderWrapper m_Static = new PLCHanlderWrapper();
        unsafe protected CEasyPLCHandler* m_pPlcHandler;
        protected Int32 m_nLastGetAllItemsStatus;

        //implement IDisposable Pattern
        protected virtual void Dispose(bool disposing)
        {
            // Native cleanup runs only on an explicit Dispose call; a false argument does nothing.
            if (disposing)
            {
                //cleanup unmanaged
                this.CEasy_Destroy_PLC_Handler();
            }

        }
        /// <summary>
        /// No finalizer is declared here, so an undisposed handler keeps its native connection.
        /// </summary>
        public void Dispose()
        {
            //cleanup unmanaged
            this.Dispose(true);
            //bye bye GC
            GC.SuppressFinalize(this);
        }
    };
};
