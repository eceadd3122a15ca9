namespace Lorvolin.SOLMEVIA.QNavi.HostFunction.QNaviCommon
{
    /// <summary>
    /// 保存終了イベントハンドラー
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    public delegate void EndSaveImageEventHandler(object sender,EndSaveImageEventArgs e);
}
