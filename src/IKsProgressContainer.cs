/*
 * Exposes progress to COM clients as a current and maximum count, a file path and a Stop request.
 */
using System;
using System.Runtime.InteropServices;

namespace Valrodex.Util
{
    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    [Guid("F5A3CC51-190E-4995-A0B4-ABD4450F68B0")]
    public interface IKsProgressContainer
    {
        /// <summary>
        /// Late-bound callers reach members by these dispatch IDs, so renumbering changes what such
        /// a call reaches.
        /// </summary>
        [DispId(1)]
        Int32 GetCurrent();
        [DispId(2)]
        Int32 GetMax();
        [DispId(3)]
        String GetFilePath();
        [DispId(4)]
        void Stop();
    }
}
