namespace Lorvolin.SOLMEVIA.QNavi.HostFunction.QNaviCommon
{
    /// <summary>
    /// 保存出来た戻り値を返す
    /// </summary>
    public enum FileSaveReturn
    {
        SaveOK = 0,
        SaveCancel = 1,
        /// <summary>
        /// Implicitly 2.
        /// </summary>
        SaveError,
        /// <summary>保存出来た(SaveOKの別名)</summary>
        E_OK = SaveOK,
        OK = SaveOK,
        Success = SaveOK,
        /// <summary>キャンセルされた(SaveCancelの別名)</summary>
        Cancel = SaveCancel,
        /// <summary>保存出来なかった(SaveErrorの別名)</summary>
        Error = SaveError,
        E_NotSetimage = SaveError
    }
}
