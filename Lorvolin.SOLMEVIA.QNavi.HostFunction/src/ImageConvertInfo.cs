/*
 * Discovers image-convert plugins by loading each DLL directly inside the "plugins" folder next to
 * this assembly. It keeps the path and full class name of every public, non-abstract class that
 * implements IImageConvert. CreateInstance loads the assembly again from the stored path to build
 * a live converter. SelectImageConvertPlugin then picks one converter from an array of them by its
 * Name.
 */
using System;
using System.Reflection;
using System.IO;
using System.Collections;
using System.Security.Permissions;

namespace Lorvolin.SOLMEVIA.QNavi.HostFunction.QNaviCommon
{
    /// <summary>
    /// 画像処理コンバートプラグインクラス
    /// </summary>
    [PermissionSet(SecurityAction.LinkDemand, Name = "FullTrust")]
    [PermissionSet(SecurityAction.InheritanceDemand, Name = "FullTrust")]
    public class ImageConvertInfo
    {
        string _location;
        /// <summary>
        /// Both fields are set only by the private constructor, so entries come only from
        /// FindPlugins.
        /// </summary>
        string _className;

        /// <summary>
        /// プラグインの配置場所
        /// </summary>
        public string Location
        {
            get
            {
                return _location;
            }
        }

        /// <summary>
        /// プラグインのクラスフルネーム
        /// </summary>
        public string ClassName
        {
            get
            {
                return _className;
            }
        }

        /// <summary>
        /// ファイルパスコンストラクタ
        /// </summary>
        /// <param name="path"></param>
        /// <param name="cls"></param>
        private ImageConvertInfo(string path, string cls)
        {
            _location = path;
            _className = cls;
        }

        /// <summary>
        /// プラグイン検索
        /// ｐｌｕｇｉｎフォルダ直下のインターフェイスを継承するクラスを返す
        /// </summary>
        /// <returns></returns>
        public static ImageConvertInfo[] FindPlugins()
        {
            ArrayList plugins = new ArrayList();
            //インタフェースの名前
            string interfaceName = typeof(IImageConvert).FullName;

            //このアセンブリの置かれているフォルダを調べる
            string baseFolder = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);

            //sub Folder
            baseFolder = Path.Combine(baseFolder, "plugins");

            // A missing folder throws, while an empty one yields an empty array.
            if (Directory.Exists(baseFolder) == false)
                throw new ApplicationException("プラグインフォルダ\"" + baseFolder + "\"が見つかりませんでした。");

            //すべてのアセンブリファイルを取得
            string[] assemblyFiles = Directory.GetFiles(baseFolder, "*.dll");
            foreach (string assemblyFile in assemblyFiles)
            {
                // Any failure for one file, such as a DLL that is not a .NET assembly, skips that
                // file silently.
                try
                {
                    //アセンブリをロードする
                    Assembly assembly = Assembly.LoadFrom(assemblyFile);
                    //アセンブリから型情報のリストを取得する
                    Type[] types = assembly.GetTypes();
                    // One DLL can add several entries, one per class implementing the interface,
                    // which is matched by its full name.
                    foreach (Type t in types)
                    {
                        //型がクラスかどうか、publicか、抽象型出ないか調べる
                        if (t.IsClass && t.IsPublic && !t.IsAbstract)
                            //指定したクラスがインターフェイスを継承しているか
                            if (t.GetInterface(interfaceName) != null)
                            {
                                //プラグインとして追加
                                plugins.Add(new ImageConvertInfo(assemblyFile, t.FullName));
                            }
                    }
                }
                catch
                {
                }
            }
            return (ImageConvertInfo[])plugins.ToArray(typeof(ImageConvertInfo));
        }

        /// <summary>
        /// ファイルタイプインスタンス生成
        /// </summary>
        /// <returns></returns>
        public IImageConvert CreateInstance()
        {
            try
            {
                //アセンブリをロード
                Assembly assembly = Assembly.LoadFrom(this.Location);
               
                // Returns null on any failure. This includes a class name that
                // Assembly.CreateInstance cannot find and an object that is not an IImageConvert.
                return (IImageConvert)assembly.CreateInstance(this.ClassName);
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// プラグイン名から変換プラグインを返す
        /// </summary>
        /// <param name="plugins"></param>
        /// <param name="name"></param>
        /// <returns></returns>
        public static IImageConvert SelectImageConvertPlugin(IImageConvert[] plugins, string name)
        {
            foreach (IImageConvert plugin in plugins)
            {
                // The first plugin whose Name equals name, ignoring case under the current
                // culture, is returned. With no match the result is null.
                if (plugin.Name.Equals(name, StringComparison.CurrentCultureIgnoreCase))
                {
                    return plugin;
                }
            }
            return null;
        }
    }
}
