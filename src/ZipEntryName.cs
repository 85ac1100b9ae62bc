/*
 * Immutable pair of an archive entry name and a directory flag, built by KsZip's listing methods
 * and read by COM callers through GetName and IsDirectory.
 */
using System;
using System.Runtime.InteropServices;

namespace Valrodex.Util {
    [ClassInterface(ClassInterfaceType.None)]
    [ComVisible(true)]
    [Guid("BEF553B2-950D-4494-AFC5-922B3ED81D7A")]
    public class ZipEntryName : IZipEntryName {

        private string Name;
        private bool IsDir;

        public ZipEntryName(string Name, bool IsDirectory) {
            this.Name = Name;
            this.IsDir = IsDirectory;
        }

        [DispId(1)]
        public string GetName() {
            return this.Name;
        }

        [DispId(2)]
        public bool IsDirectory() {
            return this.IsDir;
        }

    }
}
