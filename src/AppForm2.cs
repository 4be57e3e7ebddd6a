/*
 * Runs one tgus-to-docx conversion as soon as the form is shown, then deletes the converter's
 * temporary folder and ends the process. convert builds a Converter from the paths that Property
 * supplies, attaches this form's handlers to the converter's message delegates, and calls Execute
 * synchronously on the UI thread. Each handler writes to the label or the progress bar and calls
 * Application.DoEvents, so the window keeps repainting and answering input during that blocking
 * call. Because input is pumped, a close request can arrive mid-conversion, so bConvertProcessing
 * is raised before Execute and the FormClosing handler cancels any close while it is set.
 */
using System;
using System.Windows.Forms;
using System.IO;

using TGEncryption;


namespace tgus2docx
{
    /// <summary>
    /// アプリケーションのメインフォーム
    /// </summary>
    public partial class AppForm2 : Form
    {
        // tgusファイルパス
        private string tgus = string.Empty;

        // tgusファイルから切り出したtgxmlファイルの置き場
        public string tempfolder = string.Empty;

        // 変換が現在進行中かどうか
        private bool bConvertProcessing;

        /// <summary>
        /// AppForm2コンストラクタ
        /// </summary>
        /// <param name="tgusfile">tgus変換対象ファイルパス</param>
        public AppForm2(string tgusfile)
        {
            InitializeComponent();
            tgus = tgusfile;
        }
        /// <summary>
        /// Chains to the main constructor with an empty path, so tgus is String.Empty for a form
        /// created this way.
        /// </summary>
        public AppForm2() : this(string.Empty) {}

        /// <summary>
        /// Handed to the converter as its MessageOut delegate; Update forces the label to repaint
        /// at once instead of waiting for the blocked message loop.
        /// </summary>
        private void InfoAndErrorOut(string msg) 
        {
            infoerr.Text = msg;
            Application.DoEvents();
            Update();
        }

        private void ZipSaveProgress(object sender, Ionic.Zip.SaveProgressEventArgs e)
        {
            switch (e.EventType)
            {
                case Ionic.Zip.ZipProgressEventType.Saving_Started:
                    infoerr.Text = "docxファイルを保存しています。";
                    infoerr.Update();

                    break;

                case Ionic.Zip.ZipProgressEventType.Saving_AfterWriteEntry:
                    // The total is fixed when the first entry is written, with two extra steps
                    // added, so with 10 entries Maximum becomes 12 and the bar stops at 10 of 12
                    // once all entries are saved.
                    if( e.EntriesSaved == 1 )
                    {
                        // doc.xmlファイルの書き込みを開始するときに
                        // 総作業量を決定する
                        progbar.Maximum = e.EntriesTotal + 2;
                    }
                    progbar.Value = e.EntriesSaved;
                    progbar.Update();

                    break;

                case Ionic.Zip.ZipProgressEventType.Saving_Completed:
                    infoerr.Text = "docxファイルの保存が完了しました。";
                    infoerr.Update();

                    break;
            }
            Application.DoEvents();
            Update();
        }

        /// <summary>
        /// T-GAUSSファイル複合化の出力メッセージ
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        /// 初回実行時に複合化前の総作業量が渡される。
        private void TGDecryptProgress(object sender, TGEncryption.TGEncryption.EncryptionEventArgs e)
        {
            // A count of zero starts a new decrypt pass: Value is set to 0 before Maximum, so the
            // bar restarts empty whatever range the previous stage left, and later counts must
            // stay within TotalCount or the ProgressBar throws.
            if (e.Count == 0)
            {
                progbar.Value = e.Count;
                progbar.Maximum = e.TotalCount;
            }
            else
            {
                progbar.Value = e.Count;
            }
            Application.DoEvents();
            progbar.Update();
        }

        private void TGUSProgress(bool start, bool end)
        {
            // Start without end announces the analysis, start with end fills the bar, and a call
            // with start false does nothing but pump messages.
            if (start && (!end))
            {
                progbar.Minimum = 0;
                infoerr.Text = "T-GAUSSファイルを解析しています。";
                infoerr.Update();
            }
            else if (start && end)
            {
                progbar.Value = progbar.Maximum;
                progbar.Update();
                infoerr.Text = "T-GAUSSファイルの解析が終了しました。";
                infoerr.Update();
            }
            Application.DoEvents();
        }

        private void DOCXProgress(int start, int current, int end)
        {
            // The three checks are independent: with start 0 and end 50, current 0 resets the bar
            // to 0..50, 25 moves it to 25, and 50 or more fills it; if start equals end, the reset
            // and the completion branches both run in one call.
            if (current == start)
            {
                progbar.Minimum = 0;
                progbar.Value = 0;
                progbar.Maximum = end;
                progbar.Update();
                infoerr.Text = "docxファイルに変換しています。";
            }
            if ((current > start) && (current < end))
            {
                progbar.Value = current;
                progbar.Update();
            }
            if (current >= end)
            {
                progbar.Value = progbar.Maximum;
                progbar.Update();
                infoerr.Text = "docxファイルへの変換が完了しました。";
                infoerr.Update();
            }
            Application.DoEvents();
        }

        private void TGxmlFilePath(string tgxmlPath)
        {
            // The path argument is not read; the call just resets the label and the bar.
            StatusReady();
        }

        private void StatusReady()
        {
            infoerr.Text = string.Empty;
            infoerr.ForeColor = System.Drawing.Color.Black;
            // Minimum is set before Value so that 0 lies inside the range when Value is assigned.
            progbar.Minimum = 0;
            progbar.Value = 0;
            Application.DoEvents();

            Update();
        }

        private void StatusProcessing()
        {
            // The flag is raised before DoEvents, so a close request pumped here is already
            // refused by the FormClosing handler.
            bConvertProcessing = true;
            Application.DoEvents();

            Cursor = Cursors.AppStarting;
            Update();
    
        }
        private void StatusComplete()
        {
            Application.DoEvents();

            Cursor = Cursors.Default;
            // Clearing the flag lets later close requests go through to the temporary folder
            // cleanup.
            bConvertProcessing = false;
            Update();
        }

        private void StatusFailure()
        {
            Application.DoEvents();

            Cursor = Cursors.Default;
            bConvertProcessing = false;
            // Turns the label red so the last text written through InfoAndErrorOut is shown as an
            // error.
            infoerr.ForeColor = System.Drawing.Color.Red;
            Update();
        }

        private void convert()
        {
            // Converterの引数ゼロのコンストラクタは使わない
            Converter conv;

            // tgusファイルの変換が完了したが想定されるアウトプットのファイル名等を指す
            Property prop = new Property(true);

            // TGxmlPath.csの静的プロパティにパスをセット
            TGConst.TGXMLPath = prop.toTgxmlGet;

            // 状態をコンバート実行中に設定
            StatusProcessing();

            // TGConst.TGXMLPath was assigned above from the same tgxml path before the Converter
            // is built; all five handlers are attached before Execute so that progress is shown
            // from its first step.
            conv = new Converter(prop.toTgxmlGet, prop.toDocxGet);
            conv.ErrorMessage.MessageOut = new MessageOut(this.InfoAndErrorOut);
            conv.StatusMessage.ZipSaveProgressOut = new ZipSaveMessageOut(this.ZipSaveProgress);
            conv.StatusMessage.TGUSProgressOut = new TGUSMessageOut(this.TGUSProgress);
            conv.StatusMessage.TGDecryptProgressOut = new TGDecryptMessageOut(this.TGDecryptProgress);
            conv.StatusMessage.DOCXProgressOut = new DOCXMessageOut(this.DOCXProgress);

            Update();

            // Execute blocks until the conversion ends and its result picks the completion or
            // failure path; after either one, the converter's temporary folder name is stored so
            // that the later cleanup also covers failed runs.
            if (conv.Execute())
            {
                // 完了
                StatusComplete();

                MessageBox.Show(null, "docxファイルへの変換が完了しました。docX変換を終了します。", "[Complete]", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);

            }
            else
            {
                // 変換に失敗
                conv.ErrorMessage.DispErrorMessage();
                StatusFailure();
                MessageBox.Show(null, "docxファイルへの変換に失敗しました。docX変換を終了します。", "[ERROR01]", MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }
            // converterが作った一時フォルダ名をプロパティにセット
            tempfolder = conv.ConverterTempFolder;
            conv = null;
        }

        private void tempfolder_Clear()
        {
            // Deletes the folder and everything under it; any exception is swallowed so that a
            // locked file does not stop the close or exit that follows.
            if (Directory.Exists(tempfolder))
            {
                try
                {
                    Directory.Delete(tempfolder, true);
                }
                catch (Exception)
                {
                }
            }
        }

        private void AppForm2_Load(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// ダイアログが表示された直後に処理実行
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void AppForm2_Shown(object sender, EventArgs e)
        {
            StatusReady();
            convert();
            // The process ends with exit code 0 whether the conversion succeeded or failed.
            // Environment.Exit skips FormClosing, so the temporary folder is cleared here.
            tempfolder_Clear();
            Environment.Exit(0);
        }

        private void AppForm2_FormClosing(object sender, FormClosingEventArgs e)
        {
            // 変換中は終了しない
            if (bConvertProcessing)
            {
                // Cancelling keeps the form open; the temporary folder is removed just on a close
                // that is allowed to proceed.
                e.Cancel = true;
                return;
            }

            tempfolder_Clear();
        }
    }
}
