/*
 * Carries one progress report to Progress handlers: the position, the total and the entry name are
 * fixed at construction and read through the getters, and Stop is the only mutator. After the
 * event returns, ZipHandler reads StopFlag and turns it into a cancel request for the running zip
 * operation.
 */
using System;
using System.Runtime.InteropServices;

namespace Valrodex.Util {
    [ClassInterface(ClassInterfaceType.None)]
    [Guid("23124060-5D0E-47BE-9E5B-599DAEA0B9D9")]
    [ComVisible(true)]
    public class KsProgressContainer : IKsProgressContainer {
        private int CurrentValue { get; set; }
        private int MaxValue { get; set; }
        private string FilePath { get; set; }
        public bool StopFlag { get; set; }

        public KsProgressContainer(int Current, int Max, string FilePath) {
            this.CurrentValue = Current;
            this.MaxValue = Max;
            this.FilePath = FilePath;
            this.StopFlag = false;
        }

        [DispId(1)]
        public int GetCurrent() {
            return this.CurrentValue;
        }

        [DispId(2)]
        public int GetMax() {
            return this.MaxValue;
        }

        [DispId(3)]
        public string GetFilePath() {
            return this.FilePath;
        }

        [DispId(4)]
        public void Stop() {
            this.StopFlag = true;
        }
    }
}
