/*
 * Checks three building blocks directly. The first is the text ErrorMessage shows for each
 * category and code. The second is how TGFileVersion reads a version line into package, TGXS
 * version and KGXS version. The third is which keys TGPrintSettings reads for each TGXS version.
 */
using System;
using System.Collections;
using Xunit;

namespace tgus2docx.Tests
{
    /// <summary>Error texts, version strings and the print settings that the load rests on.</summary>
    public class RuleTests
    {
        /// <summary>
        /// With no code the text is empty and HasError is false. D 102 and X 1 have fixed texts,
        /// saying the target Word file is in use by another application and that conversion failed,
        /// while X 9 shows ErrorMessageDetail.
        /// </summary>
        [Theory]
        [InlineData(null, null, "")]
        [InlineData("T", "104", "[ ET-104 ] ")]
        [InlineData("T", "109", "[ ET-109 ] ")]
        [InlineData("D", "102", "[ ED-102 ] 変換先Wordファイルを別のアプリケーションが使用しています。")]
        [InlineData("X", "1", "[ EX-1 ] 変換に失敗しました。")]
        [InlineData("X", "9", "[ EX-9 ] detail text")]
        public void ErrorTextForEachCategory(string category, string code, string expected)
        {
            var err = new ErrorMessage();
            err.ErrorMessageDetail = "detail text";
            if (category != null) err.LastErrorCode(category, code);
            string shown = null;
            err.MessageOut = m => shown = m;

            err.DispErrorMessage();

            if (category == "T")
            {
                // The prefix, then a text: code 109 has its own, the other T codes share one.
                Assert.StartsWith(expected, shown);
                string text = shown.Substring(expected.Length);
                string shared = TextOfTCode("101"), own = TextOfTCode("109");
                Assert.Equal(shared, TextOfTCode("125"));
                Assert.NotEqual(shared, own);
                Assert.NotEqual("", text);
                Assert.Equal(code == "109" ? own : shared, text);
            }
            else
            {
                Assert.Equal(expected, shown);
            }
            Assert.Equal(category != null, err.HasError);
        }

        private static string TextOfTCode(string code)
        {
            var err = new ErrorMessage();
            err.LastErrorCode("T", code);
            string shown = null;
            err.MessageOut = m => shown = m;
            err.DispErrorMessage();
            // The prefix length follows the code's length, for example 11 characters for "[ ET-101
            // ] ", so only the message text is left.
            return shown.Substring(("[ ET-" + code + " ] ").Length);
        }

        /// <summary>
        /// Surrounding spaces are ignored. KGXS 1.000 maps to TGXS1200, and KGXS 2.000 and 2.100
        /// map to their like-numbered TGXS versions. A known prefix with an unsupported version
        /// keeps its PackageType with None. A version without three decimals, an unknown prefix or
        /// an empty text gives Unknow.
        /// </summary>
        [Theory]
        [InlineData("TGXS:1.200", "TGXS/TGXS1200/None")]
        [InlineData(" TGXS:1.300 ", "TGXS/TGXS1300/None")]
        [InlineData("TGXS:2.000", "TGXS/TGXS2000/None")]
        [InlineData("TGXS:2.100", "TGXS/TGXS2100/None")]
        [InlineData("KGXS:1.000", "KGXS/TGXS1200/KGXS1000")]
        [InlineData("KGXS:2.000", "KGXS/TGXS2000/KGXS2000")]
        [InlineData("KGXS:2.100", "KGXS/TGXS2100/KGXS2100")]
        [InlineData("TGXS:1.100", "TGXS/None/None")]
        [InlineData("TGXS:2.050", "TGXS/None/None")]
        [InlineData("TGXS:3.000", "TGXS/None/None")]
        [InlineData("KGXS:1.200", "KGXS/None/None")]
        [InlineData("TGXS:1.20", "Unknow/None/None")]
        [InlineData("ABCD:1.200", "Unknow/None/None")]
        [InlineData("", "Unknow/None/None")]
        public void VersionStrings(string text, string expected)
        {
            var ver = new TGFileVersion(text);

            Assert.Equal(expected, ver.PackageType + "/" + ver.Version + "/" + ver.VersionKGXS);
        }

        [Fact]
        public void MissingSettingsKeysGiveTheDefaults()
        {
            // An empty Hashtable is a settings text without any keys, so each value falls back to
            // its default.
            var ps = new TGPrintSettings(TGFileVersion.TGXSVersion.TGXS1300, new Hashtable());

            Assert.True(ps.ShowMondai && ps.ShowKotae && ps.ShowKaisetsu && ps.ShowPageNumber);
            Assert.Equal(1, ps.Columns);
            Assert.Equal(1, ps.StartPageNumber);
        }

        [Theory]
        [InlineData("TGXS1100", "", 1, 1)]
        [InlineData("TGXS1200", "A3", 2, 1)]
        [InlineData("TGXS1300", "A3", 2, 5)]
        public void VersionsReadTheirKeys(string version, string paper, int columns, int start)
        {
            var ht = new Hashtable { { "paper-size", "A3" }, { "dansu", "2" }, { "start-pagenum", "5" } };

            // TGXS1100 reads none of the three keys, TGXS1200 reads paper-size and dansu but not
            // start-pagenum, and TGXS1300 reads all three. Keys that are not read leave an empty
            // paper size, 1 column and page 1.
            var ps = new TGPrintSettings((TGFileVersion.TGXSVersion)Enum.Parse(typeof(TGFileVersion.TGXSVersion), version), ht);

            Assert.Equal(paper, ps.PaperSize);
            Assert.Equal(columns, ps.Columns);
            Assert.Equal(start, ps.StartPageNumber);
        }
    }
}
