/*
 * Holds the most recent error of a conversion as a category letter and a numeric code, and turns
 * that pair into a display string. LastErrorCode records the pair, GetMessage dispatches on the
 * category to a per-phase table of texts, and DispErrorMessage passes the result to the MessageOut
 * delegate. The converter hands the same instance to the T-GAUSS loader, so whichever of them sets
 * a code last wins.
 */
namespace tgus2docx
{
    /// <summary>
    /// エラー情報 クラス
    /// </summary>
    class ErrorMessage
    {
        /// <summary>
        /// エラーの有無
        /// </summary>
        private bool err;

        /// <summary>
        /// エラーカテゴリ
        /// (X:その他, T:TG/US Phase, D:DOCX Phase)
        /// </summary>
        private string errcategory;

        /// <summary>
        /// エラーコード
        /// </summary>
        private int errcode;

        /// <summary>
        /// エラーメッセージ
        /// </summary>
        private string errmessage;

        /// <summary>
        /// エラーメッセージ詳細
        /// </summary>
        private string errmessagedetail;

        /// <summary>
        /// エラーメッセージの出力先
        /// </summary>
        public MessageOut MessageOut;

        /// <summary>
        /// エラーの有無
        /// </summary>
        public bool HasError
        {
            get { return err; }
        }

        /// <summary>
        /// エラーメッセージ詳細
        /// </summary>
        public string ErrorMessageDetail
        {
            get { return errmessagedetail; }
            set { errmessagedetail = value; }
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public ErrorMessage()
        {
            Init();
        }

        /// <summary>
        /// エラー情報の初期化処理
        /// </summary>
        private void Init()
        {
            // These defaults mean no error: GetMessage returns an empty string until LastErrorCode
            // sets err, and nothing in this class sets err back to false.
            err = false;
            errcategory = string.Empty;
            errcode = 0;
            errmessage = string.Empty;
            errmessagedetail = string.Empty;
        }

        /// <summary>
        /// エラーメッセージの取得
        /// </summary>
        /// <returns>エラーメッセージ</returns>
        public string GetMessage()
        {
            if (!err) return string.Empty;
            // For example, category D and code 102 give "[ ED-102 ]
            // 変換先Wordファイルを別のアプリケーションが使用しています。"; the code is printed as an integer, so a code
            // passed as "007" shows as 7.
            return string.Format("[ E{0}-{1} ] {2}", errcategory, errcode, GetErrorMessage());
        }

        /// <summary>
        /// エラーメッセージの表示
        /// </summary>
        public void DispErrorMessage()
        {
            // MessageOut must be assigned first, because invoking a null delegate throws
            // NullReferenceException; with no error recorded it is still called, with an empty
            // string.
            MessageOut(GetMessage());
        }

        /// <summary>
        /// エラーメッセージの取得（詳細文字列）
        /// </summary>
        /// <returns>エラー詳細文字列</returns>
        private string GetErrorMessage()
        {
            // Categories other than T, D and X yield an empty text, but GetMessage still prints
            // the bracketed category and code around it.
            switch (errcategory)
            {
                // TG/US エラー
                case "T":
                    return GetErrorMessageTGUSPhase();
                // DOCXファイル出力エラー
                case "D":
                    return GetErrorMessageDOCXPhase();
                // その他エラー
                case "X":
                    return GetErrorMessageOtherPhase();
            }
            return string.Empty; 
        }

        /// <summary>
        /// エラーメッセージの取得（TG/US 処理エラー詳細文字列）
        /// </summary>
        /// <returns>エラー詳細文字列</returns>
        private string GetErrorMessageTGUSPhase()
        {
            // Code 109 has its own text about older file versions; every other listed code maps to
            // the same generic read-failure text, and unlisted codes give an empty string.
            switch (errcode)
            {
                case 101:
                    return "T-GAUSSファイルを読込むことができませんでした。";
                    
                case 102:
                    return "T-GAUSSファイルを読込むことができませんでした。";
                case 103:
                    return "T-GAUSSファイルを読込むことができませんでした。";

                case 104:
                    return "T-GAUSSファイルを読込むことができませんでした。";

                case 105:
                    return "T-GAUSSファイルを読込むことができませんでした。";

                case 106:
                    return "T-GAUSSファイルを読込むことができませんでした。";

                case 107:
                    return "T-GAUSSファイルを読込むことができませんでした。";

                case 108:
                    return "T-GAUSSファイルを読込むことができませんでした。";

                case 109:
                    return "T-GAUSS Ver.1.1以前のファイルは変換できません。";

                case 110:
                    return "T-GAUSSファイルを読込むことができませんでした。";

                case 111:
                    return "T-GAUSSファイルを読込むことができませんでした。";

                case 121:
                    return "T-GAUSSファイルを読込むことができませんでした。";
                case 122:
                    return "T-GAUSSファイルを読込むことができませんでした。";
                case 123:
                    return "T-GAUSSファイルを読込むことができませんでした。";
                case 124:
                    return "T-GAUSSファイルを読込むことができませんでした。";
                case 125:
                    return "T-GAUSSファイルを読込むことができませんでした。";
            }
            return string.Empty;
        }

        /// <summary>
        /// エラーメッセージの取得（Wordファイル出力エラー詳細文字列）
        /// </summary>
        /// <returns>エラー詳細文字列</returns>
        private string GetErrorMessageDOCXPhase()
        {
            switch (errcode)
            {
                // These two codes match the two failure points in Converter: 101 for building the
                // document, 102 for a locked output file or a failed save.
                case 101:
                    return "Wordファイルに変換することができませんでした。";
                
                case 102:
                    return "変換先Wordファイルを別のアプリケーションが使用しています。";
            }
            return string.Empty;
        }

        /// <summary>
        /// エラーメッセージの取得（その他エラー詳細文字列）
        /// </summary>
        /// <returns>エラー詳細文字列</returns>
        private string GetErrorMessageOtherPhase()
        {
            switch (errcode)
            {
                case 1:
                    return "変換に失敗しました。";

                // 詳細文字列をそのまま返す
                case 9:
                    // Code 9 returns ErrorMessageDetail unchanged, so the caller must set that
                    // property for the message to carry any text.
                    return errmessagedetail;
            }
            return string.Empty;
        }

        /// <summary>
        /// 最終エラーをセットする
        /// </summary>
        /// <param name="ecate">エラーカテゴリ</param>
        /// <param name="ecode">エラーコード</param>
        public void LastErrorCode(string ecate, string ecode)
        {
            // The call is ignored when either argument is empty, leaving any earlier error in
            // place; a non-numeric ecode makes int.Parse throw after err and errcategory have
            // already been changed.
            if (ecate != string.Empty && ecode != string.Empty)
            {
                err = true;
                errcategory = ecate;
                errcode = int.Parse(ecode);
            }
        }
    }
}
