/*
 * Carries the progress of one conversion for two phases, TGUS analysis and DOCX output. Each phase
 * has a start flag, an end flag, a current step and a step maximum. Five output fields give the
 * unzip, zip save, decryption, TGUS and DOCX stages somewhere to report. The properties only store
 * and return their fields, and nothing ties a step to its maximum.
 */
namespace tgus2docx
{
    /// <summary>
    /// 状態情報 クラス
    /// </summary>
    class StatusMessage
    {
        private bool tgusstart;
        private bool tgusend;
        private int tgusstep;
        private int tgusstepmax;

        private bool docxstart;
        private bool docxend;
        private int docxstep;
        private int docxstepmax;

        /// <summary>
        /// ZIP解凍の状態出力先
        /// </summary>
        public ZipExtractMessageOut ZipExtractProgressOut;

        /// <summary>
        /// ZIP保存の状態出力先
        /// </summary>
        public ZipSaveMessageOut ZipSaveProgressOut;

        /// <summary>
        /// 暗号化解除の状態出力先
        /// </summary>
        public TGDecryptMessageOut TGDecryptProgressOut;

        /// <summary>
        /// TGUSファイル解析の状態出力先
        /// </summary>
        public TGUSMessageOut TGUSProgressOut;

        /// <summary>
        /// DOCXファイル出力の状態出力先
        /// </summary>
        public DOCXMessageOut DOCXProgressOut;

        public bool TGUSStart
        {
            get { return tgusstart; }
            set { tgusstart = value; }
        }

        public bool TGUSEnd
        {
            get { return tgusend; }
            set { tgusend = value; }
        }

        public int TGUSStep
        {
            get { return tgusstep; }
            set { tgusstep = value; }
        }

        public int TGUSStepMax
        {
            get { return tgusstepmax; }
            set { tgusstepmax = value; }
        }

        public bool DOCXStart
        {
            get { return docxstart; }
            set { docxstart = value; }
        }

        public bool DOCXEnd
        {
            get { return docxend; }
            set { docxend = value; }
        }

        public int DOCXStep
        {
            get { return docxstep; }
            set { docxstep = value; }
        }

        public int DOCXStepMax
        {
            get { return docxstepmax; }
            set { docxstepmax = value; }
        }

        /// <summary>
        /// DOCXStep を１つ進めて、その値を返す
        /// </summary>
        public int DOCXStepInc
        {
            // Reading this property changes state: with DOCXStep at 3 it returns 4 and leaves
            // DOCXStep at 4. Every read advances the count, including a second read in the same
            // expression.
            get { return ++docxstep; }
        }
    }
}
