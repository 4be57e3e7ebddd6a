/*
 * Converts one T-GAUSS file into a Word .docx package in two phases. TGUSLoad reads the source
 * into a TGUSFile, and DOCXConvert builds the WordprocessingML parts with OOXMLWordProcessing and
 * zips them with DotNetZip. Execute runs the two phases in that order and stops at the first
 * failure. DOCXConvert depends on the _tgus object that a successful TGUSLoad leaves behind.
 * Failures are recorded as a category and code in the ErrorMessage object, and progress goes to
 * the StatusMessage object; callers read both through properties after the call returns.
 */
using System;
using System.Text;
using System.IO;

using Ionic.Zip;

namespace tgus2docx
{
    /// <summary>
    /// Converter クラス
    /// T-GAUSSファイルをWordファイルに変換します。
    /// </summary>
    class Converter
    {
        /// <summary>
        /// T-GAUSS ファイルオブジェクト
        /// </summary>
        private TGUSFile _tgus;

        /// <summary>
        /// エラー情報オブジェクト
        /// </summary>
        private ErrorMessage errmsg; 

        /// <summary>
        /// 状態情報オブジェクト
        /// </summary>
        private StatusMessage stsmsg;

        /// <summary>
        /// 使用されるT-GAUSSファイル名
        /// </summary>
        private string tgusfilename;

        /// <summary>
        /// 出力 WORD ファイル名
        /// </summary>
        private string docxfilename;

        /// <summary>
        /// エラー情報
        /// </summary>
        public ErrorMessage ErrorMessage
        {
            get { return errmsg; }
        }

        /// <summary>
        /// 状態情報
        /// </summary>
        public StatusMessage StatusMessage
        {
            get { return stsmsg; }
        }

        /// <summary>
        /// TG/US ファイル名
        /// </summary>
        public string TGUSFileName
        {
            get { return tgusfilename; }
            set { tgusfilename = value; }
        }

        /// <summary>
        /// WORD ファイル名
        /// </summary>
        public string DOCXFileName
        {
            get { return docxfilename; }
            set { docxfilename = value; }
        }

        /// <summary>
        /// 変換用一時フォルダ
        /// </summary>
        public string ConverterTempFolder
        {
            get { return TGConst.GetTempFolder(); }
        }

        /// <summary>
        /// インスタンス作成（デフォルト値のみの設定）
        /// </summary>
        public Converter()
        {
            // Both file names stay null here, so TGUSFileName and DOCXFileName must be set before
            // Execute or the parameterless TGUSLoad and DOCXConvert are used.
            Init();
        }
        /// <summary>
        /// インスタンス作成
        /// </summary>
        /// <param name="tgusfn">T-GAUSSファイル名</param>
        public Converter(string tgusfn)
        {
            Init();
            
            tgusfilename = tgusfn;

            // The output path is the input path with its extension swapped, e.g.
            // C:\work\sample.xyz becomes C:\work\sample.docx.
            docxfilename = CreateDocxFileName(tgusfilename);
        }

        /// <summary>
        /// インスタンス作成
        /// </summary>
        /// <param name="tgusfn">T-GAUSSファイル名</param>
        /// <param name="docxfn">Wordファイル名</param>
        public Converter(string tgusfn, string docxfn)
        {
            Init();

            tgusfilename = tgusfn;

            // Both names are used exactly as given; no .docx extension is added to docxfn.
            docxfilename = docxfn;
        }

        /// <summary>
        /// 初期化
        /// 内部オブジェクトのみを対象とする
        /// </summary>
        private void Init()
        {
            // Every constructor calls this first, so the message objects exist before any load or
            // convert step writes to them; _tgus stays null until TGUSLoad runs.
            _tgus = null;
            errmsg = new ErrorMessage();
            stsmsg = new StatusMessage();
        }
        /// <summary>
        /// Wordファイル名文字列を作成する
        /// </summary>
        /// <param name="filename">T-GAUSSファイル名</param>
        /// <returns>Wordファイル名</returns>
        public static string CreateDocxFileName(string filename)
        {
            // Path.ChangeExtension replaces only the last extension, or appends one when there is
            // none, e.g. report.v2.dat gives report.v2.docx and report gives report.docx.
            return Path.ChangeExtension(filename, ".docx");
        }

        /// <summary>
        /// 変換処理の実行
        /// </summary>
        /// <returns>成功時 : true / 失敗時 false</returns>
        public Boolean Execute()
        {
			// Loading must come first because DOCXConvert builds the document from the _tgus
			// object this call creates; when either step returns false, its error code is already
			// recorded in errmsg.
			if (!TGUSLoad(tgusfilename))
			{
				return false;
			}

            if (!DOCXConvert(docxfilename))
            {
				return false;
            }

            return true;
        }

        /// <summary>
        /// T-GAUSSファイルの読込
        /// </summary>
        /// <returns>成功時 : true / 失敗時 false</returns>
        public Boolean TGUSLoad()
        {
            // Uses the name set by the constructor or the TGUSFileName property.
            return TGUSLoad(tgusfilename);
        }

        /// <summary>
        /// T-GAUSSファイルの読込
        /// </summary>
        /// <param name="tgusfn">T-GAUSSファイル名</param>
        /// <returns>成功時 : true / 失敗時 false</returns>
        public Boolean TGUSLoad(string tgusfn)
        {
            // TG/USファイル オブジェクト生成
            _tgus = new TGUSFile(tgusfn);
            // Hands this converter's message objects to the TGUSFile, so errors and progress
            // recorded during Load start out in the same objects the caller reads.
            _tgus.ErrorMessage = errmsg;
            _tgus.StatusMessage = stsmsg;

            // 出力ファイルの存在チェック
            // （他のアプリケーションで開かれていないかのチェック）
            try
            {
                // Checks the output name held in the docxfilename field, not a parameter, before
                // any loading work; if opening an existing file for reading throws, for example
                // because another process holds it, the result is D-102, while a file that does
                // not exist yet passes.
                if (File.Exists(docxfilename))
                {
                    using (StreamReader sr = new StreamReader(docxfilename))
                    {
                        // ファイルが開けたＯＫ。余計なことはしない。
                    }
                }
            }
            catch (Exception)
            {
                // ファイルが他のアプリケーションで開かれているためエラー
                errmsg.LastErrorCode("D", "102");

                return false;
            }

            // T-GAUSS読込
            if (!_tgus.Load())
            {
                // Takes back whatever message objects the TGUSFile exposes after Load, on failure
                // and success alike, so the ErrorMessage and StatusMessage properties report what
                // the load recorded.
                errmsg = _tgus.ErrorMessage;
                stsmsg = _tgus.StatusMessage;
                return false;
            }
            
            errmsg = _tgus.ErrorMessage;
            stsmsg = _tgus.StatusMessage;

            return true;
        }

        /// <summary>
        /// Wordファイル変換処理
        /// </summary>
        /// <returns>成功時 : true / 失敗時 false</returns>
        public Boolean DOCXConvert()
        {
            return DOCXConvert(docxfilename);
        }

        /// <summary>
        /// Wordファイル変換処理
        /// </summary>
        /// <param name="docxfn">Wordファイル名</param>
        /// <returns>成功時 : true / 失敗時 false</returns>
        public Boolean DOCXConvert(string docxfn)
        {
            /**** 状態情報 変換開始 ****/
            stsmsg.DOCXStart = true;
            // Seven steps are set up because the save block below makes seven progress calls that
            // pass DOCXStepInc, one after each group of package entries.
            stsmsg.DOCXStepMax = 7;
            stsmsg.DOCXStep = 0;
            stsmsg.DOCXProgressOut(0, stsmsg.DOCXStep, stsmsg.DOCXStepMax);
            /***********/

            // WORDプロセス オブジェクト生成
            OOXMLWordProcessing docxprocess = new OOXMLWordProcessing();

            // WORD文書作成
            try
            {
                // 印刷書式を作成
                docxprocess.CreateWPDocument(_tgus);

                // 印刷書式に対する関係を作成
                docxprocess.CreateWPRelationship();
            }
            catch (Exception)
            {
                // Any exception while building the document body or its relationships becomes
                // D-101; the temp folder is cleared here because this early return skips the
                // finally block of the save phase below.
                errmsg.LastErrorCode("D", "101");
                
                TGConst.ClearTempFolder();

                return false;
            }

            // DOCXファイルとして保存
            try
            {
                // Entries are only added to the in-memory archive until zip.Save runs, so a
                // failure before Save writes nothing to docxfn. The package gets the content
                // types, the root relationship pointing at word/document.xml, fixed style and
                // settings parts, two footers, the document relationships and the document body.
                // The footer part takes its settings from the first print sheet only, and
                // footerempty.xml fills its format slots with a font name ({0}), a size converted
                // to half-points ({1}) and center justification ({2}).
                using (ZipFile zip = new ZipFile(Encoding.UTF8))
                {
                    // 圧縮率を設定
                    zip.CompressionLevel = Ionic.Zlib.CompressionLevel.BestCompression;

                    // [Content_Types].xml
                    zip.AddEntry(
                        "[Content_Types].xml",
                        OOXMLWordProcessing.CreateOOXMLContentTypes().OuterXml,
                        Encoding.UTF8);

                    // プログレスバーの更新
                    stsmsg.DOCXProgressOut(0, stsmsg.DOCXStepInc, stsmsg.DOCXStepMax);

                    // _rels/.rels
                    zip.AddEntry(
                        "_rels\\.rels",
                        "<?xml version=\"1.0\" encoding=\"UTF-8\" standalone=\"yes\"?>\r\n"
                        + "<Relationships \r\n"
                        + "	xmlns=\"http://schemas.openxmlformats.org/package/2006/relationships\">\r\n"
                        + "	<Relationship\r\n"
                        + "		Id=\"rId1\"\r\n"
                        + "		Type=\"http://schemas.openxmlformats.org/officeDocument/2006/relationships/officeDocument\"\r\n"
                        + "		Target=\"word/document.xml\"/>\r\n"
                        + "</Relationships>",
                        Encoding.UTF8);

                    // プログレスバーの更新
                    stsmsg.DOCXProgressOut(0, stsmsg.DOCXStepInc, stsmsg.DOCXStepMax);

                    // word/styles.xml
                    zip.AddEntry(
                        "word\\styles.xml",
                        "<?xml version=\"1.0\" encoding=\"UTF-8\" standalone=\"yes\"?>\r\n"
                        + "<w:styles\r\n"
                        + "	xmlns:r=\"http://schemas.openxmlformats.org/officeDocument/2006/relationships\"\r\n"
                        + "	xmlns:w=\"http://schemas.openxmlformats.org/wordprocessingml/2006/main\">\r\n"
                        + "<w:style w:type=\"paragraph\" w:default=\"1\" w:styleId=\"a\">\r\n"
                        + "	<w:name w:val=\"Normal\"/>\r\n"
                        + "	<w:pPr>\r\n"
                        + "		<w:spacing w:line=\"240\" w:lineRule=\"atLeast\"/>\r\n"
                        + "		<w:topLinePunct w:val=\"on\" />\r\n"
                        + "		<w:textAlignment w:val=\"center\"/>\r\n"
                        + "		<w:widowControl w:val=\"0\"/>\r\n"
                        + "		<w:ind w:startChars=\"0\" w:hangingChars=\"0\"/>\r\n"
                        + "		<w:jc w:val=\"both\"/>\r\n"
                        + "	</w:pPr>\r\n"
                        + "	<w:rPr>\r\n"
                        + "		<w:rFonts w:ascii=\"Tosho Roman\" w:hAnsi=\"Tosho Roman\" w:hint=\"eastAsia\"/>\r\n"
                        + "		<w:sz w:val=\"21\"/>\r\n"
                        + "		<w:szCs w:val=\"21\"/>\r\n"
                        + "	</w:rPr>\r\n"
                        + "</w:style>\r\n"
                        + "</w:styles>",
                        Encoding.UTF8);

                    // プログレスバーの更新
                    stsmsg.DOCXProgressOut(0, stsmsg.DOCXStepInc, stsmsg.DOCXStepMax);

                    // word/settings.xml
                    zip.AddEntry(
                        "word\\settings.xml",
                        "<?xml version=\"1.0\" encoding=\"UTF-8\" standalone=\"yes\"?>\r\n"
                        + "<w:settings\r\n"
                        + "	xmlns:r=\"http://schemas.openxmlformats.org/officeDocument/2006/relationships\"\r\n"
                        + "	xmlns:w=\"http://schemas.openxmlformats.org/wordprocessingml/2006/main\">\r\n"
                        + "	<w:compat>\r\n"
                        + "		<w:doNotExpandShiftReturn/>\r\n"
                        + "	</w:compat>\r\n"
                        + "</w:settings>",
                        Encoding.UTF8);

                    // プログレスバーの更新
                    stsmsg.DOCXProgressOut(0, stsmsg.DOCXStepInc, stsmsg.DOCXStepMax);

                    // フッター
                    zip.AddEntry(
                        "word\\footer.xml",
                        OOXMLWordProcessing.CreateOOXMLDocumentFooter(_tgus.PrintSheet[0].PrintSettings).OuterXml,
                        Encoding.UTF8
                    );

                    // 空フッター
                    zip.AddEntry(
                        "word\\footerempty.xml",
                        string.Format(
                        "<?xml version=\"1.0\" encoding=\"UTF-8\" standalone=\"yes\"?>\r\n"
                        + "<w:ftr\r\n"
                        + "	xmlns:w=\"http://schemas.openxmlformats.org/wordprocessingml/2006/main\"\r\n"
                        + "	xmlns:r=\"http://schemas.openxmlformats.org/officeDocument/2006/relationships\">\r\n"
                        + "<w:p>\r\n"
                        + "	<w:pPr>\r\n"
                        + "		<w:jc w:val=\"{2}\"/>\r\n"
                        + "	</w:pPr>\r\n"
                        + "	<w:r>\r\n"
                        + "		<w:rPr>\r\n"
                        + "			<w:rFonts w:ascii=\"{0}\" />\r\n"
                        + "			<w:sz w:val=\"{1}\"/>\r\n"
                        + "			<w:szCs w:val=\"{1}\"/>\r\n"
                        + "		</w:rPr>\r\n"
                        + "		<w:t></w:t>\r\n"
                        + "	</w:r>\r\n"
                        + "</w:p>\r\n"
                        + "</w:ftr>",
                        "ＭＳ ゴシック",
                        OOXMLWordProcessing.OOXMLSizeStringToHalfPoints("10.5pt"),
                        "center"),
                        Encoding.UTF8);

                    // プログレスバーの更新
                    stsmsg.DOCXProgressOut(0, stsmsg.DOCXStepInc, stsmsg.DOCXStepMax);

                    // document.xml.rels
                    zip.AddEntry(
                        "word\\_rels\\document.xml.rels",
                        docxprocess.WPRelationship.OuterXml,
                        Encoding.UTF8);

                    // プログレスバーの更新
                    stsmsg.DOCXProgressOut(0, stsmsg.DOCXStepInc, stsmsg.DOCXStepMax);

                    // document.xml
                    zip.AddEntry("word\\document.xml", docxprocess.WPDocumentXml.OuterXml, Encoding.UTF8);

                    // プログレスバーの更新
                    stsmsg.DOCXProgressOut(0, stsmsg.DOCXStepInc, stsmsg.DOCXStepMax);

                    // 作成時に登録したファイルをすべて追加
                    foreach (OOXMLWPRelationship reg in docxprocess.Parts)
                    {
                        // Each part registered while building the document is copied byte for byte
                        // from its file at reg.Path into the word folder under its relationship
                        // Target, e.g. a Target of media/image1.png is stored as
                        // word\media\image1.png.
                        zip.AddEntry(
                            string.Format(@"word\{0}", reg.Target),
                            System.IO.File.ReadAllBytes(reg.Path)
                            );
                    }

                    // プログレスバーの更新処理
                    zip.SaveProgress += new EventHandler<SaveProgressEventArgs>(stsmsg.ZipSaveProgressOut);

                    // The SaveProgress handler is attached just before this call so StatusMessage
                    // reports progress while the file is written. Any exception from adding or
                    // saving, including a locked output file, is recorded as D-102, and the
                    // finally block then clears the temp folder whether or not saving succeeded.
                    zip.Save(docxfn);
                }
            }
            catch (Exception)
            {
                errmsg.LastErrorCode("D", "102");

                return false;
            }
            finally
            {
                // 一時フォルダをクリア
                TGConst.ClearTempFolder();
            }

            /**** 状態情報 変換終了 ****/
            stsmsg.DOCXEnd = true;
            // Reached only after a successful save; the final call passes DOCXStepMax as the
            // current step, i.e. 7 of 7.
            stsmsg.DOCXProgressOut(0, stsmsg.DOCXStepMax, stsmsg.DOCXStepMax);

            return true;

        }
    }
}
