/*
 * Opens a tgus archive, extracts it into a temporary folder, and turns its encrypted contents into
 * a list of TGPrint sheets. The path constructor prepares the temp folder and the message objects,
 * and Load() must then be called. Load reads settings and a sheet-order table from
 * tgxml\other.tgus, then reads tgxml\tgxml.tgus as XML. It hides frames according to the print
 * settings and splits the XML at each ptbreak into a separate question-sheet document. For
 * TGXS1300 and newer files it adds answer sheets from tgxml\AnswerPrint. Failures return false
 * with a code in the error message object, and progress goes to the status message object.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Xml;
using System.Xml.Xsl;
using System.Text.RegularExpressions;
using System.IO;


namespace tgus2docx
{
	/// <summary>
	/// tgusファイルを読み込み、全プリントを印刷順の一次元リストで出す
	/// </summary>
	class TGUSFile
	{
		/// <summary>
		/// Takes error codes as a category letter plus number; Load records one before most of its
		/// false returns.
		/// </summary>
		private ErrorMessage errmsg;
		public ErrorMessage ErrorMessage
		{
		    get { return errmsg; }
		    set { errmsg = value; }
		}
		/// <summary>
		/// Receives step counts and progress events from Load, the zip extraction and the
		/// decryptor.
		/// </summary>
		private StatusMessage stsmsg;

		public StatusMessage StatusMessage
		{
		    get { return stsmsg; }
		    set { stsmsg = value; }
		}

    /// <summary>
    /// Filled from the version line of other.tgus during Load; several steps branch on it.
    /// </summary>
    private TGFileVersion _version;
    
    public TGFileVersion Version
    {
		    get { return _version; }
		    set { _version = value; }
    }
    
		/// <summary>
		/// Extraction folder; Clear deletes it with everything under it.
		/// </summary>
		private string _tgustemp;
    private string _tguspath;
    public string FullPath
    {
    	get{ return _tguspath; }
    }
    public string BaseName
    {
    	get { return Path.GetFileNameWithoutExtension(_tguspath); }
    }
    public string BaseFolder
    {
    	get { return Path.GetDirectoryName(_tguspath); }
    }
    public string TempFolder
    {
    	get { return _tgustemp; }
    	set { _tgustemp = value; }
    }
    /// <summary>
    /// Number of question sheets before any answer sheet is added; later compared with the list
    /// size to tell whether answer sheets were appended.
    /// </summary>
    private int _tgprintcnt;
    private List<TGPrint> _tgprint = null;
    public List<TGPrint> PrintSheet
    {
    	get { return _tgprint; }
    }
    /// <summary>
    /// Maps a 1-based sequence number, stored as a string, to a print id string taken from
    /// "bookid,questid,printid" lines; Load looks up each question sheet's order here.
    /// </summary>
    private Hashtable _printorder;

    public TGUSFile()
    {
    	this.Init();
    }
    /// <param name="tguspath"></param>
    public TGUSFile(string tguspath)
		{
    	// Clear deletes the folder held in _tgustemp, so it is set before the call.
    	this._tgustemp = TGConst.GetTempFolder();
    	Clear();

    	this.errmsg = new ErrorMessage();
    	this.stsmsg = new StatusMessage();

    	this._tguspath = tguspath;
    	// Unless TGConst.InFactForm is set, the shared TGConst.TGXMLPath is pointed at this
    	// instance's temp folder.
    	if (TGConst.InFactForm == false)
			{
				TGConst.TGXMLPath = this._tgustemp;
			}
    }
    /// <summary>
    /// Resets the version, the sheet list and the path, and fetches a temp folder path again; the
    /// message objects and the order table are left as they are.
    /// </summary>
    private void Init()
    {
    	this._version = new TGFileVersion();
    	this._tgprint = new List<TGPrint>();

    	this._tguspath = String.Empty;
    	this._tgustemp = TGConst.GetTempFolder();
    }
    /// <summary>
    /// Deletes the current temp folder, then calls Init, so the folder field afterwards holds
    /// whatever TGConst.GetTempFolder returns next.
    /// </summary>
    public void Clear()
    {
    	if(Directory.Exists(this._tgustemp))
    	{
    		try
    		{
    		    // A failed delete is ignored so the state reset below still happens.
    		    Directory.Delete(this._tgustemp, true);
    		}
    		catch(Exception)
    		{
    		}
    	}
    	this.Init();
    }
    /// <summary>
    /// Parses text split on Environment.NewLine into a key/value table. Until a version line has
    /// been read, no other line is used, because every other branch requires a nonzero version.
    /// Later values for a key overwrite earlier ones. Any exception, including an unreadable
    /// version line, makes the result null; with a null table passed in, the result is also null
    /// when no version line is present.
    /// </summary>
    private Hashtable GetOtherTGUS(Hashtable ht, string other)
    {
    	TGFileVersion tgver = new TGFileVersion();
    	// Matches "key:value;" pairs, several per line; "a:1;b:2;" gives a=1 and b=2, each key
    	// ending at its first colon and each value at the next semicolon.
    	Regex r = new Regex(@"(?<para>.*?):(?<val>.*?);");
    	// Matches a whole line "key=value", splitting at the first '='; "x=1=2" gives key x and
    	// value "1=2".
    	Regex r2 = new Regex(@"^(?<para>.*?)=(?<val>.*?)$");
    	// Matches "bookid,questid,printid" lines with 8, 8 and 1 to 7 digits.
    	Regex r3 = new Regex(@"^(?<bookid>[0-9]{8}),(?<questid>[0-9]{8}),(?<printid>[0-9]{1,7})$");

    	try
    	{
    		foreach (var item in other.Split(new string[] { System.Environment.NewLine }, StringSplitOptions.None))
    		{
    			// Only the first version line counts, since tgver.Version is nonzero after it has
    			// been read.
    			if(TGFileVersion.RegexTGUSVersion.IsMatch(item) && tgver.Version == 0)
	    		{
	    			// TG-USのバージョン確認
	    			if(tgver.SetTGVersion(item) == 0)
	    			{
	    				// ここにいってはダメよ	    				
	    				throw new Exception("T-GAUSSファイルのバージョンが読み取れませんでした。");
	    			}
	    			// A table passed in is filled in place; only a null one is created here.
	    			if(ht == null)
	    			{
	    				ht = new Hashtable();
	    			}
	    			// An existing version entry is kept, so a cloned table from the main file
	    			// keeps the main file's version line.
	    			if(ht.ContainsKey("TGFileVersion") == false)
	    			{
	    				ht.Add("TGFileVersion", item);
	    			}
	    		}
    			else if(r.IsMatch(item) == true && tgver.Version != 0)
    			{
    				if(ht == null){
    					ht = new Hashtable();
    				}
    				// Walks every pair on the line, overwriting keys that are already present.
    				for (Match m = r.Match(item); m.Success; m = m.NextMatch())
		        {
    					if(ht.ContainsKey(m.Groups["para"].Value) == true)
    					{
    						ht[m.Groups["para"].Value] = m.Groups["val"].Value;
    					}
    					else
    					{
				      	ht.Add(m.Groups["para"].Value,
		 	                		 	m.Groups["val"].Value);
    					}
		        }
    			}
    			else if(r2.IsMatch(item) == true && tgver.Version != 0)
	    		{
	    			if(ht == null){
	    				ht = new Hashtable();
	    			}
    				// Because r2 matches the whole line, Replace with "${para}" or "${val}" yields
    				// just that group.
    				if(ht.ContainsKey(r2.Replace(item, "${para}")) == true)
    				{
    					ht[r2.Replace(item, "${para}")] = r2.Replace(item, "${val}");
    				}
    				else
    				{
			      	ht.Add(r2.Replace(item, "${para}"),
	 	                		 	r2.Replace(item, "${val}"));
    				}
	    		}
    			else if(r3.IsMatch(item) == true && tgver.Version != 0)
    			{
    				// ページ振りの配列対応
    				if(this._printorder == null){
    					// The table belongs to the instance, so every call, including those for
    					// answer-sheet files, appends to the same order.
    					this._printorder = new Hashtable();
    				}
    				// A print id that is already present takes no new slot; print ids 5, 3, 5 give
    				// {"1":"5","2":"3"}.
    				if(this._printorder.ContainsKey((this._printorder.Count + 1).ToString()) == false
    				   && this._printorder.ContainsValue(r3.Replace(item, "${printid}")) == false)
    				{
			      	this._printorder.Add((this._printorder.Count + 1).ToString(), r3.Replace(item, "${printid}"));
    				}
    			}
    		}
    	}
    	catch (Exception)
    	{
    		// Any failure discards the whole table, partly filled or not.
    		return null;
    	}

    	return ht;
    }
    /// <param name="other"></param>
    public Hashtable GetOtherTGUS(string other)
    {
    	// Starts with no table, so the version line creates it.
    	return this.GetOtherTGUS(null, other);
    }
    public bool Load()
    {
    	// The step maximum starts at 2 and grows by the zip entry count inside Load(string).
    	this.stsmsg.TGUSStart = true;
    	this.stsmsg.TGUSStep = 1;
    	this.stsmsg.TGUSStepMax = 2;
			this.stsmsg.TGUSProgressOut(this.stsmsg.TGUSStart, this.stsmsg.TGUSEnd);

    	// The error code, if one was set, stays in the error message object for the caller.
    	if(this.Load(this._tguspath) == false)
    	{
    		// Loadに失敗したら全部初期化して終了する
    		this.Init();
    		return false;
    	}

    	// The end flag is set only on success.
    	this.stsmsg.TGUSEnd = true;
			this.stsmsg.TGUSProgressOut(this.stsmsg.TGUSStart, this.stsmsg.TGUSEnd);
    	return true;
    }
    /// <summary>
    /// Load
    /// </summary>
    private bool Load(string tguspath)
    {
    	// Works in stages: extract, read other.tgus, read tgxml.tgus, split into question sheets,
    	// add answer sheets, then tidy font runs. Most stages return false at the first failure,
    	// many after recording an error code.
    	XmlDocument xml = null;
    	Hashtable tguspara = null;
    	
    	CommandLineArgs cmdargs = new CommandLineArgs();
    	Property pro = new Property(true);
	    	// When CommandLineArgs reports an argument error, nothing is extracted and files are
	    	// read from the folder given by pro.toTgxmlGet.
	    	if(cmdargs.ArgsError() == false)
    	{
    		try
    		{
   					// Entry names are decoded as Shift_JIS.
   					using(Ionic.Zip.ZipFile zip = new Ionic.Zip.ZipFile(tguspath, Encoding.GetEncoding("shift_jis")))
		        {
			      		// Each entry adds one step to the progress maximum.
			      		this.stsmsg.TGUSStepMax += zip.Entries.Count;

			      		zip.ExtractProgress += new EventHandler<Ionic.Zip.ExtractProgressEventArgs>(stsmsg.ZipExtractProgressOut);
			      		// Files left in the folder from an earlier run are overwritten without
			      		// prompting.
			      		zip.ExtractExistingFile = Ionic.Zip.ExtractExistingFileAction.OverwriteSilently;
			      		// Every entry is checked before ExtractAll, so one entry resolving outside
			      		// the temp folder stops the load with nothing extracted.
			      		foreach (Ionic.Zip.ZipEntry entry in zip.Entries)
			      		{
			      			if(IsInsideFolder(this._tgustemp, entry.FileName) == false)
			      			{
			      				throw new Exception("tgusファイルに展開先フォルダー外を指すエントリがあります。");
			      			}
			      		}
			         	zip.ExtractAll(this._tgustemp);
		         }
    		}
    		catch(Exception)
    		{
				// Any zip failure, including the folder check above, reports T101.
				this.errmsg.LastErrorCode("T", "101");
    			return false;
    		}
    	}
    	else
    	{
    		// 絶対パスに設定し直す
    		this._tgustemp = pro.toTgxmlGet;
    	}

    	// One decryptor serves other.tgus, tgxml.tgus and every answer file, and its progress
    	// events go to the status messages.
    	TGEncryption.TGEncryption decry = new TGEncryption.TGEncryption();
			decry.EncryptionEvent += new TGEncryption.TGEncryption.EncryptionEventHandler(stsmsg.TGDecryptProgressOut);
    	try{
	        if(File.Exists(String.Format(@"{0}\{1}", this._tgustemp, @"tgxml\other.tgus")) == false)
	        {
				// T108 missing file, T106 unparsable contents, T109 unsupported version; each is
				// thrown here only to reach the catch that returns false.
				this.errmsg.LastErrorCode("T", "108");
	        	throw new Exception(@"tgxml\other.tgusファイルがありません。");
	        }
	        // TGUSの情報をロード
	        tguspara = this.GetOtherTGUS(decry.Decrypt(String.Format(@"{0}\{1}", this._tgustemp, @"tgxml\other.tgus")));
	        if(tguspara == null)
	        {
				this.errmsg.LastErrorCode("T", "106");
	        	throw new Exception(@"tgxml\other.tgusファイルの読込に失敗しました。");
	        }
	    	// TGUSファイルのバージョンを設定
	    	if(this._version.SetTGVersion(tguspara["TGFileVersion"].ToString()) == 0)
	    	{
				this.errmsg.LastErrorCode("T", "109");
	        	throw new Exception("tgusバージョンがサポート外です。");
	    	}
	    	
	    	// The shared flag follows the version of the file loaded last.
	    	TGConst.Over2000File = _version.Version >= TGFileVersion.TGXSVersion.TGXS2000;
		}
    	catch(Exception)
    	{
    		return false;
    	}
    	
    	// tgxml.tgusを取得
    	try
    	{
	        // T104 missing file, T102 invalid XML, T103 any other failure such as decryption; the
	        // inner catches record the code and rethrow to the outer catch.
	        if(File.Exists(String.Format(@"{0}\{1}", this._tgustemp, @"tgxml\tgxml.tgus")) == false)
	        {
				this.errmsg.LastErrorCode("T", "104");
	        	throw new Exception(@"tgxml.tgusが収録されていない");
	        }
	        try
	        {
	        	xml = new XmlDocument();
	        	// With no resolver, external DTDs and entities are not fetched.
	        	xml.XmlResolver = null;
	        	// Whitespace is kept so text spacing between elements survives into the sheets.
	        	xml.PreserveWhitespace = true;
	        	// "&pgh;" references are stripped before parsing, so the XML needs no declaration
	        	// for them.
	        	xml.LoadXml(Regex.Replace(decry.Decrypt(String.Format(@"{0}\{1}", this._tgustemp, @"tgxml\tgxml.tgus")), "&pgh;", ""));
	        }
	        catch(XmlException xex)
	        {
				this.errmsg.LastErrorCode("T", "102");
				throw xex;
	        }
	        catch(Exception ex)
	        {
				this.errmsg.LastErrorCode("T", "103");
				throw ex;
	        }
	    }
    	catch(Exception)
    	{
    		return false;
    	}
        // Sequence number of question sheets, advanced only when a sheet is actually produced.
        int iOrder = 1;// QuestionPrintURI==int
        int iPrintID = 1;
        int iPrintOrder = 1;
        
        // 分割前の全体的な印刷設定
        TGPrintSettings printset = new TGPrintSettings(this._version.Version, tguspara);

        // The sheet document being built and its fctext root, which is attached to the document
        // only when the sheet is finished.
        XmlDocument xmlprint = null;
        XmlElement xmltmp = null;
        try {
          	// && binds tighter than ||, so this covers four cases: only explanations or only
          	// answers in ALTERNATE order, or questions with exactly one of answers or explanations
          	// in any other order. Only in these cases are 'Zaldezo icon' paragraphs removed.
          	if(printset.ShowMondai == false
    	        		&& printset.ShowKaisetsu == true
    	        		&& printset.ShowKotae == false
    	        		&& printset.OrderType.ToUpper() == "ALTERNATE"
    	        		|| printset.ShowMondai == false
    	        		&& printset.ShowKaisetsu == false
    	        		&& printset.ShowKotae == true
    	        		&& printset.OrderType.ToUpper() == "ALTERNATE"
    	        		|| printset.ShowMondai == true
    	        		&& printset.ShowKaisetsu == true
    	        		&& printset.ShowKotae == false
    	        		&& printset.OrderType.ToUpper() != "ALTERNATE"
    	        		|| printset.ShowMondai == true
    	        		&& printset.ShowKaisetsu == false
    	        		&& printset.ShowKotae == true
    	        		&& printset.OrderType.ToUpper() != "ALTERNATE")
    	      {
        		// Only paragraphs directly under top-level frames are removed.
        		foreach (XmlNode it in xml.SelectNodes("/fctext/frame/p[font/@name='Zaldezo icon']"))
        		{
        			it.ParentNode.RemoveChild(it);
        		}
    	      }

    	      // tgus読込開始
        	  foreach (XmlNode n in xml.SelectNodes("/fctext/*"))
        	  {
        	  		if(n.LocalName == "frame")
        	  		{
        	  			// Frames marked show="0" here are skipped when copied into a sheet.
        	  			if( ((XmlElement)n).GetAttribute("type") == "ptheader"
        	  			    || ((XmlElement)n).GetAttribute("type") == "mondai"
        	  			    || ((XmlElement)n).GetAttribute("type") == "text"
        	  				  || ((XmlElement)n).GetAttribute("type") == "b-qu-header"
        	  				  || ((XmlElement)n).GetAttribute("type") == "b-qu-footer")
        	  			{
        	  				// 問題を表示しない
        	  				if(printset.ShowMondai == false)
        	  				{
        	  					((XmlElement)n).SetAttribute("show", "0");
        	  				}
        	  			}

		  					if(((XmlElement)n).GetAttribute("type") == "kotae"
		        	  			   || ((XmlElement)n).GetAttribute("type") == "b-ko-header"
		        	  				 || ((XmlElement)n).GetAttribute("type") == "b-ko-footer")
        	  			{
        	  				// 答えを表示しない
        	  				if(printset.ShowKotae == false)
        	  				{
        	  					((XmlElement)n).SetAttribute("show", "0");
        	  				}
        	  			}
		  					
        	  			if( ((XmlElement)n).GetAttribute("type") == "kaito"
        	  				  || ((XmlElement)n).GetAttribute("type") == "b-an-header"
        	  				  || ((XmlElement)n).GetAttribute("type") == "b-an-footer")
        	  			{
        	  				// 解説を表示しない
        	  				if(printset.ShowKaisetsu == false)
        	  				{
        	  					((XmlElement)n).SetAttribute("show", "0");
        	  				}
        	  			}

        	  			// Frames of type nombre are hidden whatever the settings are.
        	  			if(((XmlElement)n).GetAttribute("type") == "nombre")
        	  			{
        	  				// 番号を表示しない
      	  					((XmlElement)n).SetAttribute("show", "0");
        	  			}
        	  			
        	  			// 全解なし、且つ問題ありの場合のみ表示する
        	  			if(((XmlElement)n).GetAttribute("type") == "zenkaito"
        	  			   && printset.ShowMondai == true)
        	  			{
        	  				if(printset.ShowKotae == true || printset.ShowKaisetsu == true)
        	  				{
	        	  				// A hidden zenkaito frame is shown again only in non-ALTERNATE
	        	  				// order for 2000-type files.
	        	  				if(printset.OrderType.ToUpper() != "ALTERNATE"
	        	    	  		   	&& TGConst.Over2000File
	        	    	  		   	&& ((XmlElement)n).GetAttribute("show") == "0")
	        	  				{
	        	  					((XmlElement)n).SetAttribute("show", "1");
	        	  				}
        	  				}
        	  			}
        	  			
        	  			// ALTERNATE形式で2000年型じゃない場合はデフォルトのノードを作って書き換える
        	  			if(((XmlElement)n).GetAttribute("type") == "ptheader"
        	  			   && printset.ShowMondai == false
        	  			   && printset.ShowKotae == true
        	  			   && printset.ShowKaisetsu == true
        	  			   && printset.OrderType.ToUpper() == "ALTERNATE"
        	  			   && TGConst.Over2000File == false)
        	  			{
        	  				// RemoveAll clears the ptheader's attributes and children. The
        	  				// attributes and children of a new default zenkaito frame are then
        	  				// copied in, so the element stays "frame" but now has type zenkaito.
        	  				n.RemoveAll();
        	  				foreach (XmlAttribute att in TGCreateDefaultZenkaitoHeader(n).Attributes)
        	  				{
        	  					((XmlElement)n).SetAttribute(att.LocalName, att.Value);
        	  				}
        	  				foreach (XmlNode tmpnode in TGCreateDefaultZenkaitoHeader(n).ChildNodes)
        	  				{
        	  					n.AppendChild(tmpnode);
        	  				}
        	  			}
        	  		}

        	  		// A ptbreak closes the current sheet.
        	  		if(n.LocalName == "ptbreak")
        	  		{
        	  			if(xmltmp != null)
        	  			{
        	  				// A zenkaito heading with no visible answer or explanation frame below
        	  				// it is removed from pre-2000 files when questions are shown and
        	  				// answers or explanations are hidden.
        	  				if(xmltmp.SelectNodes("frame[@show='1'][@type='kotae' or @type='b-ko-header' or @type='b-ko-footer' or @type='kaito' or @type='b-an-header' or @type='b-an-footer']").Count == 0
        	  				   && xmltmp.SelectSingleNode("frame[@type='zenkaito']") != null
        	  				   && printset.ShowMondai == true)
        	  				{
        	  					if(printset.ShowKotae == false || printset.ShowKaisetsu == false)
        	  					{
	        	  					if (TGConst.Over2000File == false)// 2000年型の場合は、全解フレームを削除してはいけない
	        	  					{
	        	  						xmltmp.RemoveChild(xmltmp.SelectSingleNode("frame[@type='zenkaito']"));
	        	  					}
        	  					}
        	  				}
        	  				// A sheet with nothing visible in it is dropped without advancing the
        	  				// sequence number.
        	  				if(xmltmp.HasChildNodes == true)
        	  				{
        	  					// The order comes from the table when one exists: with
        	  					// {"1":"5","2":"3"}, sheet 2 gets 3 and sheet 3 gets 100. Without
        	  					// a table it equals the sequence number.
        	  					iPrintOrder = iOrder;
        	  					if(this._printorder != null)
        	  					{
	        	  					if(this._printorder.ContainsKey(iOrder.ToString()) == true)
	        	  					{
	        	  						iPrintOrder = int.Parse(this._printorder[iOrder.ToString()].ToString());
	        	  					}
	        	  					else
	        	  					{
	        	  						// ハッシュに無いものは最後で
	        	  						iPrintOrder = 100;
	        	  					}
        	  					}
        	  					xmlprint.AppendChild(xmltmp);
        	  					// Each question sheet gets the tgxml folder as its parts folder
        	  					// and an empty name.
        	  					this._tgprint.Add(new TGPrint(iPrintOrder, iOrder, String.Empty, xmlprint, TGPrint.TGPrintSheetType.QuestionSheet, printset, String.Format(@"{0}\{1}", this._tgustemp, @"tgxml")));
        	  					iOrder++;
        	  				}
		        	  			xmltmp = null;
		        	  			xmlprint = null;
        	  			}
		  					// 次のためにプリント設定が必要
		  					printset = new TGPrintSettings(this._version.Version, tguspara);
		  					// ページをリセットするかどうか
							if(this._version.Version >= TGFileVersion.TGXSVersion.TGXS2000)
							{
								// 設定を読み込む
									printset.ResetPage = ((XmlElement)n).GetAttribute("reset-page").ToLower() == "true";
							}
							else if(this._version.Version >= TGFileVersion.TGXSVersion.TGXS1300)
							{
								// 設定を読み込む
									printset.ResetPage = ((XmlElement)n).GetAttribute("reset-page").ToLower() == "true";
							}
							else if(this._version.Version >= TGFileVersion.TGXSVersion.TGXS1200)
							{
								// 設定を読み込む
									printset.ResetPage = ((XmlElement)n).GetAttribute("reset-page").ToLower() == "true";
							}
        	  			// The break itself is never copied. The settings made just above belong to
        	  			// the next sheet, and for TGXS1200 and newer they take reset-page from the
        	  			// break, compared without regard to case.
        	  			continue;
        	  		}
        	  		if(n.LocalName == "pbreak")
        	  		{
        	  			// pbreak elements are dropped from the sheets.
        	  			continue;
        	  		}
        	  		// The first content node after the start or after a break opens a new document
        	  		// with a UTF-8 declaration and an fctext root.
        	  		if(xmlprint == null)
        	  		{
        	  			xmlprint = new XmlDocument();
        	  			xmlprint.AppendChild(xmlprint.CreateXmlDeclaration("1.0", "UTF-8", "yes"));
        	  			xmltmp = xmlprint.CreateElement("fctext");
        	  		}
        	  		// 設定で発生したframeを表示しない
        	  		if(n.LocalName != "frame" || ((XmlElement)n).GetAttribute("show") != "0")
        	  		{
        	  			xmltmp.AppendChild(xmlprint.ImportNode(n, true));
        	  		}
        	  		
        	  		// Use Caseによっては、zenkaitoフレームが答えとして表示されないので
        	  		if(n.LocalName == "frame" && ((XmlElement)n).GetAttribute("type") == "zenkaito"
        	  			 	  && printset.ShowMondai == false
        	  			 	  && printset.ShowKaisetsu == true
        	  			 	  && printset.ShowKotae == true
	        	  			&& xmltmp.SelectNodes("frame[@type='zenkaito']").Count == 0)
        	  		{
        	  			// With only answers and explanations shown, a zenkaito frame hidden above
        	  			// is still copied, unless the sheet already has one.
        	  			xmltmp.AppendChild(xmlprint.ImportNode(n, true));
        	  		}
        	  }
        	  
       			// Repeats the ptbreak heading rule for the last sheet, which has no closing
       			// ptbreak.
       			if(xmltmp != null
       				 && xmltmp.SelectNodes("frame[@show='1'][@type='kotae' or @type='b-ko-header' or @type='b-ko-footer' or @type='kaito' or @type='b-an-header' or @type='b-an-footer']").Count == 0
       				 && xmltmp.SelectSingleNode("frame[@type='zenkaito']") != null
       				 && printset.ShowMondai == true)
       			{
       					if(printset.ShowKotae == false || printset.ShowKaisetsu == false)
       					{
        	  				if (TGConst.Over2000File == false)// 2000年型の場合は、全解フレームを削除してはいけない
        	  				{
        	  					xmltmp.RemoveChild(xmltmp.SelectSingleNode("frame[@type='zenkaito']"));
        	  				}
       					}
       			}
        	  // Unlike at a ptbreak, the last sheet is kept whenever one was started, even with no
        	  // children.
        	  if(xmltmp != null)
        	  {
					iPrintOrder = iOrder;
					if(this._printorder != null)
					{
	  					if(this._printorder.ContainsKey(iOrder.ToString()) == true)
	  					{
	  						iPrintOrder = int.Parse(this._printorder[iOrder.ToString()].ToString());
	  					}
	  					else
	  					{
	  						// ハッシュに無いものは最後で
	  						iPrintOrder = 100;
	  					}
					}
						xmlprint.AppendChild(xmltmp);
        	  	this._tgprint.Add(new TGPrint(iPrintOrder, iOrder, String.Empty, xmlprint, TGPrint.TGPrintSheetType.QuestionSheet, printset, String.Format(@"{0}\{1}", this._tgustemp, @"tgxml")));
						xmltmp = null;
						xmlprint = null;
        	  		iOrder++;
        	  }
        }
        catch(Exception)
        {
				// Any failure while splitting reports T111.
				this.errmsg.LastErrorCode("T", "111");
        		return false;
        }

    	// プリント数
    	this._tgprintcnt = this._tgprint.Count;
    	// From TGXS1300, when there are two or more sheets, every sheet starts its page numbers at
    	// 1.
    	if(this._version.Version >= TGFileVersion.TGXSVersion.TGXS1300)
    	{
    		// Ver4以降で2プリント作ることが可能
    		if(this._tgprintcnt > 1){
    			foreach (TGPrint it in this._tgprint) {
	    			it.PrintSettings.StartPageNumber = 1;
    			}
    		}
    	}

        // 解答用紙とセットになっているかどうかをチェック
        if(this._version.Version >= TGFileVersion.TGXSVersion.TGXS1300)
        {
        	try
        	{
        		// T121 no AnswerPrint folder, T122 no ansother001.tgus, T123 no answer file paired
        		// with some ansother file.
        		if(Directory.Exists(String.Format(@"{0}\{1}", this._tgustemp, @"tgxml\AnswerPrint")) == false)
        		{
							this.errmsg.LastErrorCode("T", "121");
		        	throw new Exception("解答用紙ファイルがふくまれていません（AnswerPrintフォルダーが無い）");
        		}
		        if(File.Exists(String.Format(@"{0}\{1}", this._tgustemp, String.Format(@"tgxml\AnswerPrint\ansother{0}.tgus", "001"))) == false)
		        {
							this.errmsg.LastErrorCode("T", "122");
		        	throw new Exception("解答用紙ファイルがふくまれていません（ansotherが無い）");
		        }
		        foreach (string val in Directory.GetFiles(String.Format(@"{0}\{1}", this._tgustemp, @"tgxml\AnswerPrint"), @"ansother*.tgus"))
		        {
		        	// The paired file name replaces every "ansother" in the path with "answer", so
		        	// ansother002.tgus pairs with answer002.tgus.
		        	if(File.Exists(Regex.Replace(val, "ansother", @"answer")) == false)
		        	{
								this.errmsg.LastErrorCode("T", "123");
		        		throw new Exception("解答用紙ファイルがふくまれていません（answer xmlが無い）");
		        	}
		        	// A clone of the main table is used, so answer values override the main
		        	// settings while the main version line is kept; this call also adds to the
		        	// order table.
		        	Hashtable htansother = GetOtherTGUS((Hashtable)tguspara.Clone(), decry.Decrypt(val));

		        	// An answer sheet is built only when its create and update dates differ.
		        	if(htansother["answer_create_date"].ToString() != htansother["answer_update_date"].ToString())
		        	{
		        		// 設定を作らないとダメだ
		        		printset = new TGPrintSettings(this._version.Version, htansother);
		        		// 解答用紙のタグを見てみる
				        xml = new XmlDocument();
				        xml.XmlResolver = null;
				        xml.PreserveWhitespace = true;
				        try{
				        	xml.LoadXml(Regex.Replace(decry.Decrypt(Regex.Replace(val, "ansother", @"answer")), "&pgh;", ""));
				        }
				        catch(XmlException xex)
				        {
									// T124 invalid answer XML, T125 any other failure; either one
									// ends the load through the outer catch.
									this.errmsg.LastErrorCode("T", "124");
				        	throw new Exception(String.Format(@"解答用紙ファイルの読込みに失敗しました{0}", xex.ToString()));
				        }
						 catch(Exception ex)
						 {
						 	this.errmsg.LastErrorCode("T", "125");
						 	throw ex;
						 }
		        	// 番号とキャレットがあった場合は消す
		        	if(xml.SelectSingleNode("/fctext/frame[@type='nombre']") != null)
		        	{
		        		// Only the first nombre frame directly under the root is removed.
		        		xml.SelectSingleNode("/fctext").RemoveChild(xml.SelectSingleNode("/fctext/frame[@type='nombre']"));
		        	}
		        	if(xml.SelectSingleNode("//caret") != null)
		        	{
		        		// Only the first caret element in the document is removed, from whatever
		        		// parent it has.
		        		xml.SelectSingleNode("//caret").SelectSingleNode("parent::node()").RemoveChild(xml.SelectSingleNode("//caret"));
		        	}
		        	
		        	// 解答用紙がちゃんと入っている時だけ作る
		        	if(xml.SelectNodes("/fctext/frame/p[*]|/fctext/frame/table[*]").Count > 0)
		        	{
        				// ページ設定上書きで、ページリセット設定入れておかないと印刷部数で２部目から次ページが開始しちゃう
						printset.StartPageNumber = 1;
						printset.ResetPage = true;
						// Finds the question sheet whose PrintID equals this answer's print_id and
						// takes its PrintOrder; otherwise 100, the same fallback used for question
						// order.
						TGPrint questprint = _tgprint.Find(a=> a.PrintID == int.Parse((string)htansother["print_id"]) && a.SheetType == TGPrint.TGPrintSheetType.QuestionSheet);
						if(questprint != null)
						{
							iPrintID = questprint.PrintOrder;
						}
						else
						{
							iPrintID = 100;
						}
		        		// The parts folder drops "ansother" and ".tgus" and appends "\Parts":
		        		// ...\AnswerPrint\ansother001.tgus becomes ...\AnswerPrint\001\Parts.
		        		_tgprint.Add(new TGPrint(int.Parse((string)htansother["print_id"]), iPrintID, (String)htansother["print_name"], xml, TGPrint.TGPrintSheetType.AnswerSheet, printset, Regex.Replace(val, @"^(.*)ansother(.*).tgus$", @"$1$2\Parts")));
		        	}
		        	}
		        }
        	}
	        catch(Exception)
	        {
	        	return false;
	        }
	        
	        // Once any answer sheet has been added, every question sheet resets its page numbering
	        // too.
	        if(this._tgprintcnt < this._tgprint.Count)
	        {
	        	foreach (var item in this._tgprint.FindAll(a => a.SheetType == TGPrint.TGPrintSheetType.QuestionSheet))
	        	{
	        		item.PrintSettings.ResetPage = true;
	        	}
	        }
        }
        
        // 変な改行対応
		foreach (var item in this._tgprint)
        {
			// Runs on every sheet, question and answer alike.
			foreach (XmlNode pnode in item.PrintXml.SelectNodes("//p|para"))
        	{
				if(pnode != null)
				{
					foreach (XmlNode fnode in pnode.SelectNodes("font"))
					{
							// When a font element directly follows another font element, the
							// earlier one is removed; a text node between them, including kept
							// whitespace, prevents this.
							if(fnode != null
							   && fnode.PreviousSibling != null
							   && fnode.PreviousSibling.NodeType == XmlNodeType.Element
							   && fnode.PreviousSibling.LocalName.ToLower() == "font")
							{
								fnode.ParentNode.RemoveChild(fnode.PreviousSibling);
							}
					}
				}
			}
        }
        return true;
    }
    /// <summary>
    /// The folder, or the current directory when it is empty, is normalized and given a trailing
    /// separator. The entry is then combined with it and normalized. For folder C:\t, "..\x"
    /// resolves to C:\x and fails, and the separator keeps C:\tx from passing as inside C:\t. The
    /// comparison ignores case.
    /// </summary>
    private static bool IsInsideFolder(string folder, string entryName)
    {
    	string basePath = Path.GetFullPath(String.IsNullOrEmpty(folder) ? "." : folder);
    	if(basePath.EndsWith(Path.DirectorySeparatorChar.ToString()) == false)
    	{
    		basePath += Path.DirectorySeparatorChar;
    	}
    	string target = Path.GetFullPath(Path.Combine(basePath, entryName));
    	return target.StartsWith(basePath, StringComparison.OrdinalIgnoreCase);
    }
    /// <param name="node"></param>
    private static XmlElement TGCreateDefaultZenkaitoHeader(XmlNode node)
	{
    	// Built in the caller's document so its attributes and children can be copied or appended
    	// to that node.
    	XmlDocument xmlDoc = ((XmlElement)node).OwnerDocument;
    	XmlElement frame = xmlDoc.CreateElement("frame");
    	frame.SetAttribute("type", "zenkaito");
    	frame.SetAttribute("multicol", "true");
    	frame.SetAttribute("space-after", "20pt");
    	frame.SetAttribute("font-size", "14pt");
    	frame.SetAttribute("font", "ＭＳ ゴシック");
    	XmlElement para = xmlDoc.CreateElement("p");
    	para.SetAttribute("text-align", "center");
  		para.AppendChild(xmlDoc.CreateElement("ul-s"));
  		para.AppendChild(xmlDoc.CreateTextNode("答・解説"));
  		para.AppendChild(xmlDoc.CreateElement("ul-e"));
 		
    	frame.AppendChild(para);
    	return frame;
	}
  }
}
