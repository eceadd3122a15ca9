using System;
using System.Drawing;
using System.Windows.Forms;
using System.Security.Permissions;


namespace Lorvolin.SOLMEVIA.QNavi.HostFunction.QNaviCommon
{
    /// <summary>
    /// ファイル操作プラグイン用インターフェース
    /// </summary>
    public interface IFileAccess
    {
        //
        // info
        //

        /// <summary>
        /// プラグインの名前
        /// </summary>
        string Name
        {
            // SelectImageConvertPlugin-style matching is not used for this Name. Save plugins are
            // chosen by filter index or extension instead.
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
        /// 複数ページ機能サポート
        /// </summary>
        bool MultiPageFlag
        {
            get;
        }

        /// <summary>
        /// 画像再圧縮保存機能サポートフラグ
        /// </summary>
        bool ReCompressFlag
        {
            get;
        }

        
        /// <summary>
        /// セキュリティ機能サポートフラグ
        /// </summary>
        bool SecurityFlag
        {
            get;
        }

        /// <summary>
        /// しおり機能サポートフラグ
        /// </summary>
        bool BookmarkFlag
        {
            get;
        }
        
        /// <summary>
        /// 保存ダイアログを表示するかどうかのフラグ
        /// </summary>
        bool HasSaveDialog
        {
            get;
        }
        
        /// <summary>
        /// 保存ファイルタイプゲット
        /// </summary>
        FileAccessType WriteFileType
        {
            get;
        }

        /// <summary>
        /// 保存対象ファイルタイプゲット
        /// </summary>
        FileAccessType ReadFileType
        {
            get;
        }

        /// <summary>
        /// OpenFileDialog用ﾌｨﾙﾀ情報取得
        /// </summary>
        FileFilter[] OpenFileFilters
        {
            // May be null. The filter builders and selectors then skip this plugin.
            get;
        }

        /// <summary>
        /// SaveFileDialog用ﾌｨﾙﾀ情報取得
        /// </summary>
        FileFilter[] SaveFileFilters
        {
            get;
        }

        /// <summary>
        /// ログファイルへの書込みを行うホスト
        /// </summary>
        IFileAccessHost FileAccHost
        {
            get;
            // Set by FileAccessInfo.CreateInstance(host) after construction; it stays unset with
            // the parameterless CreateInstance.
            set;
        }


        //
        // event
        //
        
        /// <summary>
        /// 保存開始イベント
        /// </summary>
        event StartSaveImageEventHandler StartSaveImageEvent;
        
        /// <summary>
        /// 同名保存イベント
        /// </summary>
        event QuerySaveImageEventHandler QuerySaveImageEvent;

        /// <summary>
        /// 保存対象元取得イベント
        /// </summary>
        event RetrieveSaveImageEventHandler RetrieveSaveImageEvent;
        
        /// <summary>
        /// 保存終了イベント
        /// </summary>
        event EndSaveImageEventHandler EndSaveImageEvent;

        //
        // Method
        //

        /// <summary>
        /// ファイルを開く
        /// </summary>
        /// <param name="fileName"></param>
        void OpenFile(string fileName);

        /// <summary>
        /// 指定したページを取得する
        /// </summary>
        /// <param name="pageNumber"></param>
        /// <returns></returns>
        Bitmap GetPageBitmap(int pageNumber);

        /// <summary>
        /// 画像取得(メモリリーク解消)
        /// </summary>
        /// <param name="pageNumber"></param>
        /// <returns></returns>
        Image GetPageImage(int pageNumber);

        /// <summary>
        /// ページ数を取得する
        /// </summary>
        /// <returns></returns>
        int GetPageCount();

        /// <summary>
        /// 単体保存
        /// </summary>
        /// <param name="bmpImage"></param>
        /// <param name="fileName"></param>
        /// <returns></returns>
        FileSaveReturn SaveFile(ref Bitmap bmpImage, string fileName);

        /// <summary>
        /// 複数保存用メソッド
        /// </summary>
        /// <param name="bmpImages"></param>
        /// <param name="fileName"></param>
        /// <returns></returns>
        FileSaveReturn SaveFiles(ref Bitmap[] bmpImages, string fileName);

        /// <summary>
        /// 単体保存拡張メソッド(メモリリーク対策)
        /// </summary>
        /// <param name="image"></param>
        /// <param name="fileName"></param>
        /// <returns></returns>
        FileSaveReturn SaveFile(SaveImageParam image, string fileName);

        /// <summary>
        /// 複数保存拡張メソッド(メモリリーク対策)
        /// </summary>
        /// <param name="images"></param>
        /// <param name="fileName"></param>
        /// <returns></returns>
        FileSaveReturn SaveFiles(SaveImageParam[] images, string fileName);

        /// <summary>
        /// イベント対応保存
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns></returns>
        FileSaveReturn SaveFilesUseEvent(string fileName);

        /// <summary>
        /// ファイルを閉じる
        /// </summary>
        void CloseFile();
        
    }
}
