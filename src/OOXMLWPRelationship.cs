/*
 * Holds one part to be packed into the document: its relationship id, its file on disk and a
 * sequence number, from which Target derives the part name and Relationship builds the
 * document.xml.rels entry.
 */
using System.Xml;

namespace tgus2docx
{
	/// <summary>
	/// document.xml.rels に登録するパーツ（図や数式）
	/// </summary>
	class OOXMLWPRelationship
	{
		private int _seq;
		private string _id;
		private string _path;

		public OOXMLWPRelationship(int seq, string id, string path)
		{
			_seq = seq;
			_id = id;
			_path = path;
		}

		public string Id { get { return _id; } }

		/// <summary>
		/// パーツのファイル（ディスク上）
		/// </summary>
		public string Path { get { return _path; } }

		/// <summary>
		/// word/ 以下のパーツ名。seq 1 の .png は parts/parts00001.png
		/// </summary>
		public string Target
		{
			get
			{
				// D5 pads to five digits and GetExtension keeps the dot, so seq 12 with a.emf
				// gives parts00012.emf.
				return string.Format("{0}/{1}{2}{3}", OOXMLWordProcessing.PartsRootPath,
					OOXMLWordProcessing.PartsFileNamePrefix, _seq.ToString("D5"), System.IO.Path.GetExtension(_path));
			}
		}

		public XmlElement Relationship(XmlDocument doc)
		{
			return OOXMLWordProcessing.CreateOOXMLDocumentRelationship(doc, Id, Target);
		}
	}
}
