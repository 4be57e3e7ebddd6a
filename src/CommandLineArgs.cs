using System;
using System.Text.RegularExpressions;
namespace tgus2docx
{
    /// <summary>
    /// class:プロパティ
    /// </summary>
    public class Property
    {
        /// <summary>
        /// Static, so a value set through one Property instance is seen by every other instance.
        /// </summary>
        private static string ToTgxml; //変換先TGXMLのパス格納
        private static string ToDocx; //変換先docxのパス格納
        private static string Zen; //引数パス
        private static string Iti; //src:の値格納
        private static string Ni; //dst:の値格納
        private static string San; //collaboの値格納
        private static int Proi; //CommandLine.argsのLength値格納
        /// <summary>
        /// 引数情報等をすべてセットする
        /// </summary>
        /// <param name="zen">Environment.CommandLine</param>
        /// <param name="iti">Environment.GetCommandLineArgs()の[1]の値</param>
        /// <param name="ni">Environment.GetCommandLineArgs()の[2]の値</param>
        /// <param name="san">Environment.GetCommandLineArgs()の[3]の値</param>
        /// <param name="proi">Environment.GetCommandLineArgs()のLength値</param>
        public Property(string zen,string iti, string ni,string san, int proi)
        {
            Zen = zen;
            Iti = iti;
            Ni = ni;
            San = san;
            Proi = proi;
        }
        public Property(bool times)
        {
            // true keeps the shared values already stored, and false clears them all to empty and
            // zero.
            if (!times)
            {
                Zen = String.Empty;
                Iti = String.Empty;
                Ni = String.Empty;
                San = String.Empty;
                Proi = 0;
            }
        }
        /// <summary>
        /// src:とdst:の引数から"/src:"や"/dst:"とダブルクォーテーションを取り除き、パスだけを格納する。
        /// </summary>
        public void ArgsReplace()
        {
            // Leaves the input unchanged when it does not match; for example /src:"C:\in.tgxml"
            // becomes C:\in.tgxml. The last path character cannot be a quote or question mark.
            ToTgxml = Regex.Replace(itiGetSet, "^/(?<type>src|dst):\"?(?<pathTGXML>.*[^\"?])\"?$", "${pathTGXML}");
            ToDocx = Regex.Replace(niGetSet, "^/(?<type>src|dst):\"?(?<pathDOCX>.*[^\"?])\"?$", "${pathDOCX}");
        }
        public string zenGetSet
        {
            get { return Zen;}
            set { Zen = value;}
        }
        public string itiGetSet
        {
            get { return Iti;}
            set { Iti = value;}
        }
        public string niGetSet
        {
            get { return Ni;}
            set { Ni = value;}
        }
        public string sanGetSet
        {
            get { return San; }
            set { San = value;}
        }
        public string toTgxmlGet
        {
            get { return ToTgxml; }
            // The setter discards the value, so these paths change only through ArgsReplace.
            set { }
        }
        public string toDocxGet
        {
            get { return ToDocx; }
            set { }
        }
        public int proiGetSet
        {
            get { return Proi; }
            set { Proi = value;  }
        }
    }
    /// <summary>
    /// class:CommandLine(Environment.GetCommandLineArgs())用
    /// </summary>
    public class CommandLineArgs
    {
        /// <summary>
        /// Property.proiGetSet格納用
        /// </summary>
        private int i;
        /// <summary>
        /// CommandLineArgs引数エラー判別
        /// </summary>
        private int[] g_ErrorState = new int[3];
        /// <summary>
        /// ArgsError()メソッドをエラー判別に処理したかを格納用
        /// </summary>
        private int g_ErrorSwitch;
        /// <summary>
        /// ダブルクォーテーションの数を格納用
        /// </summary>
        private int g_dqCount;
        /// <summary>
        /// コマンドライン引数にエラーがないかを判別する
        /// </summary>
        public bool ArgsError()
        {
            // Reads the values stored earlier by the five-argument constructor; nothing is set
            // here.
            Property TestProp = new Property(true);
            i = TestProp.proiGetSet;
            ArgsCount();
            // The count includes the executable, so 1 or less means no arguments were given.
            if (i <= 1 || string.IsNullOrEmpty(TestProp.itiGetSet))
            {
                g_ErrorSwitch = 1;
                return false;
            }
            // Two quoted paths give exactly four quotes; ArgsCount adds to g_dqCount and does not
            // reset it.
            if (g_dqCount != 4)
            {
                g_ErrorSwitch = 1;
            }
            // More than four entries means more than three arguments.
            if (i > 4)
            {
                g_ErrorSwitch = 1;
            }
            // A missing dst or collabo also sets g_ErrorSwitch, so true is returned only when all
            // three arguments are present; g_ErrorState marks which one was missing for the later
            // checks.
            if (string.IsNullOrEmpty(TestProp.niGetSet))
            {
                g_ErrorSwitch = 1;
                g_ErrorState[0] = 1;
            }
            if (string.IsNullOrEmpty(TestProp.sanGetSet))
            {
                g_ErrorSwitch = 1;
                g_ErrorState[1] = 1;
            }
            if (!Regex.IsMatch(TestProp.itiGetSet, "^/src:"))
            {
                g_ErrorSwitch = 1;
            }
            // The prefix checks run only for arguments that exist, so empty strings skip them.
            if (g_ErrorState[0] == 0 && !Regex.IsMatch(TestProp.niGetSet, "^/dst:"))
            {
                g_ErrorSwitch = 1;
            }
            if (g_ErrorState[1] == 0 && !Regex.IsMatch(TestProp.sanGetSet, "^/collabo$"))
            {
                g_ErrorSwitch = 1;
            }
            // Rejects a quoted "/collabo" that follows a non-quote character on the raw line.
            if (Regex.IsMatch(TestProp.zenGetSet, "^(.*[^\"])\"/collabo\"") && g_ErrorState[1] == 0)
            {
                g_ErrorSwitch = 1;
            }
            // Rejects an empty quoted path such as /src:"" followed by whitespace.
            if (Regex.IsMatch(TestProp.zenGetSet, "^(.*)\\s+/src:\"\"\\s+"))
            {
                g_ErrorSwitch = 1;
            }
            if (Regex.IsMatch(TestProp.zenGetSet, "^(.*)\\s+/dst:\"\"\\s+") && g_ErrorState[0] == 0)
            {
                g_ErrorSwitch = 1;
            }
            // g_ErrorSwitch and g_ErrorState are not cleared, so once set this instance keeps
            // returning false.
            if (g_ErrorSwitch == 1)
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// ArgsCount()でカウントしたダブルクォーテーションの数を返す
        /// </summary>
        public int dqCount()
        {
            return g_dqCount;
        }
        /// <summary>
        /// Environment.CommandLineから実行ファイル部分とダブルクォーテーションを取り除き、ダブルクォーテーションの数をカウントする処理
        /// </summary>
        public string ArgsCount()
        {
            int d = 0;
            Property TestProp = new Property(true);
            // Drops everything up to .exe, an optional quote and whitespace; the unescaped dot
            // matches any character, and a line with no match is kept whole.
            string tmp = Regex.Replace(TestProp.zenGetSet, "^(.*).exe\"?\\s+(?<hikisu>.*)", "${hikisu}");
            string sca = String.Empty;
            d = tmp.Length;
            // For /src:"a.tgxml" /dst:"b.docx" /collabo this counts 4 quotes and builds
            // /src:a.tgxml /dst:b.docx /collabo.
            for (int i = 0; i < d; i++)
            {
                if (tmp[i] == '\"')
                {
                    g_dqCount++;
                }
                else if (string.IsNullOrEmpty(sca))
                {
                    sca = String.Format("{0}", tmp[i]);
                }
                else
                {
                    sca += String.Format("{0}", tmp[i]);
                }
            }
            // Returns the argument text without quotes; ArgsError uses only the quote count.
            return sca;
        }
    }
}
