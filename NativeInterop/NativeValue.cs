using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Microsoft.VisualC;

namespace NativeInterop
{
    /// <summary>
    /// The fixed 4-byte sequential layout lets pointers to this struct go straight to native
    /// routines.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Size = 4)]
    [DebugInfoInPDB]
    [NativeCppClass]
    [MiscellaneousBits(64)]
    internal struct NativeValue
    {
        [SpecialName]
        public static unsafe void Assign(NativeValue* p, NativeValue* s)
        {
            Module1.mt(p, s);
        }

        [SpecialName]
        public static unsafe void Release(NativeValue* p)
        {
            Module1.mz(p);
        }
    }
}
