/*
 * Outcome of a save: success 0, cancel 1, error 2.
 */
namespace Lorvolin.SOLMEVIA.QNavi.HostFunction.QNaviCommon
{
    /// <summary>
    /// 保存出来た戻り値を返す
    /// </summary>
    public enum FileSaveReturn
    {
        SaveOK = 0,
        SaveCancel = 1,
        SaveError
    }
}
