/*
 * Mutable string holder handed to a RequestPassword handler, which returns the entered password by
 * calling SetString; GetString yields null until then.
 */
using System;
using System.Runtime.InteropServices;

namespace Valrodex.Util {
    [ClassInterface(ClassInterfaceType.None)]
    [Guid("D1906550-3C94-461F-8118-648AE9B7E8F7")]
    [ComVisible(true)]
    public class KsStringContainer : IKsStringContainer {
        private string String_ { get; set; }

        [DispId(1)]
        public string GetString() {
            return this.String_;
        }

        [DispId(2)]
        public void SetString(string aString) {
            this.String_ = aString;
        }
    }
}
