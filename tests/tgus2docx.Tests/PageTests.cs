/*
 * Converts small archives and reads the page setup from the final sectPr and the footer part. It
 * covers paper size and orientation, margins, the line grid, columns, the section break around a
 * header frame, page number restarts, and the footer's number format and alignment. Sizes and
 * spacings are in twips, twentieths of a point.
 */
using System.Linq;
using System.Xml;
using Xunit;

namespace tgus2docx.Tests
{
    /// <summary>Page setup and footers as the converter writes them.</summary>
    public class PageTests
    {
        const string Mondai = "<frame type=\"mondai\"><p>q</p></frame>";

        [Theory]
        [InlineData("A3", "landscape", "23811", "16837", "landscape")]
        [InlineData("XX", "portrait", "14570", "20636", null)]
        public void PaperSizeAndOrientation(string size, string orientation, string w, string h, string orient)
        {
            // A3 landscape puts the long side, 23811, in w:w and adds w:orient. An unrecognised
            // paper name still gets a size of 14570 by 20636, and portrait writes no orient
            // attribute.
            var doc = Tgus.Document(Tgus.Simple(Mondai, "paper-size:" + size + ";orientation:" + orientation + ";"));

            Assert.Equal(w, Tgus.Attr(doc, "/w:document/w:body/w:sectPr/w:pgSz/@w:w"));
            Assert.Equal(h, Tgus.Attr(doc, "/w:document/w:body/w:sectPr/w:pgSz/@w:h"));
            Assert.Equal(orient, Tgus.Attr(doc, "/w:document/w:body/w:sectPr/w:pgSz/@w:orient"));
        }

        [Fact]
        public void MarginsAndDocumentGrid()
        {
            var doc = Tgus.Document(Tgus.Simple(Mondai, "margin-top:10;margin-bottom:15;margin-left:25;margin-right:30;size:12;gyokan:6;"));

            XmlNode mar = doc.SelectSingleNode("/w:document/w:body/w:sectPr/w:pgMar", Tgus.Ns(doc));
            // Margins are millimetres turned into twips and cut to whole numbers: 10 mm is 566.9
            // and becomes 566, and 30 mm is 1700.8 and becomes 1700.
            Assert.Equal("566 850 1417 1700", string.Join(" ", new[] { "top", "bottom", "left", "right" }.Select(a => mar.Attributes["w:" + a].Value)));
            // The line pitch is the character size plus the line gap: 12pt + 6pt = 18pt = 360
            // twips.
            Assert.Equal("360", Tgus.Attr(doc, "/w:document/w:body/w:sectPr/w:docGrid/@w:linePitch"));
        }

        [Theory]
        [InlineData("orientation:portrait;size:;gyokan:;order:NORMAL;dansu:2;dankan-kei:TRUE;dankan:2;", "1")]
        [InlineData("size:10.5;gyokan:5;dansu:2;dankan:2;", null)]
        public void EmptyOrMissingSettingsTakeTheirDefaults(string settings, string sep)
        {
            string other = "TGXS:1.200" + System.Environment.NewLine + "paper-size:A4;margin-top:20;margin-bottom:20;margin-left:20;margin-right:20;" + settings;

            var doc = Tgus.Document(Tgus.Archive("tgxml/other.tgus", other, "tgxml/tgxml.tgus", Tgus.FcText(Mondai)));

            // Empty or absent size and gyokan fall back to 10.5 and 5, so the pitch is 15.5pt, or
            // 310 twips. The space of 420 equals dankan 2 times the 10.5pt size, 21pt. Only
            // dankan-kei:TRUE writes the separator.
            Assert.Equal("310", Tgus.Attr(doc, "/w:document/w:body/w:sectPr/w:docGrid/@w:linePitch"));
            Assert.Equal(sep, Tgus.Attr(doc, "//w:sectPr/w:cols/@w:sep"));
            Assert.Equal("420", Tgus.Attr(doc, "//w:sectPr/w:cols/@w:space"));
            Assert.Null(Tgus.Attr(doc, "//w:pgSz/@w:orient"));
        }

        [Fact]
        public void ColumnsAndOneColumnHeaderSection()
        {
            string body = "<frame type=\"ptheader\" multicol=\"true\"><p>H</p></frame>" + Mondai;

            var doc = Tgus.Document(Tgus.Simple(body, "dansu:2;dankan-kei:TRUE;dankan:2;"));

            XmlNode cols = doc.SelectSingleNode("/w:document/w:body/w:sectPr/w:cols", Tgus.Ns(doc));
            Assert.Equal("2 1 420", cols.Attributes["w:num"].Value + " " + cols.Attributes["w:sep"].Value + " " + cols.Attributes["w:space"].Value);
            XmlNode header = doc.SelectSingleNode("//w:p/w:pPr/w:sectPr", Tgus.Ns(doc));
            // The header frame ends its own section in a paragraph-level sectPr with neither
            // w:cols nor w:type. Only the body's final section carries the 2 columns.
            Assert.Null(header.SelectSingleNode("w:cols", Tgus.Ns(doc)));
            Assert.Null(header.SelectSingleNode("w:type", Tgus.Ns(doc)));
        }

        [Theory]
        [InlineData(null, "5")]
        [InlineData("true", "1 1")]
        [InlineData("false", "1")]
        public void PageNumbersRestartWhereResetPageSays(string reset, string starts)
        {
            string sheet = "<frame type=\"ptheader\"><p>H</p></frame>" + Mondai;
            string body = reset == null ? sheet : sheet + "<ptbreak reset-page=\"" + reset + "\"/>" + sheet;

            var doc = Tgus.Document(Tgus.Later("TGXS:1.300", body, "start-pagenum:5;"));

            // A single sheet takes start-pagenum 5. With reset-page="true" each of the two sheets
            // restarts at 1, and with "false" a single start of 1 is written.
            Assert.Equal(starts, string.Join(" ", Tgus.Select(doc, "//w:pgNumType/@w:start").Cast<XmlNode>().Select(a => a.Value)));
        }

        [Theory]
        [InlineData("nombre-format:1;nombre-pos:BL;", "1", "left")]
        [InlineData("nombre-format:(1);nombre-pos:BR;", "(1)", "right")]
        [InlineData("nombre-format:x;nombre-pos:BC;", "－1－", "center")]
        [InlineData("show-nombre:FALSE;nombre-format:1;nombre-pos:BR;", "", "right")]
        public void FooterFormatAndAlignment(string settings, string text, string jc)
        {
            string tgus = Tgus.Simple(Mondai, settings + "nombre-font:Serif;nombre-size:10.5pt;");
            var doc = Tgus.Document(tgus);
            var footer = Tgus.Part(Converter.CreateDocxFileName(tgus), "word/footer.xml");

            // Formats 1 and (1) are written as given, and an unknown format becomes "－1－". BL, BR
            // and BC map to left, right and center. With show-nombre:FALSE the footer has no text
            // and no field, and the section points to FooterEmpty.
            Assert.Equal(text, string.Concat(Tgus.Select(footer, "//w:t").Cast<XmlNode>().Select(t => t.InnerText)));
            Assert.Equal(text != "", Tgus.Select(footer, "//w:instrText").Count > 0);
            Assert.Equal(jc, Tgus.Attr(footer, "//w:jc/@w:val"));
            Assert.Equal(text == "" ? "FooterEmpty" : "Footer", Tgus.Attr(doc, "/w:document/w:body/w:sectPr/w:footerReference/@r:id"));
        }
    }
}
