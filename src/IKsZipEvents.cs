/*
 * Carries events to COM clients through a dispatch-only interface: progress updates, a start
 * notice with the total size, completion and a password request.
 */
using System;
using System.Runtime.InteropServices;

namespace Valrodex.Util
{
    /// <summary>
    /// IKsZipインターフェイス用イベント
    /// </summary>
    [ComVisible(true)]
    [Guid("E6E5053C-7B4D-47CA-94E4-8B872FCE8F0B")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IKsZipEvents
    {
        [DispId(1)]
        void Progress(KsProgressContainer ProgressContainer);

        /// <summary>
        /// Cancel is passed by reference, so a value the handler assigns goes back to the code
        /// raising the event.
        /// </summary>
        [DispId(2)]

        void Started(Int32 TotalFileSizeKB, ref Boolean Cancel);

        [DispId(3)]
        void Completed();

        [DispId(4)]
        void RequestPassword(KsStringContainer PasswordContainer, ref Boolean Cancel);
    }
}
