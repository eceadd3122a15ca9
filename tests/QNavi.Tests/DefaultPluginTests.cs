/*
 * xUnit tests for the built-in file-access plug-ins. They cover reading single-page files,
 * metafiles and two-page TIFFs, the argument and page-number errors, and every save path: one
 * bitmap, one SaveImageParam, arrays of either, and event-driven saving. The Plugins and
 * DialogAnswer helpers supply the plug-ins, a fresh temporary folder, solid-colour pages and
 * scripted answers to the JPEG and TIFF save dialogs. Each test counts the files in its own folder
 * at the end, so every save in a test adds to one tally. Where the image library cannot append
 * frames, the TIFF tests accept either outcome.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Lorvolin.SOLMEVIA.QNavi.HostFunction.QNaviCommon;
using Xunit;

namespace QNavi.Tests
{
    public class DefaultPluginTests
    {
        /// <summary>
        /// Picks the GDI+ format used to write the sample file; an extension not listed, here .jpg,
        /// falls back to JPEG.
        /// </summary>
        static ImageFormat FormatOf(string ext)
        {
            switch (ext)
            {
                case ".bmp": return ImageFormat.Bmp;
                case ".gif": return ImageFormat.Gif;
                case ".exif": return ImageFormat.Exif;
                case ".wmf": return ImageFormat.Wmf;
                default: return ImageFormat.Jpeg;
            }
        }

        [Theory]
        [InlineData("FileAccBmp", ".bmp")]
        [InlineData("FileAccGif", ".gif")]
        [InlineData("FileAccExif", ".exif")]
        [InlineData("FileAccWmf", ".wmf")]
        [InlineData("FileAccJpeg", ".jpg")]
        public void ReadsOnePageFile(string plugin, string ext)
        {
            // Each case writes a 12x7 page in the plug-in's own format, checks that the extension
            // selects the expected class, and checks that both the Bitmap read and the Image read
            // keep that size.
            string file = Path.Combine(Plugins.TempDir(), "page" + ext);
            using (Bitmap bmp = Plugins.Page(12, 7, Color.Red))
                bmp.Save(file, FormatOf(ext));
            // A null host: the plug-ins must work without anything to log to.
            IFileAccess reader = FileAccessInfo.SelectFileAccessPlugin(Plugins.Create(null), ext);
            Assert.Equal(plugin, reader.GetType().Name);

            reader.OpenFile(file);
            Assert.Equal(1, reader.GetPageCount());
            using (Bitmap page = reader.GetPageBitmap(1))
                Assert.Equal(new Size(12, 7), page.Size);
            using (Image page = reader.GetPageImage(1))
                Assert.Equal(new Size(12, 7), page.Size);
        }

        [Fact]
        public void OpenAndPageNumberErrorsThrow()
        {
            IFileAccess gif = Plugins.ByClass("FileAccGif");
            // An empty name and a null name both count as a missing argument; a well-formed path
            // to an absent file raises FileNotFoundException instead.
            Assert.Throws<ArgumentNullException>(() => gif.OpenFile(""));
            Assert.Throws<ArgumentNullException>(() => gif.OpenFile(null));
            Assert.Throws<FileNotFoundException>(() => gif.OpenFile(Path.Combine(Plugins.TempDir(), "none.gif")));

            string file = Path.Combine(Plugins.TempDir(), "page.gif");
            using (Bitmap bmp = Plugins.Page(4, 4, Color.Blue))
                bmp.Save(file, ImageFormat.Gif);
            gif.OpenFile(file);
            // With a one-page file open only page 1 is valid, so 2 and 0 both fall outside the
            // 1-based range.
            Assert.Throws<ArgumentException>(() => gif.GetPageBitmap(2));
            Assert.Throws<ArgumentException>(() => gif.GetPageImage(0));

            IFileAccess emf = Plugins.ByClass("FileAccEmf");
            emf.OpenFile(Plugins.Data("green.emf"));
            Assert.Throws<ArgumentException>(() => emf.GetPageBitmap(2));

            IFileAccess tiff = Plugins.ByClass("FileAccTiff");
            // No file is open yet, so the TIFF reader rejects even page 1.
            Assert.Throws<ArgumentException>(() => tiff.GetPageBitmap(1));
            tiff.OpenFile(Plugins.Data("two-pages.tif"));
            Assert.Throws<ArgumentException>(() => tiff.GetPageBitmap(3));
            Assert.Throws<ArgumentException>(() => tiff.GetPageImage(0));
        }

        [Fact]
        public void ReadsEmfOnWhiteOrAsItIs()
        {
            // green.emf: a 20x10 frame whose right half is a green rectangle; the left half is not drawn.
            IFileAccess emf = FileAccessInfo.SelectFileAccessPlugin(Plugins.Create(null), ".emf");
            emf.OpenFile(Plugins.Data("green.emf"));
            Assert.Equal(1, emf.GetPageCount());
            using (Bitmap page = emf.GetPageBitmap(1))
            {
                // Drawn through GetPageBitmap, the undrawn left half comes out white. GetPageImage
                // returns the Metafile itself, and a copy of it leaves that area transparent
                // (alpha 0).
                Assert.Equal(Color.White.ToArgb(), page.GetPixel(2, 5).ToArgb());
                Assert.Equal(Color.Lime.ToArgb(), page.GetPixel(15, 5).ToArgb());
            }
            using (Image image = emf.GetPageImage(1))
            using (var page = new Bitmap(image))
            {
                Assert.IsType<Metafile>(image);
                Assert.Equal(0, page.GetPixel(2, 5).A);
                Assert.Equal(Color.Lime.ToArgb(), page.GetPixel(15, 5).ToArgb());
            }
        }

        [Fact]
        public void ReadsMultiPageTiffPageByPage()
        {
            IFileAccess tiff = Plugins.ByClass("FileAccTiff");
            tiff.OpenFile(Plugins.Data("two-pages.tif"));
            Assert.Equal(2, tiff.GetPageCount());
            // Page 2 is 6x10 and page 1 is 8x6, so the matching sizes show that each call reads
            // its own frame rather than the first.
            using (Bitmap page = tiff.GetPageBitmap(2))
            {
                Assert.Equal(new Size(6, 10), page.Size);
                Assert.Equal(Color.Blue.ToArgb(), page.GetPixel(1, 1).ToArgb());
            }
            using (Image page = tiff.GetPageImage(1))
                Assert.Equal(new Size(8, 6), page.Size);
        }

        [Theory]
        [InlineData("FileAccBmp", ".bmp")]
        [InlineData("FileAccGif", ".gif")]
        [InlineData("FileAccExif", ".exif")]
        [InlineData("FileAccWmf", ".wmf")]
        public void SavesOnePageNumberedPagesAndEventPages(string plugin, string ext)
        {
            string dir = Plugins.TempDir();
            IFileAccess writer = FileAccessInfo.SelectFileAccessPlugin(Plugins.Create(null), ext);
            Assert.Equal(plugin, writer.GetType().Name);
            // The two pages differ in size, so the file written for page 2 can be told apart from
            // page 1.
            Bitmap first = Plugins.Page(10, 6, Color.Green), second = Plugins.Page(5, 9, Color.Red);

            // Single saves keep the plain base name; each multi-page save writes one file per
            // page, named base.0000N plus the extension.
            Assert.Equal(FileSaveReturn.SaveOK, writer.SaveFile(ref first, Path.Combine(dir, "one" + ext)));
            Assert.Equal(FileSaveReturn.SaveOK, writer.SaveFile(new SaveImageParam(first), Path.Combine(dir, "param" + ext)));
            Bitmap[] pages = { first, second };
            Assert.Equal(FileSaveReturn.SaveOK, writer.SaveFiles(ref pages, Path.Combine(dir, "many" + ext)));
            Assert.Equal(FileSaveReturn.SaveOK, writer.SaveFiles(new[] { new SaveImageParam(first), new SaveImageParam(second) }, Path.Combine(dir, "params" + ext)));
            var events = Plugins.FeedPages(writer, first, second);
            Assert.Equal(FileSaveReturn.SaveOK, writer.SaveFilesUseEvent(Path.Combine(dir, "event" + ext)));
            // The event log must show Start, one Query and Retrieve per page, and then End with
            // the result.
            Assert.Equal(new[] { "Start", "Query", "Retrieve", "Query", "Retrieve", "End:" + FileSaveReturn.SaveOK }, events);

            foreach (string name in new[] { "one", "param", "many.00002", "params.00002", "event.00002" })
                Assert.True(File.Exists(Path.Combine(dir, name + ext)), name);
            using (var img = new Bitmap(Path.Combine(dir, "event.00002" + ext)))
                Assert.Equal(new Size(5, 9), img.Size);
            // Two single files plus three two-page saves give 2 + 6 = 8 files.
            Assert.Equal(8, Directory.GetFiles(dir).Length);
        }

        [Fact]
        public void GdiSaveRulesForMissingDataCancelAndMissingImage()
        {
            string dir = Plugins.TempDir();
            IFileAccess bmp = Plugins.ByClass("FileAccBmp");
            Bitmap page = Plugins.Page(3, 3, Color.Black);

            Bitmap none = null;
            // A null bitmap, passed directly or inside SaveImageParam, gives SaveError and writes
            // no file.
            Assert.Equal(FileSaveReturn.SaveError, bmp.SaveFile(ref none, Path.Combine(dir, "none.bmp")));
            Assert.Equal(FileSaveReturn.SaveError, bmp.SaveFile(new SaveImageParam((Bitmap)null), Path.Combine(dir, "none.bmp")));
            // The first page without data stops the run; the pages before it stay written.
            Assert.Equal(FileSaveReturn.SaveError, bmp.SaveFiles(new[] { new SaveImageParam(page), new SaveImageParam((Bitmap)null) }, Path.Combine(dir, "part.bmp")));
            // Only the first page of part.bmp reaches disk, under its 1-based number 00001.
            Assert.Equal(new[] { "part.00001.bmp" }, Directory.GetFiles(dir).Select(Path.GetFileName).ToArray());

            // A cancel from the host ends the event save with OK and writes nothing more.
            IFileAccess cancelled = Plugins.ByClass("FileAccBmp");
            int asked = 0;
            cancelled.RetrieveSaveImageEvent += (s, e) => { asked++; e.Canceled = true; };
            Assert.Equal(FileSaveReturn.SaveOK, cancelled.SaveFilesUseEvent(Path.Combine(dir, "cancel.bmp")));
            // The handler runs once: the cancel stops the requests after the first one.
            Assert.Equal(1, asked);

            // A host that never hands an image is asked up to the page limit and gets the no-image result.
            IFileAccess empty = Plugins.ByClass("FileAccBmp");
            var events = Plugins.FeedPages(empty);
            Assert.Equal(FileSaveReturn.SaveError, empty.SaveFilesUseEvent(Path.Combine(dir, "empty.bmp")));
            // Exactly 999 requests, each answered without an image; with nothing written the end
            // result is SaveError.
            Assert.Equal(999, events.Count(e => e == "Retrieve"));
            Assert.Equal("End:" + FileSaveReturn.SaveError, events.Last());
            // Only part.00001.bmp remains, so neither the cancelled nor the empty event save
            // created a file.
            Assert.Single(Directory.GetFiles(dir));
        }

        [Fact]
        public void SavesJpegThroughItsDialog()
        {
            string dir = Plugins.TempDir();
            IFileAccess jpeg = FileAccessInfo.SelectFileAccessPlugin(Plugins.Create(null), ".jpg");
            Assert.True(jpeg.HasSaveDialog);
            Bitmap page = Plugins.Page(64, 48, Color.Orange);
            using (Graphics g = Graphics.FromImage(page))
                g.DrawEllipse(Pens.Navy, 5, 5, 50, 30);
            int bar = -1;

            // The answer sets the numeric quality to 5 and reads the track bar, which must follow
            // the numeric box.
            using (new DialogAnswer("SaveJpegDlg", "btnOK", dlg =>
            {
                DialogAnswer.Get<NumericUpDown>(dlg, "numJpgQuality").Value = 5;
                bar = DialogAnswer.Get<TrackBar>(dlg, "barJpgQuality").Value;
            }))
                Assert.Equal(FileSaveReturn.SaveOK, jpeg.SaveFile(ref page, Path.Combine(dir, "low.jpg")));
            Assert.Equal(5, bar);
            using (new DialogAnswer("SaveJpegDlg", "btnOK", dlg => DialogAnswer.Get<NumericUpDown>(dlg, "numJpgQuality").Value = 100))
                Assert.Equal(FileSaveReturn.SaveOK, jpeg.SaveFile(new SaveImageParam(page), Path.Combine(dir, "high.jpg")));
            // Quality 5 must yield a smaller file than quality 100 for the same page.
            Assert.True(new FileInfo(Path.Combine(dir, "low.jpg")).Length < new FileInfo(Path.Combine(dir, "high.jpg")).Length);

            Bitmap[] pages = { page, Plugins.Page(8, 8, Color.Gray) };
            // Without a callback the dialog is accepted with its current settings.
            using (new DialogAnswer("SaveJpegDlg", "btnOK"))
                Assert.Equal(FileSaveReturn.SaveOK, jpeg.SaveFiles(ref pages, Path.Combine(dir, "many.jpg")));
            using (new DialogAnswer("SaveJpegDlg", "btnOK"))
                Assert.Equal(FileSaveReturn.SaveOK, jpeg.SaveFiles(new[] { new SaveImageParam(page), new SaveImageParam(pages[1]) }, Path.Combine(dir, "params.jpg")));
            // The numbered page file must really be JPEG-encoded.
            using (var img = Image.FromFile(Path.Combine(dir, "params.00002.jpg")))
                Assert.Equal(ImageFormat.Jpeg, img.RawFormat);

            using (var answer = new DialogAnswer("SaveJpegDlg", "btnCancel"))
            {
                Assert.Equal(FileSaveReturn.SaveCancel, jpeg.SaveFile(ref page, Path.Combine(dir, "cancel.jpg")));
                // Shown confirms that the dialog appeared before the cancel came back.
                Assert.True(answer.Shown);
            }
            // No data: nothing to save, and no dialog.
            Assert.Equal(FileSaveReturn.SaveError, jpeg.SaveFile(new SaveImageParam((Bitmap)null), Path.Combine(dir, "none.jpg")));
            Assert.Equal(FileSaveReturn.SaveError, jpeg.SaveFiles(new[] { new SaveImageParam((Bitmap)null) }, Path.Combine(dir, "none.jpg")));
            // low, high, two pages of many and two of params make 6 files; the cancel and no-data
            // saves add none.
            Assert.Equal(6, Directory.GetFiles(dir).Length);
        }

        /// <summary>
        /// The using disposes the image before the count is used, releasing the file.
        /// </summary>
        static int FrameCount(string file)
        {
            using (Image img = Image.FromFile(file))
                return img.GetFrameCount(FrameDimension.Page);
        }

        [Fact]
        public void SavesTiffThroughItsDialog()
        {
            string dir = Plugins.TempDir();
            IFileAccess tiff = FileAccessInfo.SelectFileAccessPlugin(Plugins.Create(null), ".tif");
            Bitmap colour = Plugins.Page(10, 6, Color.Teal), other = Plugins.Page(4, 12, Color.Olive);
            bool multiEnabled = true;

            // One image: the multi-page choice is disabled.
            using (new DialogAnswer("SaveTiffDlg", "btnOK", dlg => multiEnabled = DialogAnswer.Get<RadioButton>(dlg, "radMulitiPage").Enabled))
                Assert.Equal(FileSaveReturn.SaveOK, tiff.SaveFile(new SaveImageParam(colour), Path.Combine(dir, "one.tif")));
            // With one image the multi-page option is disabled, and the result has one frame.
            Assert.False(multiEnabled);
            Assert.Equal(1, FrameCount(Path.Combine(dir, "one.tif")));

            Bitmap[] pages = { colour, other };
            // Choosing single-page output writes numbered files, one per image.
            using (new DialogAnswer("SaveTiffDlg", "btnOK", dlg => DialogAnswer.Get<RadioButton>(dlg, "radSinglePage").Checked = true))
                Assert.Equal(FileSaveReturn.SaveOK, tiff.SaveFiles(new[] { new SaveImageParam(colour), new SaveImageParam(other) }, Path.Combine(dir, "many.tif")));
            using (var img = Image.FromFile(Path.Combine(dir, "many.00002.tif")))
                Assert.Equal(new Size(4, 12), img.Size);

            var events = Plugins.FeedPages(tiff, Plugins.Page(3, 3, Color.Red), Plugins.Page(5, 5, Color.Blue));
            using (new DialogAnswer("SaveTiffDlg", "btnOK", dlg => DialogAnswer.Get<RadioButton>(dlg, "radSinglePage").Checked = true))
                Assert.Equal(FileSaveReturn.SaveOK, tiff.SaveFilesUseEvent(Path.Combine(dir, "event.tif")));
            // For the TIFF writer, the expected log ends after the second Retrieve, with no End
            // entry.
            Assert.Equal(new[] { "Start", "Query", "Retrieve", "Query", "Retrieve" }, events);
            using (var img = Image.FromFile(Path.Combine(dir, "event.00002.tif")))
                Assert.Equal(new Size(5, 5), img.Size);

            // The multi-page file: the first page opens it, the rest go through Image.SaveAdd, which
            // libgdiplus lacks; there the first page is written and the append fails.
            Exception appended = Record.Exception(() =>
            {
                using (new DialogAnswer("SaveTiffDlg", "btnOK"))
                    tiff.SaveFiles(ref pages, Path.Combine(dir, "multi.tif"));
            });
            // If the append threw, only the first frame is on disk; otherwise both frames are.
            Assert.True(appended == null ? FrameCount(Path.Combine(dir, "multi.tif")) == 2 : FrameCount(Path.Combine(dir, "multi.tif")) == 1);

            // Cancel in the dialog returns SaveCancel before any file is written.
            using (new DialogAnswer("SaveTiffDlg", "btnCancel"))
                Assert.Equal(FileSaveReturn.SaveCancel, tiff.SaveFiles(ref pages, Path.Combine(dir, "cancel.tif")));
            // one, two pages of many, two of event and multi make 6 files.
            Assert.Equal(6, Directory.GetFiles(dir).Length);
        }

        [Fact]
        public void TiffEventSaveReportsCancelAndFailure()
        {
            string dir = Plugins.TempDir();
            // RecordingHost keeps each log call as text in Calls, so the test can look for the
            // StackTrace entry.
            var host = new RecordingHost();
            IFileAccess tiff = Plugins.ByClass("FileAccTiff", host);
            int asked = 0;
            tiff.RetrieveSaveImageEvent += (s, e) => { asked++; e.Canceled = true; };

            // Cancel in the dialog: no page is asked for.
            using (new DialogAnswer("SaveTiffDlg", "btnCancel"))
                Assert.Equal(FileSaveReturn.SaveCancel, tiff.SaveFilesUseEvent(Path.Combine(dir, "a.tif")));
            Assert.Equal(0, asked);
            // Cancel from the host, numbered pages.
            using (new DialogAnswer("SaveTiffDlg", "btnOK", dlg => DialogAnswer.Get<RadioButton>(dlg, "radSinglePage").Checked = true))
                Assert.Equal(FileSaveReturn.SaveCancel, tiff.SaveFilesUseEvent(Path.Combine(dir, "b.tif")));
            Assert.Equal(1, asked);

            // Neither cancelled save left a file behind.
            Assert.Empty(Directory.GetFiles(dir));

            // Multi-page: libgdiplus has no Image.SaveAdd, so the first page is written, the append fails,
            // and the save reports that failure, with the exception in the host's log.
            IFileAccess multi = Plugins.ByClass("FileAccTiff", host);
            Plugins.FeedPages(multi, Plugins.Page(3, 3, Color.Red), Plugins.Page(4, 4, Color.Blue));
            using (new DialogAnswer("SaveTiffDlg", "btnOK"))
                Assert.Equal(FileSaveReturn.SaveError, multi.SaveFilesUseEvent(Path.Combine(dir, "c.tif")));
            // The failure is logged through StackTrace with its exception type name.
            Assert.Contains("StackTrace(NotImplementedException)", host.Calls);
            Assert.Equal(1, FrameCount(Path.Combine(dir, "c.tif")));
        }

        [Fact]
        public void TiffDialogCompressionFollowsPixelFormat()
        {
            IFileAccess tiff = Plugins.ByClass("FileAccTiff");
            string dir = Plugins.TempDir();
            bool monoEnabled = false, colourEnabled = true, qualityLzw = true, qualityJpeg = false;

            // libgdiplus cannot encode a 1bpp TIFF, so the mono dialog is only looked at and cancelled.
            var mono = new Bitmap(16, 16, PixelFormat.Format1bppIndexed);
            using (new DialogAnswer("SaveTiffDlg", "btnCancel", dlg =>
            {
                // A 1bpp bitmap enables the mono compression list and disables the colour one.
                monoEnabled = DialogAnswer.Get<ComboBox>(dlg, "cmbMonoType").Enabled;
                colourEnabled = DialogAnswer.Get<ComboBox>(dlg, "cmbColorType").Enabled;
            }))
                Assert.Equal(FileSaveReturn.SaveCancel, tiff.SaveFile(ref mono, Path.Combine(dir, "mono.tif")));
            Assert.True(monoEnabled);
            Assert.False(colourEnabled);

            Bitmap colour = Plugins.Page(16, 16, Color.Red);
            using (new DialogAnswer("SaveTiffDlg", "btnOK", dlg =>
            {
                monoEnabled = DialogAnswer.Get<ComboBox>(dlg, "cmbMonoType").Enabled;
                var combo = DialogAnswer.Get<ComboBox>(dlg, "cmbColorType");
                // The quality bar is disabled at the initial colour selection and enabled at index
                // 1; index 2 is left selected when OK is pressed.
                qualityLzw = DialogAnswer.Get<TrackBar>(dlg, "barJpgQuality").Enabled;
                combo.SelectedIndex = 1;
                qualityJpeg = DialogAnswer.Get<TrackBar>(dlg, "barJpgQuality").Enabled;
                combo.SelectedIndex = 2;
            }))
                Assert.Equal(FileSaveReturn.SaveOK, tiff.SaveFile(ref colour, Path.Combine(dir, "colour.tif")));
            // A colour bitmap disables the mono list.
            Assert.False(monoEnabled);
            Assert.False(qualityLzw);
            Assert.True(qualityJpeg);
        }

        [Fact]
        public void PluginCallsReachTheHostLog()
        {
            string file = Path.Combine(Plugins.TempDir(), "log.gif");
            using (Bitmap bmp = Plugins.Page(2, 2, Color.Red))
                bmp.Save(file, ImageFormat.Gif);
            var host = new RecordingHost();
            IFileAccess gif = Plugins.ByClass("FileAccGif", host);
            gif.OpenFile(file);
            gif.CloseFile();
            // OpenFile logs its argument as "fileName = " plus the path; CloseFile logs an empty
            // value; each public call is a Start and End pair.
            Assert.Equal(new[] { "StartPublicMethod(fileName = " + file + ")", "EndPublicMethod()", "StartPublicMethod()", "EndPublicMethod()" }, host.Calls);

            // An exception inside an event save goes to the host's StackTrace.
            gif.RetrieveSaveImageEvent += (s, e) => { throw new InvalidOperationException(); };
            // The exception thrown by the handler does not escape: the save answers SaveError and
            // logs it.
            Assert.Equal(FileSaveReturn.SaveError, gif.SaveFilesUseEvent(file));
            Assert.Contains("StackTrace(InvalidOperationException)", host.Calls);

            // Without a host the same calls log nothing and still work.
            IFileAccess bare = Plugins.ByClass("FileAccGif");
            // No host: these calls must not fail when there is nothing to log to.
            bare.OpenFile(file);
            bare.CloseFile();
        }
    }
}
