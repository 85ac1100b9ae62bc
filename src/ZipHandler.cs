/*
 * Bridges DotNetZip progress events to KsZip: each extract or save step builds a
 * KsProgressContainer, raises Progress through the parent, and copies the handler's StopFlag into
 * the library's Cancel field and into Canceled, which KsZip reads after each extracted entry or
 * after Save.
 */
using Ionic.Zip;
using System.Runtime.InteropServices;

namespace Valrodex.Util {
    [ComVisible(false)]
    public class ZipHandler {
        private KsZip Parent;
        private int MaxExtractCount;
        private int CurrentExtractCount;
        public bool Canceled { get; set; }

        public ZipHandler(KsZip parent, int MaxExtractFileCount = 0) { 
            this.Parent = parent;
            this.MaxExtractCount = MaxExtractFileCount; 
            this.CurrentExtractCount = 0; 
        }

        public void ExtractProgressHandler(object sender, ExtractProgressEventArgs e) {
            // Only the before-entry event counts, so the third entry reports 3 of MaxExtractCount.
            if (e.EventType == ZipProgressEventType.Extracting_BeforeExtractEntry) {
                this.CurrentExtractCount++;

                KsProgressContainer ProgressContainer = new KsProgressContainer(
                    this.CurrentExtractCount, this.MaxExtractCount, e.CurrentEntry.FileName);
                this.Parent.CauseProgress(ProgressContainer);
                e.Cancel = ProgressContainer.StopFlag;
                this.Canceled = e.Cancel;
            }
        }

        public void SaveProgressHandler(object sender, SaveProgressEventArgs e) {
            // Reports EntriesSaved + 1 so the entry about to be written is numbered from 1; a
            // total of zero raises nothing.
            if (e.EventType == ZipProgressEventType.Saving_BeforeWriteEntry && e.EntriesTotal != 0) {
                KsProgressContainer ProgressContainer = new KsProgressContainer(
                    e.EntriesSaved + 1, e.EntriesTotal, e.CurrentEntry.FileName);
    			this.Parent.CauseProgress(ProgressContainer);
                e.Cancel = ProgressContainer.StopFlag;
                this.Canceled = e.Cancel;
            }
        }


    }
}
