/*
 * Holds one print's id, order, name, XML content, sheet type, settings and path, set through the
 * constructor or the properties. SortOrder packs order, id and sheet type into a single integer
 * key.
 */
using System.Xml;

namespace tgus2docx
{
	/// <summary>
	/// one print with content for 1 document
	/// </summary>
	class TGPrint
	{
		// constructor, fields, properties
		#region constructor, fields, properties

		public enum TGPrintSheetType { None, QuestionSheet, AnswerSheet }

		private int _printid = 0;
		private int _printorder = 0;
		private string _printname = string.Empty;
		private XmlDocument _fctext = null;
		private TGPrintSheetType _tgptype = TGPrintSheetType.None;
		private TGPrintSettings _tgpsettings = null;
		private string _tgpartspath = string.Empty;

		public int PrintID { get { return _printid; } set { _printid = value; } }
		public int PrintOrder { get { return _printorder; } set { _printorder = value; } }
		public string PrintName { get { return _printname; } set { _printname = value; } }
		public XmlDocument PrintXml { get { return _fctext; } set { _fctext = value; } }
		public TGPrintSheetType SheetType { get { return _tgptype; } set { _tgptype = value; } }
		public TGPrintSettings PrintSettings { get { return _tgpsettings; } set { _tgpsettings = value; } }
		public string TGPartsPath { get { return _tgpartspath; } set { _tgpartspath = value; } }

		/// <summary>
		/// Order fills the ten-thousands and up, id the tens and sheet type (0 to 2) the units;
		/// order 2, id 5, AnswerSheet gives 20000 + 50 + 2 = 20052. Order stays dominant only while
		/// id is at most 999.
		/// </summary>
		public int SortOrder { get { return (_printorder * 10000) + (_printid * 10) + (int)_tgptype; } }

		public TGPrint
		(int pid, int pord, string pnm, XmlDocument xml, TGPrintSheetType pst, TGPrintSettings ps, string path)
		{
			_printid = pid;
			_printorder = pord;
			_printname = pnm;
			_fctext = xml;
			_tgptype = pst;
			_tgpsettings = ps;
			_tgpartspath = path;
		}
		/// <summary>
		/// Chains to the full constructor, leaving PrintXml and PrintSettings null, both strings
		/// empty and SheetType None.
		/// </summary>
		public TGPrint() : this(0, 0, string.Empty, null, TGPrintSheetType.None, null, string.Empty) { }
		#endregion
	}
}
