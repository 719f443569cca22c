using System;

namespace NativeWrappers
{
    //Native part of the CEASY_PLC_HANDLER wrapper
    public partial class PLCHanlderWrapper
    {
        //destroy the native handler and free its memory
        unsafe protected void CEasy_Destroy_PLC_Handler()
        {
            if (m_pPlcHandler != null)
            {
                CEasyPLCHandler.Destroy(m_pPlcHandler);
                m_pPlcHandler = null;
            }
        }
    };
};
