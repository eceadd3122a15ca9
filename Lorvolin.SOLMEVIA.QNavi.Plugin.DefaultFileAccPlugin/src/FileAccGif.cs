//==============================================================================
// FileAccGif class : ファイルアクセス（GIF形式）クラス
//==============================================================================
using System.Security.Permissions;
using Lorvolin.SOLMEVIA.QNavi.HostFunction;
using QNaviCommon = Lorvolin.SOLMEVIA.QNavi.HostFunction.QNaviCommon;

namespace Lorvolin.SOLMEVIA.QNavi.Plugin.DefaultFileAccPlugin
{
	/// <summary>
    /// GIFファイルアクセスクラスです。
	/// [機能]
    /// GIF形式のファイルアクセスを行います。
	/// </summary>
    // 信頼範囲 : フルトラスト
    [PermissionSet(SecurityAction.LinkDemand, Name = "FullTrust")]
    [PermissionSet(SecurityAction.InheritanceDemand, Name = "FullTrust")]
    public class FileAccGif : FileAccGDIPlus
	{
        //-------------------------------------------------------
        // 定数定義
        //-------------------------------------------------------
        private const string Gif_Name = "Access plugin for GIF";
        /// <summary>
        /// Reported as the plugin version through _Version in the constructor.
        /// </summary>
        private const string Gif_Version = "1.00.000";
        private const string Gif_Comment = "access for GIF file";
        /// <summary>
        /// Wildcard pattern, used only as the open extension.
        /// </summary>
        private const string Gif_Extension = "*.GIF";
        /// <summary>
        /// Display label paired with the open pattern above.
        /// </summary>
        private const string Gif_ExtComment = "Gif file(*.gif)";

		/// <summary>
		/// 圧縮可能区分を取得します。
		/// 
		/// </summary>
        /// <returns>trueのとき、圧縮可能</returns>
        public override bool ReCompressFlag
        {
            get
            {
                // Returns true unconditionally, so recompression is always reported as possible
                // for GIF.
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
                // Matches ReadFileType, so the read and write formats of this plugin are the same
                // value.
                return QNaviCommon.FileAccessType.Gif;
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
                // Kept equal to WriteFileType.
                return QNaviCommon.FileAccessType.Gif;
            }
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public FileAccGif()
            : base()
        {
            // Runs after the base constructor, so these assignments replace whatever the base set
            // in the descriptive fields.
            _Name                     = Gif_Name;
            _Version                  = Gif_Version;
            _Comment                  = Gif_Comment;
            _OpenExtension            = Gif_Extension;
            // Only the open extension and its label are assigned here. The save extension fields
            // keep whatever the base constructor left in them, unlike the EXIF plugin, which sets
            // both.
            _OpenExtComment           = Gif_ExtComment;
        }          
	}
}
