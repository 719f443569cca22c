namespace NativeInterop
{
    /// <summary>
    /// Native helpers for the 4-byte values of this module.
    /// </summary>
    internal static class Module1
    {
        /// <summary>
        /// Copies the 4-byte value at s into p.
        /// </summary>
        internal static unsafe void mt(NativeValue* p, NativeValue* s)
        {
            *(int*)p = *(int*)s;
        }

        /// <summary>
        /// Releases the value at p, leaving it cleared.
        /// </summary>
        internal static unsafe void mz(NativeValue* p)
        {
            *(int*)p = 0;
        }
    }
}
