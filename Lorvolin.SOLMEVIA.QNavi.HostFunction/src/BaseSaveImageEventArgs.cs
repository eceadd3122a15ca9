/*
 * Carries one cancellation flag that all the save event argument types inherit. A handler can set
 * Canceled, and the code that raised the event reads it back afterwards.
 */
using System;
using System.Security.Permissions;

namespace Lorvolin.SOLMEVIA.QNavi.HostFunction.QNaviCommon
{
    /// <summary>
    /// イベントプラグインへ渡す情報の基本
    /// </summary>
    [PermissionSet(SecurityAction.InheritanceDemand, Name = "FullTrust")]
    [PermissionSet(SecurityAction.LinkDemand, Name = "FullTrust")]
    public class BaseSaveImageEventArgs : EventArgs
    {
        bool _canceled;

        /// <summary>
        /// 処理をキャンセルするかどうかを判断する
        /// </summary>
        public bool Canceled
        {
            get
            {
                return _canceled;
            }

            set
            {
                _canceled = value;
            }
        }
        
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public BaseSaveImageEventArgs()
        {
            // Setting false here matches the field default, so a new argument object never starts
            // out canceled.
            _canceled = false;
        }
    }
}
