/*
 * Checks three parts of the native interop layer from unsafe code. The first test fills a native
 * symbol descriptor in managed memory and reads each field back through its wrapper. The second
 * shows that disposing a handler wrapper clears its pointer, so a second Dispose does nothing. The
 * third shows that NativeValue.Assign and Release work on plain memory reinterpreted as
 * NativeValue.
 */
using System;
using System.Runtime.InteropServices;
using NativeInterop;
using NativeWrappers;
using Xunit;

namespace Tests
{
    public unsafe class NativeTests
    {
        // A wrapper that holds a native handler, as the library's own code sets it.
        class HeldHandler : PLCHanlderWrapper
        {
            /// <summary>
            /// The constructor allocates unmanaged memory the size of CEasyPLCHandler and stores it
            /// in the protected field m_pPlcHandler, so Dispose has a handler to destroy. Holds
            /// reports whether that field has been reset to null.
            /// </summary>
            public HeldHandler() { m_pPlcHandler = (CEasyPLCHandler*)Marshal.AllocHGlobal(sizeof(CEasyPLCHandler)); }
            public bool Holds { get { return m_pPlcHandler != null; } }
        }

        [Fact]
        public void SymbolWrapperCarriesEveryField()
        {
            IntPtr name = Marshal.StringToHGlobalAnsi("Motor.Speed");
            IntPtr type = Marshal.StringToHGlobalAnsi("REAL");
            try
            {
                PlcSymbolDesc desc = new PlcSymbolDesc();
                desc.szName = (sbyte*)name;
                desc.szType = (sbyte*)type;
                desc.nTypeId = 8;
                desc.nModRef = 3;
                desc.nOffsetInIo = 120;
                desc.nSize = 4;
                // acAccess is a fixed buffer of sbyte, and the value -2 checks that the sign
                // survives through the wrapper's Access array.
                desc.acAccess[0] = 1;
                desc.acAccess[1] = -2;
                desc.cSwapSize = 4;

                // The wrapper gets the address of a stack local whose strings point at HGlobal
                // memory, so every read of it happens inside the try, before finally frees that
                // memory.
                PlcSymbolDescWrapper w = new PlcSymbolDescWrapper(&desc);

                Assert.Equal("Motor.Speed", w.Name);
                Assert.Equal("REAL", w.Type);
                Assert.Equal(8u, w.TypeId);
                // nModRef is exposed under the name RefId, as a ushort.
                Assert.Equal((ushort)3, w.RefId);
                Assert.Equal(120u, w.Offset);
                Assert.Equal(4u, w.Size);
                Assert.Equal(new sbyte[] { 1, -2 }, w.Access);
                Assert.Equal((byte)4, w.SwapSize);
            }
            finally
            {
                Marshal.FreeHGlobal(name);
                Marshal.FreeHGlobal(type);
            }
        }

        [Fact]
        public void DisposeDestroysTheHeldHandlerOnce()
        {
            HeldHandler wrapper = new HeldHandler();
            wrapper.Dispose();
            Assert.False(wrapper.Holds);
            // A second Dispose finds no handler and does nothing.
            wrapper.Dispose();
        }

        [Fact]
        public void NativeValueAssignCopiesAndReleaseClears()
        {
            int source = 0x12345678, target = 0;
            // Two int locals stand in as NativeValue storage. The assertions hold when Assign
            // copies the source's bytes into target, giving 0x12345678, and Release sets them back
            // to 0.
            NativeValue.Assign((NativeValue*)&target, (NativeValue*)&source);
            Assert.Equal(0x12345678, target);
            NativeValue.Release((NativeValue*)&target);
            Assert.Equal(0, target);
        }
    }
}
