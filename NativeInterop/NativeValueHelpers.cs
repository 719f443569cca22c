namespace NativeInterop
{
    /// <summary>
    /// Native helpers for the 4-byte values of this module.
    /// </summary>
    internal static class NativeValueHelpers
    {
        /// <summary>
        /// Copies the 4-byte value at s into p.
        /// </summary>
        internal static unsafe void Copy(NativeValue* p, NativeValue* s)
        {
            *(int*)p = *(int*)s;
        }

        /// <summary>
        /// Releases the value at p, leaving it cleared.
        /// </summary>
        internal static unsafe void Clear(NativeValue* p)
        {
            *(int*)p = 0;
        }
    }
}
