/*
 * Holds a single string that COM callers can read and replace through a dual interface with fixed
 * dispatch IDs.
 */
using System;
using System.Runtime.InteropServices;

namespace Valrodex.Util
{
    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    [Guid("E1C0843A-15CB-4010-BD84-4E1A158DD7A3")]
    public interface IKsStringContainer
    {
        [DispId(1)]
        String GetString();
        [DispId(2)]
        void SetString(String aString);
    }
}
