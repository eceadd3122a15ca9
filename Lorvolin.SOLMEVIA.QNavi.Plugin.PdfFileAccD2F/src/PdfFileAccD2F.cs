/*
 * Saves a series of page images, supplied one at a time by the host through events, into a PDF
 * file through the native converter D2F.DLL, whose own location is set from this assembly's folder
 * when the plugin is built. The parameterless SaveFilesUseEvent shows the PDF option dialog, turns
 * its choices into a FileAccPdfParam and passes it to the overload that does the work. That
 * overload opens a temp output file in the converter, writes each page as a JPEG temp file, then
 * closes the converter and copies the result to the target name. The direct SaveFile/SaveFiles
 * methods return SaveError without writing, and the read methods open nothing, giving null images
 * and a count of 1. FileAccPdfParam packs the color and mono compression choices into one value,
 * kept apart by bit masks.
 */
using System;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Drawing;
using System.Drawing.Imaging;

using Lorvolin.SOLMEVIA.QNavi.HostFunction;
using QNaviCommon = Lorvolin.SOLMEVIA.QNavi.HostFunction.QNaviCommon;
using Lorvolin.SOLMEVIA.QNavi.Plugin.DefaultFileAccPlugin;

namespace Lorvolin.SOLMEVIA.QNavi.Plugin.PdfFileAccD2F {
    /// <summary>
    /// Base PDF 保存用のプラグインファイルアクセス
    /// </summary>
    [System.Security.Permissions.PermissionSet(System.Security.Permissions.SecurityAction.LinkDemand, Name="FullTrust")]
    [System.Security.Permissions.PermissionSet(System.Security.Permissions.SecurityAction.InheritanceDemand, Name="FullTrust")]
    public class PdfFileAccD2F : FileAccBase
    {
        /// <summary>
        /// 変換ファイルの種類を指定
        /// <remarks>
        /// ヘッダファイルの"enum D2F_Type"で定義して下さい。
        /// </remarks>
        /// </summary>
        public enum D2F_FILE_TYPE {
            /// <summary>
            /// These values are passed unchanged as fileType to D2FOpenFile, so they must equal the
            /// native side's numbers; only PDF is used in this file.
            /// </summary>
            PDF = 0x10,
            TIFF = 0x20,
            TIFF_FX_PS = 0x21,
            TIFF_FX_PF = 0x22,
            TIFF_FX_PJ = 0x23
        };

        #region 定数
        /// <summary>PDFプラグイン名</summary>
        private const string PDF_Name = "Access plugin for PDF";
        /// <summary>PDFプラグインバージョン</summary>
        private const string PDF_Version = "1.00.000";
        /// <summary>PDFプラグイン備考</summary>
        private const string PDF_Comment = "access for image PDF";
        /// <summary>PDFプラグイン拡張子</summary>
        private const string PDF_Extension = "*.PDF";
        /// <summary>PDFプラグイン拡張子名</summary>
        private const string PDF_ExtComment = "Pdf file(*.pdf)";
        #endregion

        #region DLLインポート
        /// <summary>
        /// A zero handle means the open failed, and SaveFilesUseEvent treats it that way.
        /// </summary>
        [DllImport("D2F.DLL", EntryPoint = "D2FOpenFile", SetLastError = true)]
        internal static extern IntPtr D2FOpenFile(string filePath, D2F_FILE_TYPE fileType, 
                                                  int comp1, int comp8, int comp24);
        /// <summary>
        /// Returns false when the page was not written, which ends the save with Error.
        /// </summary>
        [DllImport("D2F.DLL", EntryPoint = "D2FWritePageFileToFile", SetLastError = true)]
        internal static extern bool D2FWritePageFileToFile(IntPtr handle, string imgFile);
        /// <summary>
        /// Its result, together with the save status, decides whether the temp output is copied to
        /// the target.
        /// </summary>
        [DllImport("D2F.DLL", EntryPoint = "D2FCloseFile", SetLastError = true)]
        internal static extern bool D2FCloseFile(IntPtr handle);
        /// <summary>
        /// Takes a folder path that ends with a separator; the constructor appends the backslash.
        /// </summary>
        [DllImport("D2F.DLL", EntryPoint = "D2FSetDLLPath", CharSet = CharSet.Ansi, SetLastError = true)]
        internal static extern bool D2FSetDLLPath(string dllPath);
        #endregion

        #region プロパティ
        /// <summary>
        /// 複数ページ属性
        /// </summary>
        public override bool MultiPageFlag { get { return true; } }
        /// <summary>
        /// セキュリティ属性
        /// </summary>
        public override bool SecurityFlag { get { return true; } }
        /// <summary>
        /// Bookmark属性
        /// </summary>
        public override bool BookmarkFlag { get { return true; } }
        /// <summary>
        /// 保存時オプションダイアログ使用有効フラグ（D2F独自）
        /// <para>true:使用する, false:使用しない（default）</para>
        /// </summary>
        public override bool HasSaveDialog { get { return true; } }
        /// <summary>
        /// ファイル書き込みアクセス方式
        /// </summary>
        public override QNaviCommon.FileAccessType WriteFileType {
            // Host hands a file name rather than a stream, matching SaveFilesUseEvent(string
            // fileName).
            get {
                return QNaviCommon.FileAccessType.FileNameAccess;
            }
        }
        /// <summary>
        /// ファイル読み取りアクセス方式
        /// </summary>
        public override QNaviCommon.FileAccessType ReadFileType {
            get {
                return QNaviCommon.FileAccessType.FileNameAccess;
            }
        }
        #endregion

        #region 初期化
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public PdfFileAccD2F()
        {
            // Fills the base class's descriptive fields from the constants above.
            _Name = PDF_Name;
            _Version = PDF_Version;
            _Comment = PDF_Comment;
            _OpenExtension = PDF_Extension;
            _OpenExtComment = PDF_ExtComment;
            //D2F.DLLのパスをセットする。
            string dllPath = GetCurrentDllPath();
            // Path.GetDirectoryName leaves no trailing separator, so one is added here.
            dllPath += '\\';
            // Runs for each new instance, before any D2FOpenFile call this object makes.
            D2FSetDLLPath(dllPath);
        }
        #endregion

        #region ファイル操作
        #region 複数ページ一度保存方式

        // 1ページだけの保存
        public override QNaviCommon.FileSaveReturn SaveFile(ref Bitmap bmpImage, string fileName)
        {
            // Single-page and array saves are not supported here; only the event-driven save
            // writes a PDF.
            return QNaviCommon.FileSaveReturn.SaveError;
        }
        
        // 独自型引数により1ページだけ保存
        public override QNaviCommon.FileSaveReturn SaveFile(QNaviCommon.SaveImageParam image, string fileName)
        {
            return QNaviCommon.FileSaveReturn.SaveError;
        }
        // 複数ページをまとめて保存
        public override QNaviCommon.FileSaveReturn SaveFiles(ref Bitmap[] bmpImages, string fileName)
        {
            // Multi-page array saves likewise give SaveError at once, leaving fileName untouched.
            return QNaviCommon.FileSaveReturn.SaveError;
        }
        // 独自型引数により複数ページをまとめて保存
        public override QNaviCommon.FileSaveReturn SaveFiles(QNaviCommon.SaveImageParam[] images, string fileName)
        {
            return QNaviCommon.FileSaveReturn.SaveError;
        }
        #endregion

        #region 複数ページイベント方式
        /// <summary>
        /// 保存ファイル（ファイル名指定方式）
        /// <para>異常時の _errMsg への設定内容については、SaveFilesEvent events.SaveExceptionHandler　及び同サブルーチン内例外処理を参照する事</para>
        /// <para>外部から処理を中断する手段をまだ提供していないので、この処理が終了するまで戻れない</para>
        /// </summary>
        /// <param name="fileName">保存ファイル名</param>
        /// <returns>保存の処理方法を QNaviCommon.FileSaveReturn enum で返す</returns>
        
        public override QNaviCommon.FileSaveReturn SaveFilesUseEvent(string fileName)
        {
            // The settings come from the PDF option dialog; Cancel there asks for no page.
            using SavePdfDlg saveDlg = new SavePdfDlg(true, true);
            // On cancel the method returns before anything is opened and before any start or end
            // event is raised.
            if (saveDlg.ShowDialog() != DialogResult.OK)
            {
                return QNaviCommon.FileSaveReturn.SaveCancel;
            }
            FileAccPdfParam.CompressionType mono;
            // Maps the dialog's encoder choice to a mono compression type, e.g. CompressionCCITT4
            // gives mono_mmr (0x0300); any other value gives RAW (0).
            switch (saveDlg.MonoCompression)
            {
                case EncoderValue.CompressionCCITT4: mono = FileAccPdfParam.CompressionType.mono_mmr; break;
                case EncoderValue.CompressionCCITT3: mono = FileAccPdfParam.CompressionType.mono_mh; break;
                case EncoderValue.CompressionLZW: mono = FileAccPdfParam.CompressionType.mono_lzw; break;
                default: mono = FileAccPdfParam.CompressionType.RAW; break;
            }
            // The JPEG entry of the dialog carries ColorTypeCMYK.
            FileAccPdfParam param = new FileAccPdfParam(saveDlg.ColorCompression == EncoderValue.ColorTypeCMYK
                ? FileAccPdfParam.CompressionType.color_jpeg : FileAccPdfParam.CompressionType.RAW, mono);
            // The dialog's quality replaces the default of 80 set by the constructor.
            param.JpegCompressibility = saveDlg.jpgQualty;
            return SaveFilesUseEvent(fileName, param);
        }

        /// <summary>
        /// Can be called directly with a ready FileAccPdfParam, skipping the dialog.
        /// </summary>
        public QNaviCommon.FileSaveReturn SaveFilesUseEvent(string fileName, FileAccPdfParam param)
        {
            QNaviCommon.FileSaveReturn fileSaveReturnVal = QNaviCommon.FileSaveReturn.SaveError;
            // One args object is reused for every page, so the handler must set Image, Canceled
            // and HasMorePage on each call.
            var argImage = new QNaviCommon.RetrieveSaveImageEventArgs();
            
            // 保存用のキャッシュファイル
            var tmpFileName = Path.GetTempFileName();
            // Stays zero until the open succeeds; the finally block uses that to decide whether to
            // close and copy.
            IntPtr handle = IntPtr.Zero;
            // 保存ファイルを開く
            try
            {
                // The mono compression code goes as comp1 and the JPEG quality as both comp8 and
                // comp24, e.g. mono_mmr with quality 80 passes 768, 80, 80.
                handle = D2FOpenFile(tmpFileName, D2F_FILE_TYPE.PDF, (int)param.MonoCompression, param.JpegCompressibility, param.JpegCompressibility);
                if(handle == IntPtr.Zero)
                {
                    // Returns before the start event, so a failed open raises neither start nor
                    // end events.
                    File.Delete(tmpFileName);
                    return QNaviCommon.FileSaveReturn.SaveError;
                }
            }
            catch (Exception err)
            {
                // Exceptions from the call, such as D2F.DLL failing to load, also give Error after
                // the temp file is removed.
                StackTrace(err);
                File.Delete(tmpFileName);
                return QNaviCommon.FileSaveReturn.SaveError;
            }

            // From here on the end event is always raised, by the finally block, whatever the
            // outcome.
            try
            {
                // 画像保存処理開始
                OnStartSaveImageEvent(new QNaviCommon.StartSaveImageEventArgs());

                // Pages are requested at most 999 times; if the host keeps reporting more pages,
                // the loop ends there with Error and fileName is not written.
                for(int pageNumber=1; pageNumber <= MAX_SAVE_PAGES; ++pageNumber){
                    // A query event precedes each retrieval; its args are fresh and not read back.
                    OnQuerySaveImageEvent(new QNaviCommon.QuerySaveImageEventArgs());
                    // ここで画像取得
                    OnRetrieveSaveImageEvent(argImage);
                    // A cancel from the host counts as SaveOK, so the pages written so far are
                    // still closed and copied to fileName.
                    if (argImage.Canceled)
                    {
                        fileSaveReturnVal = QNaviCommon.FileSaveReturn.SaveOK;
                        break;
                    }
                    if (argImage.Image != null)
                    {
                        // 画像保存
                        var tmpImageFileName = Path.GetTempFileName();
                        // Every page goes to the converter as a JPEG temp file, whatever the
                        // source pixel format; a landscape page is turned upright first.
                        using (Bitmap portrait = GetPortraitImage(argImage.Image, argImage.IsLandscape))
                        {
                            // Saved with the JPEG encoder's default settings; the quality in param
                            // reaches the converter only through D2FOpenFile.
                            portrait.Save(tmpImageFileName, ImageFormat.Jpeg);
                        }
                        // A page the converter fails to write ends the save with Error.
                        bool written = D2FWritePageFileToFile(handle, tmpImageFileName);

                        // The handler's image is disposed here, so it must hand over an image it
                        // no longer needs.
                        argImage.Image.Dispose();   // 使い終わったら破棄する

                        // JPEG保存した temp ファイルを消しておく
                        File.Delete(tmpImageFileName);
                        // The temp JPEG has already been deleted whether or not the write
                        // succeeded.
                        if (!written)
                        {
                            _errMsg = SaveFilesEvent.ERRMSG_DialogUnknownErr;
                            fileSaveReturnVal = QNaviCommon.FileSaveReturn.SaveError;
                            break;
                        }

                        // 次ページに進む
                        if (!argImage.HasMorePage)
                        {
                            // 全部終わった
                            fileSaveReturnVal = QNaviCommon.FileSaveReturn.SaveOK;
                            break;
                        }
                        // 以下ループ
                    }
                    else
                    {
                        // A null image without a cancel is treated as an error, not as the end of
                        // pages.
                        _errMsg = SaveFilesEvent.ERRMSG_DialogNoImage;
                        fileSaveReturnVal = QNaviCommon.FileSaveReturn.SaveError;
                        break;
                    }
                }
            }
            catch (Exception err)
            {
                // Any exception in the loop, from event handlers, the JPEG save or the converter,
                // lands here as an unknown error.
                StackTrace(err);
                _errMsg = SaveFilesEvent.ERRMSG_DialogUnknownErr;
                fileSaveReturnVal = QNaviCommon.FileSaveReturn.SaveError;
            }
            finally
            {
                // Close and copy run only when the open succeeded. An existing fileName is
                // replaced only by a save that succeeded and closed; otherwise it is left as it
                // was and the result is Error.
                if (handle != IntPtr.Zero)
                {
                    // D2FCloseFile is evaluated first, so the handle is closed even when the
                    // status is already Error.
                    if (D2FCloseFile(handle) && fileSaveReturnVal == QNaviCommon.FileSaveReturn.SaveOK)
                    {
                        File.Copy(tmpFileName, fileName, true);
                    }
                    else
                    {
                        fileSaveReturnVal = QNaviCommon.FileSaveReturn.SaveError;
                    }
                    // The temp output is removed in every case once the converter has been opened.
                    File.Delete(tmpFileName);
                }
                // The end event carries the final result, including an Error set by a failed
                // close.
                OnEndSaveImageEvent(new QNaviCommon.EndSaveImageEventArgs(fileSaveReturnVal));
            }

            return fileSaveReturnVal;
        }

        #endregion


        /// <summary>
        /// ファイルオープン
        /// （アクセス方式(FileAccessType)に従う）
        /// </summary>
        /// <param name="fileName">ファイル名</param>
        public override void OpenFile(string fileName)
        {
        }
        /// <summary>
        /// 指定したページのBitmapを取得する
        /// </summary>
        /// <param name="pageNumber">ページ番号</param>
        /// <returns>取得したビットマップ</returns>
        public override Bitmap GetPageBitmap(int pageNumber)
        {
            // Reading is not supported; every page number gives null.
            return null;
        }
        public override System.Drawing.Image GetPageImage(int pageNumber)
        {
            return null;
        }
        /// <summary>
        /// PDFファイルのページ数を取得する
        /// </summary>
        /// <returns>ページ数</returns>
        public override int GetPageCount()
        {
            // Returns 1 whatever file, if any, was opened.
            return 1;
        }
        /// <summary>
        /// ファイルクローズ
        /// </summary>
        public override void CloseFile()
        {
        }
        #endregion // ファイル操作


        /// <summary>
        /// Returns null for a null image; otherwise a new Bitmap copy, so rotating it leaves the
        /// caller's image unchanged and the caller disposes both separately.
        /// </summary>
        private System.Drawing.Bitmap GetPortraitImage(System.Drawing.Image image, bool isLandscape)
        {
            System.Drawing.Bitmap bmpImage = null;

            if (image != null)
            {
                bmpImage = new Bitmap(image);

                // Rotate270FlipNone turns the page a quarter turn counterclockwise.
                if (isLandscape)
                {
                    //横長の場合縦長に回転する
                    bmpImage.RotateFlip(RotateFlipType.Rotate270FlipNone);
                }
            }
            return bmpImage;
        }
        #region インストールしたフォルダのパスを求める
        /// <summary>
        /// 趣味で実装。
        /// </summary>
        private string GetCurrentDllPath()
        {
            var currentDirDll = System.Reflection.Assembly.GetExecutingAssembly().CodeBase;
            currentDirDll = Path.GetDirectoryName(currentDirDll);
            // For that example GetDirectoryName gives file:\C:\App\Plugins, and Substring(6) cuts
            // the six-character file:\ prefix, leaving C:\App\Plugins.
            currentDirDll = currentDirDll.Substring(6);

            return currentDirDll;
        }
        #endregion

    }

    /// <summary>
    /// FileAccpdfのパラメータ
    /// </summary>
    [System.Security.Permissions.PermissionSet(System.Security.Permissions.SecurityAction.LinkDemand, Name="FullTrust")]
    [System.Security.Permissions.PermissionSet(System.Security.Permissions.SecurityAction.InheritanceDemand, Name="FullTrust")]
    public class FileAccPdfParam {
        // 圧縮方法
        public enum CompressionType : int {
            /// <summary>
            /// The low byte holds the color method and the high byte the mono method, so one value
            /// can carry both, e.g. mono_mmr | color_jpeg = 0x0301.
            /// </summary>
            RAW = 0x0000,           // 無圧縮、XRGB
            color_jpeg = 0x0001,    // Color Jpeg

            mono_mh = 0x0100,       // 白黒 MH修正ハフマン圧縮 CCITT3
            mono_mr = 0x0200,       // 白黒 MR 修正リード圧縮 CCITT3
            mono_mmr = 0x0300,      // 白黒 MMR 修正モディファイド圧縮 CCITT4(FAX圧縮方式)
            mono_lzw = 0x0400,      // 白黒 LZW圧縮 lempel-zev-welch CCITT

            /// <summary>
            /// Used by ColorCompression and MonoCompression to read or replace one half without
            /// touching the other.
            /// </summary>
            MASK_mono = 0xFF00,     // 白黒
            MASK_color = 0x00FF     // カラー
        }

        #region メンバ変数
        // Jpeg 圧縮品質
        private const int DEFAULT_JPG_QUALITY = 80;

        /// <summary>
        /// Holds the combined color and mono value.
        /// </summary>
        private CompressionType _compressType;
        private int _jpgCompressibility;
        #endregion

        #region プロパティ
        /// <summary>
        /// 圧縮方式
        /// </summary>
        public CompressionType Compression
        {
            get
            {
                return _compressType;
            }
            set
            {
                _compressType = value;
            }
        }

        /// <summary>
        /// カラー画像の圧縮方式
        /// </summary>
        public CompressionType ColorCompression
        {
            get
            {
                // Keeps only the low byte, e.g. 0x0301 gives color_jpeg (0x0001).
                return _compressType & CompressionType.MASK_color;
            }
            set
            {
                // Replaces the color byte and keeps the current mono byte, e.g. 0x0301 set to RAW
                // becomes 0x0300.
                _compressType = (value & CompressionType.MASK_color) | this.MonoCompression;
            }
        }

        /// <summary>
        /// モノクロ画像の圧縮方式
        /// </summary>
        public CompressionType MonoCompression
        {
            get
            {
                return _compressType & CompressionType.MASK_mono;
            }
            set
            {
                // Replaces the mono byte and keeps the color byte, e.g. 0x0001 set to mono_mh
                // becomes 0x0101.
                _compressType = (value & CompressionType.MASK_mono) | this.ColorCompression;
            }
        }

        /// <summary>
        /// Jpeg圧縮品質
        /// </summary>
        public int JpegCompressibility
        {
            get
            {
                return _jpgCompressibility;
            }
            set
            {
                // No range check; the value goes as it is to D2FOpenFile.
                _jpgCompressibility = value;
            }
        }
        #endregion

        /// <summary>
        /// FileAccPdfParamのコンストラクタ
        /// </summary>
        /// <param name="compression">圧縮方法</param>
        public FileAccPdfParam(CompressionType compression)
        {
            // Stores the value unmasked, so both halves come from the one argument.
            this.Compression = compression;
            // デフォルトは品質レベル 80
            _jpgCompressibility = DEFAULT_JPG_QUALITY;
        }

        /// <summary>
        /// FileAccPdfParamのコンストラクタ
        /// </summary>
        /// <param name="compColor">カラー固有の圧縮方法</param>
        /// <param name="compMono">モノクロ固有の圧縮方法</param>
        public FileAccPdfParam(CompressionType compColor, CompressionType compMono)
        {
            // Mono is set first on the zero field, then color is merged in, e.g. color_jpeg and
            // mono_mmr give 0x0300, then 0x0301.
            this.MonoCompression = compMono;
            this.ColorCompression = compColor;
            // デフォルトは品質レベル 80
            _jpgCompressibility = DEFAULT_JPG_QUALITY;
        }

        /// <summary>
        /// FileAccpdfのコンストラクタ
        /// <para>color と mono の圧縮指定自体はされない。画質のみ指定する</para>
        /// </summary>
        /// <param name="jpgQuality">jpg品質</param>
        public FileAccPdfParam(int jpgQuality)
        {
            // Both halves are fixed to 0x0301, and the given quality replaces the default rather
            // than 80 being set.
            this.Compression = FileAccPdfParam.CompressionType.mono_mmr | FileAccPdfParam.CompressionType.color_jpeg;
            this.JpegCompressibility = jpgQuality;
        }
    }
}
