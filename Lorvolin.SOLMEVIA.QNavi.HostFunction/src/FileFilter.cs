/*
 * Holds one dialog filter as a display name and a bare extension, and derives the forms other code
 * needs: ".ext" for matching a typed extension, "*.ext" for open-dialog patterns, and "name|*.ext"
 * for save-dialog entries. The extension is kept without any "*." prefix, so each derived form
 * adds its own.
 */
using System;
using System.Security.Permissions;

namespace Lorvolin.SOLMEVIA.QNavi.HostFunction.QNaviCommon
{
    /// <summary>
    /// ファイルフィルタクラス
    /// </summary>
    [PermissionSet(SecurityAction.LinkDemand, Name = "FullTrust")]
    [PermissionSet(SecurityAction.InheritanceDemand, Name = "FullTrust")]
    public class FileFilter
    {
        string _name;
        string _extension;

        /// <summary>
        /// 名称
        /// </summary>
        public string Name
        {
            get
            {
                return _name;
            }
        }

        /// <summary>
        /// 拡張子
        /// </summary>
        public string Extension
        {
            get
            {
                return _extension;
            }
        }

        /// <summary>
        /// 拡張子(.付き)
        /// </summary>
        public string DotExtension
        {
            get
            {
                return "." + _extension;
            }
        }

        /// <summary>
        /// 拡張子(ﾌｧｲﾙ名付き)
        /// </summary>
        public string FileExt
        {
            get
            {
                return "*." + _extension;
            }
        }

        /// <summary>
        /// OpenFileDialogとSaveFileDialogのﾌｨﾙﾀかけ用
        /// </summary>
        public string Filter
        {
            get
            {
                return _name + "|*." + _extension; 
            }
        }

        /// <summary>
        /// ファイルフィルタクラスコンストラクタ
        /// </summary>
        /// <param name="name"></param>
        /// <param name="extension"></param>
        public FileFilter(string name, string extension)
        {
            _name = name;
            // Example: "*.jpg" gives index 0 and stores "jpg", while "jpg" gives -1 and is stored
            // as is. Only the text after the first "*." is kept.
            int index = extension.IndexOf("*.", StringComparison.CurrentCultureIgnoreCase);
            //"*."付きで指定された場合は、"*."より後ろの拡張子だけを登録する
            _extension = (index != -1) ? extension.Substring(index + 2) : extension;
        }

        public FileFilter(string name, FileAccessType type)
        {
            // For NONE both fields stay null.
            if ( type != FileAccessType.NONE)
            {
                // The lowered enum member name becomes the extension. For example, BMP gives
                // "bmp", and a name of "Bitmap" becomes "Bitmap(*.bmp)". FileExt is read only
                // after _extension is set.
                _extension = type.ToString().ToLower();
                _name = name + "(" + this.FileExt + ")";
            }
        }

        /// <summary>
        /// 色情報フラグ
        /// </summary>
        public enum ColorType
        {
            mono = 0x0001,
            color = 0x0002,
            photo = 0x0004,
        }
    }
}
