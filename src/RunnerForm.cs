/*
 * A Windows Forms window with one Go button that runs a KsZip instance through a fixed exercise.
 * Clicking the button creates a new KsZip and attaches four handlers that write to the console or
 * show a dialog. It then extracts one entry from an archive. The static field holds the instance,
 * so every helper that calls it needs Run_Click to have run first. The other helpers call KsZip's
 * zip, unzip, password-check and entry-listing methods on fixed paths, and one builds a
 * self-extracting archive directly with DotNetZip.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;
using System.Threading;
using Ionic.Zip;

namespace Valrodex.Util
{
    /// <summary>
    /// 内部動作確認用のフォーム
    /// </summary>
    [ComVisible(false)]
    public class RunnerForm : Form
    {
        /// <summary>
        /// Static, so all instances of the form share it. Each click replaces it, and the handlers
        /// attached to an earlier object stay on that object.
        /// </summary>
        static KsZip m_zip;

        private IContainer components;
        private Button Run;

        public RunnerForm()
        {
            InitializeComponent();
        }



        /// <summary>
        /// Go ボタン 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Run_Click(object sender, EventArgs e)
        {
            // ZIP インスタンス生成
            try
            {
                // SetAllEvents must run after construction because it dereferences this field. If
                // either step throws, the exception is printed and no extraction is attempted.
                m_zip = new KsZip();
                SetAllEvents();
            }
            catch (Exception E)
            {
                Console.WriteLine("Exception when creating Internet Explorer object {0}", E);
                return;
            }
            // Runs only after the events are attached, so the progress and password callbacks can
            // fire during extraction.
            TestUnzipOne22();
        }

        //===============================================
        // イベントハンドラ
        //===============================================

        private void SetAllEvents()
        {
            // A new KsZip is created before each call to this method, so the handlers are attached
            // once per instance and do not pile up.
            m_zip.Progress += new KsZip.ProgressEventHandler(OnProgress);
            m_zip.Started += new KsZip.StartedEventHandler(OnStarted);
            m_zip.Completed += new KsZip.CompletedEventHandler(OnCompleted);
            m_zip.RequestPassword += new KsZip.RequestPasswordEventHandler(OnRequestPassword);
        }

        private static void OnProgress(KsProgressContainer Progress)
        {
            // Only prints the current value, maximum, path and StopFlag. Nothing here changes the
            // flag.
            Console.WriteLine("OnProgress\t{0} {1} {2} {3}", Progress.GetCurrent(), Progress.GetMax(), Progress.GetFilePath(), Progress.StopFlag);
        }

        /// <summary>
        /// Cancel is left as it is, so this handler never stops the operation.
        /// </summary>
        private static void OnStarted(int TotalKB, ref bool Cancel)
        {
            Console.WriteLine("OnStarted\t総ファイルサイズ {0}", TotalKB);
        }

        private static void OnCompleted()
        {
            Console.WriteLine("OnCompleted\t処理完了しました！");
        }

        /// <summary>
        /// Choosing Cancel in the dialog sets Cancel to true and returns before any password is
        /// stored. Choosing OK stores a fixed string in the container and prints what the container
        /// returns.
        /// </summary>
        private static void OnRequestPassword(KsStringContainer container, ref bool Cancel)
        {
            if (MessageBox.Show("パスワード入力？", "pw", MessageBoxButtons.OKCancel) == DialogResult.Cancel)
            {
                Cancel = true;
                return;
            }
            container.SetString("test2");
            Console.WriteLine("OnRequestPassword\t{0}", container.GetString());
        }


        /// <summary>
        /// .Netのライブラリを使って自己解凍ファイルを作る
        /// </summary>
        private void MakeDotNetExe()
        {
            using (ZipFile zip = new ZipFile(System.Text.Encoding.GetEncoding("utf-8")))
            {
                // 暗号化設定
                zip.Password = "pass";
                // Uses WinZip AES-256 encryption, and Zip64 only when sizes require it.
                zip.Encryption = EncryptionAlgorithm.WinZipAes256;
                zip.UseZip64WhenSaving = Ionic.Zip.Zip64Option.AsNecessary;

                // ファイルを追加
                string wkDir = @"C:\Users\user01\Desktop\ZIP作業所\Hoge\";
                // The empty directory argument places each file at the root of the archive.
                zip.AddFile(Path.Combine(wkDir, "VALRODEX Office.docx"), "");
                zip.AddFile(Path.Combine(wkDir, "VALRODEX Office配布.docx"), "");
                zip.AddFile(Path.Combine(wkDir, "クイックビュー検討資料.docx"), "");
                // 出力
                zip.SaveSelfExtractor(@"C:\Users\user01\Desktop\ZIP作業所\サンプル.exe", SelfExtractorFlavor.WinFormsApplication);
            }

        }

        private void TestIsPassword()
        {
            m_zip.IsPassword(@"D:\Projects\VS2010\Unzip\TestKsZip\worktest\extract\passwd.zip");
        }

        private void TestZip( bool OnProgress )
        {

            string output = @"C:\Users\user01\Desktop\ZIP作業所\Archive\圧縮テスト3.zip";

            // Mixes a whole folder with single files, which are passed as one array together with
            // the output path.
            List<string> source = new List<string>();
            // フォルダまるごと
            source.Add(@"C:\Users\user01\Desktop\ZIP作業所\Hoge");
            // word にパスワードがついている
            source.Add(@"C:\Users\user01\Desktop\ZIP作業所\doc.docx");
            // 実行ファイルもok
            source.Add(@"C:\Users\user01\Desktop\ZIP作業所\OverTime.exe");
            // 実行
            m_zip.Zip(source.ToArray(), output);
        }


        private void TestUnzipWithpassword()
        {

            string src = @"C:\Users\user01\Desktop\ZIP作業所\pw.zip";
            // Extracts into the folder that holds the archive.
            m_zip.Unzip(src, Path.GetDirectoryName(src) );

        }


        private void TestUnzip( bool OnProgress )
        {

            string src = @"C:\Users\user01\Desktop\ZIP作業所\圧縮テスト.zip";
            m_zip.Unzip(src, Path.GetDirectoryName( src ) );

        }

        private void TestUnzipOne()
        {
            string src = @"C:\Users\user01\Desktop\ZIP作業所\mygenji.epub";
            string dst = @"C:\Users\user01\Desktop\ZIP作業所\Extracted";
            
            
            // Entry names use forward slashes, as stored in the archive. Each call extracts one
            // entry into dst.
            m_zip.UnzipOne(src, @"META-INF/container.xml", dst);
            m_zip.UnzipOne(src, @"OEBPS/content.opf", dst);
        }

         
        /// <summary>
        /// 自己解凍ファイルのテスト
        /// </summary>
        private void TestAutoExtractor()
        {
            string src = @"C:\Users\user01\Desktop\ZIP作業所\KsDaisyDownload.exe";

            ProcessStartInfo pi = new ProcessStartInfo( src , "/o /n /h");
            // Process.Start returns without waiting for the program to exit, so the sleep only
            // pauses this thread and does not wait for extraction to finish.
            Process.Start(pi);

            Thread.Sleep(1000);

        }

        /// <summary>
        /// ZIP ファイルだったら中のファイル名を取得するdo
        /// </summary>
        /// <param name="Target"></param>
        /// <param name="SubDir"></param>
        private void TestGetZipEntryNamesDo(string Target, string SubDir)
        {
            // sw holds the summary and sw2 holds the per-entry lines. This lets the counts, which
            // are known only after the loop, appear above the listing.
            using (StringWriter sw = new StringWriter())
            {
                using (StringWriter sw2 = new StringWriter())
                {

                    Stopwatch sw3 = new Stopwatch();
                    // The timing covers the lookup and the building of the lines, but not the
                    // dialog.
                    sw3.Start();


                    ZipEntryNames names = null;
                    // A null or empty SubDir selects GetZipEntryNames. Any other value calls
                    // GetZipEntryNames2 with that subdirectory.
                    if (string.IsNullOrEmpty(SubDir))
                    {
                        names = m_zip.GetZipEntryNames(Target);
                    }
                    else
                    {
                        names = m_zip.GetZipEntryNames2( Target, SubDir );
                    }

                    // 取得結果表示
                    int dCount = 0;
                    int fCount = 0;
                    // Each entry is sorted by IsDirectory into the [d] or [f] group. For example,
                    // three files and one folder give fCount 3 and dCount 1.
                    for (int i = 0; i < names.Count(); i++)
                    {
                        if (names.Item(i).IsDirectory())
                        {
                            dCount++;
                            sw2.WriteLine("[d]" + names.Item(i).GetName());
                        }
                        else
                        {
                            fCount++;
                            sw2.WriteLine("[f]" + names.Item(i).GetName());
                        }
                    }
                    sw3.Stop();

                    long elapsed = sw3.ElapsedMilliseconds;
                    sw.WriteLine(string.Format("処理時間：{0}ms", elapsed));
                    // A null or empty SubDir is shown as "なし".
                    sw.WriteLine(string.Format("サブディレクトリ指定「{0}」", string.IsNullOrEmpty(SubDir) ? "なし": SubDir));

                    sw.WriteLine("ファイル数：" + fCount);
                    sw.WriteLine("フォルダ数：" + dCount);
                    sw.WriteLine("---------------------");
                    sw.WriteLine(sw2.ToString());
                }
                // Shown after the inner writer is disposed. Its text was already copied into sw.
                MessageBox.Show(sw.ToString());
            }
        }

        private void TestGetZipEntryNames()
        {
            TestGetZipEntryNamesDo(@"D:\Projects\VS2010\Unzip\TestKsZip\worktest\extract\target.zip" , "");

            TestGetZipEntryNamesDo(@"C:\Users\user01\Desktop\ZIP作業所\圧縮テスト.zip" , "");            
        }

        private void TestGetZipEntryNames22()
        {
            TestGetZipEntryNamesDo(@"D:\user01\Desktop\1 - コピー.epub.zip" , "");
            // Lists the same archive twice, first in full and then limited to OEBPS.
            TestGetZipEntryNamesDo(@"D:\user01\Desktop\1 - コピー.epub.zip" , "OEBPS");            

        }

        private void TestUnzipOne22()
        {
            string src = @"D:\user01\Desktop\1 - コピー.epub.zip";
            string dst = @"C:\Users\user01\Desktop";
            
            
            // The entry name is passed as written, including the "./" segment.
            m_zip.UnzipOne(src, @"OEBPS/./text/nav.xhtml", dst);
        }

        protected override void Dispose(bool disposing)
        {
            // Disposes the container only when one exists. The button, as a child control, is
            // disposed by the base Form.
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the single button and wires its Click event to Run_Click, with font-based
        /// scaling.
        /// </summary>
        private void InitializeComponent()
        {
            this.Run = new Button();
            this.SuspendLayout();
            // 
            // Run
            // 
            this.Run.Location = new Point(193, 24);
            this.Run.Name = "Run";
            this.Run.Size = new Size(58, 34);
            this.Run.TabIndex = 0;
            this.Run.Text = "Go";
            this.Run.UseVisualStyleBackColor = true;
            this.Run.Click += new EventHandler(this.Run_Click);
            // 
            // RunnerForm
            // 
            this.AutoScaleDimensions = new SizeF(6F, 12F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(284, 262);
            this.Controls.Add(this.Run);
            this.Name = "RunnerForm";
            this.Text = "RunnerForm";
            this.ResumeLayout(false);
        }

    }
}
