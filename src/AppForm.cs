/*
 * Runs a conversion of a T-GAUSS file into a Word file from a form, with the source and target
 * paths chosen by dialogs, drag and drop, or a path passed at start-up. Choosing a path fills a
 * read-only text box and, once both paths are known, msgbtnStatusReady enables the convert button
 * with a single msgbtn_Click handler. convert runs Converter synchronously on the UI thread and
 * hands it callbacks that drive progbar and infoerr, calling Application.DoEvents so the window
 * repaints meanwhile. bConvertProcessing blocks closing during a run, and the temp folder of the
 * last run is deleted when the form closes.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.Drawing;

namespace tgus2docx
{
	/// <summary>
	/// Description of AppForm.
	/// </summary>
	public partial class AppForm : Form
	{
		/// <summary>
		/// Path passed to the constructor; AppForm_Shown converts it at once when it is not empty.
		/// </summary>
		string tgus = String.Empty;		// TGUSファイル
		/// <summary>
		/// Overwritten after every conversion, so it only ever names the folder of the most recent
		/// run.
		/// </summary>
		public string tempfolder = String.Empty;	// ConverterTempFolder
		/// <summary>
		/// Set by msgbtnStatusProcessing and cleared by the Complete and Failure transitions;
		/// AppForm_FormClosing reads it to refuse closing mid-run.
		/// </summary>
		bool bConvertProcessing = false;		// 変換処理中

		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="tgusfile">T-GAUSSファイル名（フルパス）</param>
		public AppForm( string tgusfile )
		{
			//
			// The InitializeComponent() call is required for Windows Forms designer support.
			//
			InitializeComponent();
			
			// Replaces the filter set in InitializeComponent, so the dialog's file types come from
			// configuration.
			ofDialog.Filter = Config.Get( "OpenFileFilter" );
			
			tgus = tgusfile;
		}
		/// <summary>
		/// デフォルトコンストラクタ
		/// </summary>
		public AppForm() : this( String.Empty )
		{
		}

		// -------------------------------------------------------

		/// <summary>
		/// メッセージ出力
		/// </summary>
		/// <param name="msg">メッセージ</param>
		void InfoAndErrorOut( String msg )
		{
			infoerr.Text = msg;
			// Converter runs on the UI thread, so without pumping messages here the new text would
			// not appear until the conversion returned.
			Application.DoEvents();
			this.Update();
		}
		/// <summary>
		/// コンバータクラスから状態メッセージを受け取る（ZIP解凍時）
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		void ZipExtractProgress( object sender, Ionic.Zip.ExtractProgressEventArgs e )
		{
			switch( e.EventType )
			{
				case Ionic.Zip.ZipProgressEventType.Extracting_AfterExtractEntry:			// 展開中：ファイル展開完了
					// The maximum is set on the first entry, before Value is assigned; for 10
					// entries it becomes 12 and Value then runs 1 to 10.
					if( e.EntriesExtracted == 1 )
					{
						progbar.Maximum = e.EntriesTotal + 2;	// 1:スタート＆2:エンド＆処理ファイル数
					}
					progbar.Value = e.EntriesExtracted;
					progbar.Update();
					break;
				case Ionic.Zip.ZipProgressEventType.Extracting_BeforeExtractEntry:			// 展開中：ファイル展開前
					break;
				case Ionic.Zip.ZipProgressEventType.Extracting_ExtractEntryWouldOverwrite:	// 展開中：既存ファイル上書き前
					break;
				case Ionic.Zip.ZipProgressEventType.Extracting_EntryBytesWritten:			// 展開中：ファイル展開中
					break;
				case Ionic.Zip.ZipProgressEventType.Extracting_BeforeExtractAll:			// 展開中：展開前処理
					break;
				case Ionic.Zip.ZipProgressEventType.Extracting_AfterExtractAll:				// 展開中：展開後処理
					break;
			}

			// Every extract event pumps messages, even the ones the switch ignores.
			Application.DoEvents();
			this.Update();
		}
		/// <summary>
		/// コンバータクラスから状態メッセージを受け取る（ZIP保存時）
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		void ZipSaveProgress( object sender, Ionic.Zip.SaveProgressEventArgs e )
		{
			switch( e.EventType )
			{
				case Ionic.Zip.ZipProgressEventType.Saving_Started:							// 保存中：保存開始
					infoerr.Text = "Wordファイルを保存しています。";
					infoerr.Update();
					break;
				case Ionic.Zip.ZipProgressEventType.Saving_AfterWriteEntry:					// 保存中：ファイル書込み完了
					// Same sizing as for extraction: for 8 saved entries the maximum is 10 and
					// Value reaches 8.
					if( e.EntriesSaved == 1 )
					{
						progbar.Maximum = e.EntriesTotal + 2;	// 1:スタート＆2:エンド＆処理ファイル数
					}
					progbar.Value = e.EntriesSaved;
					progbar.Update();
					break;
				case Ionic.Zip.ZipProgressEventType.Saving_Completed:						// 保存中：Saveが完了した
					infoerr.Text = "Wordファイルの保存が完了しました。";
					infoerr.Update();
					break;
			}

			Application.DoEvents();
			this.Update();
		}
		/// <summary>
		/// コンバータクラスから状態メッセージを受け取る（暗号化解除時）
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		void TGDecryptProgress( object sender, TGEncryption.TGEncryption.EncryptionEventArgs e )
		{
			// A zero count marks the start of decryption, so the bar is reset and re-sized to the
			// new total; later counts only move Value.
			if( e.Count == 0 )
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
		/// <summary>
		/// TGUSファイル解析時の状態メッセージを受け取る
		/// </summary>
		/// <param name="start">解析開始のとき true</param>
		/// <param name="end">解析終了のとき true</param>
		void TGUSProgress( bool start, bool end )
		{
			// start without end announces the analysis; start with end fills the bar; a call with
			// start false only pumps messages.
			if( start && !end )
			{
				progbar.Minimum = 0;
				
				infoerr.Text = "T-GAUSSファイルを解析しています。";
				infoerr.Update();
			}
			if( start && end )
			{
				progbar.Value = progbar.Maximum;
				progbar.Update();
				
				infoerr.Text = "T-GAUSSファイルの解析が終了しました。";
				infoerr.Update();
			}
			Application.DoEvents();
		}
		/// <summary>
		/// DOCXファイル出力時の状態メッセージを受け取る
		/// </summary>
		/// <param name="start">開始カウント値</param>
		/// <param name="current">現在カウント値</param>
		/// <param name="end">終了カウント値</param>
		void DOCXProgress( int start, int current, int end )
		{
			// Worked example with start 0 and end 50: current 0 resets the bar to 0..50, current
			// 25 sets Value 25, current 50 fills the bar. If start is not below end, the reset and
			// the fill blocks both run.
			if( current == start )
			{
				progbar.Minimum = 0;
				progbar.Value = 0;
				progbar.Maximum = end;
				progbar.Update();
				
				infoerr.Text = "Wordファイルに変換しています。";
			}
			if( current > start && current < end )
			{
				progbar.Value = current;
				progbar.Update();
			}
			if( current >= end )
			{
				progbar.Value = progbar.Maximum;
				progbar.Update();
				infoerr.Text = "Wordファイルへの変換が完了しました。";
				infoerr.Update();
			}

			Application.DoEvents();
		}
		// -------------------------------------------------------
		// 参照ボタン押下
		void refbtn_Click(object sender, EventArgs e)
		{
			DialogResult res = ofDialog.ShowDialog();
			if( res == DialogResult.OK )
			{
				textboxTGUS.Text = ofDialog.FileName;
				
				// Click -= ClickReset -= Click 状態にしてから msgbtnStatusReady() に入る
				msgbtn.Click -= new System.EventHandler( msgbtn_ClickReset );
				// Removing both handlers first guarantees msgbtnStatusReady adds exactly one
				// msgbtn_Click; otherwise each new selection would stack another handler and one
				// click would run convert several times.
				msgbtn.Click -= new System.EventHandler( msgbtn_Click );
				
				// The target name is always regenerated from the new source, replacing any earlier
				// target choice; if it comes back empty the handlers stay removed and a click on
				// the button does nothing.
				textboxDOCX.Text = Converter.CreateDocxFileName( ofDialog.FileName );
				if( textboxDOCX.Text != String.Empty )
				{
					this.msgbtnStatusReady();
				}
			}
		}

		/// <summary>
		/// ファイル保存ボタン押下
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		void sfbtn_Click(object sender, EventArgs e)
		{
			// The save dialog has OverwritePrompt false, so an existing target is confirmed later
			// in convert instead.
			DialogResult res = sfDialog.ShowDialog();
			if( res == DialogResult.OK )
			{
				textboxDOCX.Text = sfDialog.FileName;
				
				// Click -= ClickReset -= Click 状態にしてから msgbtnStatusReady() に入る
				msgbtn.Click -= new System.EventHandler( msgbtn_ClickReset );
				msgbtn.Click -= new System.EventHandler( msgbtn_Click );
				
				// The button becomes ready only when a source has already been chosen.
				if( textboxTGUS.Text != String.Empty )
				{
					this.msgbtnStatusReady();
				}
			}
		}

		/// <summary>
		/// 変換ボタン 状態遷移
		/// </summary>
		void msgbtnStatusReady()
		{
			msgbtn.Enabled = true;
			msgbtn.Click -= new EventHandler( msgbtn_ClickReset );
			msgbtn.Click += new EventHandler( msgbtn_Click );
			infoerr.Text = String.Empty;
			infoerr.ForeColor = Color.Black;
			progbar.Minimum = 0;
			progbar.Value = 0;
			
			Application.DoEvents();
			this.Update();
		}
		/// <summary>
		/// 変換ボタン 状態遷移
		/// </summary>
		void msgbtnStatusProcessing()
		{
			// Disabling every input and setting the flag keeps the user from starting a second run
			// or closing while DoEvents lets events through.
			msgbtn.Enabled = false;
			refbtn.Enabled = false;
			sfbtn.Enabled = false;
			quitbtn.Enabled = false;
			tgusgb.Enabled = false;
			docxgb.Enabled = false;
			bConvertProcessing = true;
			
			msgbtn.Click -= new EventHandler( msgbtn_Click );
			msgbtn.Click -= new EventHandler( msgbtn_ClickReset );
			
			Application.DoEvents();
			this.Cursor = Cursors.AppStarting;
			this.Update();
		}
		/// <summary>
		/// 変換ボタン 状態遷移
		/// </summary>
		void msgbtnStatusComplete()
		{
			Application.DoEvents();
			// Select runs before the button is disabled again.
			msgbtn.Select();	// ボタンを最後に操作したときの動きをつける
			this.Cursor = Cursors.Default;
			refbtn.Enabled = true;
			sfbtn.Enabled = true;
			msgbtn.Enabled = false;
			quitbtn.Enabled = true;
			tgusgb.Enabled = true;
			docxgb.Enabled = true;
			bConvertProcessing = false;
			
			msgbtn.Click -= new EventHandler( msgbtn_Click );
			msgbtn.Click -= new EventHandler( msgbtn_ClickReset );
			
			// Both paths are cleared, so a new source and target must be chosen before the next
			// conversion.
			textboxTGUS.Text = String.Empty;
			textboxDOCX.Text = String.Empty;
			this.Update();
		}
		/// <summary>
		/// 変換ボタン 状態遷移
		/// </summary>
		void msgbtnStatusFailure()
		{
			Application.DoEvents();
			msgbtn.Select();	// ボタンを最後に操作したときの動きをつける
			this.Cursor = Cursors.Default;
			refbtn.Enabled = true;
			sfbtn.Enabled = true;
			msgbtn.Enabled = false;
			quitbtn.Enabled = true;
			tgusgb.Enabled = true;
			docxgb.Enabled = true;
			bConvertProcessing = false;
			
			msgbtn.Click -= new EventHandler( msgbtn_Click );
			msgbtn.Click -= new EventHandler( msgbtn_ClickReset );
			
			textboxTGUS.Text = String.Empty;
			textboxDOCX.Text = String.Empty;

			// The error text stays in red until msgbtnStatusReady sets it back to black.
			infoerr.ForeColor = Color.Red;
			this.Update();
		}
		void msgbtn_ClickReset(object sender, EventArgs e)
		{
			this.msgbtnStatusReady();
		}
		void convert()
		{
			Converter conv;
			bool bCond = false;

			// bCond ends true when the target does not exist or the user agrees to overwrite;
			// answering No returns without changing any state.
			bCond = !File.Exists( textboxDOCX.Text );
			if( bCond == false )
			{
				if( MessageBox.Show( "[ 変換先 ] Wordファイルが存在します。上書き保存しますか？", "[ 変換先 ] Wordファイル 上書き保存 確認", MessageBoxButtons.YesNo, MessageBoxIcon.Warning ) == DialogResult.Yes )
				{
					bCond = true;
				}
				else
				{
					bCond = false;
				}
			}

			if( bCond == true )
			{
				this.msgbtnStatusProcessing();
				conv = new Converter( textboxTGUS.Text );
				conv.DOCXFileName = textboxDOCX.Text;
				conv.ErrorMessage.MessageOut = new MessageOut( InfoAndErrorOut );
				conv.StatusMessage.ZipExtractProgressOut = new ZipExtractMessageOut( ZipExtractProgress );
				conv.StatusMessage.ZipSaveProgressOut = new ZipSaveMessageOut( ZipSaveProgress );
				conv.StatusMessage.TGUSProgressOut = new TGUSMessageOut( TGUSProgress );
				conv.StatusMessage.TGDecryptProgressOut = new TGDecryptMessageOut( TGDecryptProgress );
				conv.StatusMessage.DOCXProgressOut = new DOCXMessageOut( DOCXProgress );
				this.Update();
				// Execute returns only when the whole conversion has finished; the callbacks above
				// update the form while it runs.
				if( conv.Execute() == true )
				{
					this.msgbtnStatusComplete();
				}
				else
				{
					// The error is shown before the form is reset by msgbtnStatusFailure.
					conv.ErrorMessage.DispErrorMessage();
					this.msgbtnStatusFailure();
				}
				
				// 正常・異常に関わらず、ConverterTempFolder は後で消すこと
				tempfolder = conv.ConverterTempFolder;
				conv = null;
			}
		}
		void tempfolder_Clear()
		{
			// An empty tempfolder, as before any conversion, fails this check, so nothing is
			// deleted.
			if( Directory.Exists( tempfolder ) )
			{
				try
				{
					// Deletes recursively; any exception is swallowed so closing the form is never
					// blocked by a locked or missing file.
					Directory.Delete( tempfolder, true );
				}
				catch( Exception )
				{
					// Nothing
				}
			}
		}

		// ■イベントハンドラ--------------------------------------------
		void msgbtn_Click(object sender, EventArgs e)
		{
			this.convert();
		}
		void quitbtn_Click(object sender, EventArgs e)
		{
			// Application.Exit raises FormClosing, so the temp folder is cleared there.
			Application.Exit();
		}

		// -------------------------------------------------------
		// tgusgb ドラッグ＆ドロップ処理
		void tgusgb_DragEnter(object sender, DragEventArgs e)
		{
			string strFilePath = String.Empty;

			// ファイルがドラッグされている場合、操作を受け付ける
			if( e.Data.GetDataPresent( DataFormats.FileDrop ) )
			{
				// Only a drag of exactly one existing file with a .tgus or .kgus extension,
				// compared in lower case, gets the Copy effect; otherwise the effect is left unset
				// and the drop is refused.
				if( ((string[])e.Data.GetData( DataFormats.FileDrop )).Length == 1 )
				{
					strFilePath = ((string[])e.Data.GetData( DataFormats.FileDrop ))[0];
					if( File.Exists( strFilePath ) )
					{
						if( Path.GetExtension( strFilePath ).ToLower() == ".tgus" ||
						    Path.GetExtension( strFilePath ).ToLower() == ".kgus" )
						{
							e.Effect = DragDropEffects.Copy;	// マウスポインタ、ドラッグ可
						}
					}
				}
			}
		}
		// ドラッグ処理
		void tgusgb_DragDrop(object sender, DragEventArgs e)
		{
			// The existence and extension checks are repeated because DragDrop is handled
			// separately from DragEnter.
			string strFilePath = ((string[])e.Data.GetData( DataFormats.FileDrop ))[0];
			if( File.Exists( strFilePath ) )
			{
				if( Path.GetExtension( strFilePath ).ToLower() == ".tgus" ||
				    Path.GetExtension( strFilePath ).ToLower() == ".kgus" )
				{
					textboxTGUS.Text = strFilePath;
					
					// Click -= ClickReset -= Click 状態にしてから msgbtnStatusReady() に入る
					msgbtn.Click -= new System.EventHandler( msgbtn_ClickReset );
					msgbtn.Click -= new System.EventHandler( msgbtn_Click );
					
					// Wordファイル名が未処理の場合は，DOCX名を作成する
					if( textboxDOCX.Text == String.Empty )
					{
						// Unlike refbtn_Click, a dropped source keeps a target that was already
						// chosen.
						textboxDOCX.Text = Converter.CreateDocxFileName( strFilePath );
					}
					
					if( textboxDOCX.Text != String.Empty )
					{
						this.msgbtnStatusReady();
					}
				}
			}
		}

		// -------------------------------------------------------
		// docxgb ドラッグ＆ドロップ処理
		void docxgb_DragEnter(object sender, DragEventArgs e)
		{
			string strFilePath = String.Empty;

			// ファイルがドラッグされている場合、操作を受け付ける
			if( e.Data.GetDataPresent( DataFormats.FileDrop ) )
			{
				if( ((string[])e.Data.GetData( DataFormats.FileDrop )).Length == 1 )
				{
					strFilePath = ((string[])e.Data.GetData( DataFormats.FileDrop ))[0];
					if( File.Exists( strFilePath ) )
					{
						// Only a single existing .docx file is accepted, since the drop sets an
						// existing file as the overwrite target.
						if( Path.GetExtension( strFilePath ).ToLower() == ".docx" )
						{
							e.Effect = DragDropEffects.Copy;	// マウスポインタ、ドラッグ可
						}
					}
				}
			}
		}
		// ドラッグ処理
		void docxgb_DragDrop(object sender, DragEventArgs e)
		{
			string strFilePath = ((string[])e.Data.GetData( DataFormats.FileDrop ))[0];
			if( File.Exists( strFilePath ) )
			{
				if( Path.GetExtension( strFilePath ).ToLower() == ".docx" )
				{
					textboxDOCX.Text = strFilePath;
					
					// Click -= ClickReset -= Click 状態にしてから msgbtnStatusReady() に入る
					msgbtn.Click -= new System.EventHandler( msgbtn_ClickReset );
					msgbtn.Click -= new System.EventHandler( msgbtn_Click );
					
					if( textboxTGUS.Text != String.Empty )
					{
						this.msgbtnStatusReady();
					}
				}
			}
		}
		
		// -------------------------------------------------------
		void AppForm_FormClosing(object sender, FormClosingEventArgs e)
		{
			// DoEvents during a conversion lets a close request arrive mid-run, so it is cancelled
			// until the run ends.
			if( this.bConvertProcessing == true )
			{
				e.Cancel = true;
				return;
			}
			
			this.tempfolder_Clear();
		}
		void AppForm_Load(object sender, EventArgs e)
		{
		}
		void AppForm_Shown(object sender, EventArgs e)
		{
			// Conversion starts straight away from Shown, so the window is already visible while
			// it runs.
			if( tgus !=  String.Empty ) {
				textboxTGUS.Text = tgus ;
				textboxDOCX.Text = Converter.CreateDocxFileName( tgus );
				if( textboxDOCX.Text != String.Empty )
				{
					this.msgbtnStatusReady();
					this.convert();
				}
			}
		}
	}
}
