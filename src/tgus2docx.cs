/*
 * Entry point of a converter that turns a package file into a docx, plus two helpers.
 * TGFileVersion parses a version string into a package type and a TGXS or KGXS version, and
 * TGPrintSettings uses that TGXS version to decide which print-layout keys to read from a
 * Hashtable. Main copies up to three command-line arguments into a Property object and reads the
 * CommandLineMode and BundledMode settings from Config. It stops if another copy of the program is
 * running. It then runs a Converter on one file with console progress handlers, opens AppForm2
 * when the arguments check passes and two tgus files exist, or opens AppForm, and it returns 1 on
 * every path.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;
using System.Text.RegularExpressions;
using Ionic.Zip;
using System.Drawing;
using System.Security;


namespace tgus2docx
{
    /// <summary>
    /// Holds print-layout values as the raw strings taken from a Hashtable, with a few boolean
    /// views that compare text to "TRUE" or "LANDSCAPE" regardless of case.
    /// </summary>
    internal class TGPrintSettings
    {
        #region Contructors

        /// <summary>
        /// The version checks use &gt;= on TGXSVersion, so they depend on the enum's declaration
        /// order. TGXS1300 and later read every key, TGXS1200 reads every key except start-pagenum,
        /// and None, TGXS1000 and TGXS1100 keep all field defaults.
        /// </summary>
        public TGPrintSettings(TGFileVersion.TGXSVersion ver, Hashtable ht)
        {
            if (ver >= TGFileVersion.TGXSVersion.TGXS1300)
            {
                // The cast gives null for a missing key, which StartPageNumber treats the same as
                // empty.
                _startpagenum = (string)ht["start-pagenum"];
            }

            if (ver >= TGFileVersion.TGXSVersion.TGXS1200)
            {
                // Keys read without ?? store null when missing, so their string properties can
                // return null instead of string.Empty.
                _papersize = (string)ht["paper-size"];
                // The ?? keeps Landscape's ToUpper call off a null value.
                _orientation = (string)ht["orientation"] ?? string.Empty;
                _margintop = (string)ht["margin-top"];
                _marginbottom = (string)ht["margin-bottom"];
                _marginleft = (string)ht["margin-left"];
                _marginright = (string)ht["margin-right"];
                _size = (string)ht["size"];
                _gyokan = (string)ht["gyokan"];
                _mondaisize = (string)ht["mondai-size"];
                _mondaigyokan = (string)ht["mondai-gyokan"];
                _kaitosize = (string)ht["kaito-size"];
                _kaitogyokan = (string)ht["kaito-gyokan"];

                // TryParse writes 0 on failure, so the default is restored by hand. For example
                // "2" gives 2, while "two" or a missing key gives 1. "0" or "-1" parse and are
                // kept.
                if (!int.TryParse((string)ht["dansu"], out _dansu))
                {
                    _dansu = 1;
                }

                _dankan = (string)ht["dankan"];
                // The ?? keeps ColumnsSepLine's ToUpper call off a null value.
                _dankankei = (string)ht["dankan-kei"] ?? string.Empty;
                _pgformat = (string)ht["nombre-format"];
                _pgalign = (string)ht["nombre-pos"];
                _pgfontnm = (string)ht["nombre-font"];
                _pgfontsz = (string)ht["nombre-size"];
                // A missing or empty flag counts as shown. Any other text is kept as is and later
                // compared to "TRUE", so "false" or "yes" both read as false.
                _showmondai = (string.IsNullOrEmpty((string)ht["show-mondai"])) ? "TRUE" : (string)ht["show-mondai"];
                _showkotae = (string.IsNullOrEmpty((string)ht["show-kotae"])) ? "TRUE" : (string)ht["show-kotae"];
                _showkaisetsu = (string.IsNullOrEmpty((string)ht["show-kaisetsu"])) ? "TRUE" : (string)ht["show-kaisetsu"];
                _daimonpb = (string.IsNullOrEmpty((string)ht["daimon-pagebreak"])) ? "TRUE" : (string)ht["daimon-pagebreak"];
                _showpgnumber = (string.IsNullOrEmpty((string)ht["show-nombre"])) ? "TRUE" : (string)ht["show-nombre"];
                // The ?? keeps OrderType non-null for the caller.
                _ordertype = (string)ht["order"] ?? string.Empty;
            }
        }

        #endregion

        #region Fields

        private string _papersize = string.Empty;
        private string _orientation = string.Empty;
        private string _margintop = string.Empty;
        private string _marginbottom = string.Empty;
        private string _marginleft = string.Empty;
        private string _marginright = string.Empty;

        private string _size = string.Empty;
        private string _gyokan = string.Empty;

        private string _mondaisize = string.Empty;
        private string _mondaigyokan = string.Empty;

        private string _kaitosize = string.Empty;
        private string _kaitogyokan = string.Empty;

        /// <summary>
        /// The default of 1 column also applies to files older than TGXS1200, which never reach the
        /// parse.
        /// </summary>
        private int _dansu = 1;
        private string _dankankei = string.Empty;
        private string _dankan = string.Empty;

        private string _pgformat = string.Empty;
        private string _pgalign = string.Empty;
        private string _pgfontnm = string.Empty;
        private string _pgfontsz = string.Empty;

        private string _showmondai = string.Empty;
        private string _showkotae = string.Empty;
        private string _showkaisetsu = string.Empty;
        private string _daimonpb = string.Empty;
        private string _showpgnumber = string.Empty;
        private string _ordertype = string.Empty;

        private string _startpagenum = string.Empty;
        /// <summary>
        /// The Hashtable never sets this; only the ResetPage setter changes it.
        /// </summary>
        private bool _resetpage = true;

        #endregion

        #region Properties

        public string PaperSize { get { return _papersize; } }

        /// <summary>
        /// The comparison ignores case, so "landscape" and "Landscape" both return true, and every
        /// other value, including empty, means portrait.
        /// </summary>
        public bool Landscape { get { return (_orientation.ToUpper() == "LANDSCAPE"); } }

        public string MarginTop { get { return _margintop; } }

        public string MarginBottom { get { return _marginbottom; } }

        public string MarginLeft { get { return _marginleft; } }

        public string MarginRight { get { return _marginright; } }

        public int Columns { get { return _dansu; } }

        /// <summary>
        /// Returns true only for "true" in any case. ColumnsSepWord, by contrast, returns the
        /// dankan text untouched.
        /// </summary>
        public bool ColumnsSepLine { get { return (_dankankei.ToUpper() == "TRUE"); } }

        public string ColumnsSepWord { get { return _dankan; } }

        public string Size { get { return _size; } }

        public string LineSize { get { return _gyokan; } }

        public string MondaiSize { get { return _mondaisize; } }

        public string MondaiLineSize { get { return _mondaigyokan; } }

        public string KaitoSize { get { return _kaitosize; } }

        public string KaitoLineSize { get { return _kaitogyokan; } }

        public string PageNumberFormat { get { return _pgformat; } }

        public string PageNumberAlign { get { return _pgalign; } } 

        public string PageNumberFontName { get { return _pgfontnm; } }

        public string PageNumberFontSize { get { return _pgfontsz; } }

        /// <summary>
        /// Below TGXS1200 the flag fields stay string.Empty, so these return false. From TGXS1200
        /// on, a missing key returns true because the constructor stored "TRUE".
        /// </summary>
        public bool ShowMondai { get { return (_showmondai.ToUpper() == "TRUE"); } }

        public bool ShowKotae { get { return (_showkotae.ToUpper() == "TRUE"); } }

        public bool ShowKaisetsu { get { return (_showkaisetsu.ToUpper() == "TRUE"); } }

        public bool ShowPageNumber { get { return (_showpgnumber.ToUpper() == "TRUE"); } }

        public string OrderType { get { return _ordertype; } }

        /// <summary>
        /// Only a non-empty string made of digits alone is parsed, e.g. "007" gives 7; "-3", " 5",
        /// "" or a missing key give 1.
        /// </summary>
        public int StartPageNumber
        {
            get
            {
                // A digit-only string too large for int, for example "99999999999", passes the
                // regex check, and int.Parse then throws OverflowException.
                if (!string.IsNullOrEmpty(_startpagenum) && !Regex.IsMatch(_startpagenum, @"[^0-9]"))
                {
                    return int.Parse(_startpagenum);
                }
                else
                {
                    return 1;
                }
            }
            set
            {
                // The value is stored as text, so a negative value such as -2 is saved as "-2" and
                // the getter returns 1.
                _startpagenum = value.ToString();
            }
        }

        public bool ResetPage
        {
            get { return _resetpage; }
            set { _resetpage = value; }
        }

        #endregion

    }

    /// <summary>
    /// Console progress callbacks for command-line mode, and the program's Main.
    /// </summary>
    internal class tgus2docx
    {
        /// <summary>
        /// Extraction progress goes to standard error, one dot per entry and a newline at the end,
        /// so standard output stays free. All other event types are ignored.
        /// </summary>
        static void ZipExtractProgress(object sender, ExtractProgressEventArgs e)
        {
            switch (e.EventType)
            {
                // extracting an entry has just completed
                case ZipProgressEventType.Extracting_AfterExtractEntry:
                    Console.Error.Write(".");
                    break;

                // The ExtractAll operation has completed.
                case ZipProgressEventType.Extracting_AfterExtractAll:
                    Console.Error.WriteLine();
                    break;
            }
        }


        /// <summary>
        /// Every case only breaks, so saving produces no output. The handler exists because it fits
        /// ZipSaveMessageOut.
        /// </summary>
        static void ZipSaveProgress(object sender, SaveProgressEventArgs e)
        {
            switch (e.EventType)
            {
                // Writing a particular entry has just begun.
                // Synchronous save only.
                case ZipProgressEventType.Saving_BeforeWriteEntry:
                    break;

                // The write operation has just completed for a particular entry.
                case ZipProgressEventType.Saving_AfterWriteEntry:
                    {
                        break;
                    }

                // The ZipFile.Save() method has just begun.
                // Synchronous save only.
                case ZipProgressEventType.Saving_Started:
                    break;

                // The ZipFile.Save() method has completed.
                case ZipProgressEventType.Saving_Completed:
                    break;
            }
        }


        static void TGDecryptProgress(object sender, TGEncryption.TGEncryption.EncryptionEventArgs e)
        {
            // DONTHING
        }

        /// <summary>
        /// Neither branch runs a statement, so the call has no visible effect.
        /// </summary>
        static void TGUSProgress(bool start, bool end)
        {
            if (start)
            {
                // 変換開始
            }
            if (start)
            {
                // 変換終了
            }
        }

        /// <summary>
        /// The branch is empty, so progress numbers are accepted but not shown.
        /// </summary>
        static void DOCXProgress(int start, int current, int end)
        {
            if (current > start)
            {
                // 変換進行中
            }
        }

        // エントリポイント
        [STAThread]
        static int Main(string[] args)
        {
            int i;

            //-- コマンドライン引数取得 --------------------------
            Property clsProperty = new Property(false);
            // The whole command line, including the program path, is stored next to the individual
            // arguments.
            clsProperty.zenGetSet = Environment.CommandLine;

            // Only the first three arguments are copied, by position, and any further ones are
            // ignored. A setter that throws leaves its slot unset, and ArgsReplace still runs
            // after each argument. With no arguments the loop body never runs, so ArgsReplace is
            // never called.
            for (i = 0; i < args.Length; i++)
            {
                try
                {
                    clsProperty.proiGetSet = args.Length;

                    switch (i)
                    {
                        case 0: clsProperty.itiGetSet = args[i]; break;
                        case 1: clsProperty.niGetSet = args[i]; break;
                        case 2: clsProperty.sanGetSet = args[i]; break;
                    }
                }
                catch (Exception)
                {
                    // DONTHING
                }
                finally
                {
                    // スラッシュをバックスラッシュに置換
                    clsProperty.ArgsReplace();
                }
            }

            // コマンドライン引数チェック
            CommandLineArgs clsCommandLineArgs = new CommandLineArgs();
            // A true result is what selects the AppForm2 path further down.
            bool is_valid_arg = clsCommandLineArgs.ArgsError();

            // 実行モード
            string commandline_mode = Config.Get("CommandLineMode").ToString();

            // バンドルモード
            string bundled_mode = Config.Get("BundledMode").ToString();

            // 他のプロセスの起動確認（動作保障外）
            Process[] cur_pros = Process.GetProcessesByName(
                Process.GetCurrentProcess().ProcessName);

            // Under Mono every other copy is named after the runtime, so the copies are the
            // processes that have loaded this program's file.
            if (Type.GetType("Mono.Runtime") != null)
            {
                // Only the file name of this assembly is compared, case-sensitively, against each
                // module name.
                string exe = Path.GetFileName(typeof(tgus2docx).Assembly.Location);
                cur_pros = Array.FindAll(Process.GetProcesses(), p =>
                {
                    // Reading another process's Modules can throw, for example when access is
                    // denied or the process has ended. Such processes are counted as not being a
                    // copy.
                    try
                    {
                        foreach (ProcessModule m in p.Modules)
                        {
                            if (m.ModuleName == exe) return true;
                        }
                    }
                    catch (Exception) { }
                    return false;
                });
            }

            // The list includes this process, so more than one entry means another copy of the
            // program is running.
            if (cur_pros.Length > 1)
            {
                // The warning box blocks until it is dismissed, and then the program exits with 1
                // without converting anything.
                MessageBox.Show(null, "docX変換ツールは既に" +
                                "別プロセスで起動しているため" +
                                "起動できません。",
                                "[多重起動]",
                                MessageBoxButtons.OK,
                                MessageBoxIcon.Warning);

                return 1;
            }

            // When CommandLineMode is "true" in any case, this branch wins over the argument check
            // and both form paths. Any argument count other than one returns 1 without doing
            // anything.
            if (commandline_mode.ToLower() == "true")
            {
                // コマンドラインモード
                if (args.Length == 1)
                {
                    // The converter receives the raw first argument, not the value kept in
                    // clsProperty after ArgsReplace.
                    var myConverter = new Converter(args[0]);
                    // Errors go to standard error, and DispErrorMessage is called after Execute
                    // returns.
                    myConverter.ErrorMessage.MessageOut =
                        new MessageOut(Console.Error.WriteLine);
                    myConverter.StatusMessage.ZipExtractProgressOut =
                        new ZipExtractMessageOut(ZipExtractProgress);
                    myConverter.StatusMessage.ZipSaveProgressOut =
                        new ZipSaveMessageOut(ZipSaveProgress);
                    myConverter.StatusMessage.TGDecryptProgressOut =
                        new TGDecryptMessageOut(TGDecryptProgress);
                    myConverter.StatusMessage.TGUSProgressOut =
                        new TGUSMessageOut(TGUSProgress);
                    myConverter.StatusMessage.DOCXProgressOut =
                        new DOCXMessageOut(DOCXProgress);

                    myConverter.Execute();
                    myConverter.ErrorMessage.DispErrorMessage();

                    // The temporary folder is removed recursively. A failed delete is ignored, so
                    // cleanup problems never change the exit code.
                    if (Directory.Exists(myConverter.ConverterTempFolder))
                    {
                        try { Directory.Delete(myConverter.ConverterTempFolder, true); }
                        catch (Exception) { }
                    }

                    return 1;
                }
                else
                {
                    return 1;
                }
            }
            else if (is_valid_arg == true)
            { 
                // envが存在するか確認する
                if (!File.Exists(clsProperty.toTgxmlGet +
                                "\\tgxml\\tgxml.tgus"))
                {
                    // The path is built by plain concatenation with backslashes, toTgxmlGet +
                    // "\tgxml\tgxml.tgus". Both this file and other.tgus must exist, and either
                    // one missing shows the same error box and returns 1.
                    MessageBox.Show(null, "docxファイルへの変換に失敗しました。docX変換を終了します。",
                                    "[ERROR02]", MessageBoxButtons.OK, MessageBoxIcon.Stop);
                    return 1;
                } 
                if (!File.Exists(clsProperty.toTgxmlGet +
                                "\\tgxml\\other.tgus"))
                {
                    MessageBox.Show(null, "docxファイルへの変換に失敗しました。docX変換を終了します。",
                                    "[ERROR02]", MessageBoxButtons.OK, MessageBoxIcon.Stop);
                    return 1;
                }

                // The static flag is set before AppForm2 is created and run.
                TGConst.InFactForm = true;
                // AppForm2インスタンスオブジェクト生成
                Application.Run(new AppForm2(clsProperty.toTgxmlGet));
                
            }
            else if (args.Length == 1)
            {
                // Bundled mode only adds an information box, and both branches then open AppForm
                // with the same file argument.
                if (bundled_mode.ToLower() == "true")
                {
                    // バンドルモード
                    MessageBox.Show(null, "docX変換ツール単体版を起動します。",
                                    "[Information]", MessageBoxButtons.OK,
                                    MessageBoxIcon.Information);
                    Application.Run(new AppForm(args[0]));
                }
                else
                {
                    Application.Run(new AppForm(args[0]));
                }
            }

            else if(bundled_mode.ToLower() == "true")
            {
                // バンドルモード
                MessageBox.Show(null, "docX変換ツール単体版を起動します。",
                    "[Information]", MessageBoxButtons.OK, 
                    MessageBoxIcon.Information);
                // Reached with zero arguments, or two or more, when the argument check fails.
                // AppForm then opens without a file.
                Application.Run(new AppForm());
            }
            else
            {
                Application.Run(new AppForm());
            }

            // The exit code is 1 after the form closes as well, so it never signals success apart
            // from failure.
            return 1;
        }
    }
}

namespace tgus2docx
{ 
    /// <summary>
    /// The signature matches Console.Error.WriteLine(string), which Main assigns to it.
    /// </summary>
    internal delegate void MessageOut(string msg);

    /// <summary>
    /// Matches ZipExtractProgress, so extraction events can be forwarded unchanged.
    /// </summary>
    internal delegate void ZipExtractMessageOut(object sender, ExtractProgressEventArgs e);

    internal delegate void ZipSaveMessageOut(object sender, SaveProgressEventArgs e);

    /// <summary>
    /// Matches TGDecryptProgress, which ignores every event.
    /// </summary>
    internal delegate void TGDecryptMessageOut(object sender,
        TGEncryption.TGEncryption.EncryptionEventArgs e);

    /// <summary>
    /// These two carry conversion progress as flags and as start, current and end counters,
    /// matching TGUSProgress and DOCXProgress.
    /// </summary>
    internal delegate void TGUSMessageOut(bool start, bool end);

    internal delegate void DOCXMessageOut(int start, int current, int end);

    /// <summary>
    /// Turns a version string of the form "TYPE:major.minor" into a package type and TGXS and KGXS
    /// version enums, with Unknow and None when nothing applies.
    /// </summary>
    internal class TGFileVersion
    {
        #region enum

        /// <summary>
        /// Unknow must stay first, because GetTGPackTypes drops index 0 to build the regex
        /// alternatives.
        /// </summary>
        public enum TGPackageType
        {
            Unknow,//不明
            TGXS,
            KGXS
        }

        public enum KGXSVersion
        {
            None,//なし
            KGXS1000,
            KGXS2000,
            KGXS2100
        }

        /// <summary>
        /// Declaration order matters, since TGPrintSettings compares these values with &gt;=. A new
        /// version has to be inserted in ascending position.
        /// </summary>
        public enum TGXSVersion
        {
            None,//なし
            TGXS1000,
            TGXS1100,
            TGXS1200,
            TGXS1300,
            TGXS2000,
            TGXS2100
        }
        #endregion

        #region 静的メソッド・フィールド

        /// <summary>
        /// With the current enum the pattern becomes ^[\s]*(?&lt;type&gt;TGXS|KGXS):... The type is
        /// matched case-sensitively, the minor part is exactly three digits, and surrounding
        /// whitespace is allowed. For example " TGXS:1.300 " matches, while "tgxs:1.300" and
        /// "TGXS:1.30" do not.
        /// </summary>
        public static Regex RegexTGUSVersion = new Regex(string.Format(@"^[\s]*(?<type>{0}):(?<major>[0-9]+).(?<minor>[0-9]{{3}})[\s]*$", string.Join("|", GetTGPackTypes())));

        /// <summary>
        /// The result is sized one shorter than the name list and filled from index 1, so
        /// {"Unknow","TGXS","KGXS"} becomes {"TGXS","KGXS"}.
        /// </summary>
        public static string[] GetTGPackTypes()
        {
            //TGPackageTypeからUnknownを除いた文字列を取得する
            var source = Enum.GetNames(typeof(TGPackageType));
            string[] tgpack = new string[] { };
            Array.Resize(ref tgpack, Enum.GetNames(typeof(TGPackageType)).Length - 1);
            Array.Copy(source, 1, tgpack, 0, tgpack.Length);
            return tgpack;
        }
        #endregion

        #region フィールド

        /// <summary>
        /// These three fields are written only by SetTGFileVersion.
        /// </summary>
        private TGPackageType _tgusType;

        private TGXSVersion _verTGXS;

        private KGXSVersion _verKGXS;
        #endregion

        #region プロパティ

        public TGPackageType PackageType
        {
            get
            {
                return _tgusType;
            }
        }

        public TGXSVersion Version
        {
            get
            {
                return _verTGXS;
            }
        }

        public KGXSVersion VersionKGXS
        {
            get
            {
                return _verKGXS;
            }
        }
        #endregion

        #region コンストラクタ

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="ver">tgfileのバージョン文字列。</param>
        public TGFileVersion(string ver)
        {
            SetTGFileVersion(ver);
        }

        /// <summary>
        /// An empty string skips parsing, leaving Unknow and None.
        /// </summary>
        public TGFileVersion()
            : this(string.Empty)
        {

        }

        #endregion

        #region Private

        /// <summary>
        /// Resetting all three fields first means an unmatched string leaves Unknow and None, and a
        /// reused instance never keeps values from an earlier string. Enum.Parse cannot fail here
        /// because the regex only accepts enum names.
        /// </summary>
        private void SetTGFileVersion(string ver)
        {
            _tgusType = TGPackageType.Unknow;
            _verTGXS = TGXSVersion.None;
            _verKGXS = KGXSVersion.None;

            if (!string.IsNullOrEmpty(ver))
            {
                var match = RegexTGUSVersion.Match(ver);

                if (match.Success)
                {
                    _tgusType = (TGPackageType)Enum.Parse(typeof(TGPackageType), match.Groups["type"].Value);

                    switch (_tgusType)
                    {
                        // For TGXS, major 2 gives 2100 for minor 100 or more, 2000 for minor 000,
                        // and None for 001 to 099. Major 1 gives 1300 for minor 300 or more, 1200
                        // for 200 to 299, and None below 200. Other majors give None. A major with
                        // too many digits, such as twenty, makes int.Parse throw
                        // OverflowException.
                        case TGPackageType.TGXS:
                            if (int.Parse(match.Groups["major"].Value) == 2)
                            {
                                #region TGXS 2.xxx
                                if (int.Parse(match.Groups["minor"].Value) >= 100)
                                {
                                    _verTGXS = TGXSVersion.TGXS2100;
                                }
                                else if (int.Parse(match.Groups["minor"].Value) == 0)
                                {
                                    _verTGXS = TGXSVersion.TGXS2000;
                                }
                                #endregion
                            }
                            else if (int.Parse(match.Groups["major"].Value) == 1)
                            {
                                #region TGXS 1.xxx
                                if (int.Parse(match.Groups["minor"].Value) >= 300)
                                {
                                    _verTGXS = TGXSVersion.TGXS1300;
                                }
                                else if (int.Parse(match.Groups["minor"].Value) >= 200)
                                {
                                    _verTGXS = TGXSVersion.TGXS1200;
                                }
                                #endregion
                            }
                            break;
                        // KGXS sets both enums. 1.000 maps to TGXS1200, so TGPrintSettings reads
                        // the layout keys but not start-pagenum. 2.000 maps to 2000, and 2.100 or
                        // above maps to 2100. Any other number leaves both versions at None while
                        // PackageType stays KGXS.
                        case TGPackageType.KGXS:
                            #region KGXS
                            if (int.Parse(match.Groups["major"].Value) == 2)
                            {
                                if (int.Parse(match.Groups["minor"].Value) >= 100)
                                {
                                    _verKGXS = KGXSVersion.KGXS2100;
                                    _verTGXS = TGXSVersion.TGXS2100;                                    
                                }
                                else if (int.Parse(match.Groups["minor"].Value) == 0)
                                {
                                    _verKGXS = KGXSVersion.KGXS2000;
                                    _verTGXS = TGXSVersion.TGXS2000;
                                }
                            }
                            else if (int.Parse(match.Groups["major"].Value) == 1)
                            {
                                if (int.Parse(match.Groups["minor"].Value) == 0)
                                {
                                    _verKGXS = KGXSVersion.KGXS1000;
                                    _verTGXS = TGXSVersion.TGXS1200;
                                }
                            }
                            #endregion
                            break;
                    }
                }
            }
        }

        #endregion



        /// <summary>
        /// Re-parses the string and returns only the TGXS value, which for KGXS input is the mapped
        /// one. PackageType and VersionKGXS are updated as a side effect.
        /// </summary>
        public TGXSVersion SetTGVersion(string ver)
        {
            SetTGFileVersion(ver);
            return _verTGXS;
        }
    }

}
