/*
 * Extends the cancelable save arguments with the result of the save, a FileSaveReturn. The result
 * is given at construction and can still be replaced through the Return setter, so end-of-save
 * handlers both see the outcome and may change it.
 */
using System.Security.Permissions;

namespace Lorvolin.SOLMEVIA.QNavi.HostFunction.QNaviCommon
{
    /// <summary>
    /// 終了イベント中引数
    /// </summary>
    [PermissionSet(SecurityAction.LinkDemand, Name = "FullTrust")]
    [PermissionSet(SecurityAction.InheritanceDemand, Name = "FullTrust")]
    public class EndSaveImageEventArgs : BaseSaveImageEventArgs
    {
        FileSaveReturn _saveReturn;

        /// <summary>
        /// 終了結果
        /// </summary>
        public FileSaveReturn Return
        {
            get
            {
                return _saveReturn;
            }

            set
            {
                _saveReturn = value;
            }
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="saveret"></param>
        public EndSaveImageEventArgs(FileSaveReturn saveret) : base()
        {
            // The base constructor runs first, so Canceled is also false when this object is
            // created.
            _saveReturn = saveret;
        }
    }
}
