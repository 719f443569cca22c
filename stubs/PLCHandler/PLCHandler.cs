// Stand-in for the native PLC handler library, which drives a device and can't be had here.
// It holds only the two types that NativeWrappers uses, in the library's native layout.
using System.Runtime.InteropServices;

/// <summary>
/// Native description of one PLC symbol.
/// </summary>
[StructLayout(LayoutKind.Sequential)]
public unsafe struct PlcSymbolDesc
{
    public sbyte* szName;
    public sbyte* szType;
    public uint nTypeId;
    public ushort nModRef;
    public uint nOffsetInIo;
    public uint nSize;
    public fixed sbyte acAccess[2];
    public byte cSwapSize;
}

/// <summary>
/// The opaque native PLC handler.
/// </summary>
[StructLayout(LayoutKind.Sequential)]
public unsafe struct CEasyPLCHandler
{
    private int _state;

    /// <summary>
    /// Destroys a handler and frees its native memory.
    /// </summary>
    public static void Destroy(CEasyPLCHandler* handler)
    {
        Marshal.FreeHGlobal((System.IntPtr)handler);
    }
}
