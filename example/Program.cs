/*
 * Command-line driver that zips the files and folders named on the command line, lists the
 * archive's top-level entries and extracts it again. It wires console handlers to KsZip's Started,
 * Progress, Completed and RequestPassword events before any call, so every later operation reports
 * through them. It calls Zip or ZipWithPassword first, and only a Complete result lets it go on to
 * GetZipEntryNames and Unzip.
 */
using System;
using System.Collections.Generic;

namespace Valrodex.Util {
    /// <summary>
    /// Example caller doing a COM host's part: zips what the command line names, lists the archive
    /// and unzips it, printing each ZipResult.
    /// Usage: Example.exe [-p Password] Archive.zip ExtractDirectory FileOrFolder...
    /// </summary>
    static class Program {
        static int Main(string[] Args) {
            List<string> Rest = new List<string>(Args);
            string Password = null;
            // The -p switch is recognised only as the first argument and only when a value follows
            // it. Both are then removed, so the positional indexes below stay the same with or
            // without a password.
            if (Rest.Count > 1 && Rest[0] == "-p") {
                Password = Rest[1];
                Rest.RemoveRange(0, 2);
            }
            // The archive path, the extract directory and at least one source are required. Exit
            // code 2 marks a usage error; 1 marks a failed zip.
            if (Rest.Count < 3) {
                Console.Error.WriteLine("usage: Example.exe [-p Password] Archive.zip ExtractDirectory FileOrFolder...");
                return 2;
            }
            string ArchivePath = Rest[0];
            string ExtractDirectory = Rest[1];
            string[] ArchiveFiles = Rest.GetRange(2, Rest.Count - 2).ToArray();

            KsZip Zip = new KsZip();
            // The handler never sets Cancel, so the operation always goes on past Started.
            Zip.Started += (int TotalFileSizeKB, ref bool Cancel) => Console.WriteLine("Started\t{0} KB", TotalFileSizeKB);
            Zip.Progress += ProgressContainer => Console.WriteLine("Progress\t{0}/{1} {2}",
                ProgressContainer.GetCurrent(), ProgressContainer.GetMax(), ProgressContainer.GetFilePath());
            Zip.Completed += () => Console.WriteLine("Completed");
            // If an encrypted archive is extracted, Unzip asks through this handler. An empty line
            // sets Cancel; otherwise the typed text is passed back in the container.
            Zip.RequestPassword += (KsStringContainer PasswordContainer, ref bool Cancel) => {
                Console.Write("Password (empty line cancels): ");
                string Line = Console.ReadLine();
                if (string.IsNullOrEmpty(Line)) {
                    Cancel = true;
                    return;
                }
                PasswordContainer.SetString(Line);
            };

            ZipResult Result = Password == null
                ? Zip.Zip(ArchiveFiles, ArchivePath)
                : Zip.ZipWithPassword(ArchiveFiles, ArchivePath, Password);
            Console.WriteLine("Zip: {0}", Result);
            // Any result other than Complete stops here, so the listing and extraction run only on
            // an archive that was written.
            if (Result != ZipResult.Complete) {
                return 1;
            }

            ZipEntryNames Names = Zip.GetZipEntryNames(ArchivePath);
            for (int i = 0; i < Names.Count(); i++) {
                Console.WriteLine("{0}{1}", Names.Item(i).IsDirectory() ? "[d]" : "[f]", Names.Item(i).GetName());
            }

            // The Unzip result is printed, but the exit code stays 0 whatever it is.
            Console.WriteLine("Unzip: {0}", Zip.Unzip(ArchivePath, ExtractDirectory));
            return 0;
        }
    }
}
