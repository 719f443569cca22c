/*
 * Builds two PlcSymbolDesc structures by hand, wraps each in a PlcSymbolDescWrapper and prints
 * what the wrapper reports, so the wrapper's field mapping can be checked against known inputs.
 */
using System;
using System.Runtime.InteropServices;
using NativeWrappers;

namespace PlcSymbols
{
    // Lays out two native symbol descriptions, wraps each and prints the wrapper's fields.
    unsafe class Program
    {
        static void Main(string[] args)
        {
            Print(Describe("Motor.Speed", "REAL", 8, 2, 120, 4, 1, 1, 4));
            Print(Describe("Valve.Open", "BOOL", 1, 2, 124, 1, 1, 0, 0));
        }

        static PlcSymbolDescWrapper Describe(string name, string type, uint typeId, ushort refId,
            uint offset, uint size, sbyte read, sbyte write, byte swapSize)
        {
            // The descriptor takes C strings, so each name is copied as ANSI into unmanaged
            // memory, which FreeHGlobal releases below.
            IntPtr szName = Marshal.StringToHGlobalAnsi(name);
            IntPtr szType = Marshal.StringToHGlobalAnsi(type);
            PlcSymbolDesc desc = new PlcSymbolDesc();
            desc.szName = (sbyte*)szName;
            desc.szType = (sbyte*)szType;
            desc.nTypeId = typeId;
            desc.nModRef = refId;
            desc.nOffsetInIo = offset;
            desc.nSize = size;
            // Slot 0 holds the read flag and slot 1 the write flag; Print reads them back in the
            // same order.
            desc.acAccess[0] = read;
            desc.acAccess[1] = write;
            desc.cSwapSize = swapSize;
            PlcSymbolDescWrapper wrapper = new PlcSymbolDescWrapper(&desc);
            Marshal.FreeHGlobal(szName);
            Marshal.FreeHGlobal(szType);
            return wrapper;
        }

        static void Print(PlcSymbolDescWrapper w)
        {
            Console.WriteLine("Name={0} Type={1} TypeId={2} RefId={3} Offset={4} Size={5} Access={6},{7} SwapSize={8}",
                w.Name, w.Type, w.TypeId, w.RefId, w.Offset, w.Size, w.Access[0], w.Access[1], w.SwapSize);
        }
    }
}
