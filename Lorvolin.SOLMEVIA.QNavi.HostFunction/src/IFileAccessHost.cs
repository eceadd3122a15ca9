using System;
using System.Windows.Forms;
using System.Security.Permissions;

namespace Lorvolin.SOLMEVIA.QNavi.HostFunction.QNaviCommon
{
    /// <summary>
    /// プラグインのホスト機能
    /// </summary>
    public interface IFileAccessHost
    {
        /// <summary>
        /// 起動しているメインのフォームを返します。
        /// </summary>
        Form MainForm
        {
            // Owner window for any dialogs the plugin shows.
            get;
        }

        
        /// <summary>
        /// 呼び出し側がパブリックメソッドを外部から呼び出された
        /// </summary>
        /// <param name="methodName">メソッド名</param>
        /// <param name="value">引数の値</param>
        void StartPublicMethod(string methodName, string value);

        /// <summary>
        /// 呼び出し側がパブリックメソッドを外部から呼び出された(引数が無い場合)
        /// </summary>
        /// <param name="value">引数の値</param>
        void StartPublicMethod(string value);

        /// <summary>
        /// 呼び出し側がパブリックメソッドの処理を終了した
        /// </summary>
        /// <param name="methodName">メソッド名</param>
        /// <param name="value">戻り値の値</param>
        void EndPublicMethod(string methodName, string value);

        /// <summary>
        /// 呼び出し側がパブリックメソッドの処理を終了した
        /// </summary>
        /// <param name="value">戻り値の値</param>
        void EndPublicMethod(string value);

        /// <summary>
        /// Form公開メソッド向けログ書き込み
        /// </summary>
        /// <param name="info"></param>
        void PublicInfoWriteline(string info);

        /// <summary>
        /// Form側のローカルメソッドを実行した
        /// </summary>
        /// <param name="methodName">メソッド名</param>
        /// <param name="value">引数の値</param>
        void StartLocalMethod(string methodName, string value);

        /// <summary>
        /// Form側のローカルメソッドの処理を終了した
        /// </summary>
        /// <param name="methodName">メソッド名</param>
        /// <param name="value">値</param>
        void EndLocalMethod(string methodName, string value);

        /// <summary>
        /// Form側ローカルメソッド向けログ書き込み
        /// </summary>
        /// <param name="debuginfo"></param>
        void LocalInfoWriteline(string debuginfo);

        /// <summary>
        /// ログ保存
        /// </summary>
        /// <param name="ex"></param>
        void StackTrace(Exception ex);


        /// <summary>
        /// イベントを送信したことを知らせる
        /// </summary>
        /// <param name="src">イベントを知らせるオブジェクト</param>
        /// <param name="eventname">イベント名</param>
        /// <param name="value">引数の値</param>
        void SendEventMethod(object src, string eventname, string value);



        /// <summary>
        /// イベントを受信したことを知らせる
        /// </summary>
        /// <param name="src">イベントを知らせるオブジェクト</param>
        /// <param name="from">イベントを通知したオブジェクト</param>
        /// <param name="eventname">イベント名</param>
        /// <param name="value">引数の値</param>
        void RecieveEventMethod(object src, object from, string eventname, string value);


    }
}
