namespace Lorvolin.SOLMEVIA.QNavi.HostFunction.QNaviCommon
{
    /// <summary>
    /// 同名保存イベントハンドラー
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    public delegate void QuerySaveImageEventHandler(object sender, QuerySaveImageEventArgs e);

    /// <summary>
    /// 保存対象取得イベントハンドラー
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    public delegate void RetrieveSaveImageEventHandler(object sender, RetrieveSaveImageEventArgs e);

    /// <summary>
    /// 保存開始イベントハンドラー
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    public delegate void StartSaveImageEventHandler(object sender, StartSaveImageEventArgs e);
}
