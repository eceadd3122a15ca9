/*
 * Test support for the plug-in tests. RecordingHost stands in for the host and turns each logging
 * or event call into a "Method(arg,...)" string in Calls. Plugins finds and instantiates
 * file-access plug-ins through FileAccessInfo, makes temp folders, data paths and solid-colour
 * pages, and wires a plug-in's save events to a fixed list of pages. DialogAnswer watches for a
 * plug-in's option dialog and answers it. FeedPages must be called before a save starts so its
 * handlers are attached; the returned list and Calls are then checked.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Lorvolin.SOLMEVIA.QNavi.HostFunction.QNaviCommon;
using Xunit;

namespace QNavi.Tests
{
    /// <summary>Records every logging call that a plug-in hands to its host.</summary>
    public class RecordingHost : IFileAccessHost
    {
        public readonly List<string> Calls = new List<string>();
        public Form MainForm { get { return null; } }
        /// <summary>
        /// Values are joined with commas and no quoting, so Add("EndPublicMethod", "Save", "ok")
        /// records "EndPublicMethod(Save,ok)"; a null value shows as nothing between the commas.
        /// </summary>
        void Add(string method, params object[] values) { Calls.Add(method + "(" + string.Join(",", values) + ")"); }
        public void StartPublicMethod(string methodName, string value) { Add("StartPublicMethod", methodName, value); }
        public void StartPublicMethod(string value) { Add("StartPublicMethod", value); }
        public void EndPublicMethod(string methodName, string value) { Add("EndPublicMethod", methodName, value); }
        public void EndPublicMethod(string value) { Add("EndPublicMethod", value); }
        public void PublicInfoWriteline(string info) { Add("PublicInfoWriteline", info); }
        public void StartLocalMethod(string methodName, string value) { Add("StartLocalMethod", methodName, value); }
        public void EndLocalMethod(string methodName, string value) { Add("EndLocalMethod", methodName, value); }
        public void LocalInfoWriteline(string debuginfo) { Add("LocalInfoWriteline", debuginfo); }
        /// <summary>
        /// Only the exception's type name is kept, so tests match strings like
        /// "StackTrace(IOException)" rather than messages or stack text.
        /// </summary>
        public void StackTrace(Exception ex) { Add("StackTrace", ex.GetType().Name); }
        /// <summary>
        /// The source objects are not recorded; only the event name and value go into the string.
        /// </summary>
        public void SendEventMethod(object src, string eventname, string value) { Add("SendEventMethod", eventname, value); }
        public void RecieveEventMethod(object src, object from, string eventname, string value) { Add("RecieveEventMethod", eventname, value); }
    }

    /// <summary>A small image-convert plug-in; the build copies this assembly into plugins/.</summary>
    public class InvertConvert : IImageConvert
    {
        public string Name { get { return "Invert"; } }
        public string Version { get { return "1.0"; } }
        public string Comment { get { return "test plug-in"; } }
        public Bitmap IconImage { get { return null; } }
        /// <summary>
        /// Reports success for any non-null image and leaves the image unchanged.
        /// </summary>
        public bool Convert(ref Image image) { return image != null; }
    }

    static class Plugins
    {
        /// <summary>The file-access plug-ins as the host gets them: FindPlugins, then CreateInstance(host).</summary>
        public static IFileAccess[] Create(IFileAccessHost host)
        {
            // Plug-ins whose CreateInstance returns null are dropped, so the array can be shorter
            // than the FindPlugins result.
            return FileAccessInfo.FindPlugins().Select(p => p.CreateInstance(host)).Where(p => p != null).ToArray();
        }

        public static IFileAccess ByClass(string className, IFileAccessHost host = null)
        {
            // Single throws when no plug-in or more than one has this simple type name, so a
            // missing or ambiguous class fails the test at once.
            return Create(host).Single(p => p.GetType().Name == className);
        }

        public static string TempDir()
        {
            // The "N" format gives 32 hex digits without hyphens, so each call gets its own
            // folder; nothing here deletes it.
            string dir = Path.Combine(Path.GetTempPath(), "qnavi-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }

        public static string Data(string name)
        {
            // Resolved against the test assembly's folder, so the result does not depend on the
            // working directory.
            return Path.Combine(Path.GetDirectoryName(typeof(Plugins).Assembly.Location), "data", name);
        }

        public static Bitmap Page(int width, int height, Color color)
        {
            var bmp = new Bitmap(width, height, PixelFormat.Format24bppRgb);
            using (Graphics g = Graphics.FromImage(bmp))
                g.Clear(color);
            return bmp;
        }

        /// <summary>
        /// Hands the pages to a plug-in's save events in order, recording every event raised.
        /// </summary>
        public static List<string> FeedPages(IFileAccess plugin, params Image[] pages)
        {
            var events = new List<string>();
            int next = 0;
            plugin.StartSaveImageEvent += (s, e) => events.Add("Start");
            plugin.QuerySaveImageEvent += (s, e) => events.Add("Query");
            plugin.RetrieveSaveImageEvent += (s, e) =>
            {
                events.Add("Retrieve");
                // Once every page has been handed out, further Retrieve calls get a null image.
                e.Image = next < pages.Length ? pages[next] : null;
                next++;
                // With two pages, the first Retrieve hands out page 0 with next 1 and HasMorePage
                // true; the second hands out page 1 with next 2 and HasMorePage false.
                e.HasMorePage = next < pages.Length;
            };
            plugin.EndSaveImageEvent += (s, e) => events.Add("End:" + e.Return);
            // The list fills as the plug-in raises events; the handlers stay attached to the
            // plug-in.
            return events;
        }
    }

    /// <summary>
    /// Answers a plug-in's option dialog from the test thread: a timer, running in the dialog's own
    /// message loop, finds the open form, lets the test set its controls, then clicks a button.
    /// </summary>
    sealed class DialogAnswer : IDisposable
    {
        /// <summary>
        /// A Windows Forms timer ticks on the UI thread's message loop, so it keeps firing while a
        /// modal dialog's own loop is pumping.
        /// </summary>
        readonly Timer _timer = new Timer { Interval = 50 };
        public bool Shown;

        public DialogAnswer(string formName, string button, Action<Form> choose = null)
        {
            _timer.Tick += (s, e) =>
            {
                // The Visible check skips a form that exists but has not been shown yet.
                Form dlg = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Name == formName && f.Visible);
                if (dlg == null)
                    return;
                // Stopped before the click so the dialog is answered only once.
                _timer.Stop();
                Shown = true;
                if (choose != null)
                    choose(dlg);
                Get<Button>(dlg, button).PerformClick();
            };
            _timer.Start();
        }

        public static T Get<T>(Form dlg, string name) where T : Control
        {
            // Find searches nested containers too; Single requires exactly one control with that
            // name.
            return (T)dlg.Controls.Find(name, true).Single();
        }

        public void Dispose()
        {
            // Disposing also stops the timer, so a dialog that never appeared stays unanswered and
            // Shown stays false.
            _timer.Dispose();
        }
    }
}
