/*
 * Converts the print sheets of a TGUSFile, each an XML tree under /fctext with its print settings,
 * into the main document and the document relationships of a WordprocessingML package, and holds
 * the fixed XML for the root relationships, styles, settings and footer parts. CreateWPDocument
 * sorts the sheets and, for each one, ConvertPrint builds section properties, CreateBody walks the
 * frames and breaks, and ConvertFrame appends paragraphs and tables to one shared body.
 * CreateWordProcessingInlineElements walks inline content recursively and carries run formatting
 * in an InlineTextProperties object while it emits runs, drawings, OLE objects and EQ fields. Each
 * picture or object adds an entry to the parts list, so CreateWPRelationship has to run after
 * CreateWPDocument. Static helpers turn pt, mm and em strings into twips, half-points,
 * eighth-points and EMUs.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;
using System.IO;
using System.Drawing;

namespace tgus2docx
{
	/// <summary>
	/// One instance builds one document. The body, the relationship list and the counters build up
	/// across calls, and the final appends to _doc and _relsdoc are made once, because an
	/// XmlDocument holds a single root element.
	/// </summary>
	class OOXMLWordProcessing
	{
		/// <summary>
		/// The document has a root element only after CreateWPDocument has appended it.
		/// </summary>
		public XmlDocument WPDocumentXml
		{
			get { return _doc; }
		}
		/// <summary>
		/// The Relationships root is attached by CreateWPRelationship, so before that call this
		/// document holds only its XML declaration.
		/// </summary>
		public XmlDocument WPRelationship
		{
			get { return _relsdoc; }
		}

		/// <summary>
		/// Picture and OLE relationships collected while the body is built; each one is created
		/// with the file path worked out from the sheet type and head flags.
		/// </summary>
		public List<OOXMLWPRelationship> Parts
		{
			get { return _relslist; }
		}

		/// <summary>
		/// Base size and line size in points, chosen per frame type in CreateBody; _basefontsize is
		/// passed to the paragraph property builder.
		/// </summary>
		private string _basefontsize = string.Empty;
		private string _baselinesize = string.Empty;

		public string[] encPattern = new string[] { "■", "□", "●", "○" };

		public const string PartsRootPath = @"parts";
		public const string PartsFileNamePrefix = @"parts";

		/// <summary>
		/// Package-level relationships part: its single relationship marks word/document.xml as the
		/// main document, while the document's own parts are listed in WPRelationship.
		/// </summary>
		public const string rels =
@"<?xml version=""1.0"" encoding=""UTF-8"" standalone=""yes""?>
<Relationships 
	xmlns=""http://schemas.openxmlformats.org/package/2006/relationships"">
	<Relationship
		Id=""rId1""
		Type=""http://schemas.openxmlformats.org/officeDocument/2006/relationships/officeDocument""
		Target=""word/document.xml""/>
</Relationships>";

		private bool _questhead;
		/// <summary>
		/// Set by CreateBody for ptheader frames and cleared at every frame; while it is set,
		/// picture and OLE paths come from a Printhead folder and not from the parts folder.
		/// </summary>
		public bool QuestHead
		{
			get { return _questhead; }
			set { _questhead = value; }
		}
		private bool _answerhead;
		/// <summary>
		/// Set for zenkaito frames. Only question sheets consult it, and there it selects the
		/// AnswerHead subfolder for pictures and objects.
		/// </summary>
		public bool AnswerHead
		{
			get { return _answerhead; }
			set { _answerhead = value; }
		}
		private bool _answersheethead;
		public bool AnswerSheetHead
		{
			get { return _answersheethead; }
			set { _answersheethead = value; }
		}

		public const string styles =
@"<?xml version=""1.0"" encoding=""UTF-8"" standalone=""yes""?>
<w:styles
	xmlns:r=""http://schemas.openxmlformats.org/officeDocument/2006/relationships""
	xmlns:w=""http://schemas.openxmlformats.org/wordprocessingml/2006/main"">
<w:style w:type=""paragraph"" w:default=""1"" w:styleId=""a"">
	<w:name w:val=""Normal""/>
	<w:pPr>
		<w:spacing w:line=""240"" w:lineRule=""atLeast""/>
		<w:topLinePunct w:val=""on"" />
		<w:textAlignment w:val=""center""/>
		<w:widowControl w:val=""0""/>
		<w:ind w:startChars=""0"" w:hangingChars=""0""/>
		<w:jc w:val=""both""/>
	</w:pPr>
	<w:rPr>
		<w:rFonts w:ascii=""Tosho Roman"" w:hAnsi=""Tosho Roman"" w:hint=""eastAsia""/>
		<w:sz w:val=""21""/>
		<w:szCs w:val=""21""/>
	</w:rPr>
</w:style>
</w:styles>";

		/// <summary>
		/// Settings part whose only compatibility option stops Word from stretching character
		/// spacing on lines that end in a manual line break.
		/// </summary>
		public const string settings =
@"<?xml version=""1.0"" encoding=""UTF-8"" standalone=""yes""?>
<w:settings
	xmlns:r=""http://schemas.openxmlformats.org/officeDocument/2006/relationships""
	xmlns:w=""http://schemas.openxmlformats.org/wordprocessingml/2006/main"">
	<w:compat>
		<w:doNotExpandShiftReturn/>
	</w:compat>
</w:settings>";

		/// <summary>
		/// Fixed footer that CreateOOXMLDocumentFooter falls back to when a formatted template
		/// fails: a centred PAGE field between two dash characters at 21 half-points.
		/// </summary>
		public const string footer =
@"<?xml version=""1.0"" encoding=""UTF-8"" standalone=""yes""?>
<w:ftr
	xmlns:w=""http://schemas.openxmlformats.org/wordprocessingml/2006/main""
	xmlns:r=""http://schemas.openxmlformats.org/officeDocument/2006/relationships"">
<w:p>
	<w:pPr>
		<w:jc w:val=""center""/>
	</w:pPr>
	<w:r>
		<w:rPr>
			<w:rFonts w:ascii=""ＭＳ ゴシック"" w:eastAsia=""ＭＳ ゴシック""/>
			<w:sz w:val=""21""/>
			<w:szCs w:val=""21""/>
		</w:rPr>
		<w:t>－</w:t>
	</w:r>
	<w:fldSimple w:instr="" PAGE "">
		<w:r>
		<w:rPr>
			<w:rFonts w:ascii=""ＭＳ ゴシック"" />
			<w:sz w:val=""21""/>
			<w:szCs w:val=""21""/>
		</w:rPr>
		<w:t>1</w:t>
		</w:r>
	</w:fldSimple>
	<w:r>
		<w:rPr>
			<w:rFonts w:ascii=""ＭＳ ゴシック"" w:eastAsia=""ＭＳ ゴシック""/>
			<w:sz w:val=""21""/>
			<w:szCs w:val=""21""/>
		</w:rPr>
		<w:t>－</w:t>
	</w:r>
</w:p>
</w:ftr>";

		/// <summary>
		/// Footer templates filled by String.Format in CreateOOXMLDocumentFooter: {0} is the font
		/// name, {1} the size in half-points and {2} the w:jc value. This one is used when page
		/// numbers are hidden and holds one empty run, so the footer keeps its font and size but
		/// prints nothing.
		/// </summary>
		public const string FT_EMPTY =
@"<?xml version=""1.0"" encoding=""UTF-8"" standalone=""yes""?>
<w:ftr
	xmlns:w=""http://schemas.openxmlformats.org/wordprocessingml/2006/main""
	xmlns:r=""http://schemas.openxmlformats.org/officeDocument/2006/relationships"">
<w:p>
	<w:pPr>
		<w:jc w:val=""{2}""/>
	</w:pPr>
	<w:r>
		<w:rPr>
			<w:rFonts w:ascii=""{0}"" />
			<w:sz w:val=""{1}""/>
			<w:szCs w:val=""{1}""/>
		</w:rPr>
		<w:t></w:t>
	</w:r>
</w:p>
</w:ftr>";

		/// <summary>
		/// Page number alone, written as a complex field: fldChar begin, the PAGE instruction,
		/// separate, a placeholder result 1 that Word replaces when it updates fields, then end.
		/// </summary>
		public const string FT_PGNM_STY_NONE =
@"<?xml version=""1.0"" encoding=""UTF-8"" standalone=""yes""?>
<w:ftr
	xmlns:w=""http://schemas.openxmlformats.org/wordprocessingml/2006/main""
	xmlns:r=""http://schemas.openxmlformats.org/officeDocument/2006/relationships"">
<w:p>
	<w:pPr>
		<w:jc w:val=""{2}""/>
	</w:pPr>
	<w:r>
		<w:rPr>
			<w:rFonts w:ascii=""{0}"" />
			<w:sz w:val=""{1}""/>
			<w:szCs w:val=""{1}""/>
		</w:rPr>
		<w:fldChar w:fldCharType=""begin"" />
	</w:r>
	<w:r>
		<w:rPr>
			<w:rFonts w:ascii=""{0}"" />
			<w:sz w:val=""{1}""/>
			<w:szCs w:val=""{1}""/>
		</w:rPr>
		<w:instrText xml:space=""preserve""> PAGE </w:instrText>
	</w:r>
	<w:r>
		<w:rPr>
			<w:rFonts w:ascii=""{0}"" />
			<w:sz w:val=""{1}""/>
			<w:szCs w:val=""{1}""/>
		</w:rPr>
		<w:fldChar w:fldCharType=""separate"" />
	</w:r>
	<w:r>
		<w:rPr>
			<w:rFonts w:ascii=""{0}"" />
			<w:sz w:val=""{1}""/>
			<w:szCs w:val=""{1}""/>
		</w:rPr>
		<w:t>1</w:t>
	</w:r>
	<w:r>
		<w:rPr>
			<w:rFonts w:ascii=""{0}"" />
			<w:sz w:val=""{1}""/>
			<w:szCs w:val=""{1}""/>
		</w:rPr>
		<w:fldChar w:fldCharType=""end"" />
	</w:r>
</w:p>
</w:ftr>";

		/// <summary>
		/// Page number between two dash characters. The dash runs have their own fixed font and
		/// take only {1} for their size, so {0} applies to the number runs alone.
		/// </summary>
		public const string FT_PGNM_STY_HAIR =
@"<?xml version=""1.0"" encoding=""UTF-8"" standalone=""yes""?>
<w:ftr
	xmlns:w=""http://schemas.openxmlformats.org/wordprocessingml/2006/main""
	xmlns:r=""http://schemas.openxmlformats.org/officeDocument/2006/relationships"">
<w:p>
	<w:pPr>
		<w:jc w:val=""{2}""/>
	</w:pPr>
	<w:r>
		<w:rPr>
			<w:rFonts w:ascii=""ＭＳ ゴシック"" w:eastAsia=""ＭＳ ゴシック""/>
			<w:sz w:val=""{1}""/>
			<w:szCs w:val=""{1}""/>
		</w:rPr>
		<w:t>－</w:t>
	</w:r>
	<w:r>
		<w:rPr>
			<w:rFonts w:ascii=""{0}"" />
			<w:sz w:val=""{1}""/>
			<w:szCs w:val=""{1}""/>
		</w:rPr>
		<w:fldChar w:fldCharType=""begin"" />
	</w:r>
	<w:r>
		<w:rPr>
			<w:rFonts w:ascii=""{0}"" />
			<w:sz w:val=""{1}""/>
			<w:szCs w:val=""{1}""/>
		</w:rPr>
		<w:instrText xml:space=""preserve""> PAGE </w:instrText>
	</w:r>
	<w:r>
		<w:rPr>
			<w:rFonts w:ascii=""{0}"" />
			<w:sz w:val=""{1}""/>
			<w:szCs w:val=""{1}""/>
		</w:rPr>
		<w:fldChar w:fldCharType=""separate"" />
	</w:r>
	<w:r>
		<w:rPr>
			<w:rFonts w:ascii=""{0}"" />
			<w:sz w:val=""{1}""/>
			<w:szCs w:val=""{1}""/>
		</w:rPr>
		<w:t>1</w:t>
	</w:r>
	<w:r>
		<w:rPr>
			<w:rFonts w:ascii=""{0}"" />
			<w:sz w:val=""{1}""/>
			<w:szCs w:val=""{1}""/>
		</w:rPr>
		<w:fldChar w:fldCharType=""end"" />
	</w:r>
	<w:r>
		<w:rPr>
			<w:rFonts w:ascii=""ＭＳ ゴシック"" w:eastAsia=""ＭＳ ゴシック""/>
			<w:sz w:val=""{1}""/>
			<w:szCs w:val=""{1}""/>
		</w:rPr>
		<w:t>－</w:t>
	</w:r>
</w:p>
</w:ftr>";

		/// <summary>
		/// Page number in parentheses; here the bracket runs also take their East Asian font from
		/// {0}.
		/// </summary>
		public const string FT_PGNM_STY_PARENTHESIS =
@"<?xml version=""1.0"" encoding=""UTF-8"" standalone=""yes""?>
<w:ftr
	xmlns:w=""http://schemas.openxmlformats.org/wordprocessingml/2006/main""
	xmlns:r=""http://schemas.openxmlformats.org/officeDocument/2006/relationships"">
<w:p>
	<w:pPr>
		<w:jc w:val=""{2}""/>
	</w:pPr>
	<w:r>
		<w:rPr>
			<w:rFonts w:ascii=""{0}"" w:eastAsia=""{0}""/>
			<w:sz w:val=""{1}""/>
			<w:szCs w:val=""{1}""/>
		</w:rPr>
		<w:t>(</w:t>
	</w:r>
	<w:r>
		<w:rPr>
			<w:rFonts w:ascii=""{0}"" />
			<w:sz w:val=""{1}""/>
			<w:szCs w:val=""{1}""/>
		</w:rPr>
		<w:fldChar w:fldCharType=""begin"" />
	</w:r>
	<w:r>
		<w:rPr>
			<w:rFonts w:ascii=""{0}"" />
			<w:sz w:val=""{1}""/>
			<w:szCs w:val=""{1}""/>
		</w:rPr>
		<w:instrText xml:space=""preserve""> PAGE </w:instrText>
	</w:r>
	<w:r>
		<w:rPr>
			<w:rFonts w:ascii=""{0}"" />
			<w:sz w:val=""{1}""/>
			<w:szCs w:val=""{1}""/>
		</w:rPr>
		<w:fldChar w:fldCharType=""separate"" />
	</w:r>
	<w:r>
		<w:rPr>
			<w:rFonts w:ascii=""{0}"" />
			<w:sz w:val=""{1}""/>
			<w:szCs w:val=""{1}""/>
		</w:rPr>
		<w:t>1</w:t>
	</w:r>
	<w:r>
		<w:rPr>
			<w:rFonts w:ascii=""{0}"" />
			<w:sz w:val=""{1}""/>
			<w:szCs w:val=""{1}""/>
		</w:rPr>
		<w:fldChar w:fldCharType=""end"" />
	</w:r>
	<w:r>
		<w:rPr>
			<w:rFonts w:ascii=""{0}"" w:eastAsia=""{0}""/>
			<w:sz w:val=""{1}""/>
			<w:szCs w:val=""{1}""/>
		</w:rPr>
		<w:t>)</w:t>
	</w:r>
</w:p>
</w:ftr>";

		/// <summary>
		/// Namespace URIs for element creation. The constructor declares the r, o, v, a, pic and wp
		/// prefixes on the document root, so these declarations appear once at the top of
		/// document.xml.
		/// </summary>
		private const string nsuri_w = @"http://schemas.openxmlformats.org/wordprocessingml/2006/main";
		private const string nsuri_o = @"urn:schemas-microsoft-com:office:office";
		private const string nsuri_r = @"http://schemas.openxmlformats.org/officeDocument/2006/relationships";
		private const string nsuri_m = @"http://schemas.openxmlformats.org/officeDocument/2006/math";
		private const string nsuri_v = @"urn:schemas-microsoft-com:vml";
		private const string nsuri_a = @"http://schemas.openxmlformats.org/drawingml/2006/main";
		private const string nsuri_pic = @"http://schemas.openxmlformats.org/drawingml/2006/picture";
		private const string nsuri_wp = @"http://schemas.openxmlformats.org/drawingml/2006/wordprocessingDrawing";
		private const string nsuri_w10 = @"urn:schemas-microsoft-com:office:word";

		/// <summary>
		/// Relationship types that the two-argument CreateOOXMLDocumentRelationship overload picks
		/// by file extension.
		/// </summary>
		private const string rels_type_image = @"http://schemas.openxmlformats.org/officeDocument/2006/relationships/image";
		private const string rels_type_oleobject = @"http://schemas.openxmlformats.org/officeDocument/2006/relationships/oleObject";

		/// <summary>
		/// _body collects every paragraph and table from all sheets. _docsectpr is the current
		/// sheet's section properties, and _sectpr is a clone of it that serves as the template for
		/// section breaks inside the body.
		/// </summary>
		private XmlDocument _doc;
		private XmlElement _document;
		private XmlElement _body;
		private XmlElement _docsectpr;
		private XmlElement _sectpr;

		/// <summary>
		/// Per-sheet state copied from the TGPrint in ConvertPrint and read by the element builders
		/// while that sheet's body is being produced.
		/// </summary>
		private TGFileVersion _ver;
		private int _tgpid;
		private XmlDocument _tgxml;
		private TGPrintSettings _tgps;
		private TGPrint.TGPrintSheetType _tgpst;

		private XmlDocument _relsdoc;
		private XmlElement _relsroot;
		/// <summary>
		/// Each picture and each OLE object takes the next _relsseq value, and the value is built
		/// into the relationship ids, so ids stay distinct across the whole document.
		/// </summary>
		private int _relsseq;
		private List<OOXMLWPRelationship> _relslist;

		private string _partsroot;

		/// <summary>
		/// Gives each jidori element its own fitText id. Word fits runs that share an id into one
		/// width, so a reused id would merge separate fitted regions.
		/// </summary>
		private int _fittextid;

		/// <summary>
		/// Creates the document root and the body without attaching them, and prepares the
		/// relationships root with four fixed parts. The Ids Styles, Settings, Footer and
		/// FooterEmpty are literal strings that ConvertPrint puts into w:footerReference, so
		/// changing one here needs the same change there.
		/// </summary>
		public OOXMLWordProcessing()
		{
			_doc = new XmlDocument();
			_doc.AppendChild(_doc.CreateXmlDeclaration(@"1.0", @"UTF-8", @"yes"));
			_document = _doc.CreateElement(@"w", @"document", nsuri_w);
			_document.SetAttribute("xmlns:r", nsuri_r);
			_document.SetAttribute("xmlns:o", nsuri_o);
			_document.SetAttribute("xmlns:v", nsuri_v);
			_document.SetAttribute("xmlns:a", nsuri_a);
			_document.SetAttribute("xmlns:pic", nsuri_pic);
			_document.SetAttribute("xmlns:wp", nsuri_wp);
			_body = _doc.CreateElement(@"w", @"body", nsuri_w);
			_relsdoc = new XmlDocument();
			_relsdoc.AppendChild(_relsdoc.CreateXmlDeclaration(@"1.0", @"UTF-8", @"yes"));
			_relsroot = _relsdoc.CreateElement(@"Relationships");
			_relsroot.SetAttribute("xmlns", @"http://schemas.openxmlformats.org/package/2006/relationships");
			_relsroot.AppendChild(CreateOOXMLDocumentRelationship(_relsdoc, "Styles", @"http://schemas.openxmlformats.org/officeDocument/2006/relationships/styles", "styles.xml"));
			_relsroot.AppendChild(CreateOOXMLDocumentRelationship(_relsdoc, "Settings", @"http://schemas.openxmlformats.org/officeDocument/2006/relationships/settings", "settings.xml"));
			_relsroot.AppendChild(CreateOOXMLDocumentRelationship(_relsdoc, "Footer", @"http://schemas.openxmlformats.org/officeDocument/2006/relationships/footer", "footer.xml"));
			_relsroot.AppendChild(CreateOOXMLDocumentRelationship(_relsdoc, "FooterEmpty", @"http://schemas.openxmlformats.org/officeDocument/2006/relationships/footer", "footerempty.xml"));
			_relslist = new List<OOXMLWPRelationship>();
		}

		/// <summary>
		/// Appends the collected part relationships after the fixed ones and attaches the root.
		/// Pictures and objects add to the list only while the body is built, so this runs after
		/// CreateWPDocument; calling it again would append the whole list a second time.
		/// </summary>
		public bool CreateWPRelationship()
		{
			foreach (OOXMLWPRelationship relsec in _relslist)
				_relsroot.AppendChild(relsec.Relationship(_relsdoc));

			_relsdoc.AppendChild(_relsroot);

			return true;
		}

		/// <summary>
		/// Sorts the sheets in place by SortOrder, ascending, and converts them one after another
		/// into the shared body. Before each sheet except the first, the previous sheet's _sectpr
		/// is written as a continuous section break, so each sheet keeps its own page size, margins
		/// and columns. The last sheet's _docsectpr becomes the body's final w:sectPr, which
		/// governs the last section.
		/// </summary>
		public bool CreateWPDocument(TGUSFile tgus)
		{
			_ver = tgus.Version;
			tgus.PrintSheet.Sort((a, b) => a.SortOrder - b.SortOrder);

			foreach (TGPrint tgp in tgus.PrintSheet)
			{
				if (_sectpr != null)
					_body.AppendChild(CreateWordProcessingSectionProperties(_doc, _sectpr, false, false,false));

				ConvertPrint(tgp);
			}

			_body.AppendChild(_docsectpr);
			_document.AppendChild(_body);
			_doc.AppendChild(_document);
			return true;
		}

		/// <summary>
		/// Loads one sheet's state and builds its section properties in this order: page size,
		/// margins, optional columns and document grid, then a footer reference and a continuous
		/// section type. The footer reference only chooses between the two footer relationships;
		/// the footer content comes from CreateOOXMLDocumentFooter.
		/// </summary>
		private bool ConvertPrint(TGPrint tgprnt)
		{
			_tgpid = tgprnt.PrintID;
			_tgxml = tgprnt.PrintXml;
			_tgps = tgprnt.PrintSettings;
			_tgpst = tgprnt.SheetType;
			_partsroot = tgprnt.TGPartsPath;
			_docsectpr = CreateWordProcessingSectionProperties(_doc, _tgps);
				
			XmlElement footerref = _doc.CreateElement(@"w", @"footerReference", nsuri_w);
			// This r:id must match an Id registered in the constructor.
			footerref.SetAttribute("id", nsuri_r, tgprnt.PrintSettings.ShowPageNumber ? @"Footer" : @"FooterEmpty");
			footerref.SetAttribute("type", nsuri_w, "default");
			_docsectpr.AppendChild(footerref);

			XmlElement stype = _doc.CreateElement("w", "type", nsuri_w);
			stype.SetAttribute("val", nsuri_w, "continuous");
			// With the continuous type, each section starts on the same page. Builders called with
			// newpagesection remove this element, so that section starts on a new page instead.
			_docsectpr.AppendChild(stype);
			
			// The clone is taken after the footer reference and type are added, so every break
			// built from _sectpr repeats them.
			_sectpr = (XmlElement)_docsectpr.Clone();

			this.CreateBody();
			return true;
		}

		/// <summary>
		/// Shared by all instances. They are set when an enc follows text longer than one
		/// character: extraenc holds all characters but the last, which are emitted normally, and
		/// encbase holds the last one, which goes inside the field. enclengthover is cleared when
		/// the enc ends.
		/// </summary>
		public static bool enclengthover = false;
		public static string extraenc = null;
		public static string encbase = null;

		/// <summary>
		/// Walks the direct children of /fctext in order. Only frame, pbreak, pgbreak and cbreak
		/// elements produce output; text, whitespace and other elements are ignored. Returns true
		/// whenever it does not throw, including for an empty fctext.
		/// </summary>
		private bool CreateBody()
		{
			if(_tgxml.SelectNodes(@"/fctext/*").Count != 0)
			{
				for(XmlNode fctchild = _tgxml.SelectSingleNode("/fctext").FirstChild; fctchild != null; fctchild = fctchild.NextSibling)
				{
					switch(fctchild.NodeType){
						case System.Xml.XmlNodeType.Element:
							switch (fctchild.LocalName)
							{
								case "frame":
									// Both flags are cleared for every frame, so only the frame
									// that sets them affects the file paths of its own pictures
									// and objects.
									QuestHead = false;
									AnswerHead = false;
									switch (((XmlElement)fctchild).GetAttribute("type"))
									{
										case "zenkaito":
											// Before a full-answer frame, the content written so
											// far is closed as its own continuous section. This
											// happens only when the body already has content, from
											// this or an earlier sheet, and questions are shown.
											if (_body.HasChildNodes && _tgps.ShowMondai)
												_body.AppendChild(CreateWordProcessingSectionProperties(_doc, _sectpr, false, false, false));

											// Header and full-answer frames use the sheet's
											// general size and line size, which default to 10.5
											// and 5.
											_basefontsize = string.IsNullOrEmpty(_tgps.Size) ? "10.5" : _tgps.Size;
											_baselinesize = string.IsNullOrEmpty(_tgps.LineSize) ? "5" : _tgps.LineSize;
											AnswerHead = true;
											break;
										case "ptheader":
											_basefontsize = string.IsNullOrEmpty(_tgps.Size) ? "10.5" : _tgps.Size;
											_baselinesize = string.IsNullOrEmpty(_tgps.LineSize) ? "5" : _tgps.LineSize;
											QuestHead = true;
											break;
										case "mondai":
										case "text":
										case "b-qu-header":
										case "b-qu-footer":
											// Question frames use MondaiSize. It falls back to
											// Size, or 10.5, only when MondaiSize is empty on an
											// answer sheet; on a question sheet an empty
											// MondaiSize stays empty. The kotae group below
											// follows the same rule with KaitoSize.
											_basefontsize = string.IsNullOrEmpty(_tgps.MondaiSize) && _tgpst == TGPrint.TGPrintSheetType.AnswerSheet ? string.IsNullOrEmpty(_tgps.Size) ? "10.5" : _tgps.Size : _tgps.MondaiSize;
											_baselinesize = string.IsNullOrEmpty(_tgps.MondaiLineSize) && _tgpst == TGPrint.TGPrintSheetType.AnswerSheet ? string.IsNullOrEmpty(_tgps.LineSize) ? "5" : _tgps.LineSize : _tgps.MondaiLineSize;
											break;
										case "kotae":
										case "kaito":
										case "b-ko-header":
										case "b-ko-footer":
										case "b-an-header":
										case "b-an-footer":
											_basefontsize = string.IsNullOrEmpty(_tgps.KaitoSize) && _tgpst == TGPrint.TGPrintSheetType.AnswerSheet ? string.IsNullOrEmpty(_tgps.Size) ? "10.5" : _tgps.Size : _tgps.KaitoSize;
											_baselinesize = string.IsNullOrEmpty(_tgps.KaitoLineSize) && _tgpst == TGPrint.TGPrintSheetType.AnswerSheet ? string.IsNullOrEmpty(_tgps.LineSize) ? "5" : _tgps.LineSize : _tgps.KaitoLineSize;
											break;
									}

									// The frame is converted before its section break is added, so
									// the break paragraph comes after the frame's content and
									// closes it as its own section.
									ConvertFrame(fctchild);

									switch(((XmlElement)fctchild).GetAttribute("type")){
										case "ptheader":
											// If the frame's last child is not a p, for example a
											// table or a whitespace node, an empty paragraph is
											// added first, so the section-break paragraph never
											// directly follows the frame's last table.
											if (fctchild.LastChild.LocalName != "p")
												_body.AppendChild(CreateWordProcessingParagraph(this._doc));

											// Closes the header section. With multicol true,
											// w:cols is removed so the header is one column; with
											// ResetPage set, numbering restarts at
											// StartPageNumber; and w:type is dropped so the
											// section starts on a new page.
											_body.AppendChild(CreateWordProcessingSectionProperties(_doc, _sectpr, ((XmlElement)fctchild).GetAttribute("multicol").ToLower() == "true", _tgps.ResetPage, true, _tgps.StartPageNumber));
											break;
										case "header":
										case "zenkaito":
											// When questions are shown, a header or full-answer
											// section never restarts numbering, so its pages
											// continue from the questions; otherwise ResetPage
											// decides, as it does for ptheader.
											if (_tgps.ShowMondai)
												_body.AppendChild(CreateWordProcessingSectionProperties(this._doc, this._sectpr, ((XmlElement)fctchild).GetAttribute("multicol").ToLower() == "true", false, true, _tgps.StartPageNumber));
											else
												_body.AppendChild(CreateWordProcessingSectionProperties(_doc, _sectpr, ((XmlElement)fctchild).GetAttribute("multicol").ToLower() == "true", _tgps.ResetPage, true, _tgps.StartPageNumber));
											break;
									}
									break;
								case "pbreak":
								case "pgbreak":
									// A break is skipped when it is the last node, when the next
									// node is not an element (a whitespace text node counts), or
									// when the next frame is a ptheader, header or zenkaito. Those
									// frames end in a section without w:type, which already starts
									// on a new page. continue moves on to the next node.
									if (fctchild.NextSibling == null || fctchild.NextSibling.NodeType != System.Xml.XmlNodeType.Element || (fctchild.NextSibling.LocalName == "frame" && (((XmlElement)fctchild.NextSibling).GetAttribute("type") == "ptheader" || ((XmlElement)fctchild.NextSibling).GetAttribute("type") == "header" || ((XmlElement)fctchild.NextSibling).GetAttribute("type") == "zenkaito")))
										continue;
									_body.AppendChild(CreateWordProcessingPageBreak(_doc));
									break;
								case "cbreak":
									_body.AppendChild(CreateWordProcessingColumnBreak(_doc));
									break;
							}
							break;
					}
				}
			}

			return true;
		}


		/// <summary>
		/// Appends the blocks of one frame to the body in order. Each paragraph, table and picture
		/// in the frame uses the frame's mondai-id as qid, or 00000000 when the attribute is
		/// missing; picture ids and file paths are built from that qid.
		/// </summary>
		private bool ConvertFrame(XmlNode tgframe)
		{
			if (tgframe != null)
			{
				// The frame's space-before is copied to its first p and its space-after to its
				// last p, unless those paragraphs set their own, because the frame itself produces
				// no element that could hold spacing. With a single p, both go to the same
				// element. The source XML is changed in place.
				if (tgframe.SelectNodes("p").Count > 0)
				{
					XmlElement frp = (XmlElement)tgframe.SelectSingleNode("p");
					if (((XmlElement)tgframe).HasAttribute("space-before") && !frp.HasAttribute("space-before"))
						frp.SetAttribute("space-before", ((XmlElement)tgframe).GetAttribute("space-before"));
					frp = (XmlElement)tgframe.SelectSingleNode("p[last()]");
					if (((XmlElement)tgframe).HasAttribute("space-after") && !frp.HasAttribute("space-after"))
						frp.SetAttribute("space-after", ((XmlElement)tgframe).GetAttribute("space-after"));
				}

				for (XmlNode child = tgframe.FirstChild; child != null; child = child.NextSibling)
				{
					switch (child.NodeType)
					{
						case XmlNodeType.Element:
							{
								switch (child.LocalName)
								{
									case "p":
										// A p that contains a table is emitted as that table
										// alone; the paragraph's other content is not converted.
										if (child.SelectSingleNode("table") != null)
											_body.AppendChild(CreateWordProcessingTable(_doc, (XmlElement)child.SelectSingleNode("table"), (((XmlElement)tgframe).HasAttribute("mondai-id")) ? ((XmlElement)tgframe).GetAttribute("mondai-id") : (0).ToString("D8")));
										else
											// A paragraph that throws fails the conversion, as a table does.
											_body.AppendChild(CreateWordProcessingParagraph(_doc, (XmlElement) child, (((XmlElement)tgframe).HasAttribute("mondai-id"))? ((XmlElement)tgframe).GetAttribute("mondai-id") : (0).ToString("D8")));
										break;
									case "table":
										// Word reads two w:tbl elements with nothing between them
										// as one table, so an empty paragraph separates
										// consecutive tables. Only the immediate sibling is
										// checked, so a whitespace node between the two tables
										// means no separator is added.
										if (child.PreviousSibling != null && child.PreviousSibling.LocalName == "table")
											_body.AppendChild(CreateWordProcessingParagraph(_doc));
										_body.AppendChild(CreateWordProcessingTable(_doc, (XmlElement)child, (((XmlElement)tgframe).HasAttribute("mondai-id")) ? ((XmlElement)tgframe).GetAttribute("mondai-id") : (0).ToString("D8")));
										break;
									case "pbreak":
									case "pgbreak":
									case "ptbreak":
										// Inside a frame all three break kinds, ptbreak included,
										// become unconditional page breaks.
										_body.AppendChild(CreateWordProcessingPageBreak(_doc));
										break;
									case "cbreak":
										_body.AppendChild(CreateWordProcessingColumnBreak(_doc));
										break;
								}
								break;
							}
					}
				}
			}

			return true;
		}

		/// <summary>
		/// An empty size becomes 0pt, so the attribute is always written, with 0 twips in that
		/// case; otherwise the value comes from OOXMLSizeStringToTwips, for example 3mm gives 170.
		/// </summary>
		public static XmlAttribute CreateWordProcessingAttributeSize(XmlDocument doc, string attrname, string sizestr)
		{
			XmlAttribute size = doc.CreateAttribute("w", attrname, nsuri_w);

			size.Value = string.Format("{0}", OOXMLSizeStringToTwips(sizestr != string.Empty ? sizestr : "0pt"));

			return size;
		}

		/// <summary>
		/// The trimmed name is replaced by the family name that System.Drawing reports when the
		/// font can be created. If construction fails, for example for a font that is not
		/// installed, the name is written unchanged. The same name fills both the ascii and
		/// eastAsia slots.
		/// </summary>
		public static XmlElement CreateWordProcessingFontProperty(XmlDocument doc, string fontname)
		{
			XmlElement rFonts = doc.CreateElement("w", "rFonts", nsuri_w);

			try
			{
				using (System.Drawing.FontFamily fmlyFixd = new FontFamily(fontname.Trim()))
				{
					fontname = fmlyFixd.Name;
				}
			}
			catch (Exception)
			{
			}
			rFonts.SetAttribute("ascii", nsuri_w, fontname);
			rFonts.SetAttribute("eastAsia", nsuri_w, fontname);

			return rFonts;
		}

		public static XmlElement CreateWordProcessingFontSize(XmlDocument doc, string size)
		{
			// Reads up to two leading digits, an optional point and one decimal, so 10.5pt reads
			// 10.5 and 0pt reads 0. A zero size becomes 10.5pt and is recorded in
			// TGConst.ContainSize0pt. A string with no leading digit makes float.Parse throw.
			if (float.Parse(Regex.Replace(size, "^(\\d?\\d?\\.?\\d?).*", "$1")) == 0)
			{
				size = "10.5pt";
				TGConst.ContainSize0pt = true;
			}
			
			XmlElement sz = doc.CreateElement("w", "sz", nsuri_w);
			// w:sz is in half-points: 10.5pt gives 21.
			sz.SetAttribute("val", nsuri_w, string.Format("{0}", OOXMLSizeStringToHalfPoints(size)));

			return sz;
		}

		/// <summary>
		/// Accepts r,g,b decimals, for example 255,0,128 becomes FF0080, or six hex digits with or
		/// without #, for example #a0b0c0 becomes A0B0C0. Anything else, an empty string included,
		/// gives auto. Neither pattern is anchored, so a match anywhere in the string picks the
		/// branch.
		/// </summary>
		public static XmlAttribute CreateWordProcessingColor(XmlDocument doc, string localname, string color)
		{
			XmlAttribute clr = doc.CreateAttribute("w", localname, nsuri_w);

			if (Regex.IsMatch(color, @"[0-9]+,[0-9]+,[0-9]+"))
			{
				string[] rgb = color.Split(new char[] { ',' });
				clr.Value = string.Format("{0}{1}{2}", int.Parse(rgb[0]).ToString("X2"), int.Parse(rgb[1]).ToString("X2"), int.Parse(rgb[2]).ToString("X2"));
			}
			else if (System.Text.RegularExpressions.Regex.IsMatch(color, @"#*[0-9a-fA-F]{6}"))
				clr.Value = System.Text.RegularExpressions.Regex.Replace(color.ToUpper(), "#", "");
			else
				clr.Value = "auto";

			return clr;
		}

		public static XmlElement CreateWordProcessingColor(XmlDocument doc, string color)
		{
			XmlElement clr = doc.CreateElement("w", "color", nsuri_w);

			clr.SetAttributeNode(CreateWordProcessingColor(doc, "val", color));

			return clr;
		}

		/// <summary>
		/// The value is whole points from SizeStringToPoints, for example 12.5pt gives 12.
		/// </summary>
		public static XmlAttribute CreateWordProcessingLineSpace(XmlDocument doc, string localname, string size)
		{
			XmlAttribute linespace = doc.CreateAttribute("w", localname, nsuri_w);

			linespace.Value = string.Format("{0}", SizeStringToPoints(size));

			return linespace;
		}

		/// <summary>
		/// Border widths are in eighths of a point: 0.5 gives 4 and 1.0 gives 8. Only a bare number
		/// is accepted; a value with a unit, such as 0.5pt, gives 0.
		/// </summary>
		public static XmlAttribute CreateWordProcessingLineSize(XmlDocument doc, string localname, string size)
		{
			XmlAttribute linesize = doc.CreateAttribute("w", localname, nsuri_w);

			linesize.Value = string.Format("{0}", OOXMLPointsToEighthPoints(System.Text.RegularExpressions.Regex.IsMatch(size, @"^[0-9]+\.*[0-9]*$") ? decimal.Parse(size) : 0));

			return linesize;
		}

		/// <summary>
		/// Maps source line names to OOXML values, and an unknown or empty name gives single.
		/// dashed becomes dash for underlines and dashed for borders, because w:u and border
		/// elements use different value sets.
		/// </summary>
		public static XmlAttribute CreateWordProcessingLineStyle(XmlDocument doc, string localname, string style, bool bunderline)
		{
			XmlAttribute linestyle = doc.CreateAttribute("w", localname, nsuri_w);

			switch (style)
			{
				case "thin":
					linestyle.Value = "single";
					break;
				case "thick":
					linestyle.Value = "thick";
					break;
				case "double":
					linestyle.Value = "double";
					break;
				case "dotted":
					linestyle.Value = "dotted";
					break;
				case "dashed":
					linestyle.Value = bunderline ? "dash" : "dashed";
					break;
				case "wavedash":
					linestyle.Value = "wave";
					break;
				default:
					linestyle.Value = "single";
					break;
			}

			return linestyle;
		}

		public static XmlElement CreateWordProcessingUnderline(XmlDocument doc, string type, string color)
		{
			XmlElement underline = doc.CreateElement("w", "u", nsuri_w);

			underline.SetAttributeNode(CreateWordProcessingLineStyle(doc, "val", type, true));
			underline.SetAttributeNode(CreateWordProcessingColor(doc, "color", color));

			return underline;
		}

		/// <summary>
		/// The pattern is written only when it is non-empty. Both colours go through the colour
		/// parser, so auto or an unparsable colour gives auto.
		/// </summary>
		public static XmlElement CreateWordProcessingShadingProperties(XmlDocument doc, string pattern, string color, string bgcolor)
		{
			XmlElement shading = doc.CreateElement("w", "shd", nsuri_w);

			if (pattern != string.Empty)
				shading.SetAttribute("val", nsuri_w, pattern);

			shading.SetAttributeNode(CreateWordProcessingColor(doc, "color", color));
			shading.SetAttributeNode(CreateWordProcessingColor(doc, "fill", bgcolor));

			return shading;
		}

		public static XmlElement CreateWordProcessingBorderProperties(XmlDocument doc, string localname, string style, string size, string color)
		{
			XmlElement borderprop = doc.CreateElement("w", localname, nsuri_w);

			borderprop.SetAttributeNode(CreateWordProcessingLineStyle(doc, "val", style, false));
			borderprop.SetAttributeNode(CreateWordProcessingLineSize(doc, "sz", size));
			borderprop.SetAttributeNode(CreateWordProcessingColor(doc, "color", color));

			return borderprop;
		}

		/// <summary>
		/// Writes w:before and w:after in twips only for non-empty values, for example 3mm gives
		/// 170. When both are empty the element has no attributes, and
		/// CreateWordProcessingParagraphProperties drops it.
		/// </summary>
		public static XmlElement CreateWordProcessingSpacing(XmlDocument doc, string before, string after, string linespacing, string basesize)
		{
			XmlElement spacing = doc.CreateElement("w", "spacing", nsuri_w);

			if (!string.IsNullOrEmpty(before))
				spacing.SetAttribute("before", nsuri_w, string.Format("{0}", OOXMLSizeStringToTwips(before)));
			if (!string.IsNullOrEmpty(after))
				spacing.SetAttribute("after", nsuri_w, string.Format("{0}", OOXMLSizeStringToTwips(after)));

			return spacing;
		}

		/// <summary>
		/// Values are in em and scaled by 100 into Word's hundredths of a character. firstline =
		/// indent - indent2, and the left indent is margin + indent2. For indent=1em, indent2=0
		/// this gives leftChars 0 and firstlineChars 100. A negative difference becomes
		/// hangingChars.
		/// </summary>
		public static XmlElement CreateWordProcessingIndent(XmlDocument doc, string strmarginleft, string strindent, string strindent2)
		{
			int marginleft, indent, indent2, firstlinechars, lefttabchars;
			
			XmlElement e = doc.CreateElement("w", "ind", nsuri_w);

			// Each value must be a number followed by em, or a bare number; any other unit, such
			// as mm, makes decimal.Parse throw. Example: margin-left 1em, indent 0em and indent2
			// 2em give leftChars 300 and hangingChars 200.
			marginleft = string.IsNullOrEmpty(strmarginleft) ? 0 : (int)(decimal.Parse(Regex.Replace(strmarginleft, "em", string.Empty)) * 100m);
			indent = string.IsNullOrEmpty(strindent) ? 0 : (int)(decimal.Parse(Regex.Replace(strindent, "em", string.Empty)) * 100m);
			indent2 = string.IsNullOrEmpty(strindent2) ? 0 : (int)(decimal.Parse(Regex.Replace(strindent2, "em", string.Empty)) * 100m);

			firstlinechars = indent - indent2;

			lefttabchars = marginleft + indent2;

			e.SetAttribute("leftChars", nsuri_w, string.Format("{0}", lefttabchars));
			if (firstlinechars != 0)
			{
				if (firstlinechars > 0)
					e.SetAttribute("firstlineChars", nsuri_w, string.Format("{0}", firstlinechars));
				if (firstlinechars < 0)
					e.SetAttribute("hangingChars", nsuri_w, string.Format("{0}", (-firstlinechars)));
			}

			return e;
		}

		/// <summary>
		/// justify maps to both. Unknown or empty values fall back to left, and so does any
		/// capitalised form, because the match is case-sensitive.
		/// </summary>
		public static XmlElement CreateWordProcessingJustification(XmlDocument doc, string strjc)
		{
			XmlElement jc = doc.CreateElement("w", "jc", nsuri_w);

			switch (strjc)
			{
				case "center":
					jc.SetAttribute("val", nsuri_w, "center");
					break;
				case "right":
					jc.SetAttribute("val", nsuri_w, "right");
					break;
				case "justify":
					jc.SetAttribute("val", nsuri_w, "both");
					break;
				case "left":
				default:
					jc.SetAttribute("val", nsuri_w, "left");
					break;
			}

			return jc;
		}

		/// <summary>
		/// w:val is the target width in twips from OOXMLLettersToTwips; the id ties together the
		/// runs of one fitted region.
		/// </summary>
		public static XmlElement CreateWordProcessingFitText(XmlDocument doc, string size, string width, int id)
		{
			XmlElement ft = doc.CreateElement("w", "fitText", nsuri_w);

			ft.SetAttribute("id", nsuri_w, id.ToString());
			ft.SetAttribute("val", nsuri_w, OOXMLLettersToTwips(width, size));

			return ft;
		}

		/// <summary>
		/// Children are appended in a fixed order: font, size and colour (each only when it is
		/// non-empty), then bold, italic, vertical alignment, underline, width scale, border,
		/// shading and fit text.
		/// </summary>
		public static XmlElement CreateWordProcessingTextProperties(XmlDocument doc, InlineTextProperties itp)
		{
			XmlElement rPr = doc.CreateElement("w", "rPr", nsuri_w);

			if (itp.FontName != string.Empty || itp.FontSize != string.Empty || itp.FontColor != string.Empty)
			{
				if (itp.FontName != string.Empty)
					rPr.AppendChild(CreateWordProcessingFontProperty(doc, itp.FontName));
				
				if (itp.FontSize != string.Empty)
					rPr.AppendChild(CreateWordProcessingFontSize(doc, itp.FontSize));
				
				if (itp.FontColor != string.Empty)
					rPr.AppendChild(CreateWordProcessingColor(doc, itp.FontColor));
			}

			if (itp.Bold)
				rPr.AppendChild(doc.CreateElement("w", "b", nsuri_w));

			if (itp.Italic)
				rPr.AppendChild(doc.CreateElement("w", "i", nsuri_w));

			if (itp.Superscript)
			{
				XmlElement vertAlign = doc.CreateElement("w", "vertAlign", nsuri_w);
				vertAlign.SetAttribute("val", nsuri_w, "superscript");
				rPr.AppendChild(vertAlign);
			}

			if (itp.Subscript)
			{
				XmlElement vertAlign = doc.CreateElement("w", "vertAlign", nsuri_w);
				vertAlign.SetAttribute("val", nsuri_w, "subscript");
				rPr.AppendChild(vertAlign);
			}

			// Underline is left out while FieldChar is set, that is for runs inside an enc field.
			// Its colour is fixed to 000000.
			if (itp.Underline && !itp.FieldChar)
				rPr.AppendChild(CreateWordProcessingUnderline(doc, itp.UnderlineType, "000000"));

			if (itp.ExpandedCompressedScale != string.Empty)
			{
				XmlElement w = doc.CreateElement("w", "w", nsuri_w);
				w.SetAttribute("val", nsuri_w, itp.ExpandedCompressedScale);
				rPr.AppendChild(w);
			}

			// Empty, none or nothing mean no border. thick gives an 8 eighth-point line, and every
			// other style gives 4.
			if (itp.BorderType != string.Empty && itp.BorderType != "none" && itp.BorderType != "nothing")
			{
				XmlElement bdr = doc.CreateElement("w", "bdr", nsuri_w);
				bdr.SetAttributeNode(CreateWordProcessingLineStyle(doc, "val", itp.BorderType, false));
				bdr.SetAttributeNode(CreateWordProcessingLineSize(doc, "sz", itp.BorderType == "thick" ? "1.0" : "0.5"));
				bdr.SetAttributeNode(CreateWordProcessingColor(doc, "color", "000000"));
				rPr.AppendChild(bdr);
			}

			if (itp.ShadingColor != string.Empty)
				rPr.AppendChild(CreateWordProcessingShadingProperties(doc, "clear", "auto", itp.ShadingColor));

			// The fit width is the jidori width scaled by the run's font size, so an empty
			// FontSize gives a width of 0.
			if (itp.FitText != string.Empty)
				rPr.AppendChild(CreateWordProcessingFitText(doc, itp.FontSize, itp.FitText, itp.FitTextId));

			return rPr;
		}

		/// <summary>
		/// Builds one run holding a fldChar, an instrText or both; an empty string leaves that part
		/// out. A field is made of a begin run, instruction runs and an end run, in that order.
		/// </summary>
		public static XmlElement CreateWordProcessingFieldChar(XmlDocument doc, string fldchartype, string instrtext)
		{
			XmlElement r = doc.CreateElement("w", "r", nsuri_w);

			if (fldchartype != string.Empty)
			{
				XmlElement fldChar = doc.CreateElement("w", "fldChar", nsuri_w);
				fldChar.SetAttribute("fldCharType", nsuri_w, fldchartype);
				r.AppendChild(fldChar);
			}

			if (instrtext != string.Empty)
			{
				XmlElement instrText = doc.CreateElement("w", "instrText", nsuri_w);
				instrText.AppendChild(doc.CreateTextNode(instrtext));
				r.AppendChild(instrText);
			}

			return r;
		}
		
		/// <summary>
		/// Turns the paragraph's last run, the text before an enc, into the base argument of an EQ
		/// field with overstrike and centre alignment. The run is cloned and removed, its w:t is
		/// replaced by w:instrText, and it is re-added after the begin fldChar and the instruction
		/// eq \o\ac(. The trailing comma run separates it from the enclosing characters that
		/// follow. When enclengthover is set, only encbase goes into the field. The paragraph is
		/// expected to end in a run with a w:t child.
		/// </summary>
		public static XmlElement CreateWordProcessingCombinedCharacterBegin(XmlDocument doc, XmlElement para)
		{
			XmlNamespaceManager nsmgr = new XmlNamespaceManager(doc.NameTable);
			nsmgr.AddNamespace("w", nsuri_w);

			XmlNode lastnode = para.LastChild;
			
			XmlNode nodetext = lastnode.Clone();
			para.RemoveChild(lastnode);
			
			XmlNode instrText = doc.CreateElement("w", "instrText", nsuri_w);
			XmlNode txtnode;
			if(enclengthover)
				txtnode = doc.CreateTextNode(encbase);
			else
				txtnode = doc.CreateTextNode(nodetext.SelectSingleNode("w:t", nsmgr).InnerText);
			
			instrText.AppendChild(txtnode);
			nodetext.ReplaceChild(instrText, nodetext.SelectSingleNode("w:t", nsmgr));

			para.AppendChild(CreateWordProcessingFieldChar(doc, @"begin",string.Empty));
			para.AppendChild(CreateWordProcessingFieldChar(doc, string.Empty, @"eq \o\ac("));
			para.AppendChild(nodetext);
			para.AppendChild(CreateWordProcessingFieldChar(doc, string.Empty, ","));

			return para;
		}

		/// <summary>
		/// Closes the field with ) and the end fldChar. len is the Shift_JIS byte count of the
		/// enclosing text. Above 2, each run after the last comma run has its w:w multiplied by
		/// 2/len, which squeezes the text to a two-byte width: 4 bytes turn 100 into 50, and 3
		/// bytes give 66 after truncation. A run without w:w first gets 100.
		/// </summary>
		public static XmlElement CreateWordProcessingCombinedCharacterEnd(XmlDocument doc, XmlElement para, int len)
		{
			XmlNamespaceManager nsmgr = new XmlNamespaceManager(doc.NameTable);
			nsmgr.AddNamespace("w", nsuri_w);

			if (len > 2)
			{
				// Commas in instruction text are written as \, so they never match; the last run
				// whose text is exactly a comma is the separator that the begin step added.
				XmlNode psnode = para.SelectSingleNode("w:r[w:instrText/text()=','][position()=last()]", nsmgr);
				XmlNode curnode = para.LastChild;
				XmlNode wnode = null;
				XmlNode pnode = null;

				if(psnode != null && curnode != null)
				{
					while(curnode != psnode)
					{
						if(curnode.LocalName == "r")
						{
							wnode = curnode.SelectSingleNode("w:rPr/w:w", nsmgr);
							
							if(wnode == null)
							{
								wnode = doc.CreateElement("w", "w", nsuri_w);
								((XmlElement)wnode).SetAttribute("val", nsuri_w, "100");
								pnode = curnode.SelectSingleNode("w:rPr", nsmgr);
								pnode.AppendChild(wnode);
								wnode = curnode.SelectSingleNode("w:rPr/w:w", nsmgr);
							}
							
							((XmlElement)wnode).SetAttribute("val", nsuri_w, string.Format("{0}", (int)(decimal.Parse(((XmlElement)wnode).GetAttribute("val", nsuri_w)) * (2.0m / len))));
						}
						curnode = curnode.PreviousSibling;
					}
				}
			}

			para.AppendChild(CreateWordProcessingFieldChar(doc, string.Empty, ")"));
			para.AppendChild(CreateWordProcessingFieldChar(doc, "end", string.Empty));
			
			return para;
		}
		
		/// <summary>
		/// Emits one run with the node's InnerText. Inside an enc field the text goes into
		/// w:instrText, and commas are escaped as \, so they are not read as EQ argument
		/// separators. xml:space preserve keeps leading and trailing spaces, such as the padding
		/// added for jidori.
		/// </summary>
		public static XmlElement CreateWordProcessingText(XmlDocument doc, XmlNode tgpara, InlineTextProperties itp)
		{
			XmlElement run = doc.CreateElement("w", "r", nsuri_w);

			run.AppendChild(CreateWordProcessingTextProperties(doc, itp));

			XmlElement t = CreateWordProcessingTextElement(doc, itp.FieldChar);
			t.SetAttribute("xml:space", "preserve");
			t.AppendChild(doc.CreateTextNode(string.Format("{0}", itp.FieldChar ? Regex.Replace(tgpara.InnerText, ",", @"\,") : tgpara.InnerText)));
			run.AppendChild(t);

			return run;
		}
		
		/// <summary>
		/// Works like CreateWordProcessingText but takes a given string and escapes no commas. It
		/// carries the part of the text before an enc that stays outside the field.
		/// </summary>
		public static XmlElement CreateWordProcessingTextForEnc(XmlDocument doc, string enctext, InlineTextProperties itp)
		{
			XmlElement run = doc.CreateElement("w", "r", nsuri_w);
			
			run.AppendChild(CreateWordProcessingTextProperties(doc, itp));
			
			XmlElement t = CreateWordProcessingTextElement(doc, itp.FieldChar);
			t.SetAttribute("xml:space", "preserve");
			t.AppendChild(doc.CreateTextNode(enctext));
			run.AppendChild(t);
			
			return run;
		}
		
		public static XmlElement CreateWordProcessingTextElement(XmlDocument doc, bool bfldchar)
		{
			return bfldchar?doc.CreateElement("w", "instrText", nsuri_w):doc.CreateElement("w", "t", nsuri_w);
		}

		/// <summary>
		/// Centre and right paragraphs get no w:ind, and right ones also get w:wordWrap 0. w:jc is
		/// always written, and w:spacing only when space-before or space-after is given. Only the
		/// indent decision lowercases text-align.
		/// </summary>
		public static XmlElement CreateWordProcessingParagraphProperties(XmlDocument doc, XmlAttributeCollection tgattrs, string basefontsize)
		{
			XmlElement pPr = doc.CreateElement("w", "pPr", nsuri_w);

			string strjc = tgattrs.GetNamedItem("text-align") == null ? string.Empty : tgattrs["text-align"].Value;

			switch (strjc.ToLower())
			{
				case "center":
				case "right":
					break;
				case "justify":
				case "left":
				default:
					pPr.AppendChild(CreateWordProcessingIndent(doc, tgattrs.GetNamedItem("margin-left") == null ? string.Empty : tgattrs["margin-left"].Value, tgattrs.GetNamedItem("indent") == null ? string.Empty : tgattrs["indent"].Value, tgattrs.GetNamedItem("indent2") == null ? string.Empty : tgattrs["indent2"].Value));
					break;
			}

			if (strjc == "right")
			{
				XmlElement wordWrap = doc.CreateElement("w", "wordWrap", nsuri_w);
				wordWrap.SetAttribute("val", nsuri_w, @"0");
				pPr.AppendChild(wordWrap);
			}

			pPr.AppendChild(CreateWordProcessingJustification(doc, strjc));	// <w:jc w:val="" />

			XmlElement tabspacing = CreateWordProcessingSpacing(doc, tgattrs.GetNamedItem("space-before") == null ? string.Empty : tgattrs["space-before"].Value, tgattrs.GetNamedItem("space-after") == null ? string.Empty : tgattrs["space-after"].Value, tgattrs.GetNamedItem("gyokan") == null ? string.Empty : tgattrs["gyokan"].Value, string.IsNullOrEmpty(basefontsize) ? "10.5" : basefontsize);
			if (tabspacing.HasAttributes) pPr.AppendChild(tabspacing);

			return pPr;
		}

		/// <summary>
		/// Builds one w:p from a source p or para: paragraph properties first, then an anchored
		/// figure run if anchored-fig is set, then the inline content. anchored-fig is read as
		/// src,width,height, and the picture gets a 3mm left distance. For example, src fig1.png
		/// with qid 00000123 gives the rid p00000123_fig1_png. An anchored-fig with fewer than
		/// three parts makes the indexer throw.
		/// </summary>
		public XmlElement CreateWordProcessingParagraph(XmlDocument doc, XmlElement tgpara, string qid)
		{
			InlineTextProperties itp = new InlineTextProperties();

			XmlElement p = doc.CreateElement("w", "p", nsuri_w);

			if (tgpara.HasAttributes)
			{
				XmlElement pPr = CreateWordProcessingParagraphProperties(doc, tgpara.Attributes, _basefontsize);
				if (pPr.HasChildNodes) p.AppendChild(pPr);
				if (tgpara.HasAttribute("anchored-fig"))
				{
					XmlElement r = doc.CreateElement("w", "r", nsuri_w);
					r.AppendChild(CreateWordProcessingDrawingAnchor(doc, string.Format("p{0}_{1}", qid, Regex.Replace(tgpara.GetAttribute("anchored-fig").Split(new char[] { ',' })[0], @"\.", @"_")), tgpara.GetAttribute("anchored-fig").Split(new char[] { ',' })[1], tgpara.GetAttribute("anchored-fig").Split(new char[] { ',' })[2], string.Empty, string.Empty, @"0mm,0mm,0mm,3mm"));
					p.AppendChild(r);
				}
			}

			// A fresh InlineTextProperties for each paragraph, so run formatting never carries
			// over from one paragraph to the next.
			itp.Init();
			p = CreateWordProcessingInlineElements(doc, p, tgpara.FirstChild, null, qid, itp);

			return p;
		}

		public static XmlElement CreateWordProcessingParagraph(XmlDocument doc)
		{
			return doc.CreateElement("w", "p", nsuri_w);
		}

		/// <summary>
		/// Finds the picture file from a rid of the form p&lt;qid&gt;_&lt;name&gt;_&lt;ext&gt;. The
		/// greedy middle group keeps everything up to the last underscore, so p00000123_fig_1_png
		/// gives the name fig_1 and the extension png. On a question sheet the default path is
		/// &lt;parts&gt;\00000123_D\fig_1.png; head pictures come from Printhead\&lt;print
		/// id&gt;\QuestHead or AnswerHead, where print id 5 gives the folder 005. Any other sheet
		/// type leaves the path empty.
		/// </summary>
		public XmlElement CreateWordProcessingGraphic(XmlDocument doc, string rid, string cx, string cy)
		{
			string filePath;

			switch (_tgpst)
			{
				case TGPrint.TGPrintSheetType.QuestionSheet:
					if (TGConst.Over2000File && QuestHead)
						filePath = string.Format(@"{0}\{1}\{2}\{3}\{4}", _partsroot, @"Printhead", _tgpid.ToString("D3"), @"QuestHead", Regex.Replace(rid, @"^p([0-9]{8})_(.*)_(.*?)$", "$2.$3"));
					else if (TGConst.Over2000File && AnswerHead)
						filePath = string.Format(@"{0}\{1}\{2}\{3}\{4}", _partsroot, @"Printhead", _tgpid.ToString("D3"), @"AnswerHead", Regex.Replace(rid, @"^p([0-9]{8})_(.*)_(.*?)$", "$2.$3"));
					else
						filePath = string.Format(@"{0}\{1}", _partsroot, Regex.Replace(rid, @"^p([0-9]{8})_(.*)_(.*?)$", "$1_D\\$2.$3"));
					break;
				case TGPrint.TGPrintSheetType.AnswerSheet:
					if (TGConst.Over2000File && QuestHead)
						filePath = string.Format(@"{0}\{1}\{2}\{3}\{4}\{5}", TGConst.TGXMLPath, "tgxml", "Printhead",_tgpid.ToString("D3") , "AnswerSheetHead", Regex.Replace(rid, @"^p([0-9]{8})_(.*)_(.*?)$", "$2.$3"));
					else
						filePath = string.Format(@"{0}\{1}", _partsroot, Regex.Replace(rid, @"^p([0-9]{8})_(.*)_(.*?)$", "$2.$3"));
					break;
				default:
					filePath = string.Empty;
					break;
			}

			// _relsseq is incremented first, so ids start at 1: the first png picture gets
			// parts_00001_png. The relationship's Id names the picture and is used as the blip's
			// r:embed.
			OOXMLWPRelationship rel = new OOXMLWPRelationship(++_relsseq, string.Format("parts_{0}_{1}", _relsseq.ToString("D5"), Regex.Replace(rid, @"^p[0-9]{8}_.*_(.*?)$", "$1")), filePath);

			// Builds the DrawingML picture: non-visual properties, a blip fill stretched over the
			// shape, and a rectangle sized in EMUs.
			XmlElement graphic = doc.CreateElement("a", "graphic", nsuri_a);

			XmlElement graphicData = doc.CreateElement("a", "graphicData", nsuri_a);
			graphicData.SetAttribute("uri", nsuri_pic);
			
			XmlElement pic = doc.CreateElement("pic", "pic", nsuri_pic);

			XmlElement nvPicPr = doc.CreateElement("pic", "nvPicPr", nsuri_pic);
			XmlElement cNvPr = doc.CreateElement("pic", "cNvPr", nsuri_pic);
			cNvPr.SetAttribute("id", "0");
			cNvPr.SetAttribute("name", rel.Id);

			nvPicPr.AppendChild(cNvPr);
			nvPicPr.AppendChild(doc.CreateElement("pic", "cNvPicPr", nsuri_pic));
			pic.AppendChild(nvPicPr);

			XmlElement blipFill = doc.CreateElement("pic", "blipFill", nsuri_pic);
			XmlElement blip = doc.CreateElement("a", "blip", nsuri_a);
			blip.SetAttribute("embed", nsuri_r, rel.Id);
			blipFill.AppendChild(blip);

			XmlElement stretch = doc.CreateElement("a", "stretch", nsuri_a);
			stretch.AppendChild(doc.CreateElement("a", "fillRect", nsuri_a));
			blipFill.AppendChild(stretch);
			pic.AppendChild(blipFill);

			XmlElement spPr = doc.CreateElement("pic", "spPr", nsuri_pic);
			XmlElement xfrm = doc.CreateElement("a", "xfrm", nsuri_a);
			XmlElement ext = doc.CreateElement("a", "ext", nsuri_a);
			ext.SetAttribute("cx", cx);
			ext.SetAttribute("cy", cy);
			xfrm.AppendChild(ext);
			spPr.AppendChild(xfrm);
			XmlElement prstGeom = doc.CreateElement("a", "prstGeom", nsuri_a);
			prstGeom.SetAttribute("prst", "rect");
			spPr.AppendChild(prstGeom);
			pic.AppendChild(spPr);

			graphicData.AppendChild(pic);
			graphic.AppendChild(graphicData);

			// The relationship is registered only after the element is built; CreateWPRelationship
			// writes it out later.
			_relslist.Add(rel);

			return graphic;
		}

		/// <summary>
		/// A floating picture anchored to the paragraph. margin is top,right,bottom,left, and the
		/// four appended commas make missing sides empty strings, which convert to 0 EMUs.
		/// Horizontal alignment is left or right, with right as default; vertical alignment is top,
		/// center or bottom, with top as default.
		/// </summary>
		public XmlElement CreateWordProcessingDrawingAnchor(XmlDocument doc, string rid, string figw, string figh, string halign, string valign, string margin)
		{
			XmlElement drawing = doc.CreateElement("w", "drawing", nsuri_w);

			string[] marginsides = (margin + @",,,,").Split(new char[] { ',' });
			string distT = marginsides[0];
			string distR = marginsides[1];
			string distB = marginsides[2];
			string distL = marginsides[3];

			XmlElement anchor = doc.CreateElement("wp", "anchor", nsuri_wp);
			anchor.SetAttribute("simplePos", "0");
			// relativeHeight gets the picture height plus the top and bottom distances in EMUs; a
			// 20mm figure with no distances gives 720000.
			anchor.SetAttribute("relativeHeight", string.Format("{0}", OOXMLSizeStringToEMUs(figh) + OOXMLSizeStringToEMUs(distT) + OOXMLSizeStringToEMUs(distB)));
			anchor.SetAttribute("behindDoc", "0");
			anchor.SetAttribute("locked", "1");
			anchor.SetAttribute("layoutInCell", "1");
			anchor.SetAttribute("allowOverlap", "1");

			XmlElement simplePos = doc.CreateElement("wp", "simplePos", nsuri_wp);
			simplePos.SetAttribute("x", "0");
			simplePos.SetAttribute("y", "0");
			anchor.AppendChild(simplePos);

			XmlElement positionH = doc.CreateElement("wp", "positionH", nsuri_wp);
			positionH.SetAttribute("relativeFrom", "column");
			XmlElement align = doc.CreateElement("wp", "align", nsuri_wp);
			switch (halign)
			{
				case "left":
					align.AppendChild(doc.CreateTextNode(@"left"));
					break;
				case "right":
				default:
					align.AppendChild(doc.CreateTextNode(@"right"));
					break;
			}
			positionH.AppendChild(align);
			anchor.AppendChild(positionH);

			XmlElement positionV = doc.CreateElement("wp", "positionV", nsuri_wp);
			positionV.SetAttribute("relativeFrom", "paragraph");
			XmlElement vAlign = doc.CreateElement("wp", "align", nsuri_wp);
			switch (valign)
			{
				case "top":
					vAlign.AppendChild(doc.CreateTextNode(@"top"));
					break;
				case "center":
					vAlign.AppendChild(doc.CreateTextNode(@"center"));
					break;
				case "bottom":
					vAlign.AppendChild(doc.CreateTextNode(@"bottom"));
					break;
				default :
					vAlign.AppendChild(doc.CreateTextNode(@"top"));
					break;
			}
			positionV.AppendChild(vAlign);
			anchor.AppendChild(positionV);

			XmlElement extent = doc.CreateElement("wp", "extent", nsuri_wp);
			extent.SetAttribute("cx", string.Format("{0}", OOXMLSizeStringToEMUs(figw)));
			extent.SetAttribute("cy", string.Format("{0}", OOXMLSizeStringToEMUs(figh)));
			anchor.AppendChild(extent);

			XmlElement effectExtent = doc.CreateElement("wp", "effectExtent", nsuri_wp);
			effectExtent.SetAttribute("l", "0");
			effectExtent.SetAttribute("t", "0");
			effectExtent.SetAttribute("r", "0");
			effectExtent.SetAttribute("b", "0");
			anchor.AppendChild(effectExtent);

			XmlElement wrapSquare = doc.CreateElement("wp", "wrapSquare", nsuri_wp);
			wrapSquare.SetAttribute("wrapText", "bothSides");
			wrapSquare.SetAttribute("distL", string.Format("{0}", OOXMLSizeStringToEMUs(distL)));
			wrapSquare.SetAttribute("distR", string.Format("{0}", OOXMLSizeStringToEMUs(distR)));
			wrapSquare.SetAttribute("distT", string.Format("{0}", OOXMLSizeStringToEMUs(distT)));
			wrapSquare.SetAttribute("distB", string.Format("{0}", OOXMLSizeStringToEMUs(distB)));
			anchor.AppendChild(wrapSquare);

			XmlElement docPr = doc.CreateElement("wp", "docPr", nsuri_wp);
			docPr.SetAttribute("id", "0");
			docPr.SetAttribute("name", rid);
			anchor.AppendChild(docPr);

			anchor.AppendChild(CreateWordProcessingGraphic(doc, rid, string.Format("{0}", OOXMLSizeStringToEMUs(figw)), string.Format("{0}", OOXMLSizeStringToEMUs(figh))));

			drawing.AppendChild(anchor);

			return drawing;
		}

		/// <summary>
		/// An inline picture: only the size, the name and the graphic are written, with no position
		/// or wrapping.
		/// </summary>
		public XmlElement CreateWordProcessingDrawingInline(XmlDocument doc, string rid, string figw, string figh, string halign, string valign, string margin)
		{
			XmlElement drawing = doc.CreateElement("w", "drawing", nsuri_w);

			XmlElement inline = doc.CreateElement("wp", "inline", nsuri_wp);
			
			XmlElement extent = doc.CreateElement("wp", "extent", nsuri_wp);
			extent.SetAttribute("cx", string.Format("{0}", OOXMLSizeStringToEMUs(figw)));
			extent.SetAttribute("cy", string.Format("{0}", OOXMLSizeStringToEMUs(figh)));
			inline.AppendChild(extent);

			XmlElement docPr = doc.CreateElement("wp", "docPr", nsuri_wp);
			docPr.SetAttribute("id", "0");
			docPr.SetAttribute("name", rid);
			inline.AppendChild(docPr);

			inline.AppendChild(CreateWordProcessingGraphic(doc, rid, string.Format("{0}", OOXMLSizeStringToEMUs(figw)), string.Format("{0}", OOXMLSizeStringToEMUs(figh))));

			drawing.AppendChild(inline);

			return drawing;
		}

		public static XmlElement CreateWordProcessingTableCellMarginAndSpacing(XmlDocument doc, string localname, string sz)
		{
			XmlElement mas = doc.CreateElement("w", localname, nsuri_w);

			mas.SetAttribute("type", nsuri_w, "dxa");
			mas.SetAttribute("w", nsuri_w, string.Format("{0}", OOXMLSizeStringToTwips(sz)));

			return mas;
		}

		/// <summary>
		/// Only non-empty sides produce a child, in the order left, right, top, bottom.
		/// </summary>
		public static XmlElement CreateWordProcessingTableCellMargin(XmlDocument doc, string localname, string szl, string szr, string szt, string szb)
		{
			XmlElement margin = doc.CreateElement("w", localname, nsuri_w);

			if (szl != string.Empty) margin.AppendChild(CreateWordProcessingTableCellMarginAndSpacing(doc, "left", szl));
			if (szr != string.Empty) margin.AppendChild(CreateWordProcessingTableCellMarginAndSpacing(doc, "right", szr));
			if (szt != string.Empty) margin.AppendChild(CreateWordProcessingTableCellMarginAndSpacing(doc, "top", szt));
			if (szb != string.Empty) margin.AppendChild(CreateWordProcessingTableCellMarginAndSpacing(doc, "bottom", szb));

			return margin;
		}

		/// <summary>
		/// An empty background becomes white, so each cell gets an explicit fill.
		/// </summary>
		public static XmlElement CreateWordProcessingTableCellShading(XmlDocument doc, string bgcolor)
		{
			return CreateWordProcessingShadingProperties(doc, "clear", "auto", bgcolor == string.Empty ? "ffffff" : bgcolor);
		}

		/// <summary>
		/// bdrtype is the cell's frame attribute, a comma list: 0 top, 1 right, 2 bottom, 3 left, 4
		/// the top-right to bottom-left diagonal, 5 the other diagonal, 6 both diagonals. The
		/// padding commas make missing entries empty. An empty style is not none, so an edge that
		/// is switched on but has no style is drawn single at 4 eighth-points.
		/// </summary>
		public static XmlElement CreateWordProcessingTableCellBorders(XmlDocument doc, string bdrl, string bdrr, string bdrt, string bdrb, string bdtlbr, string bdtrbl, string bdrtype)
		{
			XmlElement tcBorders = doc.CreateElement("w", "tcBorders", nsuri_w);
			string[] borderstyles = (bdrtype + @",,,,,,,,").Split(new char[] { ',' });

			if (bdrl == "1" && borderstyles[3] != "none")
				tcBorders.AppendChild(CreateWordProcessingBorderProperties(doc, "left", borderstyles[3], borderstyles[3] == "thick" ? "1.0" : "0.5", "000000"));
			if (bdrr == "1" && borderstyles[1] != "none")
				tcBorders.AppendChild(CreateWordProcessingBorderProperties(doc, "right", borderstyles[1], borderstyles[1] == "thick" ? "1.0" : "0.5", "000000"));
			if (bdrt == "1" && borderstyles[0] != "none")
				tcBorders.AppendChild(CreateWordProcessingBorderProperties(doc, "top", borderstyles[0], borderstyles[0] == "thick" ? "1.0" : "0.5", "000000"));
			if (bdrb == "1" && borderstyles[2] != "none")
				tcBorders.AppendChild(CreateWordProcessingBorderProperties(doc, "bottom", borderstyles[2], borderstyles[2] == "thick" ? "1.0" : "0.5", "000000"));

			// When index 6 is anything but none, an empty entry included, both diagonals are drawn
			// with that style, and only when both flags are on. Otherwise indexes 5 and 4 style
			// each diagonal separately. So a cell with diag children and no frame attribute gets
			// two single diagonals.
			if (borderstyles[6] == "none")
			{
				if (bdtlbr == "1" && borderstyles[5] != "none")
					tcBorders.AppendChild(CreateWordProcessingBorderProperties(doc, "tl2br", borderstyles[5], borderstyles[5] == "thick" ? "1.0" : "0.5", "auto"));
				if (bdtrbl == "1" && borderstyles[4] != "none")
					tcBorders.AppendChild(CreateWordProcessingBorderProperties(doc, "tr2bl", borderstyles[4], borderstyles[4] == "thick" ? "1.0" : "0.5", "auto"));
			}
			else
			{
				if (bdtlbr == "1" && bdtrbl == "1")
				{
					tcBorders.AppendChild(CreateWordProcessingBorderProperties(doc, "tl2br", borderstyles[6], borderstyles[6] == "thick" ? "1.0" : "0.5", "auto"));
					tcBorders.AppendChild(CreateWordProcessingBorderProperties(doc, "tr2bl", borderstyles[6], borderstyles[6] == "thick" ? "1.0" : "0.5", "auto"));
				}
			}

			return tcBorders;
		}


		public static XmlElement CreateWordProcessingTableCellWidth(XmlDocument doc, string sizestr)
		{
			XmlElement width = doc.CreateElement("w", "tcW", nsuri_w);

			width.SetAttribute("type", nsuri_w, "dxa");
			width.SetAttribute("w", nsuri_w, string.Format("{0}", OOXMLSizeStringToTwips(sizestr)));

			return width;
		}

		/// <summary>
		/// middle maps to center; any value other than bottom gives top.
		/// </summary>
		public static XmlElement CreateWordProcessingTableCellVerticalAlign(XmlDocument doc, string valign)
		{
			XmlElement vAlign = doc.CreateElement("w", "vAlign", nsuri_w);

			switch (valign)
			{
				case "middle":
					vAlign.SetAttribute("val", nsuri_w, "center");
					break;
				case "bottom":
					vAlign.SetAttribute("val", nsuri_w, "bottom");
					break;
				case "top":
				default:
					vAlign.SetAttribute("val", nsuri_w, "top");
					break;
			}

			return vAlign;
		}

		/// <summary>
		/// Builds one w:tc. colsep-l, colsep, rowsep-t and rowsep switch the left, right, top and
		/// bottom borders, and only an explicit 0 turns an edge off. Any diag-a, diag-d or diag-c
		/// child turns on both diagonal flags. A cell given a column width gets w:tcW; a spanning
		/// cell is passed an empty width and gets w:gridSpan nameend - namest + 1, so 2 to 4 spans
		/// 3.
		/// </summary>
		public XmlElement CreateWordProcessingTableCell(XmlDocument doc, XmlElement tgentry, string tgcellwidth, string qid)
		{
			XmlElement tc = doc.CreateElement("w", "tc", nsuri_w);
			XmlElement tcPr = doc.CreateElement("w", "tcPr", nsuri_w);
			tcPr.AppendChild(CreateWordProcessingTableCellVerticalAlign(doc, tgentry.GetAttribute("valign")));
			tcPr.AppendChild(CreateWordProcessingTableCellBorders(doc, tgentry.GetAttribute("colsep-l") == "0" ? "0" : "1", tgentry.GetAttribute("colsep") == "0" ? "0" : "1", tgentry.GetAttribute("rowsep-t") == "0" ? "0" : "1", tgentry.GetAttribute("rowsep") == "0" ? "0" : "1", tgentry.SelectNodes("diag-a|diag-d|diag-c").Count > 0 ? "1" : "0", tgentry.SelectNodes("diag-a|diag-d|diag-c").Count > 0 ? "1" : "0", tgentry.GetAttribute("frame")));
			tcPr.AppendChild(CreateWordProcessingTableCellShading(doc ,tgentry.GetAttribute("bgcolor")));
			if (tgcellwidth != string.Empty)
				tcPr.AppendChild(CreateWordProcessingTableCellWidth(doc, tgcellwidth));
			else if (tgentry.HasAttribute("namest"))
			{
				XmlElement gridspan = doc.CreateElement("w", "gridSpan", nsuri_w);
				gridspan.SetAttribute("val", nsuri_w, string.Format("{0}", int.Parse(tgentry.GetAttribute("nameend")) - int.Parse(tgentry.GetAttribute("namest")) + 1));
				tcPr.AppendChild(gridspan);
			}

			tc.AppendChild(tcPr);

			// An entry with morerows starts a vertical merge. The clones that
			// CreateWordProcessingTable adds to later rows carry vmerge as well, so they get a
			// plain w:vMerge, which continues the merge, and one empty paragraph.
			if (tgentry.HasAttribute("morerows"))
			{
				XmlElement vMerge = doc.CreateElement("w", "vMerge", nsuri_w);
				if (!tgentry.HasAttribute("vmerge")) vMerge.SetAttribute("val", nsuri_w, "restart");
				tcPr.AppendChild(vMerge);
			}

			if (tgentry.HasAttribute("vmerge"))
				tc.AppendChild(CreateWordProcessingParagraph(doc));
			else
				foreach (XmlNode tgpara in tgentry.SelectNodes("para"))
					tc.AppendChild(this.CreateWordProcessingParagraph(doc, (XmlElement)tgpara, qid));

			return tc;
		}
		
		/// <summary>
		/// Positions a floating table relative to the surrounding text, with tblpY 1 twip below the
		/// anchor. The four distances are twips from their size strings, and 0 when a string is
		/// empty.
		/// </summary>
		public static XmlElement CreateWordProcessingTableFloatingPositionProperties(XmlDocument doc, string szlft, string szrft, string sztft, string szbft, string halign, string valign)
		{
			XmlElement tblpPr = doc.CreateElement("w", "tblpPr", nsuri_w);

			tblpPr.SetAttribute("horzAnchor", nsuri_w, "text");
			if (halign != string.Empty)
			{
				switch (halign)
				{
					case "center":
						tblpPr.SetAttribute("tblpXSpec", nsuri_w, "center");
						break;
					case "right":
						tblpPr.SetAttribute("tblpXSpec", nsuri_w, "right");
						break;
					case "left":
					default:
						tblpPr.SetAttribute("tblpXSpec", nsuri_w, "left");
						break;
				}
			}
			tblpPr.SetAttribute("vertAnchor", nsuri_w, "text");
			tblpPr.SetAttribute("tblpY", nsuri_w, "1");
			tblpPr.SetAttributeNode(CreateWordProcessingAttributeSize(doc, "leftFromText", szlft));
			tblpPr.SetAttributeNode(CreateWordProcessingAttributeSize(doc, "rightFromText", szrft));
			tblpPr.SetAttributeNode(CreateWordProcessingAttributeSize(doc, "topFromText", sztft));
			tblpPr.SetAttributeNode(CreateWordProcessingAttributeSize(doc, "bottomFromText", szbft));

			return tblpPr;
		}

		/// <summary>
		/// Converts a table whose grid comes from tgroup/colspec and whose rows come from
		/// tgroup/tbody/row. The source XML is changed along the way: frame all fills in missing
		/// border attributes on entries, and vertically merged cells are cloned into the following
		/// rows.
		/// </summary>
		public XmlElement CreateWordProcessingTable(XmlDocument doc, XmlElement tgtable, string qid)
		{
			XmlElement tbl, tblPr, tbltr, tbltrPr, tv;

			// Entries and their tcMar elements share one index counted across all rows, so a table
			// holds at most 1000 entries, merge clones included.
			XmlElement[] tgentries = new XmlElement[1000];
			XmlElement[] tgentrymargins = new XmlElement[1000];

			XmlNodeList tgrows;

			XmlElement curtgentry;

			string colwidth, colname, cellmargin;
			string[] cm = new string[4];

			string halign, valign;

			tbl = doc.CreateElement("w", "tbl", nsuri_w);

			// With frame all, each entry without its own settings takes the table's colsep and
			// rowsep and has its left and top edges switched on, so the whole grid gets borders.
			if (tgtable.GetAttribute("frame") == "all")
			{
				foreach (XmlNode rc in tgtable.SelectNodes("tgroup/tbody//entry"))
				{
					if (!((XmlElement)rc).HasAttribute("colsep"))
						((XmlElement)rc).SetAttribute("colsep", tgtable.GetAttribute("colsep"));
					if (!((XmlElement)rc).HasAttribute("rowsep"))
						((XmlElement)rc).SetAttribute("rowsep", tgtable.GetAttribute("rowsep"));
					if (!((XmlElement)rc).HasAttribute("colsep-l"))
						((XmlElement)rc).SetAttribute("colsep-l", "1");
					if (!((XmlElement)rc).HasAttribute("rowsep-t"))
						((XmlElement)rc).SetAttribute("rowsep-t", "1");
				}
			}

			tblPr = doc.CreateElement("w", "tblPr", nsuri_w);
			// A wrapping table floats. margin is top,right,bottom,left, with 0mm filling missing
			// sides. For a left table the indent is added to the left distance in whole points:
			// margin left 2mm and indent 10pt give 15pt, which is 300 twips.
			if (tgtable.GetAttribute("text-wrap") == "true")
			{
				string[] margins = (tgtable.HasAttribute("margin") ? tgtable.GetAttribute("margin") + @",0mm,0mm,0mm,0mm" : "0mm,0mm,0mm,0mm").Split(new char[] { ',' });	// nessesary to handle CSS2-isa margin matrix.
				halign = tgtable.HasAttribute("table-align") ? tgtable.GetAttribute("table-align") : tgtable.HasAttribute("align") ? tgtable.GetAttribute("align") : "left";
				valign = tgtable.HasAttribute("valign") ? tgtable.GetAttribute("valign") : "top";
				string stlft = margins[3];
				if (halign == "left" && tgtable.HasAttribute("indent"))
					stlft = string.Format("{0}pt", SizeStringToPoints(margins[3]) + SizeStringToPoints(tgtable.GetAttribute("indent")));
				tblPr.AppendChild(CreateWordProcessingTableFloatingPositionProperties(doc, stlft, margins[1], margins[0], margins[2], halign, valign));
				tblPr.AppendChild(CreateWordProcessingJustification(doc, tgtable.HasAttribute("align") ? tgtable.GetAttribute("align") : "left"));
			}
			else
			{
				tblPr.AppendChild(CreateWordProcessingJustification(doc, tgtable.HasAttribute("align") ? tgtable.GetAttribute("align") : "left"));
				// A non-floating table is indented only when align is literally left, not when
				// align is missing and defaults to left.
				if (tgtable.GetAttribute("align") == "left" && tgtable.HasAttribute("indent"))
				{
					XmlElement tblind = doc.CreateElement("w", "tblInd", nsuri_w);
					string[] margins = (tgtable.HasAttribute("margin") ? tgtable.GetAttribute("margin") + @",0mm,0mm,0mm,0mm" : "0mm,0mm,0mm,0mm").Split(new char[] { ',' });	// nessesary to handle CSS2-isa margin matrix.
					string stlft = string.Format("{0}pt", SizeStringToPoints(margins[3]) + SizeStringToPoints(tgtable.GetAttribute("indent")));
					tblind.SetAttribute("type", nsuri_w, "dxa");
					tblind.SetAttribute("w", nsuri_w, string.Format("{0}", OOXMLSizeStringToTwips(stlft)));
					tblPr.AppendChild(tblind);
				}
			}
			tgrows = tgtable.SelectNodes("tgroup/tbody/row");
			// Table-wide cell margins are zero, and each cell gets its own w:tcMar below. The
			// fixed layout keeps the column widths given in tblGrid.
			tblPr.AppendChild(CreateWordProcessingTableCellMargin(doc, "tblCellMar", "0mm", "0mm", "0mm", "0mm"));
			XmlElement tblLook = doc.CreateElement("w", "tblLook", nsuri_w);
			tblLook.SetAttribute("val", nsuri_w, "0000");
			tblPr.AppendChild(tblLook);
			XmlElement tblLayout = doc.CreateElement("w", "tblLayout", nsuri_w);
			tblLayout.SetAttribute("type", nsuri_w, "fixed");
			tblPr.AppendChild(tblLayout);

			if (tblPr.HasChildNodes) tbl.AppendChild(tblPr);

			// The column loop indexes colspecs by position up to cols, so the table needs at least
			// that many colspec elements.
			int tgtablecols = int.Parse(((XmlElement)tgtable.SelectSingleNode("tgroup")).GetAttribute("cols"));

			XmlElement tblGrid = doc.CreateElement("w", "tblGrid", nsuri_w);
			XmlNodeList tblcolspecs = tgtable.SelectNodes("tgroup/colspec");
			foreach (XmlNode colspec in tblcolspecs)
			{
				tv = doc.CreateElement("w", "gridCol", nsuri_w);
				tv.SetAttribute("w", nsuri_w, string.Format("{0}", OOXMLSizeStringToTwips(((XmlElement)colspec).GetAttribute("colwidth"))));
				tblGrid.AppendChild(tv);
			}
			tbl.AppendChild(tblGrid);

			int rdcnt, cdcnt, ecnt = 0, ecell = 0, ecr, mr;
			bool bmergenxt = false;
			bool span = false;

			for (rdcnt = 0; rdcnt < tgrows.Count; rdcnt++)
			{
				span = false;
				tbltr = doc.CreateElement("w", "tr", nsuri_w);
				tblPr = doc.CreateElement("w", "tblPr", nsuri_w);
				if (rdcnt != 0)
				{
					tblPr.AppendChild(CreateWordProcessingJustification(doc, tgtable.HasAttribute("align") ? tgtable.GetAttribute("align") : "left"));
					tbltr.AppendChild(tblPr);
				}
				tbltrPr = doc.CreateElement("w", "trPr", nsuri_w);
				// cantSplit keeps each row from breaking across pages.
				tbltrPr.AppendChild(doc.CreateElement("w", "cantSplit", nsuri_w));
				tbltr.AppendChild(tbltrPr);

				// Vertical merges are carried into the next row. Each morerows entry is cloned,
				// marked vmerge and appended there, unless that row already has an entry at the
				// same column, either by colname or by a namest to nameend range that contains it,
				// compared as integers. The clone keeps morerows, so processing the next row
				// repeats this. The chain runs until a row has its own entry at that column or the
				// last row is reached.
				if (tgrows[rdcnt].SelectNodes("entry[@morerows]").Count != 0 && rdcnt != tgrows.Count - 1)
				{
					foreach (XmlNode subentry in tgrows[rdcnt].SelectNodes("entry[@morerows]"))
					{
						curtgentry = (XmlElement)subentry.Clone();
						curtgentry.SetAttribute("vmerge", "1");
						
						/* use colname if available, else namest. */
						
						colname = curtgentry.HasAttribute("colname") ? curtgentry.GetAttribute("colname") : curtgentry.GetAttribute("namest");
						bmergenxt = true;

						foreach(XmlNode nextentry in tgrows[rdcnt + 1].SelectNodes("entry"))
						{
							if(((XmlElement)nextentry).HasAttribute("colname"))
							{
								if(((XmlElement)nextentry).GetAttribute("colname") == colname)
									bmergenxt = false;
							}
							else if(((XmlElement)nextentry).HasAttribute("namest") && int.Parse(((XmlElement)nextentry).GetAttribute("namest")) <= int.Parse(colname) && int.Parse(((XmlElement)nextentry).GetAttribute("nameend")) >= int.Parse(colname))
									bmergenxt = false;
						}
						
						if(bmergenxt)
							tgrows[rdcnt+1].InsertAfter(curtgentry, tgrows[rdcnt+1].LastChild);
					}
				}

				// Collects this row's entries, clones included, and builds each entry's tcMar
				// ahead of time. padding is top,right,bottom,left, so 1mm,2mm,3mm,4mm gives left
				// 4mm, right 2mm, top 1mm and bottom 3mm. Without padding, a cell gets 0.5mm left
				// and right and 0 top and bottom. A padding that does not match the four-value
				// pattern stays whole in each slot and converts to 0 twips.
				foreach (XmlElement tgkids in tgrows[rdcnt].SelectNodes("entry"))
				{
					tgentries[ecnt] = tgkids;

					if (tgkids.HasAttribute("padding"))
					{
						cellmargin = tgkids.GetAttribute("padding");

						for (mr = 0; mr < 4; mr++)
							cm[mr] = Regex.Replace(cellmargin, @"^(\d+\.?\d?\s?mm)\,(\d+\.?\d?\s?mm)\,(\d+\.?\d?\s?mm)\,(\d+\.?\d?\s?mm)", @"$"+ (mr + 1));

						tgentrymargins[ecnt] = CreateWordProcessingTableCellMargin(doc, "tcMar", cm[3], cm[1], cm[0], cm[2]);
					}
					else
						tgentrymargins[ecnt] = CreateWordProcessingTableCellMargin(doc, "tcMar", "0.5mm", "0.5mm", "0mm", "0mm");

					ecnt++;
				}

				// Walks the grid columns. A cell is emitted for the entry whose colname matches,
				// or for a spanning entry whose namest matches. For a span, the loop jumps to
				// nameend - 1 so that the ++ lands after the span; this takes colnames to be
				// 1-based positions, so namest 2 and nameend 4 continue at colspec index 4, the
				// fifth column. A column with no entry produces no cell.
				for (cdcnt = 0; cdcnt < tgtablecols; cdcnt++)
				{
					colname = ((XmlElement)tblcolspecs[cdcnt]).GetAttribute("colname");
					colwidth = ((XmlElement)tblcolspecs[cdcnt]).GetAttribute("colwidth");
					tv = null;

					if (tgrows[rdcnt].SelectSingleNode(string.Format("entry[@colname='{0}']", colname)) != null)
						tv = (XmlElement)tgrows[rdcnt].SelectSingleNode(string.Format("entry[@colname='{0}']", colname));
					else if (tgrows[rdcnt].SelectSingleNode(string.Format("entry[@namest='{0}']", colname)) != null)
					{
						tv = (XmlElement)tgrows[rdcnt].SelectSingleNode(string.Format("entry[@namest='{0}']", colname));
						colwidth = string.Empty;
						span = true;
						cdcnt = int.Parse(tv.GetAttribute("nameend")) - 1;
					}

					if (tv != null)
						tbltr.AppendChild(CreateWordProcessingTableCell(doc, tv, colwidth, qid));

					if (span)
					{
						for (ecr = 0; ecr <= int.Parse(tv.GetAttribute("nameend")) - int.Parse(tv.GetAttribute("namest")); ecr++)
							ecell++;
						if (tv.HasAttribute("morerows"))
							ecell /= (int.Parse(tv.GetAttribute("morerows")) + 1);
						span = true;
					}

					// The entry's own tcMar goes into the tcPr of the cell just added.
					if (tv != null)
						tbltr.LastChild.FirstChild.AppendChild(tgentrymargins[Array.IndexOf(tgentries, tv)]);
					span = false;
				}

				tbl.AppendChild(tbltr);
			}

			return tbl;
		}

		/// <summary>
		/// Embeds an OLE object as a VML shape plus an o:OLEObject. The source id &lt;8
		/// digits&gt;_frm&lt;3 digits&gt; selects the file: 12345678_frm001 on a question sheet
		/// gives &lt;parts&gt;\12345678_D\frm001.mte, and an id that does not match is used whole.
		/// One _relsseq value names the object, the shape and both relationships: 7 gives
		/// parts_00007_emf for the preview image and parts_00007_mte for the object file.
		/// </summary>
		public XmlElement CreateWordProcessingOLEObject(XmlDocument doc, XmlElement mdoleobj, string progid, string mobjext)
		{
			string filePath, objectid, shapeid, imagerelid, oleobjrelid, mdotitle = string.Empty;
			decimal mobjwidth, mobjheight;

			XmlElement objectele, shapeele, imagedataele, oleobjele, wrapele;

			switch (_tgpst)
			{
				case TGPrint.TGPrintSheetType.QuestionSheet:
					if (TGConst.Over2000File && QuestHead)
					    filePath = string.Format(@"{0}\{1}\{2}\{3}\{4}.{5}", _partsroot, @"Printhead", _tgpid.ToString("D3"), @"QuestHead", Regex.Replace(mdoleobj.GetAttribute("id"), @"^([0-9]{8})_(frm[0-9]{3}?)$", "$2"), mobjext);
					else if (TGConst.Over2000File && AnswerHead)
						filePath = string.Format(@"{0}\{1}\{2}\{3}\{4}.{5}", _partsroot, @"Printhead", _tgpid.ToString("D3"), @"AnswerHead", Regex.Replace(mdoleobj.GetAttribute("id"), @"^([0-9]{8})_(frm[0-9]{3}?)$", "$2"), mobjext);
					else
						filePath = string.Format(@"{0}\{1}.{2}", _partsroot, Regex.Replace(mdoleobj.GetAttribute("id"), @"^([0-9]{8})_(frm[0-9]{3}?)$", @"$1_D\$2"), mobjext);
					break;
				case TGPrint.TGPrintSheetType.AnswerSheet:
					if (TGConst.Over2000File && QuestHead)
					    filePath = string.Format(@"{0}\{1}\{2}\{3}\{4}\{5}.{6}", TGConst.TGXMLPath, "tgxml", "Printhead", _tgpid.ToString("D3"), "AnswerSheetHead", Regex.Replace(mdoleobj.GetAttribute("id"), @"^([0-9]{8})_(frm[0-9]{3}?)$", "$2"), mobjext);
					else
						filePath = string.Format(@"{0}\{1}.{2}", _partsroot, Regex.Replace(mdoleobj.GetAttribute("id"), @"^[0-9]{8}_(frm[0-9]{3}?)$", "$1"), mobjext);
					break;
				default:
					filePath = string.Empty;
					break;
			}

			objectid = string.Format("parts_{0}_object", (++_relsseq).ToString("D5"));
			shapeid = string.Format("parts_{0}_shape", _relsseq.ToString("D5"));
			imagerelid = string.Format("parts_{0}_emf", _relsseq.ToString("D5"));
			oleobjrelid = string.Format("parts_{0}_{1}", _relsseq.ToString("D5"), mobjext);

			string strmdotype = string.Empty;

			// fw and fh are in hundredths of a point: fw 3000 gives 30pt, written as dxaOrig 600
			// twips and as width:30pt in the shape style.
			mobjwidth = decimal.Parse(mdoleobj.GetAttribute("fw")) / 100m;
			mobjheight = decimal.Parse(mdoleobj.GetAttribute("fh")) / 100m;

			objectele = doc.CreateElement("w", "object", nsuri_w);
			objectele.SetAttribute("dxaOrig", nsuri_w, string.Format("{0}", OOXMLPointsToTwips(mobjwidth)));
			objectele.SetAttribute("dyaOrig", nsuri_w, string.Format("{0}", OOXMLPointsToTwips(mobjheight)));

			shapeele = doc.CreateElement("v", "shape", nsuri_v);

			shapeele.SetAttribute("id", shapeid);
			shapeele.SetAttribute("type", "#_x0000_t75");

			strmdotype += string.Format("width:{0}pt;height:{1}pt;", mobjwidth, mobjheight);
			// float left or right makes the shape absolutely positioned relative to the text and
			// adds square wrapping below; other values leave it inline.
			if (mdoleobj.HasAttribute("float"))
				switch (mdoleobj.GetAttribute("float"))
				{
					case "left":
						strmdotype += "position:absolute;";
						strmdotype += "mso-position-horizontal-relative:text;";
						strmdotype += "mso-position-vertical-relative:text;";
						strmdotype += "mso-position-horizontal:left;";
						break;
					case "right":
						strmdotype += "position:absolute;";
						strmdotype += "mso-position-horizontal-relative:text;";
						strmdotype += "mso-position-vertical-relative:text;";
						strmdotype += "mso-position-horizontal:right;";
						break;
				}
			// margin is read as top,right,bottom,left and copied into the style as written; fewer
			// than four parts makes the indexer throw.
			if (mdoleobj.HasAttribute("margin"))
			{
				strmdotype += string.Format("margin-left:{0};", mdoleobj.GetAttribute("margin").Split(new char[]{','})[3]);
				strmdotype += string.Format("margin-right:{0};", mdoleobj.GetAttribute("margin").Split(new char[]{','})[1]);
				strmdotype += string.Format("margin-top:{0};", mdoleobj.GetAttribute("margin").Split(new char[]{','})[0]);
				strmdotype += string.Format("margin-bottom:{0};", mdoleobj.GetAttribute("margin").Split(new char[]{','})[2]);
			}
			shapeele.SetAttribute("style", strmdotype);
			shapeele.SetAttribute("ole", nsuri_o, string.Empty);

			imagedataele = doc.CreateElement("v", "imagedata", nsuri_v);
			imagedataele.SetAttribute("id", nsuri_r, imagerelid);
			imagedataele.SetAttribute("title", nsuri_o, mdotitle);

			shapeele.AppendChild(imagedataele);
			if (mdoleobj.HasAttribute("float"))
				switch (mdoleobj.GetAttribute("float"))
				{
					case "left":
					case "right":
						wrapele = doc.CreateElement("w10", "wrap", nsuri_w10);
						wrapele.SetAttribute("type", "square");
						shapeele.AppendChild(wrapele);
						break;
				}
			objectele.AppendChild(shapeele);

			oleobjele = doc.CreateElement("o", "OLEObject", nsuri_o);
			oleobjele.SetAttribute("ProgID", progid);
			oleobjele.SetAttribute("ShapeID", shapeid);
			oleobjele.SetAttribute("ObjectID", objectid);
			oleobjele.SetAttribute("id", nsuri_r, oleobjrelid);

			objectele.AppendChild(oleobjele);

			// Both relationships share the sequence number and differ in their id suffix. The
			// image relationship points at the emf file next to the object file.
			_relslist.Add(new OOXMLWPRelationship(_relsseq, imagerelid, Path.ChangeExtension(filePath, @"emf")));
			_relslist.Add(new OOXMLWPRelationship(_relsseq, oleobjrelid, filePath));

			return objectele;
		}

		public XmlElement CreateWordProcessingMTEObject(XmlDocument doc, XmlElement mobj)
		{
			return CreateWordProcessingOLEObject(doc, mobj, @"MathEditor.Document", "mte");
		}

		public XmlElement CreateWordProcessingMTDObject(XmlDocument doc, XmlElement dobj)
		{
			return CreateWordProcessingOLEObject(doc, dobj, @"MathDraw.Document", "mtd");
		}

		/// <summary>
		/// Dispatches on the source element name, ignoring case. Any name other than mobj or dobj
		/// returns null; the inline walker calls this only for those two names.
		/// </summary>
		public XmlElement CreateWordProcessingOLEObject(XmlDocument doc, XmlElement oleobj, string type)
		{
			switch (type.ToLower())
			{
				case "mobj":
					return CreateWordProcessingMTEObject(doc, oleobj);
				case "dobj":
					return CreateWordProcessingMTDObject(doc, oleobj);
			}

			return null;
		}

		/// <summary>
		/// Paper dimensions in millimetres, width then height; the variants built with true are the
		/// ones chosen when Landscape is set.
		/// </summary>
		private static readonly PaperSize A5Paper = new PaperSize(148.0m, 210.0m);
		private static readonly PaperSize A5LPaper = new PaperSize(148.0m, 210.0m, true);
		private static readonly PaperSize B5Paper = new PaperSize(182.0m, 257.0m);
		private static readonly PaperSize B5LPaper = new PaperSize(182.0m, 257.0m, true);
		private static readonly PaperSize A4Paper = new PaperSize(210.0m, 297.0m);
		private static readonly PaperSize A4LPaper = new PaperSize(210.0m, 297.0m, true);
		private static readonly PaperSize B4Paper = new PaperSize(257.0m, 364.0m);
		private static readonly PaperSize B4LPaper = new PaperSize(257.0m, 364.0m, true);
		private static readonly PaperSize A3Paper = new PaperSize(297.0m, 420.0m);
		private static readonly PaperSize A3LPaper = new PaperSize(297.0m, 420.0m, true);

		/// <summary>
		/// An unknown paper name falls back to B4Paper, while orient is still set from Landscape.
		/// Width and height are in twips, so a 210mm side gives 11905.
		/// </summary>
		public static XmlElement CreateWordProcessingPageSize(XmlDocument doc, TGPrintSettings tgps)
		{
			PaperSize ps;

			switch (tgps.PaperSize.ToUpper())
			{
				case "A5":
					ps = tgps.Landscape ? A5LPaper : A5Paper;
					break;
				case "B5":
					ps = tgps.Landscape ? B5LPaper : B5Paper;
					break;
				case "A4":
					ps = tgps.Landscape ? A4LPaper : A4Paper;
					break;
				case "B4":
					ps = tgps.Landscape ? B4LPaper : B4Paper;
					break;
				case "A3":
					ps = tgps.Landscape ? A3LPaper : A3Paper;
					break;
				default:
					ps = B4Paper;
					break;
			}

			XmlElement pgSz = doc.CreateElement("w", "pgSz", nsuri_w);
			if (tgps.Landscape) pgSz.SetAttribute("orient", nsuri_w, @"landscape");
			pgSz.SetAttribute("w", nsuri_w, string.Format("{0}", OOXMLMillimetersToTwips(ps.Width)));
			pgSz.SetAttribute("h", nsuri_w, string.Format("{0}", OOXMLMillimetersToTwips(ps.Height)));

			return pgSz;
		}

		public static XmlElement CreateWordProcessingPageMargin(XmlDocument doc, TGPrintSettings tgps)
		{
			XmlElement pgMar = doc.CreateElement("w", "pgMar", nsuri_w);
			// Margins are plain millimetre numbers. The header distance is 0 and the footer
			// distance is 10mm, which is 566 twips.
			pgMar.SetAttribute("top", nsuri_w, string.Format("{0}", OOXMLMillimetersToTwips(decimal.Parse(tgps.MarginTop))));
			pgMar.SetAttribute("bottom", nsuri_w, string.Format("{0}", OOXMLMillimetersToTwips(decimal.Parse(tgps.MarginBottom))));
			pgMar.SetAttribute("left", nsuri_w, string.Format("{0}", OOXMLMillimetersToTwips(decimal.Parse(tgps.MarginLeft))));
			pgMar.SetAttribute("right", nsuri_w, string.Format("{0}", OOXMLMillimetersToTwips(decimal.Parse(tgps.MarginRight))));

			pgMar.SetAttribute("header", nsuri_w, string.Format("{0}", OOXMLMillimetersToTwips(0.0m)));
			pgMar.SetAttribute("footer", nsuri_w, string.Format("{0}", OOXMLMillimetersToTwips(10.0m)));
			pgMar.SetAttribute("gutter", nsuri_w, string.Format("{0}", OOXMLMillimetersToTwips(0.0m)));

			return pgMar;
		}

		public static XmlElement CreateWordProcessingColumns(XmlDocument doc, TGPrintSettings tgps)
		{
			XmlElement cols = doc.CreateElement("w", "cols", nsuri_w);
			cols.SetAttribute("num", nsuri_w, tgps.Columns.ToString());
			if (tgps.ColumnsSepLine)
				cols.SetAttribute("sep", nsuri_w, "1");
			// The column gap is the base font size times ColumnsSepWord characters: 10.5pt and 2
			// give 21pt, which is 420 twips.
			cols.SetAttribute("space", nsuri_w, string.Format("{0}", OOXMLPointsToTwips(decimal.Parse(string.IsNullOrEmpty(tgps.Size) ? "10.5" : tgps.Size) * decimal.Parse(tgps.ColumnsSepWord))));

			return cols;
		}

		public static XmlElement CreateWordProcessingDocumentGrid(XmlDocument doc, TGPrintSettings tgps)
		{
			XmlElement docgrid = doc.CreateElement("w", "docGrid", nsuri_w);

			docgrid.SetAttribute("type", nsuri_w, "lines");
			// The line pitch is the font size plus the line spacing in points. The defaults 10.5
			// and 5 give 15.5pt, which is 310 twips.
			docgrid.SetAttribute("linePitch", nsuri_w, string.Format("{0}", OOXMLPointsToTwips(decimal.Parse(string.IsNullOrEmpty(tgps.Size) ? "10.5" : tgps.Size) + decimal.Parse(string.IsNullOrEmpty(tgps.LineSize) ? "5" : tgps.LineSize))));

			return docgrid;
		}

		public static XmlElement CreateWordProcessingSectionProperties(XmlDocument doc, TGPrintSettings tgps)
		{
			XmlElement sectPr = doc.CreateElement("w", "sectPr", nsuri_w);

			sectPr.AppendChild(CreateWordProcessingPageSize(doc, tgps));

			sectPr.AppendChild(CreateWordProcessingPageMargin(doc, tgps));
			// w:cols is written only for more than one column; without it, the section is
			// single-column.
			if (tgps.Columns > 1) sectPr.AppendChild(CreateWordProcessingColumns(doc, tgps));
			sectPr.AppendChild(CreateWordProcessingDocumentGrid(doc, tgps));

			return sectPr;
		}

		/// <summary>
		/// Puts the sectPr element itself, not a copy, into an otherwise empty paragraph. A sectPr
		/// inside pPr ends a section in the middle of the body and applies to the content before
		/// it.
		/// </summary>
		public static XmlElement CreateWordProcessingSectionProperties(XmlDocument doc, XmlElement sectpr)
		{
			XmlElement p = doc.CreateElement("w", "p", nsuri_w);
			XmlElement pPr = doc.CreateElement("w", "pPr", nsuri_w);
			pPr.AppendChild(sectpr);
			p.AppendChild(pPr);

			return p;
		}

		public static XmlElement CreateWordProcessingSectionProperties(XmlDocument doc, XmlElement sectpr, bool onecolumn, bool pgnumrestart, bool newpagesection)
		{
			return CreateWordProcessingSectionProperties(doc, sectpr, onecolumn, pgnumrestart, newpagesection, 1);
		}
		/// <summary>
		/// Works on a clone, so the template passed in stays unchanged. onecolumn removes w:cols,
		/// pgnumrestart appends a w:pgNumType starting at pgnum, and newpagesection removes w:type
		/// so the section starts on a new page by default. The three-flag overload passes pgnum 1.
		/// </summary>
		public static XmlElement CreateWordProcessingSectionProperties(XmlDocument doc, XmlElement sectpr, bool onecolumn, bool pgnumrestart, bool newpagesection, int pgnum)
		{
			XmlElement essectpr = (XmlElement)sectpr.Clone();

			XmlNamespaceManager nsmgr = new XmlNamespaceManager(doc.NameTable);
			nsmgr.AddNamespace("w", nsuri_w);

			if (onecolumn && essectpr.SelectSingleNode("w:cols", nsmgr) != null) essectpr.RemoveChild(essectpr.SelectSingleNode("w:cols", nsmgr));
			if (pgnumrestart) essectpr.AppendChild(CreateWordProcessingPageNumberRestart(doc, pgnum));
			if (newpagesection && essectpr.SelectSingleNode("w:type", nsmgr) != null) essectpr.RemoveChild(essectpr.SelectSingleNode("w:type", nsmgr));

			return CreateWordProcessingSectionProperties(doc, essectpr);
		}

		/// <summary>
		/// A page or column break as a paragraph holding one run with an empty rPr and a typed
		/// w:br. Any type other than column gives a page break.
		/// </summary>
		public static XmlElement CreateWordProcessingPageBreakOrColumnBreak(XmlDocument doc, string breaktype)
		{
			XmlElement p = doc.CreateElement("w", "p", nsuri_w);
			XmlElement r = doc.CreateElement("w", "r", nsuri_w);
			XmlElement rPr = doc.CreateElement("w", "rPr", nsuri_w);
			XmlElement br = doc.CreateElement("w", "br", nsuri_w);
			XmlAttribute type = doc.CreateAttribute("w", "type", nsuri_w);
			switch (breaktype)
			{
				case "page":
				default:
					type.Value = "page";
					break;
				case "column":
					type.Value = "column";
					break;
			}
			br.SetAttributeNode(type);
			// The w:br is a child of the run, after its rPr.
			r.AppendChild(rPr);
			r.AppendChild(br);
			p.AppendChild(r);

			return p;
		}
		
		public static XmlElement CreateWordProcessingPageNumberRestart(XmlDocument doc, int pgnum)
		{
			XmlElement pgNumType = doc.CreateElement("w", "pgNumType", nsuri_w);

			// A start of 0 is written as 1; other values are written as given.
			pgNumType.SetAttribute("start", nsuri_w, pgnum == 0 ? "1" : pgnum.ToString());

			return pgNumType;
		}

		public static XmlElement CreateWordProcessingColumnBreak(XmlDocument doc)
		{
			return CreateWordProcessingPageBreakOrColumnBreak(doc, "column");
		}

		public static XmlElement CreateWordProcessingPageBreak(XmlDocument doc)
		{
			return CreateWordProcessingPageBreakOrColumnBreak(doc, "page");
		}

		public static XmlElement CreateOOXMLContentTypesDefaultExtension(XmlDocument doc, string ext, string contenttype)
		{
			XmlElement e = doc.CreateElement("Default");

			e.SetAttribute("Extension", ext);
			e.SetAttribute("ContentType", contenttype);

			return e;
		}

		public static XmlElement CreateOOXMLContentTypesOverridePartName(XmlDocument doc, string partname, string contenttype)
		{
			XmlElement e = doc.CreateElement("Override");

			e.SetAttribute("PartName", partname);
			e.SetAttribute("ContentType", contenttype);

			return e;
		}

		/// <summary>
		/// Default entries give content types by extension for pictures, embedded objects,
		/// relationships and plain XML. Override entries give the main document, styles, settings
		/// and both footers their specific types.
		/// </summary>
		public static XmlDocument CreateOOXMLContentTypes()
		{
			XmlDocument doc = new XmlDocument();
			doc.AppendChild(doc.CreateXmlDeclaration(@"1.0", @"UTF-8", @"yes"));

			XmlElement e = doc.CreateElement("Types");
			e.SetAttribute("xmlns", @"http://schemas.openxmlformats.org/package/2006/content-types");
			e.AppendChild(OOXMLWordProcessing.CreateOOXMLContentTypesDefaultExtension(doc, "mte", "application/vnd.openxmlformats-officedocument.oleObject"));
			e.AppendChild(OOXMLWordProcessing.CreateOOXMLContentTypesDefaultExtension(doc, "mtd", "application/vnd.openxmlformats-officedocument.oleObject"));
			e.AppendChild(OOXMLWordProcessing.CreateOOXMLContentTypesDefaultExtension(doc, "png", "image/png"));
			e.AppendChild(OOXMLWordProcessing.CreateOOXMLContentTypesDefaultExtension(doc, "jpg", "image/jpeg"));
			e.AppendChild(OOXMLWordProcessing.CreateOOXMLContentTypesDefaultExtension(doc, "jpeg", "image/jpeg"));
			e.AppendChild(OOXMLWordProcessing.CreateOOXMLContentTypesDefaultExtension(doc, "gif", "image/gif"));
			e.AppendChild(OOXMLWordProcessing.CreateOOXMLContentTypesDefaultExtension(doc, "bmp", "image/bmp"));
			e.AppendChild(OOXMLWordProcessing.CreateOOXMLContentTypesDefaultExtension(doc, "emf", "image/x-emf"));
			e.AppendChild(OOXMLWordProcessing.CreateOOXMLContentTypesDefaultExtension(doc, "rels", "application/vnd.openxmlformats-package.relationships+xml"));
			e.AppendChild(OOXMLWordProcessing.CreateOOXMLContentTypesDefaultExtension(doc, "xml", "application/xml"));
			e.AppendChild(OOXMLWordProcessing.CreateOOXMLContentTypesOverridePartName(doc, "/word/document.xml", "application/vnd.openxmlformats-officedocument.wordprocessingml.document.main+xml"));
			e.AppendChild(OOXMLWordProcessing.CreateOOXMLContentTypesOverridePartName(doc, "/word/styles.xml", "application/vnd.openxmlformats-officedocument.wordprocessingml.styles+xml"));
			e.AppendChild(OOXMLWordProcessing.CreateOOXMLContentTypesOverridePartName(doc, "/word/settings.xml", "application/vnd.openxmlformats-officedocument.wordprocessingml.settings+xml"));
			e.AppendChild(OOXMLWordProcessing.CreateOOXMLContentTypesOverridePartName(doc, "/word/footer.xml", "application/vnd.openxmlformats-officedocument.wordprocessingml.footer+xml"));
			e.AppendChild(OOXMLWordProcessing.CreateOOXMLContentTypesOverridePartName(doc, "/word/footerempty.xml", "application/vnd.openxmlformats-officedocument.wordprocessingml.footer+xml"));

			doc.AppendChild(e);

			return doc;
		}

		public static XmlElement CreateOOXMLDocumentRelationship(XmlDocument doc, string id, string type, string target)
		{
			XmlElement rel = doc.CreateElement("Relationship");

			rel.SetAttribute("Id", id);
			rel.SetAttribute("Type", type);
			rel.SetAttribute("Target", target);

			return rel;
		}

		/// <summary>
		/// Picks the relationship type from the target's extension; an extension outside the list
		/// leaves Type with an empty value.
		/// </summary>
		public static XmlElement CreateOOXMLDocumentRelationship(XmlDocument doc, string id, string target)
		{
			XmlElement rel = doc.CreateElement("Relationship");

			rel.SetAttribute("Id", id);
			XmlAttribute Type = doc.CreateAttribute("Type");
			switch (System.IO.Path.GetExtension(target).ToLower())
			{
				case ".emf":
				case ".png":
				case ".jpg":
				case ".jpeg":
				case ".gif":
				case ".bmp":
					Type.Value = rels_type_image;
					break;
				case ".mte":
				case ".mtd":
					Type.Value = rels_type_oleobject;
					break;
				default:
					break;
			}
			rel.Attributes.Append(Type);
			rel.SetAttribute("Target", target);

			return rel;
		}

		/// <summary>
		/// Picks a template by PageNumberFormat: 1 gives the bare number, (1) the parenthesised
		/// form, and anything else the dash form. Hidden page numbers replace the choice with the
		/// empty template. Alignment is BL left, BR right, anything else centre, and the font name
		/// is resolved as in CreateWordProcessingFontProperty.
		/// </summary>
		public static XmlDocument CreateOOXMLDocumentFooter(TGPrintSettings tgusps)
		{
			XmlDocument doc = new XmlDocument();
			string strFTPGNM_STY = string.Empty;
			string strFTPGNM_JC = string.Empty;
			string strFTPGNM_FNT = string.Empty;

			switch (tgusps.PageNumberFormat)
			{
				case @"1":
					strFTPGNM_STY = FT_PGNM_STY_NONE;
					break;
				case @"(1)":
					strFTPGNM_STY = FT_PGNM_STY_PARENTHESIS;
					break;
				case @"―1―":
				default:
					strFTPGNM_STY = FT_PGNM_STY_HAIR;
					break;
			}

			if (!tgusps.ShowPageNumber) strFTPGNM_STY = FT_EMPTY;

			switch (tgusps.PageNumberAlign)
			{
				case @"BL":
					strFTPGNM_JC = @"left";
					break;
				case @"BR":
					strFTPGNM_JC = @"right";
					break;
				case @"BC":
				default:
					strFTPGNM_JC = @"center";
					break;
			}

			strFTPGNM_FNT = tgusps.PageNumberFontName;

			try
			{
				using (System.Drawing.FontFamily fmlyFixd = new FontFamily(strFTPGNM_FNT.Trim()))
				{
					strFTPGNM_FNT = fmlyFixd.Name;
				}
			}
			catch (Exception)
			{
			}

			try
			{

				// The size is in half-points, so an empty or unparsable PageNumberFontSize gives
				// w:sz 0. Any exception from formatting or loading switches to the fixed footer.
				doc.LoadXml(String.Format(strFTPGNM_STY, strFTPGNM_FNT, OOXMLSizeStringToHalfPoints(tgusps.PageNumberFontSize), strFTPGNM_JC));
			}
			catch (Exception)
			{
				doc.LoadXml(footer);
			}

			return doc;
		}

		/// <summary>
		/// Walks a paragraph's inline content depth-first, one recursive call per node step,
		/// carrying formatting in itp. On entering an element with children, it sets itp for
		/// kakomi, enc, span or jidori, inserts a pend marker after the element and recurses into
		/// the first child, with pnext pointing at that marker. When a child list runs out, the
		/// marker's previous sibling shows which container ended. The walk resets that container's
		/// state and resumes at the marker; the next continuation is the marker's parent's next
		/// sibling, the enclosing container's marker.
		/// </summary>
		public XmlElement CreateWordProcessingInlineElements(XmlDocument doc, XmlElement para, XmlNode child, XmlNode pnext, string qid, InlineTextProperties itp)
		{
			XmlElement r, t;
			decimal rw, rh;
			XmlElement fscale;

			if (child == null)
			{
				if (pnext == null) return para;

				// Only kakomi, enc and jidori clear their state here. Colours and fonts set by
				// span and font stay in itp until a later element changes them.
				if (pnext.PreviousSibling.NodeType == XmlNodeType.Element)
				{
					switch (pnext.PreviousSibling.LocalName)
					{
						case "kakomi":
							itp.BorderType = string.Empty;
							itp.BorderMargin = string.Empty;
							itp.ShadingColor = string.Empty;
							break;
						case "enc":
							para = CreateWordProcessingCombinedCharacterEnd(doc, para, itp.FieldCharCount);
							itp.FieldChar = false;
							itp.ExpandedCompressedScale = string.Empty;
							enclengthover = false;
							break;
						case "jidori":
							itp.FitTextId = 0;
							itp.FitText = string.Empty;
							break;
					}
				}


				if (pnext != null)
				{
					if (pnext.ParentNode != null)
					{
						switch (pnext.ParentNode.LocalName)
						{
							// At paragraph level there is no outer marker, so the walk goes on
							// without a further continuation.
							case "p":
							case "para":
								return CreateWordProcessingInlineElements(doc, para, pnext, null, qid, itp);
							default:
								return CreateWordProcessingInlineElements(doc, para, pnext, pnext.ParentNode.NextSibling, qid, itp);
						}
					}
					else
						return CreateWordProcessingInlineElements(doc, para, pnext, null, qid, itp);
				}
				else
					return CreateWordProcessingInlineElements(doc, para, pnext, null, qid, itp);
			}

			// A font element that carries an fscale child is not walked; the font case below
			// reads the scale from that child.
			if (child.HasChildNodes && child.SelectSingleNode("self::font[fscale]|self::jfont[fscale]|self::lfont[fscale]") == null)
			{
				// A font element with children but no fscale also comes here, and no case here
				// reads its attributes. Font attributes are applied only to font elements handled
				// in the else branch below.
				switch (child.LocalName)
				{
					case "kakomi":
						itp.BorderType = ((XmlElement)child).GetAttribute("frame");
						itp.BorderMargin = ((XmlElement)child).GetAttribute("margin");
						itp.ShadingColor = ((XmlElement)child).GetAttribute("bgcolor");
						break;
					case "enc":
						// When the text before the enc is longer than one character, only its last
						// character becomes the field's base. ABC leaves AB as a normal run placed
						// before the last run, and C goes into the field. The enc is expected to
						// follow the text it encloses.
						if (child.PreviousSibling.InnerText.Length > 1)
						{
							extraenc = Regex.Replace(child.PreviousSibling.InnerText, @"^(.*).$", "$1");
							encbase = Regex.Replace(child.PreviousSibling.InnerText, @"^(.*)(.)$", "$2");
							enclengthover = true;
							para.InsertBefore(CreateWordProcessingTextForEnc(doc, extraenc, itp), para.LastChild);
						}

						para = CreateWordProcessingCombinedCharacterBegin(doc, para);

						// From here on, text becomes instruction text. FieldCharCount adds up
						// Shift_JIS bytes, one for a half-width character and two for a full-width
						// one, for the narrowing at the end of the enc.
						itp.FieldChar = true;
						itp.FieldCharCount = 0;
						break;
					case "span":
						itp.FontColor = ((XmlElement)child).GetAttribute("color");
						break;
					case "jidori":
						itp.FitText = ((XmlElement)child).GetAttribute("width");
						// Each jidori takes the next id from the instance counter, so separate
						// jidori elements are fitted independently.
						itp.FitTextId = _fittextid = _fittextid + 1;
						break;
				}
				// The marker is written into the source document, so the input tree is changed,
				// and a second walk over the same tree meets the markers from the first. pend
				// elements produce nothing when reached.
				child.ParentNode.InsertAfter(child.OwnerDocument.CreateElement("pend"), child);
				return CreateWordProcessingInlineElements(doc, para, child.FirstChild, child.NextSibling, qid, itp);
			}
			else
			{
				switch (child.NodeType)
				{
					case XmlNodeType.Element:
						{
							switch (child.LocalName)
							{
								case "mobj":
								case "dobj":
									// mobj and dobj become a run holding the embedded object, with
									// the current run properties.
									r = doc.CreateElement("w", "r", nsuri_w);
									r.AppendChild(CreateWordProcessingTextProperties(doc, itp));
									r.AppendChild(CreateWordProcessingOLEObject(doc, (XmlElement)child, child.LocalName));
									para.AppendChild(r);
									break;
								case "figure":
									r = doc.CreateElement("w", "r", nsuri_w);
									r.AppendChild(CreateWordProcessingTextProperties(doc, itp));
									// A float value other than empty or none gives an anchored
									// picture aligned by that value; otherwise the picture is
									// inline. The rid is p<qid>_<src with dots turned into
									// underscores>.
									if (((XmlElement)child).GetAttribute("float") != string.Empty && ((XmlElement)child).GetAttribute("float").ToLower() != "none")
									{
										r.AppendChild(CreateWordProcessingDrawingAnchor(doc, string.Format("p{0}_{1}", qid, Regex.Replace(((XmlElement)child).GetAttribute("src"), @"\.", @"_")), ((XmlElement)child).GetAttribute("width"), ((XmlElement)child).GetAttribute("height"), ((XmlElement)child).GetAttribute("float"), ((XmlElement)child).GetAttribute("valign"), ((XmlElement)child).GetAttribute("margin")));
									}
									else
										r.AppendChild(CreateWordProcessingDrawingInline(doc, string.Format("p{0}_{1}", qid, Regex.Replace(((XmlElement)child).GetAttribute("src"), @"\.", @"_")), ((XmlElement)child).GetAttribute("width"), ((XmlElement)child).GetAttribute("height"), string.Empty, string.Empty, ((XmlElement)child).GetAttribute("margin")));
									para.AppendChild(r);
									break;
								case "tab":
								case "dspc":
									r = doc.CreateElement("w", "r", nsuri_w);
									r.AppendChild(CreateWordProcessingTextProperties(doc, itp));
									t = doc.CreateElement("w", "t", nsuri_w);
									t.SetAttribute("xml:space", "preserve");
									// tab and dspc each become one full-width space in a run of
									// their own.
									t.AppendChild(doc.CreateTextNode(@"　"));
									r.AppendChild(t);
									para.AppendChild(r);
									break;
								// fscale and fscalee elements reached here each produce a run
								// holding a line break.
								case "fscale":
									r = doc.CreateElement("w", "r", nsuri_w);
									r.AppendChild(CreateWordProcessingTextProperties(doc, itp));
									r.AppendChild(doc.CreateElement("w", "br", nsuri_w));
									para.AppendChild(r);
									break;
								case "fscalee":
									r = doc.CreateElement("w", "r", nsuri_w);
									r.AppendChild(CreateWordProcessingTextProperties(doc, itp));
									r.AppendChild(doc.CreateElement("w", "br", nsuri_w));
									para.AppendChild(r);
									break;
								case "font":
								case "jfont":
								case "lfont":
									if (child.SelectSingleNode("fscale") != null)
									{
										fscale = (XmlElement)child.SelectSingleNode("fscale");
										if (fscale.HasAttribute("x") && fscale.HasAttribute("y"))
										{
											// A scale other than 100 by 100, with x different from
											// y, sets w:w to x/y as a percentage, capped at 60: x
											// 50 and y 100 give 50, and x 100 and y 50 give 60.
											// Equal values other than 100 keep the previous scale,
											// and 100 by 100 clears it.
											if(fscale.GetAttribute("x") != "100" || fscale.GetAttribute("y") != "100")
											{
												if(fscale.GetAttribute("x") != fscale.GetAttribute("y"))
												{
													if(decimal.TryParse(fscale.GetAttribute("x"), out rw) &&
														decimal.TryParse(fscale.GetAttribute("y"), out rh))
													{
														itp.ExpandedCompressedScale = string.Format("{0}", (rw / rh) * 100m > 60m ? 60 : (int) (rw / rh * 100m));
													}
													else
														itp.ExpandedCompressedScale = string.Empty;
												}
												
											}
											else
												itp.ExpandedCompressedScale = string.Empty;
										}
									}

									if (((XmlElement)child).HasAttribute("name")) itp.FontName = ((XmlElement)child).GetAttribute("name");
									if (((XmlElement)child).HasAttribute("size")) itp.FontSize = ((XmlElement)child).GetAttribute("size");
									// A font without color resets the colour to auto, so a later
									// font element cancels an earlier colour.
									if (((XmlElement)child).HasAttribute("color"))
										/* Remove the quotes if the font color has quotes */
										itp.FontColor = Regex.Replace(((XmlElement)child).GetAttribute("color"), @"^\""?(.*?)\""?$", @"$1");
									else
											itp.FontColor = "auto";

									break;
								case "csize":
									if (!((XmlElement)child).HasAttribute("size")) break;
									itp.FontSize = ((XmlElement)child).GetAttribute("size");
									break;
								case "bold-s":
									itp.Bold = true;
									break;
								case "bold-e":
									itp.Bold = false;
									break;
								case "italic-s":
									itp.Italic = true;
									break;
								case "italic-e":
									itp.Italic = false;
									break;
								case "superscript-s":
									itp.Superscript = true;
									break;
								case "superscript-e":
									itp.Superscript = false;
									break;
								case "subscript-s":
									itp.Subscript = true;
									break;
								case "subscript-e":
									itp.Subscript = false;
									break;
								case "ul-s":
									itp.Underline = true;
									if (((XmlElement)child).HasAttribute("frame")) itp.UnderlineType = ((XmlElement)child).GetAttribute("frame");
									if (!((XmlElement)child).HasAttribute("color")) break;
									itp.UnderlineColor = ((XmlElement)child).GetAttribute("color");
									break;
								case "ul-e":
									itp.Underline = false;
									break;
								case "cpos":
								case "pend":
								case "caret":
									break;
							}
						}
						break;
					case XmlNodeType.Text:
						//If the text is a single-byte character, pad it with spaces for the fitted width
						if (itp.FieldChar) itp.FieldCharCount += System.Text.Encoding.GetEncoding("Shift_JIS").GetByteCount(child.InnerText);
						// Padding applies only under a jidori of width 1em and only to text of one
						// byte, so A becomes a space, A, a space. The padded text is written back
						// into the source node.
						if (!string.IsNullOrEmpty(itp.FitText) && itp.FitText.ToLower() == "1em" && System.Text.Encoding.GetEncoding("Shift_JIS").GetByteCount(child.InnerText) == 1)
						 	child.InnerText = string.Format(" {0} ", child.InnerText);
						para.AppendChild(CreateWordProcessingText(doc, child, itp));
						break;
					case XmlNodeType.Whitespace:
						// Whitespace nodes are kept only when they consist of plain spaces and
						// follow a font element or a start marker. Other whitespace, such as
						// newlines between elements, is dropped.
						if(child.PreviousSibling != null && child.PreviousSibling.NodeType == XmlNodeType.Element)
						{
							switch(child.PreviousSibling.LocalName)
							{
								case "font":
								case "bold-s":
								case "italic-s":
								case "superscript-s":
								case "subscript-s":
								case "ul-s":
									if(Regex.IsMatch(child.Value,"^ +$"))
										 para.AppendChild(CreateWordProcessingText(doc, child, itp));
									break;
							}
						}
						break;
					default:
						// Other node types, such as comments, are skipped.
						return CreateWordProcessingInlineElements(doc, para, child.NextSibling, pnext, qid, itp);
				}
				return CreateWordProcessingInlineElements(doc, para, child.NextSibling, pnext, qid, itp);
			}
		}

		public static decimal PointsToMillimeters(decimal val)
		{
			return 25.4m / 72m * val;
		}
		public static decimal MillimetersToPoints(decimal val)
		{
			return 72m / 25.4m * val;
		}
		public static int OOXMLPointsToTwips(decimal val)
		{
			// Rounds to one decimal place, and the int cast then drops the fraction. 10.5pt gives
			// 210 twips; 10mm is 28.3465pt, giving 566.93, rounded to 566.9 and then 566.
			return (int)Math.Round(20m * val, 1, MidpointRounding.AwayFromZero);
		}
		public static int OOXMLMillimetersToTwips(decimal val)
		{
			return OOXMLPointsToTwips(MillimetersToPoints(val));
		}
		public static int OOXMLPointsToEighthPoints(decimal val)
		{
			// 0.5pt gives 4 and 1pt gives 8 eighth-points.
			return (int)Math.Round(8m * val, 1, MidpointRounding.AwayFromZero);
		}

		/// <summary>
		/// A number with an optional decimal part followed by pt or mm in any case, with optional
		/// whitespace around both. em and other units do not match.
		/// </summary>
		private static readonly Regex RegexUnits = new Regex(@"^[\s]*(?<value>[0-9]+[\.]?[0-9]*)[\s]*(?<unit>[pP][tT]|[mM][mM])[\s]*$");

		/// <summary>
		/// Returns whole points, truncating: "12.5pt" gives 12 and 10mm gives 28. A non-numeric
		/// string gives 0.
		/// </summary>
		public static int SizeStringToPoints(string str)
		{
			Match m;

			if (RegexUnits.IsMatch(str))
			{
				m = RegexUnits.Match(str);
				switch (m.Groups["unit"].Value.ToLower())
				{
					case "pt":
						return (int)decimal.Parse(m.Groups["value"].Value);
					case "mm":
						return (int)(MillimetersToPoints(decimal.Parse(m.Groups["value"].Value)));
				}
			}
			else
			{
				if (str != string.Empty)
					try
					{
						return int.Parse(str);
					}
					catch (FormatException)
					{
						return 0;
					}
			}

			return 0;
		}

		/// <summary>
		/// Same parsing as OOXMLSizeStringToTwips, in half-points: 10.5pt gives 21, a bare 12 gives
		/// 24, and an empty or unparsable string gives 0.
		/// </summary>
		public static int OOXMLSizeStringToHalfPoints(string str)
		{
			Match m;

			if (RegexUnits.IsMatch(str))
			{
				m = RegexUnits.Match(str);
				switch (m.Groups["unit"].Value.ToLower())
				{
					case "pt":
						return OOXMLPointsToHalfPoints(decimal.Parse(m.Groups["value"].Value));
					case "mm":
						return OOXMLPointsToHalfPoints(MillimetersToPoints(decimal.Parse(m.Groups["value"].Value)));
				}
			}
			else
			{
				if (str != string.Empty)
					try
					{
						return OOXMLPointsToHalfPoints(decimal.Parse(str));
					}
					catch (FormatException)
					{
						return 0;
					}
			}

			return 0;
		}

		/// <summary>
		/// pt and mm values are converted by unit, and a bare number counts as points, so 12 gives
		/// 240 and 3mm gives 170. An empty string, or anything decimal.Parse rejects such as 1em,
		/// gives 0.
		/// </summary>
		public static int OOXMLSizeStringToTwips(string str)
		{
			Match m;

			if (RegexUnits.IsMatch(str))
			{
				m = RegexUnits.Match(str);
				switch (m.Groups["unit"].Value.ToLower())
				{
					case "pt":
						return OOXMLPointsToTwips(decimal.Parse(m.Groups["value"].Value));
					case "mm":
						return OOXMLMillimetersToTwips(decimal.Parse(m.Groups["value"].Value));
				}
			}
			else
			{
				if (str != string.Empty)
					try
					{
						return OOXMLPointsToTwips(decimal.Parse(str));
					}
					catch (FormatException)
					{
						return 0;
					}
			}

			return 0;
		}

		/// <summary>
		/// Same rules in EMUs, 12700 per point: 1pt gives 12700 and 10mm gives 360000.
		/// </summary>
		public static int OOXMLSizeStringToEMUs(string str)
		{
			Match m;

			if (RegexUnits.IsMatch(str))
			{
				m = RegexUnits.Match(str);
				switch (m.Groups["unit"].Value.ToLower())
				{
					case "pt":
						return OOXMLPointsToEMUs(decimal.Parse(m.Groups["value"].Value));
					case "mm":
						return OOXMLMillimetersToEMUs(decimal.Parse(m.Groups["value"].Value));
				}
			}
			else
			{
				if (str != string.Empty)
					try
					{
						return OOXMLPointsToEMUs(decimal.Parse(str));
					}
					catch (FormatException)
					{
						return 0;
					}
			}

			return 0;
		}

		/// <summary>
		/// The fit width in twips is the em count times the font size in twips: 2em at 10.5pt gives
		/// 420, and 1.5em gives 315 through the second branch, which allows one decimal digit. A
		/// bare number counts as an em count. A value that none of the branches can parse, such as
		/// 1.25em, falls back to one em.
		/// </summary>
		public static string OOXMLLettersToTwips(string letters, string size)
		{
			string rlt;

			try
			{
				if (Regex.IsMatch(letters, @"^\""?([0-9]+)em\""?"))
				{
					rlt = (OOXMLSizeStringToTwips(size) * int.Parse(Regex.Replace(letters, @"^\""?([0-9]+)em\""?", "$1"))).ToString();
				}
				else if (Regex.IsMatch(letters, @"^\""?([0-9]+).([0-9])em\""?"))
				{
					rlt = (OOXMLSizeStringToTwips(size) * float.Parse(Regex.Replace(letters, "^\\\"*(?<a>[0-9]+).(?<b>[0-9])em\\\"*", @"${a}.${b}"))).ToString();
				}
				else
				{
					rlt = (OOXMLSizeStringToTwips(size) * int.Parse(Regex.Replace(letters, @"([0-9\.]+)[\s]*em[\s]*", @"$1"))).ToString();
				}
			}
			catch (FormatException)
			{
				try
				{
					rlt = (OOXMLSizeStringToTwips(size) * int.Parse(letters)).ToString();
				}
				catch (FormatException)
				{
					rlt = (OOXMLSizeStringToTwips(size)).ToString();
				}
			}
			catch (Exception)
			{
				rlt = OOXMLSizeStringToTwips(size).ToString();
			}

			return rlt;
		}

		public static int OOXMLPointsToHalfPoints(decimal val)
		{
			// 10.5pt gives 21 half-points.
			return (int)Math.Round(2m * val, 1, MidpointRounding.AwayFromZero);
		}

		public static int OOXMLPointsToEMUs(decimal val)
		{
			return (int)Math.Round(12700m * val, 1, MidpointRounding.AwayFromZero);
		}
		public static int OOXMLMillimetersToEMUs(decimal val)
		{
			return OOXMLPointsToEMUs(MillimetersToPoints(val));
		}
	}
}
