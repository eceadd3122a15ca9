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
        /// <summary>利用不可</summary>
        NotAvailable = 0x0010000,
        /// <summary>読込可能</summary>
        Read = 0x0020000,
        /// <summary>単一ページ読込</summary>
        SinglePageRead = 0x0040000,
        /// <summary>単一ページ書込</summary>
        SinglePageWrite = 0x0080000,
        /// <summary>複数ページ読込</summary>
        MultiPageRead = 0x0100000,
        /// <summary>複数ページ書込</summary>
        MultiPageWrite = 0x0200000,
        /// <summary>ファイル名指定によるアクセス</summary>
        FileNameAccess = 0x0400000,
        //全てのﾌｧｲﾙ形式
        ALL = 0x0FFFFFFF 
    }
}
