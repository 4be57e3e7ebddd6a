namespace tgus2docx
{
    partial class AppForm2
    {
        /// <summary>
        /// 必要なデザイナー変数です。
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// 使用中のリソースをすべてクリーンアップします。
        /// </summary>
        /// <param name="disposing">マネージ リソースを破棄する場合は true、破棄しない場合は false です。</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows フォーム デザイナーで生成されたコード

        /// <summary>
        /// デザイナー サポートに必要なメソッドです。このメソッドの内容を
        /// コード エディターで変更しないでください。
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AppForm2));
            this.progbar = new System.Windows.Forms.ProgressBar();
            this.infoerr = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // progbar
            // 
            this.progbar.BackColor = System.Drawing.Color.White;
            this.progbar.Location = new System.Drawing.Point(12, 60);
            this.progbar.Name = "progbar";
            this.progbar.Size = new System.Drawing.Size(338, 18);
            this.progbar.Style = System.Windows.Forms.ProgressBarStyle.Marquee;
            this.progbar.TabIndex = 0;
            this.progbar.UseWaitCursor = true;
            // 
            // infoerr
            // 
            this.infoerr.Location = new System.Drawing.Point(24, 27);
            this.infoerr.Name = "infoerr";
            this.infoerr.Size = new System.Drawing.Size(336, 30);
            this.infoerr.TabIndex = 1;
            this.infoerr.Text = "docx書き出し中です。";
            this.infoerr.UseWaitCursor = true;
            // 
            // AppForm2
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(362, 92);
            this.Controls.Add(this.infoerr);
            this.Controls.Add(this.progbar);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "AppForm2";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "docX変換処理実行中";
            this.UseWaitCursor = true;
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.AppForm2_FormClosing);
            this.Load += new System.EventHandler(this.AppForm2_Load);
            this.Shown += new System.EventHandler(this.AppForm2_Shown);
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.ProgressBar progbar;
        private System.Windows.Forms.Label infoerr;
    }
}
