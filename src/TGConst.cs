/*
 * Keeps values shared by the whole conversion in static fields, so whatever one file sets stays in
 * place for the next file in the same process until it is set again. It also names a per-process
 * temporary folder and deletes that folder with its contents.
 */
using System;
using System.Diagnostics;
using System.IO;

namespace tgus2docx
{
    /// <summary>
    /// 変換処理で共有する値
    /// </summary>
    static class TGConst
    {
        private static bool infactform = false;
        private static string tgxmlpath = string.Empty;
        private static bool over2000file = false;
        private static bool containsize0pt = false;
        private static string tempfolder = null;

        /// <summary>
        /// /collabo で起動されたとき true
        /// </summary>
        public static bool InFactForm
        {
            get { return infactform; }
            set { infactform = value; }
        }

        /// <summary>
        /// tgxml フォルダーを持つフォルダー
        /// </summary>
        public static string TGXMLPath
        {
            get { return tgxmlpath; }
            set { tgxmlpath = value; }
        }

        /// <summary>
        /// TGXS 2.000 以降のファイルを変換中のとき true
        /// </summary>
        public static bool Over2000File
        {
            get { return over2000file; }
            set { over2000file = value; }
        }

        /// <summary>
        /// 0pt の文字サイズがあったとき true
        /// </summary>
        public static bool ContainSize0pt
        {
            get { return containsize0pt; }
            set { containsize0pt = value; }
        }

        /// <summary>
        /// このプロセスの一時フォルダー（システムの一時フォルダーの下、毎回同じ）
        /// </summary>
        public static string GetTempFolder()
        {
            // The path is built on the first call and reused after that; with process id 4242 it
            // is the system temp folder joined with tgus2docx_4242. The folder itself is not
            // created here.
            if (tempfolder == null)
            {
                tempfolder = Path.Combine(Path.GetTempPath(),
                    string.Format("tgus2docx_{0}", Process.GetCurrentProcess().Id));
            }
            return tempfolder;
        }

        /// <summary>
        /// 一時フォルダーを中身ごと削除する（エラーは無視）
        /// </summary>
        public static void ClearTempFolder()
        {
            // Any exception from the check or the delete is swallowed, so a file still in use can
            // leave the folder behind with no sign. The cached path stays the same for later
            // calls.
            try
            {
                if (Directory.Exists(GetTempFolder()))
                {
                    Directory.Delete(GetTempFolder(), true);
                }
            }
            catch (Exception)
            {
            }
        }
    }
}
