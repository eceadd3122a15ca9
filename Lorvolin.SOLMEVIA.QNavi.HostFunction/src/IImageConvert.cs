using System;
using System.Drawing;
using System.Security.Permissions;

namespace Lorvolin.SOLMEVIA.QNavi.HostFunction.QNaviCommon
{
    /// <summary>
    /// 画像処理コンバートプラグイン用インターフェイス
    /// </summary>
    public interface IImageConvert
    {
        /// <summary>
        /// プラグインの名前
        /// </summary>
        string Name
        {
            // Matched by SelectImageConvertPlugin, ignoring case; it must be non-null, or Equals
            // throws.
            get;
        }

        /// <summary>
        /// プラグインのバージョン
        /// </summary>
        string Version
        {
            get;
        }

        /// <summary>
        /// プラグインの説明
        /// </summary>
        string Comment
        {
            get;
        }

        /// <summary>
        /// プラグインのアイコン画像
        /// </summary>
        Bitmap IconImage
        {
            get;
        }

        /// <summary>
        /// 画像コンバートメソッド
        /// </summary>
        bool Convert(ref Image image);

    }
}
