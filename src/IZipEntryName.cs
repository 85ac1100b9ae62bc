/*
 * Describes one archive entry for COM callers: its name and whether it is a directory.
 */
using System;
using System.Runtime.InteropServices;

namespace Valrodex.Util
{
    [ComVisible(true)]
    [Guid("38935052-EC16-4C7E-9CF9-0D40C6F7DCF6")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IZipEntryName
    {
        [DispId(1)]
        String GetName();
        [DispId(2)]
        bool IsDirectory();
    }
}
