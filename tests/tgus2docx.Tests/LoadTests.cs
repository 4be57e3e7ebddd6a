/*
 * Loads archives without writing a document and checks how the settings text, the version line and
 * the AnswerPrint folder shape the print sheets. Two Converter runs are also checked: one archive
 * has an entry escaping its folder, and two failing files are converted in turn. Errors come back
 * as text starting with a bracketed code.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using Xunit;

namespace tgus2docx.Tests
{
    /// <summary>TGUSFile.Load: the settings text, the version, AnswerPrint, frames and sheets.</summary>
    public class LoadTests
    {
        const string Mondai = "<frame type=\"mondai\"><p>q</p></frame>";

        [Fact]
        public void SettingsTextForms()
        {
            // The asserts show which value wins. A3, on a line after the version, is kept and B5,
            // before it, is not. The key=value form dansu=2, coming after dansu:4, leaves 2
            // columns. The comma line's third field, 7, becomes the sheet's print id.
            string other = string.Join(System.Environment.NewLine,
                "paper-size:B5;", "TGXS:1.200",
                "paper-size:A3;orientation:landscape;dansu:4;",
                "margin-top:20;margin-bottom:20;margin-left:20;margin-right:20;size:10.5;gyokan:5;",
                "dansu=2", "12345678,87654321,7");
            string error;

            var file = Tgus.Load(Tgus.Archive("tgxml/other.tgus", other, "tgxml/tgxml.tgus", Tgus.FcText(Mondai)), out error);

            Assert.Equal("", error);
            TGPrintSettings ps = file.PrintSheet[0].PrintSettings;
            Assert.Equal("A3", ps.PaperSize);
            Assert.True(ps.Landscape);
            Assert.Equal(2, ps.Columns);
            Assert.Equal(7, file.PrintSheet[0].PrintID);
        }

        /// <summary>
        /// A recognised package with an unsupported version and a settings text with no version
        /// line both end in ET-106.
        /// </summary>
        [Theory]
        [InlineData("TGXS:1.100")]
        [InlineData("paper-size:A4;")]
        public void UnreadableVersionIsT106(string version)
        {
            string error;

            Tgus.Load(Tgus.Archive("tgxml/other.tgus", Tgus.Other(version), "tgxml/tgxml.tgus", Tgus.FcText(Mondai)), out error);

            Assert.StartsWith("[ ET-106 ]", error);
        }

        [Theory]
        [InlineData("[ ET-121 ]")]
        [InlineData("[ ET-122 ]")]
        [InlineData("[ ET-123 ]")]
        public void LaterVersionsNeedAnswerPrint(string expected)
        {
            // From TGXS 1.300 an AnswerPrint folder is required. No such folder gives ET-121, a
            // folder with only an unrelated file gives ET-122, and an ansother file without its
            // answer file gives ET-123.
            var entries = new List<object> { "tgxml/other.tgus", Tgus.Other("TGXS:1.300", "start-pagenum:1;"), "tgxml/tgxml.tgus", Tgus.FcText(Mondai) };
            if (expected == "[ ET-122 ]") entries.AddRange(new object[] { "tgxml/AnswerPrint/note.txt", "" });
            if (expected == "[ ET-123 ]") entries.AddRange(new object[] { "tgxml/AnswerPrint/ansother001.tgus", Tgus.Other("TGXS:1.300") });
            string error;

            Tgus.Load(Tgus.Archive(entries.ToArray()), out error);

            Assert.StartsWith(expected, error);
        }

        [Theory]
        [InlineData("show-mondai:FALSE;", "kotae,kaito")]
        [InlineData("show-kotae:FALSE;", "mondai,kaito")]
        [InlineData("show-kaisetsu:FALSE;", "mondai,kotae")]
        public void ShowFlagsHideTheirFramesAndNombreIsLeftOut(string flag, string kept)
        {
            string body = "<frame type=\"mondai\"><p>m</p></frame><frame type=\"kotae\"><p>k</p></frame>"
                + "<frame type=\"kaito\"><p>s</p></frame><frame type=\"nombre\"><p>1</p></frame>";
            string error;

            var file = Tgus.Load(Tgus.Simple(body, flag), out error);

            // Setting a show flag to FALSE drops its frame type, and the kaisetsu flag drops kaito
            // frames. Nombre frames never reach PrintXml, whatever the flags say.
            var types = file.PrintSheet[0].PrintXml.SelectNodes("/fctext/frame/@type").Cast<XmlNode>().Select(a => a.Value);
            Assert.Equal(kept, string.Join(",", types));
        }

        [Fact]
        public void PtbreakSplitsSheetsAndOrderLinesGiveTheirIds()
        {
            string body = "<frame type=\"mondai\"><p>a</p></frame><ptbreak/><frame type=\"nombre\"><p>1</p></frame><ptbreak/>"
                + "<frame type=\"mondai\"><p>b</p></frame><ptbreak/><frame type=\"mondai\"><p>c</p></frame>";
            string error;

            // Tracing the body: the sheet holding only a nombre frame is dropped, so a, b and c
            // take orders 1 to 3. The two order lines give ids 5 and 7 in turn, and the third
            // sheet, with no line left, gets 100.
            var file = Tgus.Load(Tgus.Simple(body, "12345678,00000001,5", "12345678,00000002,7"), out error);

            Assert.Equal("1:5:a 2:7:b 3:100:c", string.Join(" ", file.PrintSheet.Select(p => p.PrintOrder + ":" + p.PrintID + ":" + p.PrintXml.InnerText)));
        }

        [Theory]
        [InlineData("<p><font size=\"10.5pt\"/>ansA</p>")]
        [InlineData("<table><tgroup cols=\"1\"><colspec colname=\"1\" colwidth=\"20mm\"/><tbody><row><entry colname=\"1\"><para>ansA</para></entry></row></tbody></tgroup></table>")]
        public void AnswerSheetIsBuiltWhenDatesDifferAndFollowsItsQuestionSheet(string answer)
        {
            string body = "<frame type=\"mondai\"><p>A</p></frame><ptbreak/><frame type=\"mondai\"><p>B</p></frame>";
            // Answer 001 has different create and update dates, so its sheet is built and placed
            // after the question sheet with print id 1. Answer 002 has equal dates and is left
            // out, so both a paragraph answer and a table answer give A, ansA, B.
            string tgus = Tgus.Archive(
                "tgxml/other.tgus", Tgus.Other("TGXS:1.300", "12345678,00000001,1", "12345678,00000002,2"),
                "tgxml/tgxml.tgus", Tgus.FcText(body),
                "tgxml/AnswerPrint/ansother001.tgus", Tgus.Other("TGXS:1.300", "answer_create_date=1", "answer_update_date=2", "print_id=1", "print_name=a"),
                "tgxml/AnswerPrint/answer001.tgus", Tgus.FcText("<frame type=\"mondai\">" + answer + "</frame>"),
                "tgxml/AnswerPrint/ansother002.tgus", Tgus.Other("TGXS:1.300", "answer_create_date=1", "answer_update_date=1", "print_id=2", "print_name=b"),
                "tgxml/AnswerPrint/answer002.tgus", Tgus.FcText("<frame type=\"mondai\"><p><font size=\"10.5pt\"/>ansB</p></frame>"));

            Assert.Equal("A|ansA|B", Tgus.Texts(Tgus.Document(tgus)));
        }

        [Fact]
        public void EntryOutsideTheFolderFailsAndExtractsNothing()
        {
            string tgus = Tgus.Simple(Mondai);
            using (var zip = Ionic.Zip.ZipFile.Read(tgus))
            {
                // Resolved against the temporary folder, this entry points to that folder's
                // parent. The test checks that the run fails with ET-101 and that nothing is
                // written, not even the ordinary other.tgus.
                zip.AddEntry("tgxml/../../outside.txt", "x");
                zip.Save();
            }
            Tgus.StoreArgs(tgus);
            var conv = new Converter(tgus);
            Tgus.Attach(conv, new List<string>());
            Assert.False(conv.Execute());

            Assert.StartsWith("[ ET-101 ]", conv.ErrorMessage.GetMessage());
            Assert.False(File.Exists(Path.Combine(conv.ConverterTempFolder, "tgxml", "other.tgus")));
            Assert.False(File.Exists(Path.Combine(Path.GetDirectoryName(conv.ConverterTempFolder), "outside.txt")));
            TGConst.ClearTempFolder();
        }

        [Fact]
        public void FailedLoadLeavesNothingForTheNextFile()
        {
            string bad = Tgus.Archive("tgxml/other.tgus", Tgus.Other("TGXS:1.200"), "tgxml/tgxml.tgus", "<fctext>");
            string notext = Tgus.Archive("tgxml/other.tgus", Tgus.Other("TGXS:1.200"));
            var errors = new List<string>();

            // as the main window converts one file after another
            foreach (string tgus in new[] { bad, notext })
            {
                Tgus.StoreArgs(tgus);
                var conv = new Converter(tgus);
                Tgus.Attach(conv, new List<string>());
                conv.Execute();
                // The first ten characters are the bracketed code, such as "[ ET-102 ]". The
                // second file must report its own ET-104 rather than the first file's error.
                errors.Add(conv.ErrorMessage.GetMessage().Substring(0, 10));
            }
            TGConst.ClearTempFolder();

            Assert.Equal(new[] { "[ ET-102 ]", "[ ET-104 ]" }, errors);
        }
    }
}
