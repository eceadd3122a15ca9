/*
 * Tests for plug-in discovery and selection. They find file-access and image-convert plug-ins in
 * the plugins folder, create them with or without a host, build the open and save dialog filters,
 * and pick a plug-in by save-filter index, by extension or by name. Plugins.Create is the shared
 * helper that the other test classes also use to build file-access plug-ins.
 */
using System;
using System.IO;
using System.Linq;
using Lorvolin.SOLMEVIA.QNavi.HostFunction.QNaviCommon;
using Xunit;

namespace QNavi.Tests
{
    public class HostFunctionTests
    {
        [Fact]
        public void FindsAndCreatesFileAccessPluginsWithAndWithoutHost()
        {
            var host = new RecordingHost();
            FileAccessInfo[] infos = FileAccessInfo.FindPlugins();
            // The array and list forms of discovery must find the same number of plug-ins.
            Assert.Equal(infos.Length, FileAccessInfo.FindPluginsList().Count);

            IFileAccess[] plugins = Plugins.Create(host);
            var names = plugins.Select(p => p.GetType().Name).ToArray();
            foreach (var cls in new[] { "FileAccBmp", "FileAccEmf", "FileAccExif", "FileAccGif", "FileAccJpeg", "FileAccTiff", "FileAccWmf", "PdfFileAccD2F" })
                Assert.Contains(cls, names);
            // The host passed at creation is kept as FileAccHost on every plug-in.
            Assert.All(plugins, p => Assert.Same(host, p.FileAccHost));

            // The parameterless CreateInstance leaves FileAccHost null.
            IFileAccess bare = infos.First(i => i.ClassName.EndsWith(".FileAccGif")).CreateInstance();
            Assert.Equal("Access plugin for GIF", bare.Name);
            Assert.Null(bare.FileAccHost);
        }

        [Fact]
        public void DllThatFailsToLoadAddsNothing()
        {
            int before = FileAccessInfo.FindPlugins().Length;
            string plugins = Path.Combine(Path.GetDirectoryName(typeof(FileAccessInfo).Assembly.Location), "plugins");
            string broken = Path.Combine(plugins, "broken.dll");
            // A text file named .dll must be skipped by both discovery calls; the finally removes
            // it so later tests find the folder as before.
            File.WriteAllText(broken, "not an assembly");
            try
            {
                Assert.Equal(before, FileAccessInfo.FindPlugins().Length);
                Assert.Single(ImageConvertInfo.FindPlugins());
            }
            finally
            {
                File.Delete(broken);
            }
        }

        [Fact]
        public void BuildsDialogFiltersAndSelectsSavePlugin()
        {
            IFileAccess[] plugins = Plugins.Create(null);
            // FileAccBase has no filters at all: it is left out of both strings and of the index count.
            Assert.Contains(plugins, p => p.SaveFileFilters == null);

            // The plug-in DLLs are found in directory order, so only the sets are compared.
            string open = FileAccessInfo.GetOpenFileDialogFilter(plugins);
            // The pattern list is the text after the first '|'; the description must repeat that
            // list in parentheses.
            string patterns = open.Substring(open.IndexOf('|') + 1);
            Assert.Equal("イメージ(" + patterns + ")|" + patterns, open);
            // Patterns are joined by ';' across plug-ins, while one plug-in's several extensions
            // are joined by ','.
            Assert.Equal(new[] { "*.BMP", "*.EMF", "*.EXIF", "*.GIF", "*.JPG,*.JPEG", "*.PDF", "*.TIF,*.TIFF", "*.WMF" },
                patterns.Split(';').OrderBy(p => p, StringComparer.Ordinal));

            string save = FileAccessInfo.GetSaveFileDialogFilter(plugins);
            string[] parts = save.Split('|');
            // 16 parts are 8 description and pattern pairs, one for each plug-in with save
            // filters.
            Assert.Equal(16, parts.Length);
            Assert.Contains("Bitmap image file(*.bmp)|*.BMP|", save + "|");

            // Index n is the (n+1)th pair of the save filter string.
            for (int i = 0; i < parts.Length / 2; i++)
            {
                IFileAccess byIndex = FileAccessInfo.SelectFileAccessPlugin(plugins, i);
                // The pattern "*.BMP" without its first character gives ".BMP", which must equal
                // that plug-in's first DotExtension.
                Assert.Equal(parts[2 * i + 1].Substring(1), byIndex.SaveFileFilters[0].DotExtension);
            }
            // Both an index one past the last pair and -1 return null.
            Assert.Null(FileAccessInfo.SelectFileAccessPlugin(plugins, parts.Length / 2));
            Assert.Null(FileAccessInfo.SelectFileAccessPlugin(plugins, -1));

            Assert.Equal("FileAccGif", FileAccessInfo.SelectFileAccessPlugin(plugins, ".gif").GetType().Name);
            // Extension matching ignores case but requires the leading dot, so "gif" finds
            // nothing.
            Assert.Equal("FileAccTiff", FileAccessInfo.SelectFileAccessPlugin(plugins, ".TIF").GetType().Name);
            Assert.Null(FileAccessInfo.SelectFileAccessPlugin(plugins, "gif"));
            Assert.Null(FileAccessInfo.SelectFileAccessPlugin(plugins, ".xyz"));
        }

        [Fact]
        public void FindsImageConvertPluginsAndSelectsByName()
        {
            IImageConvert[] converts = ImageConvertInfo.FindPlugins().Select(i => i.CreateInstance()).ToArray();
            Assert.Single(converts);
            // Name matching ignores case as well.
            Assert.Equal("Invert", ImageConvertInfo.SelectImageConvertPlugin(converts, "INVERT").Name);
            Assert.Null(ImageConvertInfo.SelectImageConvertPlugin(converts, "Sharpen"));
        }
    }
}
