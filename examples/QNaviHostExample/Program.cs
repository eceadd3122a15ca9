/*
 * A command-line host that loads the file-access plug-ins, lists them with their open and save
 * dialog filters, and then converts one image file into another. The plug-in that reads the input
 * is chosen by the input's extension, and the one that writes the output by the output's
 * extension. Every plug-in is created with one ConsoleHost, so their log calls print to the
 * console. All pages are read into memory before writing starts. A multi-page writer pulls them
 * through events; otherwise one page goes to SaveFile and several go to SaveFiles.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Lorvolin.SOLMEVIA.QNavi.HostFunction.QNaviCommon;

namespace QNaviHostExample
{
    /// <summary>
    /// コンソールのホスト: プラグインからのログ呼び出しを1行ずつ表示する
    /// </summary>
    class ConsoleHost : IFileAccessHost
    {
        // コンソールのホストにはメインウィンドウがない
        public Form MainForm { get { return null; } }

        /// <summary>
        /// Prints one line with the method name and its values joined by commas, e.g.
        /// ("EndLocalMethod", "Open", "ok") prints [log] EndLocalMethod(Open, ok); string.Join
        /// writes a null value as empty text.
        /// </summary>
        static void Log(string method, params object[] values)
        {
            Console.WriteLine("[log] " + method + "(" + string.Join(", ", values) + ")");
        }

        public void StartPublicMethod(string methodName, string value) { Log("StartPublicMethod", methodName, value); }
        public void StartPublicMethod(string value) { Log("StartPublicMethod", value); }
        public void EndPublicMethod(string methodName, string value) { Log("EndPublicMethod", methodName, value); }
        public void EndPublicMethod(string value) { Log("EndPublicMethod", value); }
        public void PublicInfoWriteline(string info) { Log("PublicInfoWriteline", info); }
        public void StartLocalMethod(string methodName, string value) { Log("StartLocalMethod", methodName, value); }
        public void EndLocalMethod(string methodName, string value) { Log("EndLocalMethod", methodName, value); }
        public void LocalInfoWriteline(string debuginfo) { Log("LocalInfoWriteline", debuginfo); }
        /// <summary>
        /// The exception is printed through its ToString text, so its whole description lands in
        /// the log output.
        /// </summary>
        public void StackTrace(Exception ex) { Log("StackTrace", ex); }
        public void SendEventMethod(object src, string eventname, string value) { Log("SendEventMethod", src, eventname, value); }
        public void RecieveEventMethod(object src, object from, string eventname, string value) { Log("RecieveEventMethod", src, from, eventname, value); }
    }

    class Program
    {
        /// <summary>
        /// Returns 1 for wrong arguments, a missing input or no matching plug-in, and 0 after any
        /// save attempt.
        /// </summary>
        static int Main(string[] args)
        {
            if (args.Length != 2)
            {
                Console.WriteLine("usage: QNaviHostExample <input> <output>");
                return 1;
            }
            string input = args[0];
            string output = args[1];

            // plugins フォルダのプラグインを探し、ホストを渡して生成する
            IFileAccessHost host = new ConsoleHost();
            List<IFileAccess> found = new List<IFileAccess>();
            // A null from CreateInstance is skipped, so the array holds only plug-ins that were
            // created.
            foreach (FileAccessInfo info in FileAccessInfo.FindPlugins())
            {
                IFileAccess plugin = info.CreateInstance(host);
                if (plugin == null)
                    continue;
                found.Add(plugin);
                Console.WriteLine("plugin: " + plugin.Name + " " + plugin.Version + " MultiPageFlag=" + plugin.MultiPageFlag);
            }
            IFileAccess[] plugins = found.ToArray();
            Console.WriteLine("open filter: " + FileAccessInfo.GetOpenFileDialogFilter(plugins));
            Console.WriteLine("save filter: " + FileAccessInfo.GetSaveFileDialogFilter(plugins));
            // Image-convert plug-ins are only listed; they get no host and take no part in the
            // conversion below.
            foreach (ImageConvertInfo info in ImageConvertInfo.FindPlugins())
            {
                IImageConvert convert = info.CreateInstance();
                if (convert != null)
                    Console.WriteLine("convert plugin: " + convert.Name);
            }

            // This check comes after discovery, so the plug-in listing is printed even when the
            // input is missing.
            if (!File.Exists(input))
            {
                Console.WriteLine("input not found: " + input);
                return 1;
            }
            // Selection uses the extension with its leading dot, exactly as Path.GetExtension
            // returns it.
            IFileAccess reader = FileAccessInfo.SelectFileAccessPlugin(plugins, Path.GetExtension(input));
            IFileAccess writer = FileAccessInfo.SelectFileAccessPlugin(plugins, Path.GetExtension(output));
            if (reader == null || writer == null)
            {
                // Only one extension is reported: the input's when no reader was found, otherwise
                // the output's.
                Console.WriteLine("no plug-in takes " + Path.GetExtension(reader == null ? input : output));
                return 1;
            }

            // 読み込み
            reader.OpenFile(input);
            int count = reader.GetPageCount();
            Console.WriteLine("read " + input + " with " + reader.Name + ": " + count + " page(s)");
            Bitmap[] pages = new Bitmap[count];
            for (int i = 0; i < count; i++)
            {
                // Pages are numbered from 1 in the plug-in interface, so array slot i holds page i
                // + 1.
                pages[i] = reader.GetPageBitmap(i + 1);
                Console.WriteLine("page " + (i + 1) + ": " + pages[i].Width + "x" + pages[i].Height);
            }

            // 保存
            Console.WriteLine("save " + output + " with " + writer.Name);
            FileSaveReturn result;
            if (writer.MultiPageFlag)
            {
                // Counts the pages already handed out; the handler captures it and keeps it across
                // calls.
                int next = 0;
                writer.RetrieveSaveImageEvent += delegate(object sender, RetrieveSaveImageEventArgs e)
                {
                    // With two pages, the first call gives pages[0], Page 1 and HasMorePage true;
                    // the second gives pages[1], Page 2 and false; any further call hands a null
                    // image instead of indexing past the array.
                    e.Image = next < pages.Length ? pages[next] : null;
                    e.Page = ++next;
                    e.HasMorePage = next < pages.Length;
                };
                writer.EndSaveImageEvent += delegate(object sender, EndSaveImageEventArgs e)
                {
                    Console.WriteLine("EndSaveImageEvent: " + e.Return);
                };
                // The handlers must be attached before this call, because the writer pulls its
                // pages through them during the save.
                result = writer.SaveFilesUseEvent(output);
            }
            else if (pages.Length == 1)
            {
                result = writer.SaveFile(ref pages[0], output);
            }
            else
            {
                // Used for two or more pages, and also for zero pages, since only a count of
                // exactly 1 takes the SaveFile branch.
                result = writer.SaveFiles(ref pages, output);
            }
            Console.WriteLine("result: " + result);
            // The save result is only printed, so this returns 0 even after SaveError or
            // SaveCancel.
            return 0;
        }
    }
}
