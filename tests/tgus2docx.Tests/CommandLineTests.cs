/*
 * Runs whole conversions from a .tgus archive and checks the outcome. A working archive yields a
 * .docx beside it with its text, and no temporary folder is left behind. Each broken archive
 * yields a message that starts with its error code and a space, and no .docx is written.
 */
using System.IO;
using Xunit;

namespace tgus2docx.Tests
{
    /// <summary>Command-line mode: one .tgus in, DIR/name.docx out, errors as text.</summary>
    public class CommandLineTests
    {
        [Fact]
        public void ConvertsArchiveBesideIt()
        {
            string tgus = Tgus.Simple("<frame type=\"mondai\"><p>こんにちは hello</p></frame>");

            var doc = Tgus.Document(tgus);

            Assert.Equal("こんにちは hello", Tgus.Select(doc, "//w:t")[0].InnerText);
            Assert.True(File.Exists(Path.Combine(Path.GetDirectoryName(tgus), "sample.docx")));
            // GetTempFolder returns the cached path without creating the folder, so this reads
            // whether the conversion left its folder behind.
            Assert.False(Directory.Exists(TGConst.GetTempFolder()));
        }

        [Theory]
        [InlineData("zip", "[ ET-101 ]")]
        [InlineData("no-other", "[ ET-108 ]")]
        [InlineData("no-tgxml", "[ ET-104 ]")]
        [InlineData("bad-xml", "[ ET-102 ]")]
        [InlineData("mm-indent", "[ ED-101 ]")]
        public void ErrorsAreReported(string fault, string prefix)
        {
            string tgus;
            string other = Tgus.Other("TGXS:1.200");
            string text = Tgus.FcText("<frame type=\"mondai\"><p>x</p></frame>");
            // Codes by case: text that is not a ZIP gives ET-101, tgxml.tgus without other.tgus
            // gives ET-108, and other.tgus alone gives ET-104. Unclosed XML gives ET-102, and an
            // indent given in mm gives the D-series ED-101.
            switch (fault)
            {
                case "zip":
                    tgus = Path.Combine(Tgus.NewFolder(), "sample.tgus");
                    File.WriteAllText(tgus, "not a zip");
                    break;
                case "no-other":
                    tgus = Tgus.Archive("tgxml/tgxml.tgus", text);
                    break;
                case "no-tgxml":
                    tgus = Tgus.Archive("tgxml/other.tgus", other);
                    break;
                case "mm-indent":
                    tgus = Tgus.Archive("tgxml/other.tgus", other, "tgxml/tgxml.tgus", Tgus.FcText("<frame type=\"mondai\"><p>x</p><p indent=\"2mm\">y</p></frame>"));
                    break;
                default:
                    tgus = Tgus.Archive("tgxml/other.tgus", other, "tgxml/tgxml.tgus", "<fctext><frame>");
                    break;
            }

            Assert.StartsWith(prefix + " ", Tgus.Convert(tgus));
            Assert.False(File.Exists(Converter.CreateDocxFileName(tgus)));
        }
    }
}
