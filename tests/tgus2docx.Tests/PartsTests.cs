/*
 * Builds an archive whose mondai frame, with mondai-id 00000012, refers to files under
 * tgxml/00000012_D/. It converts the archive and checks that each file is copied whole under
 * word/parts/. Each file must also get a parts_ relationship and a content type for its extension,
 * and the document must refer to the right relationship.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using Ionic.Zip;
using Xunit;

namespace tgus2docx.Tests
{
    /// <summary>Figures and equation objects: each part lands under word/ with its relationship and content type.</summary>
    public class PartsTests
    {
        /// <summary>
        /// A figure goes inline unless it floats, in which case it becomes an anchor. An mobj
        /// brings an .mte file and a dobj an .mtd file, each with an .emf sharing sequence 00001.
        /// The OLE object refers to the .mte, and for dobj the shape image refers to the .emf.
        /// </summary>
        [Theory]
        [InlineData("<figure src=\"fig1.png\" width=\"20mm\" height=\"10mm\"/>", "fig1.png", "//wp:inline//a:blip/@r:embed=parts_00001_png", "parts_00001_png=parts/parts00001.png")]
        [InlineData("<figure src=\"fig1.png\" width=\"20mm\" height=\"10mm\" float=\"left\"/>", "fig1.png", "//wp:anchor//a:blip/@r:embed=parts_00001_png", "parts_00001_png=parts/parts00001.png")]
        [InlineData("<mobj id=\"00000012_frm001\" fw=\"7200\" fh=\"3600\"/>", "frm001.mte frm001.emf", "//w:object/o:OLEObject/@r:id=parts_00001_mte", "parts_00001_emf=parts/parts00001.emf parts_00001_mte=parts/parts00001.mte")]
        [InlineData("<dobj id=\"00000012_frm002\" fw=\"7200\" fh=\"3600\"/>", "frm002.mtd frm002.emf", "//w:object/v:shape/v:imagedata/@r:id=parts_00001_emf", "parts_00001_emf=parts/parts00001.emf parts_00001_mtd=parts/parts00001.mtd")]
        public void PartIsPackedWithRelationshipAndContentType(string inline, string files, string reference, string rels)
        {
            var entries = new List<object> { "tgxml/other.tgus", Tgus.Other("TGXS:1.200"),
                "tgxml/tgxml.tgus", Tgus.FcText("<frame type=\"mondai\" mondai-id=\"00000012\"><p>" + inline + "</p></frame>") };
            foreach (string f in files.Split(' '))
            {
                entries.Add("tgxml/00000012_D/" + f);
                // Every file is three bytes long, so the UncompressedSize check shows the part was
                // copied in full.
                entries.Add(new byte[] { 1, 2, (byte)f.Length });
            }
            string tgus = Tgus.Archive(entries.ToArray());
            var doc = Tgus.Document(tgus);
            string docx = Converter.CreateDocxFileName(tgus);

            var ns = Tgus.Ns(doc);
            ns.AddNamespace("wp", "http://schemas.openxmlformats.org/drawingml/2006/wordprocessingDrawing");
            ns.AddNamespace("a", "http://schemas.openxmlformats.org/drawingml/2006/main");
            ns.AddNamespace("v", "urn:schemas-microsoft-com:vml");
            ns.AddNamespace("o", "urn:schemas-microsoft-com:office:office");
            var relsdoc = Tgus.Part(docx, "word/_rels/document.xml.rels");
            var parts = Tgus.Select(relsdoc, "//rel:Relationship[starts-with(@Id, 'parts_')]").Cast<XmlElement>().ToList();
            var types = Tgus.Part(docx, "[Content_Types].xml");

            // Sorting the id=target pairs makes the comparison independent of the order of the
            // rels entries.
            Assert.Equal(rels, string.Join(" ", parts.Select(r => r.GetAttribute("Id") + "=" + r.GetAttribute("Target")).OrderBy(s => s)));
            Assert.Equal(reference.Split('=')[1], doc.SelectSingleNode(reference.Split('=')[0], ns).Value);
            using (var zip = ZipFile.Read(docx))
            {
                foreach (XmlElement r in parts)
                {
                    string ext = System.IO.Path.GetExtension(r.GetAttribute("Target")).Substring(1);
                    Assert.Equal(3, zip["word/" + r.GetAttribute("Target")].UncompressedSize);
                    // The .emf and .png parts get the image relationship type, and the .mte and
                    // .mtd parts get the oleObject type.
                    Assert.EndsWith(ext == "emf" || ext == "png" ? "/image" : "/oleObject", r.GetAttribute("Type"));
                    Assert.NotNull(Tgus.Select(types, "//ct:Default[@Extension='" + ext + "']")[0]);
                }
            }
        }
    }
}
