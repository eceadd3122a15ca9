using System;
using System.Security.Permissions;

namespace Lorvolin.SOLMEVIA.QNavi.HostFunction.QNaviCommon
{
    /// <summary>
    /// 保存ﾌｧｲﾙﾀｲﾌﾟ
    /// </summary>
    [Flags]
    public enum FileAccessType
    {
        /// <summary>なし</summary>
        NONE = 0x0000000,
        /// <summary>JPG形式</summary>
        JPG = 0x0000001, 
        /// <summary>JPEG形式</summary>
        JPEG = 0x0000002, 
        /// <summary>BMP形式</summary>
        BMP = 0x0000004, 
        /// <summary>EMF形式</summary>
        EMF = 0x0000008, 
        /// <summary>TIF形式</summary>
        Tif = 0x0000010, 
        /// <summary>TIFF形式</summary>
        Tiff = 0x0000020, 
        /// <summary>PDF形式</summary>
        PDF = 0x0000040, 
        /// <summary>Exif形式</summary>
        Exif = 0x0000080, 
        /// <summary>Gif形式</summary>
        Gif = 0x0000100, 
        /// <summary>WMF形式</summary>
        Wmf = 0x0000200, 
        //全てのﾌｧｲﾙ形式
        ALL = 0x0FFFFFFF 
    }
}
