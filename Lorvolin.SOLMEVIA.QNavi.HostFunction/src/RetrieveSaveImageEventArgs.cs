/*
 * Carries one page of image data in the retrieve step of an event-driven save, along with its
 * source file type, paper kind, orientation and page number. Every value is a plain settable
 * property with no checks. A handler fills them in and sets HasMorePage, and the raiser can read
 * these back together with the inherited Canceled flag.
 */
using System.Drawing.Printing;
using System.Drawing;
using System.Security.Permissions;

namespace Lorvolin.SOLMEVIA.QNavi.HostFunction.QNaviCommon
{
    /// <summary>
    /// セーブイベント中引数
    /// </summary>
    [PermissionSet(SecurityAction.LinkDemand, Name = "FullTrust")]
    [PermissionSet(SecurityAction.InheritanceDemand, Name = "FullTrust")]
    public class RetrieveSaveImageEventArgs : BaseSaveImageEventArgs
    {
        Image _image;
        bool _hasMorePage;
        /// <summary>
        /// Not set by the constructor, so it starts as NONE (0) until a handler assigns it.
        /// </summary>
        FileAccessType _sourceImageType;
        PaperKind _paperKind;
        bool _isLandscape;
        /// <summary>
        /// Starts at 1 and is never checked against any page count here.
        /// </summary>
        int _page;

        /// <summary>
        /// 保存対象Image
        /// </summary>
        public Image Image
        {
            get
            {
                return _image;
            }

            set
            {
                _image = value;
            }
        }

        /// <summary>
        /// 次ページが存在しているか
        /// </summary>
        public bool HasMorePage
        {
            get
            {
                return _hasMorePage;
            }

            set
            {
                _hasMorePage = value;
            }
        }

        /// <summary>
        /// Imageデータのファイルタイプ
        /// </summary>
        public FileAccessType SourceImageType
        {
            get
            {
                return _sourceImageType;
            }

            set
            {
                _sourceImageType = value;
            }
        }

        /// <summary>
        /// 用紙指定
        /// </summary>
        public PaperKind PaperKind
        {
            get
            {
                return _paperKind;
            }

            set
            {
                _paperKind = value;
            }
        }

        /// <summary>
        /// 縦横
        /// </summary>
        public bool IsLandscape
        {
            get
            {
                return _isLandscape;
            }

            set
            {
                _isLandscape = value;
            }
        }

        /// <summary>
        /// ページ指定
        /// </summary>
        public int Page
        {
            get
            {
                return _page;
            }

            set
            {
                _page = value;
            }
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public RetrieveSaveImageEventArgs()
        {
            // Defaults are no image, no further page, A4 portrait and page 1. The base constructor
            // has already cleared Canceled.
            _image = null;
            _hasMorePage = false;
            _paperKind = PaperKind.A4;
            _isLandscape = false;
            _page = 1;
        }
    }
}
