/*
 * Builds small archives with Tgus.Simple or Tgus.Later, converts each through Tgus.Document and
 * checks one WordprocessingML detail with XPath. Tgus.Document fails the test unless the
 * conversion reports an empty error text, so every assertion here also requires the conversion to
 * succeed.
 */
using Xunit;

namespace tgus2docx.Tests
{
    /// <summary>Conversion slips that gave wrong output on good input.</summary>
    public class SlipTests
    {
        /// <summary>
        /// A minimal one-column tgroup with a 20mm column and a single "x" cell, shared by the
        /// tests that only need some table content.
        /// </summary>
        const string Table1 = "<tgroup cols=\"1\"><colspec colname=\"1\" colwidth=\"20mm\"/><tbody><row><entry colname=\"1\"><para>x</para></entry></row></tbody></tgroup>";

        [Theory]
        [InlineData("pgbreak", "page")]
        [InlineData("cbreak", "column")]
        public void BreakIsChildOfRun(string element, string type)
        {
            // The break element sits between two frames; the conversion must write it as exactly
            // one typed w:br inside a run and never inside run properties.
            var doc = Tgus.Document(Tgus.Simple("<frame type=\"mondai\"><p>a</p></frame><" + element + "/><frame type=\"mondai\"><p>b</p></frame>"));

            Assert.Equal(1, Tgus.Select(doc, "//w:r/w:br[@w:type='" + type + "']").Count);
            Assert.Equal(0, Tgus.Select(doc, "//w:rPr/w:br").Count);
        }

        [Fact]
        public void TableLookIsWritten()
        {
            var doc = Tgus.Document(Tgus.Simple("<frame type=\"mondai\"><table>" + Table1 + "</table></frame>"));

            // The table properties must carry a tblLook of "0000" and no w:tblLock element at all.
            Assert.Equal("0000", Tgus.Attr(doc, "//w:tblPr/w:tblLook/@w:val"));
            Assert.Equal(0, Tgus.Select(doc, "//w:tblLock").Count);
        }

        /// <summary>
        /// indent 1em alone gives leftChars 0 and firstlineChars 100. indent2 1em alone gives
        /// leftChars 100 and hangingChars 100 with no firstline. In both cases the 1em shows up in
        /// exactly one first-line value.
        /// </summary>
        [Theory]
        [InlineData("1em", "0em", "0", "100", null)]
        [InlineData("0em", "1em", "100", null, "100")]
        public void FirstLineIndentCountsOnce(string indent, string indent2, string left, string firstline, string hanging)
        {
            var doc = Tgus.Document(Tgus.Simple("<frame type=\"mondai\"><p indent=\"" + indent + "\" indent2=\"" + indent2 + "\">a</p></frame>"));

            Assert.Equal(left, Tgus.Attr(doc, "//w:ind/@w:leftChars"));
            Assert.Equal(firstline, Tgus.Attr(doc, "//w:ind/@w:firstlineChars"));
            Assert.Equal(hanging, Tgus.Attr(doc, "//w:ind/@w:hangingChars"));
        }

        [Fact]
        public void FractionalPointIndentIsTruncated()
        {
            var doc = Tgus.Document(Tgus.Simple("<frame type=\"mondai\"><table text-wrap=\"true\" indent=\"12.5pt\">" + Table1 + "</table></frame>"));

            // 12.5pt is 250 twips, but the expected 240 is 12pt times 20, so the half point is
            // dropped before the conversion.
            Assert.Equal("240", Tgus.Attr(doc, "//w:tblpPr/@w:leftFromText"));
        }

        [Fact]
        public void Version2000FlagFollowsEachLoad()
        {
            string body = "<frame type=\"mondai\"><p>q</p></frame><frame type=\"zenkaito\"><p>Z</p></frame>";
            // A TGXS:2.000 archive still shows the zenkaito text "Z" even though show-kotae is
            // FALSE.
            string v2000 = Tgus.Later("TGXS:2.000", body, "show-kotae:FALSE;start-pagenum:1;");
            Assert.Contains("Z", Tgus.Document(v2000).InnerText);

            // The next load is a 1.200 archive, where show-kotae:FALSE hides "Z". Whatever the
            // 2.000 load set must not carry over to this conversion.
            var doc = Tgus.Document(Tgus.Simple(body, "show-kotae:FALSE;"));

            Assert.DoesNotContain("Z", doc.InnerText);
        }
    }
}
