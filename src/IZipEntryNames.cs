/*
 * Gives COM callers an indexed set of entries: Count returns the size and Item returns the entry
 * at an Int32 index.
 */
using System;
using System.Runtime.InteropServices;

namespace Valrodex.Util
{
    [ComVisible(true)]
    [Guid("262E1BCB-B6D0-40BE-95FB-420E9186F133")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IZipEntryNames
    {
        [DispId(1)]
        Int32 Count();
        
        [DispId(2)]
        ZipEntryName Item(Int32 Index);
    }
}
