//==============================================================================
// FileAccWmf class : ファイルアクセス（WMF形式）クラス
//==============================================================================
using System.Security.Permissions;
using Lorvolin.SOLMEVIA.QNavi.HostFunction;
using QNaviCommon = Lorvolin.SOLMEVIA.QNavi.HostFunction.QNaviCommon;

namespace Lorvolin.SOLMEVIA.QNavi.Plugin.DefaultFileAccPlugin
{
	/// <summary>
    /// WMFファイルアクセスクラスです。
	/// [機能]
    /// WMF形式のファイルアクセスを行います。
	/// </summary>
    // 信頼範囲 : フルトラスト
    [PermissionSet(SecurityAction.InheritanceDemand, Name = "FullTrust")]
    [PermissionSet(SecurityAction.LinkDemand, Name = "FullTrust")]
    public class FileAccWmf : FileAccGDIPlus
	{
        //-------------------------------------------------------
        // 定数定義
        //-------------------------------------------------------
        private const string Wmf_Name = "Access plugin for WMF";
        /// <summary>
        /// Reported as the plugin version through _Version in the constructor.
        /// </summary>
        private const string Wmf_Version = "1.00.000";
        private const string Wmf_Comment = "access for WMF file";
        /// <summary>
        /// Wildcard pattern, used only as the open extension.
        /// </summary>
        private const string Wmf_Extension = "*.WMF";
        /// <summary>
        /// Display label paired with the open pattern above.
        /// </summary>
        private const string Wmf_ExtComment = "Wmf file(*.wmf)";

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
                // for WMF.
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
                return QNaviCommon.FileAccessType.Wmf;	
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
                return QNaviCommon.FileAccessType.Wmf;	
            }
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public FileAccWmf()
            : base()
        {
            // Runs after the base constructor, so these assignments replace whatever the base set
            // in the descriptive fields.
            _Name           = Wmf_Name;
            _Version        = Wmf_Version;
            _Comment        = Wmf_Comment;
            _OpenExtension  = Wmf_Extension;
            // As in the GIF plugin, only the open-side fields are assigned; the save extension
            // fields keep whatever the base constructor left.
            _OpenExtComment = Wmf_ExtComment;

        }        
	}
}
