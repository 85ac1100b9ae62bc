/*
 * Read-only list of ZipEntryName objects, accessed by index, returned by KsZip's listing methods.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;

namespace Valrodex.Util {
    [ClassInterface(ClassInterfaceType.None)]
    [Guid("6D60E83C-4E44-4E9D-A6FC-03664902144A")]
    [ComVisible(true)]
    public class ZipEntryNames : IZipEntryNames {
        private List<ZipEntryName> ZipEntries = new List<ZipEntryName>();

        public ZipEntryNames(ICollection<ZipEntryName> Entries) {
            ZipEntries.Clear();
            // Copies the entries, so later changes to the caller's collection are not seen here.
            ZipEntries.AddRange(Entries);
        }

        [DispId(1)]
        public int Count() {
            if (ZipEntries != null) {
                return ZipEntries.Count;
            }
            else {
                return 0;
            }
        }

        [DispId(2)]
        public ZipEntryName Item(int Index) {
            if (ZipEntries == null) {
                return null;
            }

            // An index at or past Count yields null rather than an exception; for example, Item(3)
            // on three entries returns null.
            if (Index >= ZipEntries.Count) {
                return null;
            }

            return ZipEntries[Index];
        }
    }
}
