using System;
using System.Collections.Generic;
using System.Drawing;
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
        void Add(string method, params object[] values) { Calls.Add(method + "(" + string.Join(",", values) + ")"); }
        public void StartPublicMethod(string methodName, string value) { Add("StartPublicMethod", methodName, value); }
        public void StartPublicMethod(string value) { Add("StartPublicMethod", value); }
        public void EndPublicMethod(string methodName, string value) { Add("EndPublicMethod", methodName, value); }
        public void EndPublicMethod(string value) { Add("EndPublicMethod", value); }
        public void PublicInfoWriteline(string info) { Add("PublicInfoWriteline", info); }
        public void StartLocalMethod(string methodName, string value) { Add("StartLocalMethod", methodName, value); }
        public void EndLocalMethod(string methodName, string value) { Add("EndLocalMethod", methodName, value); }
        public void LocalInfoWriteline(string debuginfo) { Add("LocalInfoWriteline", debuginfo); }
        public void StackTrace(Exception ex) { Add("StackTrace", ex.GetType().Name); }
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
        public bool Convert(ref Image image) { return image != null; }
    }

    static class Plugins
    {
        /// <summary>The file-access plug-ins as the host gets them: FindPlugins, then CreateInstance(host).</summary>
        public static IFileAccess[] Create(IFileAccessHost host)
        {
            return FileAccessInfo.FindPlugins().Select(p => p.CreateInstance(host)).Where(p => p != null).ToArray();
        }

        public static IFileAccess ByClass(string className, IFileAccessHost host = null)
        {
            return Create(host).Single(p => p.GetType().Name == className);
        }
    }
}
