using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml;
using Ionic.Zip;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace tgus2docx.Tests
{
    /// <summary>
    /// Builds small .tgus archives and converts them as the program's starts do.
    /// </summary>
    static class Tgus
    {
        public const string W = "http://schemas.openxmlformats.org/wordprocessingml/2006/main";

        /// <summary>The settings every sample needs, after the given version line.</summary>
        public static string Other(string version, params string[] lines)
        {
            var all = new List<string> { version,
                "paper-size:A4;orientation:portrait;margin-top:20;margin-bottom:20;margin-left:20;margin-right:20;",
                "size:10.5;gyokan:5;mondai-size:10.5;mondai-gyokan:5;kaito-size:10.5;kaito-gyokan:5;order:NORMAL;" };
            all.AddRange(lines);
            return string.Join(Environment.NewLine, all);
        }

        public static string FcText(string body)
        {
            return "<?xml version=\"1.0\" encoding=\"UTF-8\"?><fctext>" + body + "</fctext>";
        }

        public static string NewFolder()
        {
            string dir = Path.Combine(Path.GetTempPath(), "tgus2docx-test-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }

        /// <summary>Zips name/content pairs (text as UTF-8, byte[] as is) into DIR/sample.tgus.</summary>
        public static string Archive(params object[] entries)
        {
            string path = Path.Combine(NewFolder(), "sample.tgus");
            using (var zip = new ZipFile())
            {
                for (int i = 0; i < entries.Length; i += 2)
                {
                    byte[] data = entries[i + 1] as byte[] ?? Encoding.UTF8.GetBytes((string)entries[i + 1]);
                    zip.AddEntry((string)entries[i], data);
                }
                zip.Save(path);
            }
            return path;
        }

        /// <summary>A TGXS 1.200 archive with the given fctext body and extra settings lines.</summary>
        public static string Simple(string body, params string[] settings)
        {
            return Archive("tgxml/other.tgus", Other("TGXS:1.200", settings), "tgxml/tgxml.tgus", FcText(body));
        }

        /// <summary>
        /// A TGXS 1.300 or later archive: AnswerPrint holds one answer file whose dates are equal,
        /// so no answer sheet is built from it.
        /// </summary>
        public static string Later(string version, string body, params string[] settings)
        {
            return Archive("tgxml/other.tgus", Other(version, settings), "tgxml/tgxml.tgus", FcText(body),
                "tgxml/AnswerPrint/ansother001.tgus", Other(version, "answer_create_date=1", "answer_update_date=1"),
                "tgxml/AnswerPrint/answer001.tgus", FcText(""));
        }

        /// <summary>Stores the arguments in Property as Main does before anything reads them.</summary>
        public static void StoreArgs(params string[] args)
        {
            Property prop = new Property(false);
            prop.zenGetSet = "/usr/lib/tgus2docx.exe " + string.Join(" ", args);
            for (int i = 0; i < args.Length; i++)
            {
                prop.proiGetSet = args.Length;
                switch (i)
                {
                    case 0: prop.itiGetSet = args[i]; break;
                    case 1: prop.niGetSet = args[i]; break;
                    case 2: prop.sanGetSet = args[i]; break;
                }
                prop.ArgsReplace();
            }
        }

        /// <summary>Sets every output the converter calls, as each start does.</summary>
        public static void Attach(Converter conv, List<string> messages)
        {
            conv.ErrorMessage.MessageOut = new MessageOut(messages.Add);
            conv.StatusMessage.ZipExtractProgressOut = new ZipExtractMessageOut((s, e) => { });
            conv.StatusMessage.ZipSaveProgressOut = new ZipSaveMessageOut((s, e) => { });
            conv.StatusMessage.TGDecryptProgressOut = new TGDecryptMessageOut((s, e) => { });
            conv.StatusMessage.TGUSProgressOut = new TGUSMessageOut((s, e) => { });
            conv.StatusMessage.DOCXProgressOut = new DOCXMessageOut((s, c, e) => { });
        }

        /// <summary>
        /// Converts as command-line mode does: the one argument stored, Converter(path),
        /// Execute, the error text, then the temporary folder deleted. Returns that text
        /// ("" on success).
        /// </summary>
        public static string Convert(string tgus)
        {
            StoreArgs(tgus);
            var conv = new Converter(tgus);
            var messages = new List<string>();
            Attach(conv, messages);
            conv.Execute();
            conv.ErrorMessage.DispErrorMessage();
            if (Directory.Exists(conv.ConverterTempFolder))
            {
                Directory.Delete(conv.ConverterTempFolder, true);
            }
            return messages[0];
        }

        /// <summary>
        /// Loads as Converter.TGUSLoad joins the file object; the error text goes to error
        /// ("" when it loaded). The temporary folder is deleted afterwards.
        /// </summary>
        public static TGUSFile Load(string tgus, out string error)
        {
            StoreArgs(tgus);
            var conv = new Converter(tgus);
            Attach(conv, new List<string>());
            var file = new TGUSFile(tgus);
            file.ErrorMessage = conv.ErrorMessage;
            file.StatusMessage = conv.StatusMessage;
            file.Load();
            error = file.ErrorMessage.GetMessage();
            TGConst.ClearTempFolder();
            return file;
        }

        /// <summary>The texts of the w:t elements in document order, joined by "|".</summary>
        public static string Texts(XmlDocument doc)
        {
            var texts = new List<string>();
            foreach (XmlNode t in Select(doc, "//w:t"))
            {
                texts.Add(t.InnerText);
            }
            return string.Join("|", texts);
        }

        /// <summary>Converts and returns word/document.xml; the conversion must succeed.</summary>
        public static XmlDocument Document(string tgus)
        {
            Assert.Equal("", Convert(tgus));
            return Part(Converter.CreateDocxFileName(tgus), "word/document.xml");
        }

        public static XmlDocument Part(string docx, string name)
        {
            var doc = new XmlDocument();
            using (var zip = ZipFile.Read(docx))
            using (var s = zip[name].OpenReader())
            {
                doc.Load(s);
            }
            return doc;
        }

        public static XmlNamespaceManager Ns(XmlDocument doc)
        {
            var ns = new XmlNamespaceManager(doc.NameTable);
            ns.AddNamespace("w", W);
            ns.AddNamespace("r", "http://schemas.openxmlformats.org/officeDocument/2006/relationships");
            ns.AddNamespace("rel", "http://schemas.openxmlformats.org/package/2006/relationships");
            ns.AddNamespace("ct", "http://schemas.openxmlformats.org/package/2006/content-types");
            return ns;
        }

        public static XmlNodeList Select(XmlDocument doc, string xpath)
        {
            return doc.SelectNodes(xpath, Ns(doc));
        }

        public static string Attr(XmlDocument doc, string xpath)
        {
            XmlNode n = doc.SelectSingleNode(xpath, Ns(doc));
            return n == null ? null : n.Value;
        }
    }
}
