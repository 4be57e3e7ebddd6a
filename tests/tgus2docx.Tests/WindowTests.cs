/*
 * Drives the window starts and the /collabo argument path. They share static state: the arguments
 * that Tgus.StoreArgs places in Property, plus TGConst flags and paths. That is why tests run
 * serially and the /collabo test resets InFactForm in a finally block.
 */
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using Xunit;

namespace tgus2docx.Tests
{
    /// <summary>The window starts: AppForm with a file, AppForm2 and the /collabo arguments.</summary>
    public class WindowTests
    {
        static Control Find(Form form, string name)
        {
            // Searches nested controls too; indexing [0] throws when no control has the name.
            return form.Controls.Find(name, true)[0];
        }

        [Fact]
        public void MainWindowGivenFileConvertsItWhenShown()
        {
            string tgus = Tgus.Simple("<frame type=\"mondai\"><p>window</p></frame>");
            Tgus.StoreArgs(tgus);

            using (var form = new AppForm(tgus))
            {
                form.Show();
                // Showing the form starts the conversion, and it only advances while events are
                // pumped. The loop exits as soon as the docx exists, or after 50 rounds, leaving
                // the file assertion to fail.
                for (int i = 0; i < 50 && !File.Exists(Converter.CreateDocxFileName(tgus)); i++)
                {
                    Application.DoEvents();
                }

                Assert.NotNull(form.Icon);
                Assert.NotNull(((PictureBox)Find(form, "pictureBox1")).Image);
                Assert.True(File.Exists(Converter.CreateDocxFileName(tgus)));
                Assert.Equal("Wordファイルへの変換が完了しました。", Find(form, "infoerr").Text);
                form.Close();
            }
            // Closing the form must have removed the temporary folder.
            Assert.False(Directory.Exists(TGConst.GetTempFolder()));
        }

        [Fact]
        public void ProgressWindowLoadsItsResources()
        {
            using (var form = new AppForm2(Tgus.NewFolder()))
            {
                Assert.NotNull(form.Icon);
            }
        }

        /// <summary>
        /// Only quoted /src and /dst values followed by /collabo are expected to make ArgsError
        /// return true. Unquoted paths, a missing third argument or a different third switch must
        /// all give false.
        /// </summary>
        [Theory]
        [InlineData(true, "/src:\"/tmp/in\"", "/dst:\"/tmp/out.docx\"", "/collabo")]
        [InlineData(false, "/src:/tmp/in", "/dst:/tmp/out.docx", "/collabo")]
        [InlineData(false, "/src:\"/tmp/in\"", "/collabo", null)]
        [InlineData(false, "/src:\"/tmp/in\"", "/dst:\"/tmp/out.docx\"", "/other")]
        public void CollaboArgumentsAreChecked(bool valid, string src, string dst, string third)
        {
            if (third == null) Tgus.StoreArgs(src, dst); else Tgus.StoreArgs(src, dst, third);

            Assert.Equal(valid, new CommandLineArgs().ArgsError());
        }

        [Fact]
        public void CollaboConvertsFolderAndLeavesIt()
        {
            string dir = Tgus.NewFolder();
            // Lays out an unpacked folder with the same tgxml entries that Tgus.Simple zips.
            Directory.CreateDirectory(Path.Combine(dir, "tgxml"));
            File.WriteAllText(Path.Combine(dir, "tgxml", "other.tgus"), Tgus.Other("TGXS:1.200"));
            File.WriteAllText(Path.Combine(dir, "tgxml", "tgxml.tgus"), Tgus.FcText("<frame type=\"mondai\"><p>collabo</p></frame>"));
            string docx = Path.Combine(Tgus.NewFolder(), "out.docx");
            Tgus.StoreArgs("/src:\"" + dir + "\"", "/dst:\"" + docx + "\"", "/collabo");
            // Set only for the duration of this conversion and reset in finally, so later tests in
            // the same process see false.
            TGConst.InFactForm = true;
            try
            {
                // as AppForm2.convert joins it
                Property prop = new Property(true);
                // TGXMLPath is assigned before the Converter is built, in the same order
                // AppForm2.convert uses.
                TGConst.TGXMLPath = prop.toTgxmlGet;
                var conv = new Converter(prop.toTgxmlGet, prop.toDocxGet);
                Tgus.Attach(conv, new List<string>());

                Assert.True(conv.Execute());
            }
            finally
            {
                TGConst.InFactForm = false;
            }

            Assert.Equal("collabo", Tgus.Select(Tgus.Part(docx, "word/document.xml"), "//w:t")[0].InnerText);
            // The source folder's files must survive the conversion.
            Assert.True(File.Exists(Path.Combine(dir, "tgxml", "other.tgus")));
            Assert.True(File.Exists(Path.Combine(dir, "tgxml", "tgxml.tgus")));
        }
    }
}
