/*
 * Tests for the PDF plug-in, which saves only through the event path: after its dialog it writes
 * every page the host feeds into one PDF. The output is checked by reading the file as Latin-1
 * text and pulling out the MediaBox sizes with a regular expression, so no PDF reader is needed.
 * Further tests cover dialog cancel, a null image from the host, the four non-event save calls,
 * and the parameter type that packs colour and mono compression into one value.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Lorvolin.SOLMEVIA.QNavi.HostFunction.QNaviCommon;
using Xunit;

namespace QNavi.Tests
{
    public class PdfPluginTests
    {
        /// <summary>The MediaBox sizes of the pages, in the order the PDF holds them.</summary>
        static Size[] PageSizes(string pdf)
        {
            // Latin-1 turns each byte into exactly one character, so binary streams cannot break
            // the text scan.
            string text = Encoding.GetEncoding("ISO-8859-1").GetString(File.ReadAllBytes(pdf));
            Assert.StartsWith("%PDF", text);
            // Matches only the exact spaced form "[ 0 0 w h ]"; a box written any other way would
            // not be counted.
            return Regex.Matches(text, @"/MediaBox \[ 0 0 (\d+) (\d+) \]").Cast<Match>()
                .Select(m => new Size(int.Parse(m.Groups[1].Value), int.Parse(m.Groups[2].Value))).ToArray();
        }

        [Fact]
        public void SavesEventPagesAsOnePdfThroughItsDialog()
        {
            string file = Path.Combine(Plugins.TempDir(), "out.pdf");
            // An older file is already in place, so the test also checks that the save replaces
            // it.
            File.WriteAllText(file, "an older file");
            IFileAccess pdf = FileAccessInfo.SelectFileAccessPlugin(Plugins.Create(new RecordingHost()), ".pdf");
            Assert.True(pdf.MultiPageFlag);
            Assert.True(pdf.HasSaveDialog);

            int next = 0;
            Image[] pages = { Plugins.Page(30, 40, Color.Red), Plugins.Page(50, 20, Color.Blue) };
            pdf.RetrieveSaveImageEvent += (s, e) =>
            {
                // Page 0 is handed upright and page 1 landscape; HasMorePage turns false once
                // ++next reaches 2.
                e.Image = pages[next];
                e.IsLandscape = next == 1;
                e.HasMorePage = ++next < pages.Length;
            };
            // -1 is no FileSaveReturn value, so the later check proves that the end event actually
            // ran.
            FileSaveReturn ended = (FileSaveReturn)(-1);
            pdf.EndSaveImageEvent += (s, e) => ended = e.Return;
            bool jpegQuality = false;
            using (new DialogAnswer("SavePdfDlg", "btnOK", dlg =>
            {
                // Selecting colour index 1 must enable the JPEG quality box.
                DialogAnswer.Get<ComboBox>(dlg, "cmbColorType").SelectedIndex = 1;
                jpegQuality = DialogAnswer.Get<NumericUpDown>(dlg, "numJpgQuality").Enabled;
            }))
                Assert.Equal(FileSaveReturn.SaveOK, pdf.SaveFilesUseEvent(file));

            Assert.Equal(FileSaveReturn.SaveOK, ended);
            Assert.True(jpegQuality);
            // The landscape page is turned upright: 50x20 becomes 20x50.
            Assert.Equal(new[] { new Size(30, 40), new Size(20, 50) }, PageSizes(file));
        }

        [Fact]
        public void DialogCancelAsksForNoPage()
        {
            string file = Path.Combine(Plugins.TempDir(), "cancel.pdf");
            IFileAccess pdf = Plugins.ByClass("PdfFileAccD2F");
            var events = Plugins.FeedPages(pdf, Plugins.Page(5, 5, Color.Red));
            using (new DialogAnswer("SavePdfDlg", "btnCancel"))
                Assert.Equal(FileSaveReturn.SaveCancel, pdf.SaveFilesUseEvent(file));
            // The dialog cancel comes first, so the host is never asked for a page and no file is
            // made.
            Assert.Empty(events);
            Assert.False(File.Exists(file));
        }

        [Fact]
        public void NullImageFromHostIsAnErrorAndKeepsTheOlderFile()
        {
            string file = Path.Combine(Plugins.TempDir(), "none.pdf");
            File.WriteAllText(file, "an older file");
            IFileAccess pdf = Plugins.ByClass("PdfFileAccD2F");
            // With no pages, the helper answers the first request without an image.
            var events = Plugins.FeedPages(pdf);
            using (new DialogAnswer("SavePdfDlg", "btnOK"))
                Assert.Equal(FileSaveReturn.SaveError, pdf.SaveFilesUseEvent(file));
            Assert.Equal("End:" + FileSaveReturn.SaveError, events.Last());
            // A failed save leaves the file that was there before.
            Assert.Equal("an older file", File.ReadAllText(file));
        }

        [Fact]
        public void OtherSaveCallsAnswerError()
        {
            IFileAccess pdf = Plugins.ByClass("PdfFileAccD2F");
            Bitmap page = Plugins.Page(5, 5, Color.Red);
            Bitmap[] pages = { page };
            string file = Path.Combine(Plugins.TempDir(), "x.pdf");
            // All four non-event calls answer SaveError and write no file.
            Assert.Equal(FileSaveReturn.SaveError, pdf.SaveFile(ref page, file));
            Assert.Equal(FileSaveReturn.SaveError, pdf.SaveFiles(ref pages, file));
            Assert.Equal(FileSaveReturn.SaveError, pdf.SaveFile(new SaveImageParam(page), file));
            Assert.Equal(FileSaveReturn.SaveError, pdf.SaveFiles(new[] { new SaveImageParam(page) }, file));
            Assert.False(File.Exists(file));
        }

        [Fact]
        public void PdfParamKeepsColourAndMonoApart()
        {
            // Reflection is used because the parameter type lives in the plug-in assembly.
            Type param = Plugins.ByClass("PdfFileAccD2F").GetType().Assembly.GetType("Lorvolin.SOLMEVIA.QNavi.Plugin.PdfFileAccD2F.FileAccPdfParam");
            Type kind = param.GetNestedType("CompressionType");
            Func<int, object> value = v => Enum.ToObject(kind, v);
            Func<object, string, int> get = (o, name) => (int)param.GetProperty(name).GetValue(o);

            object p = Activator.CreateInstance(param, value(0x0001), value(0x0300)); // color_jpeg, mono_mmr
            // 0x0001 | 0x0300 = 0x0301: Compression combines the colour and mono halves.
            Assert.Equal(0x0301, get(p, "Compression"));
            param.GetProperty("MonoCompression").SetValue(p, value(0x0100)); // mono_mh
            Assert.Equal(0x0001, get(p, "ColorCompression"));
            Assert.Equal(0x0100, get(p, "MonoCompression"));
            // A mono value given as the colour half clears the colour half and leaves mono alone.
            param.GetProperty("ColorCompression").SetValue(p, value(0x0400));
            // 0x0400 zeroes the colour half and leaves mono at 0x0100, so Compression is just
            // 0x0100.
            Assert.Equal(0x0100, get(p, "Compression"));
            // The JPEG compressibility stays at the 80 this constructor leaves it at.
            Assert.Equal(80, get(p, "JpegCompressibility"));
        }
    }
}
