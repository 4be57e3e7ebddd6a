namespace tgus2docx
{
	partial class AppForm
	{
		/// <summary>
		/// 必要なデザイナ変数です。
		/// </summary>
		private System.ComponentModel.IContainer components = null;
		
		private System.Windows.Forms.Button msgbtn;
		private System.Windows.Forms.ProgressBar progbar;
		private System.Windows.Forms.OpenFileDialog ofDialog;
		private System.Windows.Forms.Label infoerr;
		private System.Windows.Forms.TextBox textboxTGUS;
		private System.Windows.Forms.TextBox textboxDOCX;
		private System.Windows.Forms.Label titlelb;
		private System.Windows.Forms.GroupBox tgusgb;
		private System.Windows.Forms.GroupBox docxgb;
		private System.Windows.Forms.SaveFileDialog sfDialog;
		private System.Windows.Forms.Button sfbtn;
		private System.Windows.Forms.Button refbtn;
		private System.Windows.Forms.Button quitbtn;
		
		private System.Windows.Forms.Label copyright;
		private System.Windows.Forms.PictureBox pictureBox1;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label label3;
		/// <summary>
		/// 使用中のリソースをすべてクリーンアップします。
		/// </summary>
		/// <param name="disposing">マネージ リソースを破棄する場合は true を破棄しない場合は false。</param>
		protected override void Dispose( bool disposing )
		{
			if( disposing && (components != null) )
			{
				components.Dispose();
			}
			base.Dispose( disposing );
		}
		
		#region Windows フォーム デザイナで生成されたコード
		/// <summary>
		/// デザイナ サポートに必要なメソッドです。このメソッドの内容を
		/// コード エディタで変更しないでください。
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AppForm));
			this.msgbtn = new System.Windows.Forms.Button();
			this.progbar = new System.Windows.Forms.ProgressBar();
			this.ofDialog = new System.Windows.Forms.OpenFileDialog();
			this.infoerr = new System.Windows.Forms.Label();
			this.textboxTGUS = new System.Windows.Forms.TextBox();
			this.textboxDOCX = new System.Windows.Forms.TextBox();
			this.titlelb = new System.Windows.Forms.Label();
			this.tgusgb = new System.Windows.Forms.GroupBox();
			this.refbtn = new System.Windows.Forms.Button();
			this.docxgb = new System.Windows.Forms.GroupBox();
			this.sfbtn = new System.Windows.Forms.Button();
			this.sfDialog = new System.Windows.Forms.SaveFileDialog();
			this.quitbtn = new System.Windows.Forms.Button();
			this.copyright = new System.Windows.Forms.Label();
			this.label1 = new System.Windows.Forms.Label();
			this.pictureBox1 = new System.Windows.Forms.PictureBox();
			this.label2 = new System.Windows.Forms.Label();
			this.label3 = new System.Windows.Forms.Label();
			this.tgusgb.SuspendLayout();
			this.docxgb.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
			this.SuspendLayout();
			// 
			// msgbtn
			// 
			this.msgbtn.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
			| System.Windows.Forms.AnchorStyles.Right)));
			this.msgbtn.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.msgbtn.BackColor = System.Drawing.SystemColors.ButtonFace;
			this.msgbtn.Cursor = System.Windows.Forms.Cursors.Default;
			this.msgbtn.Enabled = false;
			this.msgbtn.FlatAppearance.BorderColor = System.Drawing.Color.Gray;
			this.msgbtn.FlatAppearance.BorderSize = 2;
			this.msgbtn.FlatAppearance.MouseDownBackColor = System.Drawing.Color.LightGray;
			this.msgbtn.FlatAppearance.MouseOverBackColor = System.Drawing.Color.LightGray;
			this.msgbtn.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.msgbtn.Font = new System.Drawing.Font("MS UI Gothic", 13.5F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
			this.msgbtn.ForeColor = System.Drawing.SystemColors.ActiveCaptionText;
			this.msgbtn.Location = new System.Drawing.Point(24, 302);
			this.msgbtn.Margin = new System.Windows.Forms.Padding(0);
			this.msgbtn.Name = "msgbtn";
			this.msgbtn.Size = new System.Drawing.Size(436, 40);
			this.msgbtn.TabIndex = 0;
			this.msgbtn.Text = "変換を開始する";
			this.msgbtn.UseVisualStyleBackColor = false;
			// 
			// progbar
			// 
			this.progbar.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
			| System.Windows.Forms.AnchorStyles.Right)));
			this.progbar.BackColor = System.Drawing.Color.White;
			this.progbar.Cursor = System.Windows.Forms.Cursors.Default;
			this.progbar.ForeColor = System.Drawing.Color.PaleGreen;
			this.progbar.Location = new System.Drawing.Point(12, 366);
			this.progbar.Margin = new System.Windows.Forms.Padding(0);
			this.progbar.Name = "progbar";
			this.progbar.Size = new System.Drawing.Size(460, 12);
			this.progbar.Style = System.Windows.Forms.ProgressBarStyle.Marquee;
			this.progbar.TabIndex = 0;
			// 
			// ofDialog
			// 
			this.ofDialog.DefaultExt = "tgus";
			this.ofDialog.Filter = "T-GAUSSファイル|*.tgus";
			this.ofDialog.InitialDirectory = System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyDocuments);
			this.ofDialog.SupportMultiDottedExtensions = true;
			// 
			// infoerr
			// 
			this.infoerr.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
			| System.Windows.Forms.AnchorStyles.Right)));
			this.infoerr.Font = new System.Drawing.Font("MS UI Gothic", 10F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
			this.infoerr.Location = new System.Drawing.Point(12, 384);
			this.infoerr.Margin = new System.Windows.Forms.Padding(0);
			this.infoerr.Name = "infoerr";
			this.infoerr.Size = new System.Drawing.Size(460, 30);
			this.infoerr.TabIndex = 0;
			// 
			// textboxTGUS
			// 
			this.textboxTGUS.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
			| System.Windows.Forms.AnchorStyles.Right)));
			this.textboxTGUS.BackColor = System.Drawing.SystemColors.ControlLight;
			this.textboxTGUS.Location = new System.Drawing.Point(12, 29);
			this.textboxTGUS.Margin = new System.Windows.Forms.Padding(0);
			this.textboxTGUS.Name = "textboxTGUS";
			this.textboxTGUS.ReadOnly = true;
			this.textboxTGUS.ShortcutsEnabled = false;
			this.textboxTGUS.Size = new System.Drawing.Size(436, 19);
			this.textboxTGUS.TabIndex = 0;
			this.textboxTGUS.TabStop = false;
			this.textboxTGUS.WordWrap = false;
			// 
			// textboxDOCX
			// 
			this.textboxDOCX.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
			| System.Windows.Forms.AnchorStyles.Right)));
			this.textboxDOCX.BackColor = System.Drawing.SystemColors.ControlLight;
			this.textboxDOCX.Location = new System.Drawing.Point(12, 29);
			this.textboxDOCX.Margin = new System.Windows.Forms.Padding(0);
			this.textboxDOCX.Name = "textboxDOCX";
			this.textboxDOCX.ReadOnly = true;
			this.textboxDOCX.ShortcutsEnabled = false;
			this.textboxDOCX.Size = new System.Drawing.Size(436, 19);
			this.textboxDOCX.TabIndex = 0;
			this.textboxDOCX.TabStop = false;
			this.textboxDOCX.WordWrap = false;
			// 
			// titlelb
			// 
			this.titlelb.BackColor = System.Drawing.Color.Transparent;
			this.titlelb.Font = new System.Drawing.Font("メイリオ", 16F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
			this.titlelb.Location = new System.Drawing.Point(6, 8);
			this.titlelb.Margin = new System.Windows.Forms.Padding(0);
			this.titlelb.Name = "titlelb";
			this.titlelb.Size = new System.Drawing.Size(440, 30);
			this.titlelb.TabIndex = 0;
			this.titlelb.Text = "Zaldezo docX変換ツール";
			// 
			// tgusgb
			// 
			this.tgusgb.AllowDrop = true;
			this.tgusgb.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
			| System.Windows.Forms.AnchorStyles.Right)));
			this.tgusgb.BackColor = System.Drawing.SystemColors.Control;
			this.tgusgb.Controls.Add(this.refbtn);
			this.tgusgb.Controls.Add(this.textboxTGUS);
			this.tgusgb.Font = new System.Drawing.Font("MS UI Gothic", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
			this.tgusgb.Location = new System.Drawing.Point(12, 100);
			this.tgusgb.Margin = new System.Windows.Forms.Padding(0);
			this.tgusgb.Name = "tgusgb";
			this.tgusgb.Padding = new System.Windows.Forms.Padding(0);
			this.tgusgb.Size = new System.Drawing.Size(460, 80);
			this.tgusgb.TabIndex = 0;
			this.tgusgb.TabStop = false;
			this.tgusgb.Text = "[ 変換元 ] T-GAUSSファイル";
			this.tgusgb.DragDrop += new System.Windows.Forms.DragEventHandler(this.tgusgb_DragDrop);
			this.tgusgb.DragEnter += new System.Windows.Forms.DragEventHandler(this.tgusgb_DragEnter);
			// 
			// refbtn
			// 
			this.refbtn.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.refbtn.BackColor = System.Drawing.SystemColors.ButtonFace;
			this.refbtn.CausesValidation = false;
			this.refbtn.FlatAppearance.BorderSize = 0;
			this.refbtn.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.refbtn.Font = new System.Drawing.Font("MS UI Gothic", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
			this.refbtn.Location = new System.Drawing.Point(408, 48);
			this.refbtn.Margin = new System.Windows.Forms.Padding(0);
			this.refbtn.Name = "refbtn";
			this.refbtn.Size = new System.Drawing.Size(40, 20);
			this.refbtn.TabIndex = 0;
			this.refbtn.TabStop = false;
			this.refbtn.Text = "参照";
			this.refbtn.UseVisualStyleBackColor = false;
			this.refbtn.Click += new System.EventHandler(this.refbtn_Click);
			// 
			// docxgb
			// 
			this.docxgb.AllowDrop = true;
			this.docxgb.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
			| System.Windows.Forms.AnchorStyles.Right)));
			this.docxgb.Controls.Add(this.sfbtn);
			this.docxgb.Controls.Add(this.textboxDOCX);
			this.docxgb.Font = new System.Drawing.Font("MS UI Gothic", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
			this.docxgb.Location = new System.Drawing.Point(12, 198);
			this.docxgb.Margin = new System.Windows.Forms.Padding(0);
			this.docxgb.Name = "docxgb";
			this.docxgb.Padding = new System.Windows.Forms.Padding(0);
			this.docxgb.Size = new System.Drawing.Size(460, 80);
			this.docxgb.TabIndex = 0;
			this.docxgb.TabStop = false;
			this.docxgb.Text = "[ 変換先 ] Wordファイル";
			this.docxgb.DragDrop += new System.Windows.Forms.DragEventHandler(this.docxgb_DragDrop);
			this.docxgb.DragEnter += new System.Windows.Forms.DragEventHandler(this.docxgb_DragEnter);
			// 
			// sfbtn
			// 
			this.sfbtn.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.sfbtn.BackColor = System.Drawing.SystemColors.ButtonFace;
			this.sfbtn.FlatAppearance.BorderSize = 0;
			this.sfbtn.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.sfbtn.Font = new System.Drawing.Font("MS UI Gothic", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
			this.sfbtn.Location = new System.Drawing.Point(408, 48);
			this.sfbtn.Margin = new System.Windows.Forms.Padding(0);
			this.sfbtn.MinimumSize = new System.Drawing.Size(40, 20);
			this.sfbtn.Name = "sfbtn";
			this.sfbtn.Size = new System.Drawing.Size(40, 20);
			this.sfbtn.TabIndex = 0;
			this.sfbtn.TabStop = false;
			this.sfbtn.Text = "参照";
			this.sfbtn.UseVisualStyleBackColor = false;
			this.sfbtn.Click += new System.EventHandler(this.sfbtn_Click);
			// 
			// sfDialog
			// 
			this.sfDialog.DefaultExt = "docx";
			this.sfDialog.Filter = "Wordファイル|*.docx";
			this.sfDialog.OverwritePrompt = false;
			// 
			// quitbtn
			// 
			this.quitbtn.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.quitbtn.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.quitbtn.BackColor = System.Drawing.SystemColors.ButtonFace;
			this.quitbtn.Cursor = System.Windows.Forms.Cursors.Default;
			this.quitbtn.FlatAppearance.BorderColor = System.Drawing.Color.Gray;
			this.quitbtn.FlatAppearance.BorderSize = 2;
			this.quitbtn.FlatAppearance.MouseDownBackColor = System.Drawing.Color.LightGray;
			this.quitbtn.FlatAppearance.MouseOverBackColor = System.Drawing.Color.LightGray;
			this.quitbtn.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.quitbtn.Font = new System.Drawing.Font("MS UI Gothic", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
			this.quitbtn.ForeColor = System.Drawing.SystemColors.ActiveCaptionText;
			this.quitbtn.Location = new System.Drawing.Point(417, 427);
			this.quitbtn.Margin = new System.Windows.Forms.Padding(0);
			this.quitbtn.Name = "quitbtn";
			this.quitbtn.Size = new System.Drawing.Size(60, 30);
			this.quitbtn.TabIndex = 0;
			this.quitbtn.TabStop = false;
			this.quitbtn.Text = "閉じる";
			this.quitbtn.UseVisualStyleBackColor = false;
			this.quitbtn.Click += new System.EventHandler(this.quitbtn_Click);
			// 
			// copyright
			// 
			this.copyright.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.copyright.AutoSize = true;
			this.copyright.BackColor = System.Drawing.Color.Transparent;
			this.copyright.Location = new System.Drawing.Point(83, 443);
			this.copyright.Name = "copyright";
			this.copyright.Size = new System.Drawing.Size(233, 12);
			this.copyright.TabIndex = 1;
			this.copyright.Text = " Copyright © 2013 by PriraTor Co.,Ltd.";
			// 
			// label1
			// 
			this.label1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.label1.AutoSize = true;
			this.label1.BackColor = System.Drawing.Color.Transparent;
			this.label1.Location = new System.Drawing.Point(83, 425);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(260, 12);
			this.label1.TabIndex = 3;
			this.label1.Text = " T-GAUSSは，東京書籍株式会社の登録商標です。";
			// 
			// pictureBox1
			// 
			this.pictureBox1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.pictureBox1.Image = global::tgus2docx.Properties.Resources.t_gauss_logo77x40;
			this.pictureBox1.Location = new System.Drawing.Point(6, 417);
			this.pictureBox1.Name = "pictureBox1";
			this.pictureBox1.Size = new System.Drawing.Size(77, 40);
			this.pictureBox1.TabIndex = 2;
			this.pictureBox1.TabStop = false;
			// 
			// label2
			// 
			this.label2.BackColor = System.Drawing.Color.Transparent;
			this.label2.Location = new System.Drawing.Point(9, 48);
			this.label2.Margin = new System.Windows.Forms.Padding(0);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(460, 12);
			this.label2.TabIndex = 4;
			this.label2.Text = "　T-GAUSS Ver.1.2/1.3/2.0で保存したT-GAUSSファイルをWordファイル（docx）に変換します。";
			// 
			// label3
			// 
			this.label3.BackColor = System.Drawing.Color.Transparent;
			this.label3.Font = new System.Drawing.Font("MS UI Gothic", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
			this.label3.Location = new System.Drawing.Point(7, 66);
			this.label3.Margin = new System.Windows.Forms.Padding(0);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(450, 12);
			this.label3.TabIndex = 5;
			this.label3.Text = "　※ Wordファイル（docx）は，Microsoft® Word 2007/2010/2013で使用できます。";
			// 
			// AppForm
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.BackColor = System.Drawing.SystemColors.Control;
			this.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
			this.ClientSize = new System.Drawing.Size(484, 464);
			this.Controls.Add(this.label3);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.pictureBox1);
			this.Controls.Add(this.quitbtn);
			this.Controls.Add(this.progbar);
			this.Controls.Add(this.msgbtn);
			this.Controls.Add(this.infoerr);
			this.Controls.Add(this.tgusgb);
			this.Controls.Add(this.docxgb);
			this.Controls.Add(this.titlelb);
			this.Controls.Add(this.copyright);
			this.Controls.Add(this.label1);
			this.Cursor = System.Windows.Forms.Cursors.Default;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MinimumSize = new System.Drawing.Size(500, 500);
			this.Name = "AppForm";
			this.Text = "Zaldezo docX変換ツール";
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.AppForm_FormClosing);
			this.Load += new System.EventHandler(this.AppForm_Load);
			this.Shown += new System.EventHandler(this.AppForm_Shown);
			this.tgusgb.ResumeLayout(false);
			this.tgusgb.PerformLayout();
			this.docxgb.ResumeLayout(false);
			this.docxgb.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		#endregion
	}
}
