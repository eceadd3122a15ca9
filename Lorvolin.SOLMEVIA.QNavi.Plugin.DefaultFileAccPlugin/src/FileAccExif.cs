//==============================================================================
// FileAccExif class : ファイルアクセス（EXIF）クラス
//==============================================================================
using System.Security.Permissions;
using Lorvolin.SOLMEVIA.QNavi.HostFunction;
using QNaviCommon = Lorvolin.SOLMEVIA.QNavi.HostFunction.QNaviCommon;

namespace Lorvolin.SOLMEVIA.QNavi.Plugin.DefaultFileAccPlugin
{
    /// <summary>
    /// EXIFファイルアクセスクラスです。
    /// [機能]
    /// EXIF形式のファイルアクセスを行います。
    /// </summary>
    // 信頼範囲 : フルトラスト
    [PermissionSet(SecurityAction.InheritanceDemand, Name = "FullTrust")]
    [PermissionSet(SecurityAction.LinkDemand, Name = "FullTrust")]
    public class FileAccExif : FileAccGDIPlus
	{
        //-------------------------------------------------------
        // 定数定義
        //-------------------------------------------------------
        private const string Exif_Name = "Access plugin for EXIF";
        /// <summary>
        /// Reported as the plugin version through _Version in the constructor.
        /// </summary>
        private const string Exif_Version = "1.00.000";
        private const string Exif_Comment = "access for EXIF file";
        /// <summary>
        /// Wildcard pattern assigned to both the open and the save extension, so opening and saving
        /// share one pattern.
        /// </summary>
        private const string Exif_Extension = "*.EXIF";
        /// <summary>
        /// Display label paired with the pattern above; it is likewise shared by the open and save
        /// sides.
        /// </summary>
        private const string Exif_ExtComment = "Exif file(*.exif)";

        /// <summary>
        /// 圧縮可能区分を取得します。
        /// 
        /// </summary>
        /// <returns>trueのとき、圧縮可能</returns>
        public override bool ReCompressFlag
        {
            get
            {
                // Returns true whatever image is being handled, so recompression is always
                // reported as possible for EXIF.
                return true;
            }
        }

        /// <summary>
        /// 保存ファイル形式を取得します。
        /// 
        /// </summary>
        public override QNaviCommon.FileAccessType WriteFileType
        {
            get
            {
                // The same value as ReadFileType, so the read and write formats of this plugin
                // match.
                return QNaviCommon.FileAccessType.Exif;
            }
        }

        /// <summary>
        /// 読み込みファイル形式を取得します。
        /// 
        /// </summary>
        public override QNaviCommon.FileAccessType ReadFileType
        {
            get
            {
                // Kept equal to WriteFileType; changing only one would give the plugin different
                // read and write formats.
                return QNaviCommon.FileAccessType.Exif;
            }
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public FileAccExif()
            : base()
        {
            // Runs after the base constructor, so these assignments replace whatever the base put
            // in the descriptive fields.
            _Name                     = Exif_Name;
            _Version                  = Exif_Version;
            _Comment                  = Exif_Comment;
            _OpenExtension            = Exif_Extension;
            _OpenExtComment           = Exif_ExtComment;
            // Both save fields are set here as well as the open ones, which gives this plugin a
            // save extension and label; the GIF and WMF plugins leave them untouched.
            _SaveExtension            = Exif_Extension;    
            _SaveExtComment           = Exif_ExtComment;
        }          

	}
}
