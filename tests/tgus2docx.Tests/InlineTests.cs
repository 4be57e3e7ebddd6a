/*
 * Converts single paragraphs built from inline markup and inspects the resulting runs. Run
 * properties must sit on the run with text X and be absent from a following run Y. The enc element
 * must become an equation field over the character before it, and tab or dspc must become a
 * full-width space.
 */
using System.Linq;
using System.Xml;
using Xunit;

namespace tgus2docx.Tests
{
    /// <summary>Inline text: run properties, containers and the one-element runs.</summary>
    public class InlineTests
    {
        static XmlDocument Convert(string inline)
        {
            return Tgus.Document(Tgus.Simple("<frame type=\"mondai\"><p>" + inline + "</p></frame>"));
        }

        /// <summary>
        /// Worked values: 12pt becomes w:sz 24 half-points, 0pt falls back to 21 (10.5pt), and
        /// color 255,0,16 becomes hex FF0010. A jidori width of 3em at 10pt is 30pt, or 600 twips,
        /// and the result is the same when the width carries quotes.
        /// </summary>
        [Theory]
        [InlineData("<bold-s/>X<bold-e/>Y", "w:b")]
        [InlineData("<italic-s/>X<italic-e/>Y", "w:i")]
        [InlineData("<superscript-s/>X<superscript-e/>Y", "w:vertAlign[@w:val='superscript']")]
        [InlineData("<subscript-s/>X<subscript-e/>Y", "w:vertAlign[@w:val='subscript']")]
        [InlineData("<ul-s/>X<ul-e/>Y", "w:u[@w:val='single']")]
        [InlineData("<ul-s frame=\"double\"/>X<ul-e/>Y", "w:u[@w:val='double']")]
        [InlineData("<ul-s frame=\"dashed\"/>X<ul-e/>Y", "w:u[@w:val='dash']")]
        [InlineData("<ul-s frame=\"wavedash\"/>X<ul-e/>Y", "w:u[@w:val='wave']")]
        [InlineData("<font name=\"DejaVu Sans\" size=\"12pt\" color=\"255,0,16\"/>X", "w:rFonts[@w:ascii='DejaVu Sans'][@w:eastAsia='DejaVu Sans']")]
        [InlineData("<font size=\"12pt\" color=\"255,0,16\"/>X", "w:sz[@w:val='24']")]
        [InlineData("<font size=\"12pt\" color=\"255,0,16\"/>X", "w:color[@w:val='FF0010']")]
        [InlineData("<font size=\"0pt\"/>X", "w:sz[@w:val='21']")]
        [InlineData("<kakomi frame=\"thick\" bgcolor=\"#ffff00\">X</kakomi>Y", "w:bdr[@w:val='thick'][@w:sz='8']")]
        [InlineData("<kakomi frame=\"thin\" bgcolor=\"#ffff00\">X</kakomi>Y", "w:shd[@w:fill='FFFF00']")]
        [InlineData("<font size=\"10pt\"/><jidori width=\"3em\">X</jidori>Y", "w:fitText[@w:val='600'][@w:id='1']")]
        [InlineData("<font size=\"10pt\"/><jidori width=\"&quot;3em&quot;\">X</jidori>Y", "w:fitText[@w:val='600'][@w:id='1']")]
        [InlineData("<font size=\"10pt\"><fscale x=\"50\" y=\"100\"/></font>X", "w:w[@w:val='50']")]
        public void RunPropertiesApplyToTheirTextOnly(string inline, string property)
        {
            var doc = Convert(inline);

            XmlNamespaceManager ns = Tgus.Ns(doc);
            Assert.NotNull(doc.SelectSingleNode("//w:r[w:t='X']/w:rPr/" + property, ns));
            XmlNode after = doc.SelectSingleNode("//w:r[w:t='Y']/w:rPr", ns);
            // Y may have no rPr at all, and that also counts as the property not carrying over.
            if (after != null) Assert.Null(after.SelectSingleNode(property, ns));
        }

        [Fact]
        public void EncCombinesTheCharacterBeforeIt()
        {
            // Only A stays as document text, because B moves into the field. The field instruction
            // is split into five instrText pieces, "eq \o\ac(", "B", ",", "○" and ")", between a
            // single begin and a single end.
            var doc = Convert("AB<enc>○</enc>");

            Assert.Equal("A", Tgus.Texts(doc));
            Assert.Equal("eq \\o\\ac(|B|,|○|)", string.Join("|", Tgus.Select(doc, "//w:instrText")
                .Cast<XmlNode>().Select(n => n.InnerText)));
            Assert.Equal("begin end", string.Join(" ", Tgus.Select(doc, "//w:fldChar/@w:fldCharType").Cast<XmlNode>().Select(a => a.Value)));
        }

        [Theory]
        [InlineData("<tab/>")]
        [InlineData("<dspc/>")]
        public void TabAndDspcAreFullWidthSpaces(string inline)
        {
            // Each becomes its own text holding one ideographic space, U+3000, between a and b.
            Assert.Equal("a|　|b", Tgus.Texts(Convert("a" + inline + "b")));
        }
    }
}
