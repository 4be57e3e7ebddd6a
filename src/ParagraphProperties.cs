/*
 * Holds one paragraph's layout settings as eight strings behind get/set properties, stored as
 * given with no parsing. The constructor calls Init, and the public Init resets all eight to
 * String.Empty so that one instance can be reused.
 */
using System;

namespace tgus2docx
{
    // 段落用プロパティ管理クラス
    class ParagraphProperties
    {
        private string marginleft;
        private string indent;
        private string indent2;
        private string spacebefore;
        private string spaceafter;
        private string textalign;
        private string textvalign;
        private string gyokan;

        public string MarginLeft
        {
            get { return marginleft; }
            set { marginleft = value; }
        }

        /// <summary>
        /// FirstLineIndent reads and writes the field indent, while OtherLineIndent below uses
        /// indent2.
        /// </summary>
        public string FirstLineIndent
        {
            get { return indent; }
            set { indent = value; }
        }

        public string OtherLineIndent
        {
            get { return indent2; }
            set { indent2 = value; }
        }

        public string SpaceBefore
        {
            get { return spacebefore; }
            set { spacebefore = value; }
        }

        public string SpaceAfter
        {
            get { return spaceafter; }
            set { spaceafter = value; }
        }

        public string TextHorizontalAlign
        {
            get { return textalign; }
            set { textalign = value; }
        }

        public string TextVerticalAlign
        {
            get { return textvalign; }
            set { textvalign = value; }
        }

        /// <summary>
        /// LinePitch is backed by the field gyokan.
        /// </summary>
        public string LinePitch
        {
            get { return gyokan; }
            set { gyokan = value; }
        }

        //コンストラクタ
        public ParagraphProperties()
        {
            Init();
        }
        /// <summary>
        /// Resets every field, including gyokan, so no setting from a previous paragraph carries
        /// over to the next one.
        /// </summary>
        public void Init()
        {
            marginleft = String.Empty;
            indent = String.Empty;
            indent2 = String.Empty;
            spacebefore = String.Empty;
            spaceafter = String.Empty;
            textalign = String.Empty;
            textvalign = String.Empty;

            gyokan = String.Empty;
        }
    }
}
