/*
 * Converts one-group tables generated by the Convert helper and reads cell properties back as
 * space-joined lists with Cells. This lets one string assertion check the borders, grid widths,
 * spans, vertical merges, margins and diagonals.
 */
using System.Linq;
using System.Xml;
using Xunit;

namespace tgus2docx.Tests
{
    /// <summary>Tables: borders, spans, merges, widths, padding and diagonals.</summary>
    public class TableTests
    {
        static XmlDocument Convert(string table, int cols, string rows)
        {
            // Column c gets width 10*c mm, so three columns are 10mm, 20mm and 30mm wide.
            string specs = string.Concat(Enumerable.Range(1, cols).Select(c => "<colspec colname=\"" + c + "\" colwidth=\"" + (10 * c) + "mm\"/>"));
            return Tgus.Document(Tgus.Simple("<frame type=\"mondai\"><table " + table + "><tgroup cols=\"" + cols + "\">" + specs + "<tbody>" + rows + "</tbody></tgroup></table></frame>"));
        }

        static string Cells(XmlDocument doc, string xpath)
        {
            // Attribute nodes contribute their value. Element nodes have a null Value, so they
            // contribute their local name instead, as with border names.
            return string.Join(" ", Tgus.Select(doc, xpath).Cast<XmlNode>().Select(n => n.Value ?? n.LocalName));
        }

        [Theory]
        [InlineData("frame=\"all\" colsep=\"0\" rowsep=\"1\"", "left top bottom")]
        [InlineData("colsep=\"0\" rowsep=\"1\"", "left right top bottom")]
        public void FrameAllGivesTheTableSeparatorsToItsCells(string table, string borders)
        {
            // With frame="all", a single cell under colsep 0 and rowsep 1 expects left, top and
            // bottom borders. Without a frame attribute it expects all four sides.
            var doc = Convert(table, 1, "<row><entry colname=\"1\"><para>x</para></entry></row>");

            Assert.Equal(borders, Cells(doc, "//w:tc/w:tcPr/w:tcBorders/*"));
        }

        [Fact]
        public void SpansMergesAndWidths()
        {
            var doc = Convert("", 3, "<row><entry namest=\"1\" nameend=\"2\"><para>ab</para></entry><entry colname=\"3\" morerows=\"1\"><para>c</para></entry></row>"
                + "<row><entry colname=\"1\"><para>d</para></entry><entry colname=\"2\"><para>e</para></entry></row>");

            // 10, 20 and 30mm are about 566.9, 1133.9 and 1700.8 twips, and the expected values
            // drop the fractions.
            Assert.Equal("566 1133 1700", Cells(doc, "//w:tblGrid/w:gridCol/@w:w"));
            Assert.Equal("2", Tgus.Attr(doc, "//w:tr[1]/w:tc[1]/w:tcPr/w:gridSpan/@w:val"));
            Assert.Equal("1700", Tgus.Attr(doc, "//w:tr[1]/w:tc[2]/w:tcPr/w:tcW/@w:w"));
            Assert.Equal("restart", Tgus.Attr(doc, "//w:tr[1]/w:tc[2]/w:tcPr/w:vMerge/@w:val"));
            // Row 2 has only two entries, but column 3 continues the morerows cell, so it still
            // gets three w:tc elements.
            Assert.Equal(3, Tgus.Select(doc, "//w:tr[2]/w:tc").Count);
            Assert.NotNull(doc.SelectSingleNode("//w:tr[2]/w:tc[3]/w:tcPr/w:vMerge[not(@w:val)]", Tgus.Ns(doc)));
            // The merged continuation cell writes no text, so only four w:t elements remain.
            Assert.Equal("ab|c|d|e", Tgus.Texts(doc));
        }

        [Fact]
        public void CellPaddingAndDiagonals()
        {
            var doc = Convert("", 1, "<row><entry colname=\"1\" padding=\"1mm,2mm,3mm,4mm\"><diag-a/><para>x</para></entry></row>");

            // 1, 2, 3 and 4mm truncate to 56, 113, 170 and 226 twips. The tcMar children appear in
            // the order 4mm, 2mm, 1mm, 3mm.
            Assert.Equal("226 113 56 170", Cells(doc, "//w:tc/w:tcPr/w:tcMar/*/@w:w"));
            // The margins belong to the cell only, and no tcMar may appear directly under the row.
            Assert.Equal(0, Tgus.Select(doc, "//w:tr/w:tcMar").Count);
            // diag-a produces both diagonal borders on the cell.
            Assert.Equal("tl2br tr2bl", Cells(doc, "//w:tcBorders/w:tl2br | //w:tcBorders/w:tr2bl"));
        }
    }
}
