/*
 * Holds the formatting of one inline text run as plain strings, flags and counters behind get/set
 * properties, with no validation or conversion. The constructor calls Init, and Init is public, so
 * one instance can be reset to empty strings, false and zero and then reused for the next run
 * instead of building a new one.
 */
using System;

namespace tgus2docx
{
    class InlineTextProperties
    {
        // w:sz w:val="32"/> ハーフポイント単位
        // ハーフポイントは半角文字サイズなので、実効ポイントは半角文字のポイントサイズ、全角文字はその２倍サイズ
        private string fontname;
        /// <summary>
        /// FontSize, like the other string settings here, is kept exactly as the caller assigned
        /// it; this class does no unit conversion or range check.
        /// </summary>
        private string fontsize;
        private string fontcolor;
        private string ecscale;
        private bool bold;
        private bool italic;
        /// <summary>
        /// Superscript and Subscript are independent flags, and this class does not stop both from
        /// being true at once.
        /// </summary>
        private bool superscript;
        private bool subscript;
        /// <summary>
        /// Underline is a separate flag: setting it leaves UnderlineType and UnderlineColor
        /// unchanged, and those keep their values while it is false.
        /// </summary>
        private bool underline;
        private string ulcolor;
        private string ultype;
        private string bdrtype;
        private string bdrmargin;
        private string shdcolor;
        private string fittext;
        /// <summary>
        /// FitTextId is stored next to FitText, but neither property reads or updates the other.
        /// </summary>
        private int fittextid;
        private bool fldchar;
        /// <summary>
        /// FieldCharCount is a plain counter; FieldChar does not change it, and nothing but its own
        /// setter and Init alters it.
        /// </summary>
        private int fldcharcnt;

        public string FontName
        {
            get { return fontname; }
            set { fontname = value; }
        }
        public string FontSize
        {
            get { return fontsize; }
            set { fontsize = value; }
        }
        public string FontColor
        {
            get { return fontcolor; }
            set { fontcolor = value; }
        }
        public string ExpandedCompressedScale
        {
            get { return ecscale; }
            set { ecscale = value; }
        }
        public bool Bold
        {
            get { return bold; }
            set { bold = value; }
        }
        public bool Italic
        {
            get { return italic; }
            set { italic = value; }
        }
        public bool Superscript
        {
            get { return superscript; }
            set { superscript = value; }
        }
        public bool Subscript
        {
            get { return subscript; }
            set { subscript = value; }
        }
        public bool Underline
        {
            get { return underline; }
            set { underline = value; }
        }
        public string UnderlineType
        {
            get { return ultype; }
            set { ultype = value; }
        }
        public string UnderlineColor
        {
            get { return ulcolor; }
            set { ulcolor = value; }
        }
        public string BorderType
        {
            get { return bdrtype; }
            set { bdrtype = value; }
        }
        public string BorderMargin
        {
            get { return bdrmargin; }
            set { bdrmargin = value; }
        }
        public string ShadingColor
        {
            get { return shdcolor; }
            set { shdcolor = value; }
        }
        public string FitText
        {
            get { return fittext; }
            set { fittext = value; }
        }
        public int FitTextId
        {
            get { return fittextid; }
            set { fittextid = value; }
        }

        public bool FieldChar
        {
            get { return fldchar; }
            set { fldchar = value; }
        }

        public int FieldCharCount
        {
            get { return fldcharcnt; }
            set { fldcharcnt = value; }
        }

        public InlineTextProperties()
        {
            Init();
        }
        // プロパティの初期化メソッド
        public void Init()
        {
            // Every string is reset to String.Empty rather than null, so a new or reset instance
            // returns non-null strings until a caller assigns null.
            fontname = String.Empty;
            fontsize = String.Empty;
            fontcolor = String.Empty;
            ecscale = String.Empty;

            bold = false;
            italic = false;
            superscript = false;
            subscript = false;

            underline = false;
            ulcolor = String.Empty;
            ultype = String.Empty;

            bdrtype = String.Empty;
            bdrmargin = String.Empty;

            shdcolor = String.Empty;

            fittext = String.Empty;
            fittextid = 0;

            fldchar = false;
            fldcharcnt = 0;
        }
    }
}
