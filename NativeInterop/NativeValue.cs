/*
 * Declares a four-byte struct whose static pointer methods forward assignment and release to
 * NativeValueHelpers.
 */
using System.Runtime.InteropServices;

namespace NativeInterop
{
    /// <summary>
    /// Size = 4 fixes the unmanaged size at four bytes, although the struct declares no fields.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Size = 4)]
    internal struct NativeValue
    {
        public static unsafe void Assign(NativeValue* p, NativeValue* s)
        {
            NativeValueHelpers.Copy(p, s);
        }

        public static unsafe void Release(NativeValue* p)
        {
            NativeValueHelpers.Clear(p);
        }
    }
}
