/*
 * Finds file-access plugins by loading every DLL in a "plugins" folder beside this assembly. For
 * each public, non-abstract class that implements IFileAccess it records the assembly path and the
 * full class name. CreateInstance later turns a recorded entry into a live IFileAccess by loading
 * that path again. The static filter helpers then work over an array of such instances. The
 * save-filter string and the numeric lookup walk SaveFileFilters in the same order, so a filter's
 * position in the string matches its index in the lookup.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Lorvolin.SOLMEVIA.QNavi.HostFunction.QNaviCommon;
using System.IO;
using System.Collections;
using System.Security.Permissions;




namespace Lorvolin.SOLMEVIA.QNavi.HostFunction.QNaviCommon
{
    /// <summary>
    /// ファイル操作プラグインクラス
    /// </summary>
    /// <remarks>
    /// プラグインはフォルダ'\plugins'から検索する
    /// </remarks>
    [PermissionSet(SecurityAction.InheritanceDemand, Name = "FullTrust")]
    [PermissionSet(SecurityAction.LinkDemand, Name = "FullTrust")]
    public class FileAccessInfo
    {
        /// <summary>
        /// Set only by the private constructor, so entries come only from FindPlugins and never
        /// change afterwards.
        /// </summary>
        string _location;
        string _className;
        private const string PLUGINS_FOLDER = "plugins";
        private const string ERROR_PLUGINS_FOLDER_IS_NOT_EXIST = "plugins folder is not exist";

        /// <summary>
        /// プラグインの配置場所
        /// </summary>
        public string Location
        {
            get { return _location; }
        }

        /// <summary>
        /// プラグインのクラスフルネーム
        /// </summary>
        public string ClassName
        {
            get { return _className; }
        }

        /// <summary>
        /// ファイルパスコンストラクタ
        /// </summary>
        /// <param name="path"></param>
        /// <param name="cls"></param>
        private FileAccessInfo(string path, string cls)
        {
            _location = path;
            _className = cls;
        }

        /// <summary>
        /// プラグイン検索
        /// ｐｌｕｇｉｎフォルダ直下のインターフェイスを継承するクラスを返す
        /// </summary>
        /// <returns></returns>
        public static FileAccessInfo[] FindPlugins()
        {
            ArrayList plugins = new ArrayList();
            //インタフェースの名前
            string interfaceName = typeof(IFileAccess).FullName;

            //このアセンブリの置かれているフォルダを調べる
            string baseFolder = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);

            //sub Folder
            baseFolder = Path.Combine(baseFolder, PLUGINS_FOLDER);

            // A missing folder is raised to the caller as an exception, while an empty folder just
            // yields an empty array.
            if (Directory.Exists(baseFolder) == false)
                throw new ApplicationException(ERROR_PLUGINS_FOLDER_IS_NOT_EXIST + "( " + baseFolder + " )");

            //すべてのアセンブリファイルを取得
            string[] assemblyFiles = Directory.GetFiles(baseFolder, "*.dll");
            foreach (string assemblyFile in assemblyFiles)
            {
                // Any failure for one file, such as a DLL that is not a .NET assembly or types
                // that fail to load, drops that whole file, and the search goes on with the next
                // one.
                try
                {
                    //アセンブリをロードする
                    Assembly assembly = Assembly.LoadFrom(assemblyFile);
                    //アセンブリから型情報のリストを取得する
                    Type[] types = assembly.GetTypes();
                    // The interface is matched by its full name. One DLL can add several entries,
                    // one per qualifying class.
                    foreach (Type t in types)
                    {
                        //型がクラスかどうか、publicか、抽象型出ないか調べる
                        if (t.IsClass && t.IsPublic && !t.IsAbstract)
                            //指定したクラスにインターフェイFileTypeを継承しているか
                            if (t.GetInterface(interfaceName) != null)
                            {
                                //プラグインとして追加
                                plugins.Add(new FileAccessInfo(assemblyFile, t.FullName));
                            }
                    }
                }
                catch
                {
                }
            }
            return (FileAccessInfo[])plugins.ToArray(typeof(FileAccessInfo));
        }

        /// <summary>
        /// プラグイン検索(List)
        /// ｐｌｕｇｉｎフォルダ直下のインターフェイスを継承するクラスを返す
        /// "FindPlugins"のList版
        /// </summary>
        /// <returns></returns>
        public static List<FileAccessInfo> FindPluginsList()
        {
            // Any exception from FindPlugins, such as the missing-folder one, passes through
            // unchanged.
            FileAccessInfo[] plugInArray = FindPlugins();
            List<FileAccessInfo> plugInList = new List<FileAccessInfo>();
            plugInList.Capacity = plugInArray.Length;
            foreach (FileAccessInfo fileAccInfo in plugInArray)
            {
                plugInList.Add(fileAccInfo);
            }
            return plugInList;
        }

        /// <summary>
        /// ファイルタイプインスタンス生成
        /// </summary>
        /// <returns></returns>
        public IFileAccess CreateInstance()
        {
            // Any failure, including a failed cast, yields null instead of an exception.
            // Assembly.CreateInstance also returns null when the class name is not found.
            try
            {
                //アセンブリをロード
                Assembly assembly = Assembly.LoadFrom(this.Location);
                return (IFileAccess)assembly.CreateInstance(this.ClassName);
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// ファイルタイプインスタンス生成
        /// </summary>
        /// <returns></returns>
        public IFileAccess CreateInstance(IFileAccessHost iLogFile)
        {
            try
            {
                //アセンブリをロード
                Assembly assembly = Assembly.LoadFrom(this.Location);
                // If the class is not found, ife is null, so setting the host throws and the catch
                // returns null. Callers therefore get either a plugin with its host already
                // attached or null.
                IFileAccess ife = (IFileAccess)assembly.CreateInstance(this.ClassName);
                ife.FileAccHost = iLogFile;
                return ife;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// プラグイン名から保存OpenファイルダイアログとSaveファイルダイアログのﾌｨﾙﾀを返す
        /// SaveFileDialogのﾌｨﾙﾀを返す
        /// </summary>
        /// <param name="plugins"></param>
        /// <returns></returns>
        public static string GetSaveFileDialogFilter(IFileAccess[] plugins)
        {
            string filterExt = "";
            foreach (IFileAccess plugin in plugins)
            {
                if (plugin.SaveFileFilters != null)
                {
                    // Example: filters "JPEG(*.jpg)|*.jpg" and "Bitmap(*.bmp)|*.bmp" give
                    // "JPEG(*.jpg)|*.jpg|Bitmap(*.bmp)|*.bmp". The separator goes only between
                    // entries, and plugins with null filters add nothing.
                    foreach (FileFilter filter in plugin.SaveFileFilters)
                        filterExt += (filterExt.Length != 0 ? "|" + filter.Filter : filter.Filter);
                }
            }
            return filterExt;
        }

        /// <summary>
        /// プラグイン名から保存OpenファイルダイアログとSaveファイルダイアログのﾌｨﾙﾀを返す
        /// OpenFileDialogのﾌｨﾙﾀを返す
        /// </summary>
        /// <param name="plugins"></param>
        /// <returns></returns>
        public static string GetOpenFileDialogFilter(IFileAccess[] plugins)
        {
            string filterExt = "";
            foreach (IFileAccess plugin in plugins)
            {
                if (plugin.OpenFileFilters != null)
                {
                    foreach (FileFilter filter in plugin.OpenFileFilters)
                        filterExt += (filterExt.Length != 0 ? ";" + filter.FileExt : filter.FileExt);
                }
            }
            // All open extensions are merged into one labelled entry. For example, "*.jpg" and
            // "*.bmp" give the label text "(*.jpg;*.bmp)" and the pattern "*.jpg;*.bmp". With no
            // filters the pattern is empty.
            return "イメージ(" + filterExt + ")|" + filterExt;
        }

        /// <summary>
        /// プラグイン名から保存ﾌｧｲﾙﾀｲﾌﾟプラグインを返す
        /// </summary>
        /// <param name="plugins"></param>
        /// <param name="no"></param>
        /// <returns></returns>
        public static IFileAccess SelectFileAccessPlugin(IFileAccess[] plugins, int no)
        {
            // no counts from zero across every save filter of every plugin, in the order
            // GetSaveFileDialogFilter joins them. Example: plugin A has two filters and B has one.
            // Then no 0 or 1 gives A, 2 gives B, and 3 or any negative no gives null.
            int count = 0;
            foreach (IFileAccess accs in plugins)
            {
                // Skipping null filter lists here mirrors the filter string, which keeps the two
                // counts in step.
                if (accs.SaveFileFilters == null)
                    continue;
                foreach (FileFilter filter in accs.SaveFileFilters)
                {
                    if (count == no)
                    {
                        return accs;
                    }
                    count ++;
                }
            }
            return null;
        }

        /// <summary>
        /// プラグイン名から保存ﾌｧｲﾙﾀｲﾌﾟプラグインを返す
        /// </summary>
        /// <param name="plugins"></param>
        /// <param name="extention"></param>
        /// <returns></returns>
        public static IFileAccess SelectFileAccessPlugin(IFileAccess[] plugins, string extention)
        {
            foreach (IFileAccess accs in plugins)
            {
                if (accs.SaveFileFilters != null)
                {
                    foreach (FileFilter filter in accs.SaveFileFilters)
                    {
                        // DotExtension has a leading dot, so extention needs one too. ".JPG"
                        // matches a "jpg" filter because case is ignored, while plain "jpg"
                        // matches nothing. The first matching plugin in array order wins.
                        if (filter.DotExtension.Equals(extention, StringComparison.CurrentCultureIgnoreCase))
                        {
                            return accs;
                        }
                    }
                }
            }
            return null;
        }
    }
}
