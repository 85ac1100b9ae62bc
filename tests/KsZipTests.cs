/*
 * Exercises KsZip end to end against real temporary files. Archives are built either by KsZip
 * itself or by DotNetZip through MakeZip. They are then read back with DotNetZip or the file
 * system to check contents, event order, cancellation, password handling and path containment.
 * Each test works in its own random temp directory from NewDir, which is never deleted. The last
 * test drives RunnerForm by clicking its Run button and checks the file it extracts.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Ionic.Zip;
using Xunit;

namespace Valrodex.Util.Tests
{
    public class KsZipTests
    {
        /// <summary>
        /// MakeZip and the DotNetZip reads both use this encoding, so Japanese entry names such as
        /// 表紙.txt keep the same name on both sides.
        /// </summary>
        static readonly Encoding ShiftJis = Encoding.GetEncoding("shift_jis");

        static string NewDir()
        {
            string dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(dir);
            return dir;
        }

        /// <summary>Writes an archive of name/content pairs; a null content makes a folder entry.</summary>
        static string MakeZip(string dir, string password, params string[] namesAndContents)
        {
            // A random file name lets one test build several archives in the same directory
            // without them overwriting each other.
            string path = Path.Combine(dir, Path.GetRandomFileName() + ".zip");
            using (ZipFile zip = new ZipFile(ShiftJis))
            {
                // A null password leaves the entries unencrypted.
                zip.Password = password;
                // Arguments are read in name/content pairs, so an odd count would index past the
                // end on the last name.
                for (int i = 0; i < namesAndContents.Length; i += 2)
                {
                    if (namesAndContents[i + 1] == null)
                        zip.AddDirectoryByName(namesAndContents[i]);
                    else
                        zip.AddEntry(namesAndContents[i], namesAndContents[i + 1]);
                }
                zip.Save(path);
            }
            return path;
        }

        static string[] Names(ZipEntryNames names)
        {
            // Each entry becomes one string, with folders prefixed "[d]", so a whole listing can
            // be compared against a plain array.
            return Enumerable.Range(0, names.Count())
                .Select(i => (names.Item(i).IsDirectory() ? "[d]" : "") + names.Item(i).GetName()).ToArray();
        }

        [Fact]
        public void Zip_WritesFilesAndFolders_RaisesEvents_AndCancels()
        {
            string dir = NewDir();
            string file = Path.Combine(dir, "表紙.txt");
            File.WriteAllText(file, "cover");
            Directory.CreateDirectory(Path.Combine(dir, "docs", "sub"));
            File.WriteAllText(Path.Combine(dir, "docs", "sub", "a.txt"), "a");
            string[] sources = { file, Path.Combine(dir, "docs") };
            string archive = Path.Combine(dir, "out.zip");

            var zip = new KsZip();
            var log = new List<string>();
            zip.Started += (int kb, ref bool cancel) => log.Add("started");
            zip.Progress += p => log.Add(p.GetCurrent() + "/" + p.GetMax());
            zip.Completed += () => log.Add("completed");

            Assert.Equal(ZipResult.Complete, zip.Zip(sources, archive));
            using (ZipFile read = ZipFile.Read(archive, new ReadOptions { Encoding = ShiftJis }))
            {
                Assert.Equal("cover", new StreamReader(read["表紙.txt"].OpenReader()).ReadToEnd());
                Assert.NotNull(read["docs/sub/a.txt"]);
                int n = read.Count;
                var expected = new List<string> { "started" };
                // The expected log is one Progress per archive entry, counting up to the entry
                // total. For example, with n = 4 the log is started, 1/4, 2/4, 3/4, 4/4,
                // completed.
                expected.AddRange(Enumerable.Range(1, n).Select(i => i + "/" + n));
                expected.Add("completed");
                Assert.Equal(expected, log);
            }

            var canceling = new KsZip();
            // Setting Cancel in Started must stop the operation before the output archive file is
            // created.
            canceling.Started += (int kb, ref bool cancel) => cancel = true;
            string canceled = Path.Combine(dir, "canceled.zip");
            Assert.Equal(ZipResult.Cancel, canceling.Zip(sources, canceled));
            Assert.False(File.Exists(canceled));

            var stopping = new KsZip();
            // Calling Stop from the first Progress callback must also end with Cancel.
            stopping.Progress += p => p.Stop();
            Assert.Equal(ZipResult.Cancel, stopping.Zip(sources, Path.Combine(dir, "stopped.zip")));

            // A second Zip onto the archive that already exists, this time passing a List, must
            // report Failed.
            Assert.Equal(ZipResult.Failed, zip.Zip(new List<string>(sources), archive));
        }

        [Fact]
        public void ZipWithPassword_EncryptsTheArchive()
        {
            string dir = NewDir();
            string file = Path.Combine(dir, "a.txt");
            File.WriteAllText(file, "a");
            string locked = Path.Combine(dir, "locked.zip");
            string plain = Path.Combine(dir, "plain.zip");
            var zip = new KsZip();

            Assert.Equal(ZipResult.Complete, zip.ZipWithPassword(new[] { file }, locked, "pw"));
            Assert.Equal(ZipResult.Complete, zip.Zip(new[] { file }, plain));
            Assert.True(zip.IsPassword(locked));
            Assert.False(zip.IsPassword(plain));
        }

        [Fact]
        public void Unzip_ExtractsAll_AsksForPassword_AndStaysInsideTarget()
        {
            string dir = NewDir();
            var zip = new KsZip();
            string plainOut = Path.Combine(dir, "plain");
            // The "empty/" pair has null content, so it becomes a folder entry. Extraction must
            // still create that folder even though it holds no files.
            Assert.Equal(ZipResult.Complete, zip.Unzip(MakeZip(dir, null, "a.txt", "a", "docs/sub/b.txt", "b", "empty/", null), plainOut));
            Assert.Equal("a", File.ReadAllText(Path.Combine(plainOut, "a.txt")));
            Assert.Equal("b", File.ReadAllText(Path.Combine(plainOut, "docs", "sub", "b.txt")));
            Assert.True(Directory.Exists(Path.Combine(plainOut, "empty")));

            string two = MakeZip(dir, null, "a.txt", "a", "b.txt", "b");
            var canceling = new KsZip();
            canceling.Started += (int kb, ref bool cancel) => cancel = true;
            Assert.Equal(ZipResult.Cancel, canceling.Unzip(two, Path.Combine(dir, "canceled")));
            // Cancelling in Started must leave the target directory uncreated.
            Assert.False(Directory.Exists(Path.Combine(dir, "canceled")));
            var stopping = new KsZip();
            stopping.Progress += p => p.Stop();
            int completed = 0;
            stopping.Completed += () => completed++;
            string stopped = Path.Combine(dir, "stopped");
            Assert.Equal(ZipResult.Cancel, stopping.Unzip(two, stopped));
            // Completed still fires exactly once after a Stop. The second entry, b.txt, must not
            // be written.
            Assert.Equal(1, completed);
            Assert.False(File.Exists(Path.Combine(stopped, "b.txt")));

            string locked = MakeZip(dir, "right", "a.txt", "secret");
            var tries = new Queue<string>(new[] { "wrong", "right" });
            int asked = 0;
            // The handler answers "wrong" first and then "right". The asked count of 2 shows that
            // Unzip asks again after a bad password rather than giving up.
            zip.RequestPassword += (KsStringContainer box, ref bool cancel) => { asked++; box.SetString(tries.Dequeue()); };
            string lockedOut = Path.Combine(dir, "locked");
            Assert.Equal(ZipResult.Complete, zip.Unzip(locked, lockedOut));
            Assert.Equal(2, asked);
            Assert.Equal("secret", File.ReadAllText(Path.Combine(lockedOut, "a.txt")));

            // With no RequestPassword handler attached, an encrypted archive yields BadPassword.
            Assert.Equal(ZipResult.BadPassword, new KsZip().Unzip(locked, Path.Combine(dir, "nohandler")));

            string evil = Path.Combine(dir, "evil.zip");
            using (ZipFile z = new ZipFile())
            {
                // The entry is renamed after it is added, so the archive holds a name that climbs
                // one folder above the extract target.
                z.AddEntry("placeholder.txt", "x").FileName = "../x.txt";
                z.Save(evil);
            }
            // Nesting the target one level under "inner" gives a parent folder where an escaping
            // ../x.txt would land.
            string inner = Path.Combine(dir, "inner", "target");
            zip.Unzip(evil, inner);
            Assert.False(File.Exists(Path.Combine(dir, "inner", "x.txt")));
        }

        [Fact]
        public void UnzipWithPassword_WrongPasswordWritesNothing()
        {
            string dir = NewDir();
            string locked = MakeZip(dir, "right", "a.txt", "secret");
            string target = Path.Combine(dir, "out");
            Directory.CreateDirectory(target);

            // About one wrong password in 256 passes ZipCrypto's one-byte check, so many are tried.
            var zip = new KsZip();
            // With 3000 tries, about 12 wrong passwords are expected to get past that check. The
            // assertions show that these still report BadPassword, and the empty directory shows
            // they write nothing.
            for (int i = 0; i < 3000; i++)
                Assert.Equal(ZipResult.BadPassword, zip.UnzipWithPassword(locked, target, "wrong" + i));
            Assert.Empty(Directory.GetFileSystemEntries(target));
        }

        [Fact]
        public void UnzipOne_WritesOneEntryFlat()
        {
            string dir = NewDir();
            string target = Path.Combine(dir, "out");
            Directory.CreateDirectory(target);
            var zip = new KsZip();

            string plain = MakeZip(dir, null, "top.txt", "top", "docs/sub/a.txt", "a", "docs/sub/b.txt", "b");
            Assert.Equal(ZipResult.Complete, zip.UnzipOne(plain, "docs/sub/a.txt", target));
            // Only a.txt appears directly in the target, with no docs/sub folders, so UnzipOne
            // writes the entry without its folder path.
            Assert.Equal(new[] { Path.Combine(target, "a.txt") }, Directory.GetFileSystemEntries(target));
            Assert.Equal("a", File.ReadAllText(Path.Combine(target, "a.txt")));
            // Asking for a name that is not in the archive reports Failed.
            Assert.Equal(ZipResult.Failed, zip.UnzipOne(plain, "../x.txt", target));

            string locked = MakeZip(dir, "right", "docs/c.txt", "c");
            // An encrypted entry taken without a password reports Failed, while a wrong password
            // reports BadPassword and leaves no file behind.
            Assert.Equal(ZipResult.Failed, zip.UnzipOne(locked, "docs/c.txt", target));
            Assert.Equal(ZipResult.BadPassword, zip.UnzipOneWithPassword(locked, "docs/c.txt", target, "wrong"));
            Assert.False(File.Exists(Path.Combine(target, "c.txt")));
            Assert.Equal(ZipResult.Complete, zip.UnzipOneWithPassword(locked, "docs/c.txt", target, "right"));
            Assert.Equal("c", File.ReadAllText(Path.Combine(target, "c.txt")));
        }

        [Fact]
        public void GetZipEntryNames_ListsTopLevelAndSubfolder()
        {
            string dir = NewDir();
            string archive = MakeZip(dir, null, "mimetype", "x", "OEBPS/", null, "OEBPS/a.xhtml", "a", "OEBPS/text/", null, "OEBPS/text/nav.xhtml", "n", "表紙.txt", "c");
            var zip = new KsZip();

            // The top-level listing shows folders by name without a trailing slash. Files and
            // folders nested inside them are left out, and archive order is kept.
            Assert.Equal(new[] { "mimetype", "[d]OEBPS", "表紙.txt" }, Names(zip.GetZipEntryNames(archive)));
            // A missing archive yields null rather than an empty listing.
            Assert.Null(zip.GetZipEntryNames(Path.Combine(dir, "missing.zip")));
            // GetZipEntryNames2 lists everything under the given folder by full path. Folder
            // entries keep their trailing slash there.
            Assert.Equal(new[] { "OEBPS/a.xhtml", "[d]OEBPS/text/", "OEBPS/text/nav.xhtml" }, Names(zip.GetZipEntryNames2(archive, "OEBPS")));
        }

        [Fact]
        public void RunnerForm_Go_ExtractsNavFromTheFixedEpub()
        {
            string dir = NewDir();
            string epub = MakeZip(dir, null, "mimetype", "application/epub+zip", "OEBPS/text/nav.xhtml", "<nav/>");
            // Path.Combine returns a rooted second argument unchanged, so the archive and the
            // target sit at those absolute paths rather than under dir.
            File.Move(epub, Path.Combine(dir, @"D:\user01\Desktop\1 - コピー.epub.zip"));
            string target = Path.Combine(dir, @"C:\Users\user01\Desktop");
            Directory.CreateDirectory(target);

            string previous = Environment.CurrentDirectory;
            // The current directory is changed for the form's run and restored in the finally
            // block, so later tests in the same process are not affected.
            Environment.CurrentDirectory = dir;
            try
            {
                using (var form = new RunnerForm())
                {
                    // PerformClick does nothing on a button that cannot be selected, so the form
                    // is shown first. The button is found by its Name key, "Run".
                    form.Show();
                    ((Button)form.Controls["Run"]).PerformClick();
                }
            }
            finally
            {
                Environment.CurrentDirectory = previous;
            }
            Assert.Equal("<nav/>", File.ReadAllText(Path.Combine(target, "nav.xhtml")));
        }
    }
}
