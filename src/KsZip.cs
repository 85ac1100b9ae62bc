/*
 * Wraps DotNetZip behind a COM-visible object to extract, list and create zip and epub archives.
 * Public calls check paths and passwords, then raise Started with the total size in KB, and its
 * handler may cancel. Extract and Archive attach a ZipHandler to the library's progress events, so
 * each entry raises Progress, and Completed fires once the loop or save ends, whatever its result.
 * An archive counts as password protected when the check rejects an empty password. Unzip keeps
 * raising RequestPassword until a correct password arrives or the handler cancels.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using System.IO;
using Ionic.Zip;
using System.Runtime.InteropServices;

namespace Valrodex.Util {

    /// <summary>
    /// COM clients receive the events below through the source interface named here; Started and
    /// RequestPassword handlers stop the call by setting their ref Cancel argument to true.
    /// </summary>
    [ComSourceInterfaces(typeof(IKsZipEvents))]
    [ProgId("Valrodex.Util.KsZip")]
    [Guid("19367516-148D-4F34-AAC3-82909CA4961D")]
    [ClassInterface(ClassInterfaceType.None)]
    [ComVisible(true)]
    public class KsZip : IKsZip {
        public delegate void ProgressEventHandler(KsProgressContainer ProgressContainer);
        public delegate void StartedEventHandler(int TotalFileSizeKB,ref bool Cancel);
        public delegate void CompletedEventHandler();
        public delegate void RequestPasswordEventHandler(KsStringContainer PasswordContainer, ref bool Cancel);
        public event ProgressEventHandler Progress;
        public event StartedEventHandler Started;
        public event CompletedEventHandler Completed;
        public event RequestPasswordEventHandler RequestPassword;
        /// <summary>
        /// Code page for entry names in every ZipFile instance this class opens or creates.
        /// </summary>
        private static string MyZipEncoding = "shift_jis";

        /// <summary>
        /// ファイルサイズ計算
        /// </summary>
        /// <param name="ZipFile">zip/epubファイルパス</param>
        /// <returns>ファイルサイズKB</returns>
        public static int CalcFileSize(string ZipFile) {
            // Returns 0 both for a missing file and for an extension other than .zip or .epub; the
            // match is case-sensitive, so book.EPUB also gives 0.
            if (!IsAcceptFile(ZipFile)) {
                return 0;
            }

            long TotalSize = 0;

            using (ZipFile Zp = new ZipFile(ZipFile, System.Text.Encoding.GetEncoding(MyZipEncoding))) {
                foreach (ZipEntry Entry in Zp) {
                    // Sums uncompressed sizes, so the result is what extraction writes, not the
                    // archive's size on disk.
                    TotalSize += Entry.UncompressedSize;
                }
            }

            // Integer division truncates: entries of 1000, 2000 and 500 bytes total 3500 bytes and
            // report 3 KB.
            return (int)(TotalSize / 1024);
        }

        /// <summary>
        /// ファイルサイズ計算
        /// </summary>
        /// <param name="Files">ファイルパス配列</param>
        /// <returns>ファイルサイズKB</returns>
        public static int CalcFileSize(string[] Files) {
            long TotalSize = 0;
            foreach (string FilePath in Files) {
                // Directories count their whole tree through GetFolderSize; paths that are neither
                // a file nor a directory add nothing.
                if (Directory.Exists(FilePath)) {
                    TotalSize += GetFolderSize(FilePath);
                }

                if (File.Exists(FilePath)) {
                    System.IO.FileInfo fi = new System.IO.FileInfo(FilePath);
                    TotalSize += fi.Length;
                }
            }

            return (int)(TotalSize / 1024);
        }

        /// <summary>
        /// zip/epub判定
        /// </summary>
        /// <param name="ZipFile">対象File</param>
        /// <returns>判定結果</returns>
        private static bool IsAcceptFile(string ZipFile) {
            string[] KnownExtentions = { ".zip", ".epub" };
            if (!File.Exists(ZipFile)) {
                return false;
            }
            // GetExtension keeps the leading dot, which is why the known list includes it.
            string Extention = System.IO.Path.GetExtension(ZipFile);

            foreach (string Known in KnownExtentions) {
                if (Extention == Known) {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// ディレクトリサイズ計算
        /// </summary>
        /// <param name="path">ディレクトリパス</param>
        /// <returns>ディレクトリサイズ</returns>
        public static long GetFolderSize(string path) {
            DirectoryInfo dirInfo = new DirectoryInfo(path);
            return GetFolderSize(dirInfo);
        }

        /// <summary>
        /// ディレクトリサイズ計算
        /// </summary>
        /// <param name="dirInfo">ディレクトリ情報</param>
        /// <returns>ディレクトリサイズ</returns>
        public static long GetFolderSize(DirectoryInfo dirInfo) {
            long size = 0;

            // Adds the files directly in this folder, then recurses into each subfolder, so the
            // total covers the whole tree.
            foreach (FileInfo fInfo in dirInfo.GetFiles()) {
                size += fInfo.Length;
            }

            foreach (DirectoryInfo sdInfo in dirInfo.GetDirectories()) {
                size += GetFolderSize(sdInfo);
            }

            return size;
        }

        /// <summary>
        /// 一時ディレクトリ作成
        /// </summary>
        /// <returns>作成したディレクトリ</returns>
        private static string CreateUniqueTempPath() {
            // テンポラリフォルダを取得
            string tempPath = System.IO.Path.GetTempPath();

            // ランダムなファイル名（拡張子なし）を用いて、
            // テンポラリフォルダ以下でかぶらないフォルダ名を作成
            return System.IO.Path.Combine(tempPath, System.IO.Path.GetFileNameWithoutExtension(System.IO.Path.GetRandomFileName()));
        }

        /// <summary>
        /// ディレクトリ削除
        /// </summary>
        /// <param name="stDirPath">パス</param>
        public static void DeleteDirectory(string stDirPath) {
            DirectoryInfo hDirectoryInfo = new DirectoryInfo(stDirPath);

            DeleteDirectory(hDirectoryInfo);
        }

        /// <summary>
        /// ディレクトリ削除
        /// </summary>
        /// <param name="hDirectoryInfo">ディレクトリ情報</param>
        public static void DeleteDirectory(DirectoryInfo hDirectoryInfo) {
            // Read-only files are made Normal first, because Delete(true) refuses to remove
            // read-only files.
            foreach (FileInfo hFileInfo in hDirectoryInfo.GetFiles()) {
                if ((hFileInfo.Attributes & FileAttributes.ReadOnly) == FileAttributes.ReadOnly) {
                    hFileInfo.Attributes = FileAttributes.Normal;
                }
            }

            // Children go through the same routine, so their files lose ReadOnly before this
            // level's recursive delete.
            foreach (DirectoryInfo hChildDirectoryInfo in hDirectoryInfo.GetDirectories()) {
                DeleteDirectory(hChildDirectoryInfo);
            }

            if ((hDirectoryInfo.Attributes & FileAttributes.ReadOnly) == FileAttributes.ReadOnly) {
                // Setting Attributes to just Directory drops ReadOnly and every other flag on the
                // folder.
                hDirectoryInfo.Attributes = FileAttributes.Directory;
            }

            hDirectoryInfo.Delete(true);
        }

        /// <summary>
        /// パスワード入力イベント起動
        /// </summary>
        /// <param name="PasswordContainer">パスワード</param>
        /// <returns>Cancel状態</returns>
        public bool CauseRequestPassword(KsStringContainer PasswordContainer) {
            // With no subscriber there is no way to get a password, so false is returned and Unzip
            // reports BadPassword.
            if (RequestPassword == null) {
                return false;
            }

            bool IsCancel = false;
            // The handler writes its answer into PasswordContainer and may set IsCancel; true
            // means only that it did not cancel, not that the password is right.
            this.RequestPassword(PasswordContainer, ref IsCancel);
            if (!IsCancel) {
                return true;
            }
            else {
                return false;
            }
        }

        /// <summary>
        /// 進捗イベント起動
        /// </summary>
        /// <param name="ProgressContainer">進捗コンテナ</param>
        public void CauseProgress(KsProgressContainer ProgressContainer) {
            if (Progress != null) {
                this.Progress(ProgressContainer);
            }
        }

        /// <summary>
        /// 開始イベント起動
        /// </summary>
        /// <param name="TotalFileSizeKB">総ファイルサイズKB</param>
        /// <returns>Cancel状態</returns>
        public bool CauseStarted(int TotalFileSizeKB) {
            // Unlike CauseRequestPassword, no subscriber means proceed: the result is true to
            // continue and false only when a handler set Cancel.
            if (Started == null) {
                return true;
            }

            bool IsCancel = false;
            this.Started(TotalFileSizeKB, ref IsCancel);

            if (!IsCancel) {
                return true;
            }
            else {
                return false;
            }
        }

        /// <summary>
        /// 完了イベント起動
        /// </summary>
        public void CauseCompleted() {
            if (Completed != null) {
                this.Completed();
            }
        }

        /// <summary>
        /// ファイル展開
        /// </summary>
        /// <param name="TargetFilePath">ファイルパス</param>
        /// <param name="ExtractDirectory">展開先ディレクトリパス</param>
        /// <returns>正常に展開されたかどうか</returns>
        [DispId(1)]
        public ZipResult Unzip(string TargetFilePath, string ExtractDirectory) {
            // Rejects a null path, a missing archive or a null target before any event fires.
            if (TargetFilePath == null || !File.Exists(TargetFilePath) || ExtractDirectory == null) {
                return ZipResult.Failed;
            }

            // The same container is reused across attempts, so each RequestPassword handler sees
            // the previous wrong entry; for an archive without a password it stays unset and
            // Extract gets a null password.
            KsStringContainer PasswordContainer = new KsStringContainer();
            if (IsPassword(TargetFilePath)) {
                bool IsCorrect = false;
                // Loops until IsEqualPassword accepts the string or a handler cancels; there is no
                // limit on attempts.
                do {
                    if (!CauseRequestPassword(PasswordContainer)) {
                        return ZipResult.BadPassword;
                    }

                    IsCorrect = IsEqualPassword(TargetFilePath, PasswordContainer.GetString());
                } while (!IsCorrect);

            }

            // Extract checks the password once more, then raises Started, Progress and Completed.
            return Extract(TargetFilePath, ExtractDirectory, PasswordContainer.GetString());
        }

        /// <summary>
        /// ファイル展開(with password)
        /// </summary>
        /// <param name="TargetFilePath">ファイルパス</param>
        /// <param name="ExtractDirectory">展開先ディレクトリパス</param>
        /// <param name="Password">パスワード</param>
        /// <returns>正常に展開されたかどうか</returns>
        [DispId(2)]
        public ZipResult UnzipWithPassword(string TargetFilePath, string ExtractDirectory, string Password) {
            // No RequestPassword round here: a wrong Password makes Extract return BadPassword at
            // once.
            return Extract(TargetFilePath, ExtractDirectory, Password);
        }

        /// <summary>
        /// ファイル単体展開
        /// </summary>
        /// <param name="TargetFilePath">zip/epubへのパス</param>
        /// <param name="TargetFileName">展開するファイルへのパス</param>
        /// <param name="ExtractDirectory">展開先ディレクトリパス</param>
        /// <returns>展開結果</returns>
        [DispId(3)]
        public ZipResult UnzipOne(string TargetFilePath, string TargetFileName, string ExtractDirectory) {
            // Protected archives are refused here with Failed, not BadPassword;
            // UnzipOneWithPassword handles them.
            if (!File.Exists(TargetFilePath) || IsPassword(TargetFilePath)) {
                return ZipResult.Failed;
            }

            return ExtractSelectOne(TargetFilePath, TargetFileName, ExtractDirectory);
        }

        [DispId(4)]
        public ZipResult UnzipOneWithPassword(string TargetFilePath, string TargetFileName, string ExtractDirectory, string Password) {
            if (!File.Exists(TargetFilePath)) {
                return ZipResult.Failed;
            }

            // The password is checked against the archive before any extraction starts.
            if (!IsEqualPassword(TargetFilePath, Password)) {
                return ZipResult.BadPassword;
            }

            return ExtractSelectOne(TargetFilePath, TargetFileName, ExtractDirectory, Password);
        }

        /// <summary>
        /// ファイル、ディレクトリ圧縮
        /// </summary>
        /// <param name="ArchiveFiles">圧縮対象ファイル</param>
        /// <param name="ArchivePath">zip/epub化する際のファイルパス</param>
        /// <returns>正常にできたかどうか</returns>
        [DispId(5)]
        public ZipResult Zip(object ArchiveFiles, string ArchivePath) {
            // COM callers pass the list as object; only a string[] is accepted, and null or any
            // other type gives Failed without raising Started.
            if (ArchiveFiles is string[]) {
                return Archive((string[])ArchiveFiles, ArchivePath);
            }
            else {
                return ZipResult.Failed;
            }
        }

        [DispId(6)]
        public ZipResult ZipWithPassword(object ArchiveFiles, string ArchivePath, string Password) {
            if (ArchiveFiles == null) {
                return ZipResult.Failed;
            }

            // Same test as in Zip, done by type name, so only an array of strings passes.
            if (ArchiveFiles.GetType().Name != "String[]") {
                return ZipResult.Failed;
            }

            return Archive((string[])ArchiveFiles, ArchivePath, Password);
        }

        /// <summary>
        /// 該当zip/epub内ファイルリスト取得(１つ下まで)
        /// </summary>
        /// <param name="TargetFilePath">zip/epubへのパス</param>
        /// <returns>ファイルリスト</returns>
        [DispId(7)]
        public ZipEntryNames GetZipEntryNames(string TargetFilePath) {
            if (!File.Exists(TargetFilePath)) {
                return null;
            }

            List<ZipEntryName> Entries = new List<ZipEntryName>();
            string FileName;

            using (ZipFile Zp = new ZipFile(TargetFilePath, System.Text.Encoding.GetEncoding(MyZipEncoding))) {
                List<string> PickUpedEntriesName = new List<string>();
                string TopEntryName;
                foreach (ZipEntry Entry in Zp) {
                    if (Entry.FileName != null) {
                        FileName = Entry.FileName;
                        // Keeps the first path segment of each entry once: entries a/b.txt,
                        // a/c.txt and d.txt give a (directory) and d.txt (file). A segment counts
                        // as a directory when a slash follows it, so a bare a/ entry, which splits
                        // into a and an empty part, also counts.
                        TopEntryName = FileName.Split('/')[0];
                        // The list keeps first-seen order; later entries under the same top name
                        // are skipped.
                        if (!PickUpedEntriesName.Contains(TopEntryName)) {
                            PickUpedEntriesName.Add(TopEntryName);
                            Entries.Add(new ZipEntryName(TopEntryName, (FileName.Split('/').Length > 1)));
                        }
                    }
                }
            }

            return new ZipEntryNames(Entries);
        }

        [DispId(8)]
        public ZipEntryNames GetZipEntryNames2(string TargetFilePath, string SubDirectoryName) {
            // Null, not an empty list, signals a missing archive or an empty subdirectory name.
            if (!File.Exists(TargetFilePath) || string.IsNullOrEmpty(SubDirectoryName)) {
                return null;
            }

            List<ZipEntryName> Entries = new List<ZipEntryName>();

            using (ZipFile Zp = new ZipFile(TargetFilePath, System.Text.Encoding.GetEncoding(MyZipEncoding))) {
                ICollection<ZipEntry> SelectedEntries = Zp.SelectEntries(SubDirectoryName + "/*");
                foreach (ZipEntry SelectedEntry in SelectedEntries) {
                    //母艦になるfolderは無視
                    if (SelectedEntry.IsDirectory && (SelectedEntry.FileName == SubDirectoryName + "/")) {
                        continue;
                    }
                    Entries.Add(new ZipEntryName(SelectedEntry.FileName, SelectedEntry.IsDirectory));
                }
            }

            return new ZipEntryNames(Entries);
        }

        /// <summary>
        /// zip/epubがパスワード付かどうか
        /// </summary>
        /// <param name="TargetFilePath">zip/epubへのパス</param>
        /// <returns>パスワードがついているかどうか</returns>
        [DispId(9)]
        public bool IsPassword(string TargetFilePath) {
            // An archive counts as protected whenever IsEqualPassword rejects an empty password.
            return !IsEqualPassword(TargetFilePath, "");
        }

        /// <summary>
        /// ファイルを使い終わったらからCleanUpしてください。
        /// </summary>
        [DispId(10)]
        public void CleanUp() {
            // The first collection queues unreachable objects with finalizers,
            // WaitForPendingFinalizers lets those run, and the second collection reclaims what
            // they released.
            GC.Collect();
            GC.WaitForPendingFinalizers();
            GC.Collect();
        }

        /// <summary>
        /// zipエントリの展開
        /// </summary>
        /// <param name="Entry">対象</param>
        /// <param name="ExtractDirectory">展開先</param>
        /// <param name="Password">パスワード</param>
        /// <returns>展開成功状況</returns>
        private bool ExtractEntry(ZipEntry Entry, string ExtractDirectory, string Password) {
            bool IsExtracted = false;

            try {
                // An entry whose path would resolve outside ExtractDirectory is skipped and
                // reported as not extracted.
                if (!IsInsideDirectory(ExtractDirectory, Entry.FileName)) {
                    return false;
                }

                if (string.IsNullOrEmpty(Password)) {
                    // Existing files at the target are overwritten without prompting.
                    Entry.Extract(ExtractDirectory, ExtractExistingFileAction.OverwriteSilently);
                }
                else {
                    Entry.ExtractWithPassword(ExtractDirectory, ExtractExistingFileAction.OverwriteSilently, Password);
                }
                IsExtracted = true;
            }
            catch (System.ArgumentException) {
            }
            // Only ArgumentException becomes false; other exceptions from extraction reach the
            // caller.
            return IsExtracted;
        }

        /// <summary>
        /// エントリの展開先が展開先ディレクトリ内に収まるかどうか
        /// </summary>
        /// <param name="BaseDirectory">展開先</param>
        /// <param name="EntryName">エントリ名</param>
        /// <returns>展開先ディレクトリ内かどうか</returns>
        private static bool IsInsideDirectory(string BaseDirectory, string EntryName) {
            // An empty base means the current directory; the trailing separator keeps a sibling
            // such as C:\outer from matching the base C:\out.
            string BasePath = Path.GetFullPath(string.IsNullOrEmpty(BaseDirectory) ? "." : BaseDirectory);
            if (!BasePath.EndsWith(Path.DirectorySeparatorChar.ToString())) {
                BasePath += Path.DirectorySeparatorChar;
            }
            // Leading separators are trimmed so an entry like /etc/x is joined under the base;
            // Path.Combine would otherwise return the rooted second part unchanged.
            string RelativeName = (EntryName ?? "").Replace('/', Path.DirectorySeparatorChar).TrimStart(Path.DirectorySeparatorChar);
            string EntryPath = Path.GetFullPath(Path.Combine(BasePath, RelativeName));
            // Example with base C:\out: a/b.txt resolves to C:\out\a\b.txt and passes, while
            // ../x.txt resolves to C:\x.txt and fails. Case is ignored.
            return EntryPath.StartsWith(BasePath, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// クリーンなパスかチェック
        /// outsideのpathの時は完全パスがが出てくる
        /// 解釈できないパスの場合は""が返る
        /// </summary>
        /// <param name="path">対象パス</param>
        /// <returns>クリーンしたパス</returns>
        private string ToClearPath(string path) {
            if (string.IsNullOrEmpty(path)) {
                return "";
            }

            // Resolves against the process's current directory, not against the archive.
            string SlashPath = path.Replace('/', Path.DirectorySeparatorChar);
            string CurrentPath = System.IO.Directory.GetCurrentDirectory();
            string AbsPath = System.IO.Path.GetFullPath(SlashPath);

            // A path starting with ..\ gives an empty result at once.
            if (SlashPath.StartsWith(".." + Path.DirectorySeparatorChar)) {
                return "";
            }

            // A path naming the current directory itself, such as ".", also gives an empty result.
            if (AbsPath.Equals(CurrentPath)) {
                return "";
            }

            // A result shorter than the current directory plus one separator cannot lie under it,
            // so its absolute form is returned as is.
            if (AbsPath.Length < (CurrentPath.Length + 1)) {
                return AbsPath;
            }

            // Strips the current directory and its separator: with current directory C:\app,
            // sub/a.txt becomes C:\app\sub\a.txt, and removing 7 characters leaves sub\a.txt.
            return AbsPath.Remove(0, (CurrentPath.Length + 1));
        }

        #region internal method
        /// <summary>
        /// ファイル単体展開
        /// </summary>
        /// <param name="TargetFilePath">zip/epubへのパス</param>
        /// <param name="TargetFileName">展開するファイルへのパス</param>
        /// <param name="ExtractDirectory">展開先ディレクトリパス</param>
        private ZipResult ExtractSelectOne(string TargetFilePath, string TargetFileName, string ExtractDirectory, string Password = "") {
            using (ZipFile Zp = new ZipFile(TargetFilePath, System.Text.Encoding.GetEncoding(MyZipEncoding))) {

                // Example: TargetFileName img/a.png gives the file name a.png and the relative
                // path img\a.png, whose directory part img limits the search below.
                string TargetExtractFileName = Path.GetFileName(TargetFileName);
                // The temporary folder path is only built here; the folder comes into existence
                // when an entry is extracted into it.
                string WorkingDirectory = CreateUniqueTempPath();
                string RelativePath = ToClearPath(TargetFileName);

                // An empty relative path for a non-empty name means ToClearPath rejected it,
                // because of a leading ..\ or because it names the current directory itself.
                if (string.IsNullOrEmpty(RelativePath) && !string.IsNullOrEmpty(TargetFileName)) {
                    return ZipResult.Failed;
                }
                string TargetDirectory = Path.GetDirectoryName(RelativePath);
                // Only the first matching entry is handled, because the return inside the loop
                // ends the call; when nothing matches, control falls through to Failed.
                foreach (ZipEntry Entry in Zp.SelectEntries(TargetExtractFileName, TargetDirectory)) {
                    ExtractEntry(Entry, WorkingDirectory, Password);
                    try {
                        // The entry keeps its archive path under the temporary folder, but the
                        // copy drops that path: img/a.png lands as ExtractDirectory\a.png,
                        // replacing any existing file.
                        string SourcePath = Path.Combine(WorkingDirectory, TargetFileName);
                        string DestPath = Path.Combine(ExtractDirectory, Path.GetFileName(TargetFileName));
                        File.Copy(SourcePath, DestPath, true);
                    }
                    catch {
                        // Any copy failure gives Failed, including a source that ExtractEntry
                        // never wrote.
                        return ZipResult.Failed;
                    }
                    finally {
                        // Runs before either return, so the temporary folder is removed on both
                        // success and failure; it exists only when something was written.
                        if (Directory.Exists(WorkingDirectory)) {
                            DeleteDirectory(WorkingDirectory);
                        }
                    }
                    return ZipResult.Complete;
                }
            }
            return ZipResult.Failed;
        }

        /// <summary>
        /// パスワード確認
        /// </summary>
        /// <param name="TargetFilePath">zip/epubへのパス</param>
        /// <param name="ExpectPassword">パスワード</param>
        /// <returns>パスワードが正しいかどうか</returns>
        private bool IsEqualPassword(string TargetFilePath, string ExpectPassword) {
            bool isEqualPassword = false;

            try {
                // BadPasswordException counts as a wrong password; any other exception from the
                // check propagates, except those below.
                isEqualPassword = ZipFile.CheckZipPassword(TargetFilePath, ExpectPassword);
            }
            catch (Ionic.Zip.BadPasswordException) {
                isEqualPassword = false;
            }
            // About one wrong password in 256 passes ZipCrypto's one-byte check; the data it
            // decrypts then fails to inflate, to read or its CRC, which is a wrong password too.
            catch (Exception Ex) when (Ex is Ionic.Zip.BadCrcException || Ex is Ionic.Zip.BadReadException || Ex is Ionic.Zlib.ZlibException) {
                isEqualPassword = false;
            }

            return isEqualPassword;
        }

        /// <summary>
        /// zip/epub解凍
        /// </summary>
        /// <param name="TargetFilePath">対象ファイル</param>
        /// <param name="ExtractDirectory">展開先</param>
        /// <param name="Password">パスワード</param>
        /// <returns>解凍が正しく行われたかどうか</returns>
        private ZipResult Extract(string TargetFilePath, string ExtractDirectory, string Password) {
            // Repeats the argument checks because UnzipWithPassword calls here directly.
            if (TargetFilePath == null || !File.Exists(TargetFilePath) || ExtractDirectory == null) {
                return ZipResult.Failed;
            }

            // The password is verified before Started fires, so a wrong one raises neither Started
            // nor Completed.
            if (!IsEqualPassword(TargetFilePath, Password)) {
                return ZipResult.BadPassword;
            }

            // Started receives the total uncompressed size in KB; a cancel returned here also
            // skips Completed.
            if (!this.CauseStarted(CalcFileSize(TargetFilePath))) {
                return ZipResult.Cancel;
            }

            ZipResult zipResult = ZipResult.Complete;

            using (ZipFile Zp = new ZipFile(TargetFilePath, System.Text.Encoding.GetEncoding(MyZipEncoding))) {
                int FileCount = Zp.Count;

                // ZipHandler numbers progress from 1 up to this entry count and records whether a
                // Progress handler asked to stop.
                ZipHandler Handler = new ZipHandler(this, FileCount);

                Zp.ExtractProgress += new EventHandler<ExtractProgressEventArgs>(Handler.ExtractProgressHandler);

                foreach (ZipEntry Entry in Zp) {
                    // An entry that is not extracted makes the whole call Failed; the rest are
                    // still extracted.
                    if (!ExtractEntry(Entry, ExtractDirectory, Password)) {
                        zipResult = ZipResult.Failed;
                    }
                    // Canceled is read after each entry, so a stop takes effect between entries
                    // and files already written stay on disk.
                    if (Handler.Canceled) {
                        zipResult = ZipResult.Cancel;
                        break;
                    }
                }
            }
            // Raised after the ZipFile is disposed, for Complete, Failed and Cancel alike.
            CauseCompleted();

            return zipResult;
        }

        /// <summary>
        /// ファイル、ファイルディレクトリ圧縮
        /// </summary>
        /// <param name="ArchiveFiles">圧縮対象ファイル</param>
        /// <param name="ArchivePath">zip/epub化する際のファイルパス</param>
        /// <param name="Password">パスワード</param>
        private ZipResult Archive(string[] ArchiveFiles, string ArchivePath, string Password = "") {
            // A cancel from Started returns before any archive is built and without raising
            // Completed.
            if(!this.CauseStarted(CalcFileSize(ArchiveFiles))){
                return ZipResult.Cancel;
            }

            ZipResult zipResult = ZipResult.Complete;

            using (ZipFile Zp = new ZipFile(System.Text.Encoding.GetEncoding(MyZipEncoding))) {

                Zp.CompressionLevel = Ionic.Zlib.CompressionLevel.BestCompression;
                // Zip64 extensions are written only when sizes or entry counts need them.
                Zp.UseZip64WhenSaving = Zip64Option.AsNecessary;

                // The default empty Password leaves entries unencrypted.
                if (Password != "") {
                    Zp.Password = Password;
                }

                foreach (string TargetPath in ArchiveFiles) {
                    // Files go to the archive root, and a folder keeps its own name as top entry,
                    // so C:\docs\report is stored under report/. Paths that are neither a file nor
                    // a directory are skipped without notice.
                    if (File.Exists(TargetPath)) {
                        Zp.AddFile(TargetPath, "");
                    }
                    else if (Directory.Exists(TargetPath)) {
                        string DirectoryName = Path.GetFileName(TargetPath);
                        Zp.AddDirectory(TargetPath, DirectoryName);
                    }
                }

                // No entry count is passed; SaveProgressHandler takes its totals from the
                // library's event arguments.
                ZipHandler Handler = new ZipHandler(this);

                Zp.SaveProgress += new EventHandler<SaveProgressEventArgs>(Handler.SaveProgressHandler);
                // Entries are compressed and written during Save, which raises SaveProgress before
                // each entry; a cancel is known only after Save returns.
                Zp.Save(ArchivePath);

                if (Handler.Canceled) {
                    zipResult = ZipResult.Cancel;
                }
            }

            // Raised after both completed and canceled saves.
            CauseCompleted();

            return zipResult;
        }
        #endregion internal method


    }
}
