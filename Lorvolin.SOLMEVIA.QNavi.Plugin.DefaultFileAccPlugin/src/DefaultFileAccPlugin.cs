/*
 * Lets a host open single-page image files and save bitmaps through GDI+, with a small form for
 * choosing a JPEG quality from 0 to 100. A base plugin class answers every IFileAccess member with
 * an empty default: no-op, null, zero, false, NONE or SaveError. It also forwards log calls to the
 * host object only when one has been set. The GDI+ layer records the path in OpenFile, which must
 * run before any page read, and picks the save format from the subclass's WriteFileType.
 * Multi-page saves write one file per page, with a five-digit page number before the extension. A
 * page source can be an array or a chain of host events: Start once, then Query and Retrieve for
 * each page, then End. The BMP plugin only fills in the names, the open filter and the BMP file
 * types.
 */
using System;
using System.Drawing;
using System.IO;
using System.Diagnostics;
using System.Drawing.Imaging;

using Lorvolin.SOLMEVIA.QNavi.HostFunction.QNaviCommon;

// このファイルはNotepadではなく、MS-VisualStudio形式エディタで開いてください。

/////////////////////////////////////////////////////////////

namespace Lorvolin.SOLMEVIA.QNavi.Plugin.DefaultFileAccPlugin
{
#region SaveJpegDlg ファイル保存メッセージボックス
    /// <summary>
    /// SaveParamDlg の概要の説明です。
    /// </summary>
    [System.Security.Permissions.PermissionSet(System.Security.Permissions.SecurityAction.LinkDemand, Name="FullTrust"),
    System.Security.Permissions.PermissionSet(System.Security.Permissions.SecurityAction.InheritanceDemand, Name="FullTrust")]
    public class SaveJpegDlg : System.Windows.Forms.Form
    {

        /// <summary>
        /// The constructor applies these after InitializeComponent, replacing the designer's form
        /// title and Japanese cancel caption, so editing the designer text alone will not change
        /// what the dialog shows.
        /// </summary>
        private const string TITLE_TEXT		= "JPEG option";
        private const string BUTTON_OK_TEXT		= "OK";
        private const string BUTTON_CANCEL_TEXT	= "Cancel";

        /// <summary> 
        /// 必要なデザイナ変数です。
        /// </summary>
        private System.ComponentModel.Container components = null;
        /// <summary>
        /// The track bar and the spinner show the same quality value and keep each other in step;
        /// the constructor gives both a 0..100 range.
        /// </summary>
        private System.Windows.Forms.TrackBar barJpgQuality;
        private System.Windows.Forms.NumericUpDown numJpgQuality;
        private System.Windows.Forms.Button btnOK;
        private System.Windows.Forms.Button btnCancel;

        /// <summary>
        /// 使用されているリソースに後処理を実行します。
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            // Only the explicit Dispose path frees components. In the shown code components is
            // never assigned, and the null check covers that.
            if( disposing )
            {
                if (components != null) 
                {
                    components.Dispose();
                }
            }
            base.Dispose( disposing );
        }

        #region Windows フォーム デザイナで生成されたコード 
        /// <summary>
        /// OK and Cancel carry DialogResult values, so a click closes a modal dialog with that
        /// result without any click handler. The Scroll and ValueChanged handlers are wired here,
        /// before the constructor sets the initial values.
        /// </summary>
        private void InitializeComponent()
        {
            this.barJpgQuality = new System.Windows.Forms.TrackBar();
            this.numJpgQuality = new System.Windows.Forms.NumericUpDown();
            this.btnOK = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.barJpgQuality)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numJpgQuality)).BeginInit();
            this.SuspendLayout();
            // 
            // barJpgQuality
            // 
            this.barJpgQuality.Location = new System.Drawing.Point(32, 35);
            this.barJpgQuality.Name = "barJpgQuality";
            this.barJpgQuality.Size = new System.Drawing.Size(161, 45);
            this.barJpgQuality.TabIndex = 1;
            this.barJpgQuality.Scroll += new System.EventHandler(this.barJpgQuality_Scroll);
            // 
            // numJpgQuality
            // 
            this.numJpgQuality.Location = new System.Drawing.Point(199, 44);
            this.numJpgQuality.Name = "numJpgQuality";
            this.numJpgQuality.Size = new System.Drawing.Size(51, 19);
            this.numJpgQuality.TabIndex = 2;
            this.numJpgQuality.ValueChanged += new System.EventHandler(this.numJpgQuality_ValueChanged);
            // 
            // btnOK
            // 
            this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnOK.Location = new System.Drawing.Point(275, 12);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(75, 23);
            this.btnOK.TabIndex = 3;
            this.btnOK.Text = BUTTON_OK_TEXT;
            this.btnOK.UseVisualStyleBackColor = true;
            // 
            // btnCancel
            // 
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(275, 44);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 23);
            this.btnCancel.TabIndex = 4;
            this.btnCancel.Text = "キャンセル";
            this.btnCancel.UseVisualStyleBackColor = true;
            // 
            // SaveJpegDlg
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(365, 99);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.numJpgQuality);
            this.Controls.Add(this.barJpgQuality);
            this.Name = "SaveJpegDlg";
            this.Text = "SaveParamDlg";
            ((System.ComponentModel.ISupportInitialize)(this.barJpgQuality)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numJpgQuality)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion

        /// <summary>
        /// Starts at 80, and the constructor copies it into both controls once. Assigning jpgQualty
        /// later does not move the controls, and the setter does not check the 0..100 range.
        /// </summary>
        private int _qualty = 80;
        public int jpgQualty
        {
            get
            {
                return (_qualty);
            }
            set
            {
                _qualty = value;
            }
        }

        public SaveJpegDlg()
        {
            //
            // Windows フォーム デザイナ サポートに必要です。
            //
            InitializeComponent();

            // Replaces the designer's "SaveParamDlg" title and the Japanese cancel text with the
            // English constants.
            this.Text = TITLE_TEXT;
            btnOK.Text = BUTTON_OK_TEXT;
            btnCancel.Text = BUTTON_CANCEL_TEXT;

            // Maximum must be raised before Value is set, because a TrackBar starts with Maximum
            // 10 and setting Value to 80 would throw an ArgumentOutOfRangeException.
            barJpgQuality.Maximum = 100;
            barJpgQuality.Minimum = 0;
            // The field initializer has already run, so this is 80 unless the field's default is
            // changed.
            barJpgQuality.Value = jpgQualty;
            barJpgQuality.LargeChange = 10;
            barJpgQuality.SmallChange =  1;
            barJpgQuality.TickFrequency = 10;

            numJpgQuality.Maximum = 100;
            numJpgQuality.Minimum = 0;
            // Setting this raises ValueChanged, which runs numJpgQuality_ValueChanged; the bar is
            // already 80, so nothing else changes.
            numJpgQuality.Value   = jpgQualty;

            CenterToParent();
        }

        /// <summary>
        /// Scroll is raised only when the user moves the bar with the mouse or keyboard, not when
        /// code assigns barJpgQuality.Value.
        /// </summary>
        private void barJpgQuality_Scroll(object sender, System.EventArgs e)
        {
            // Each control sets the other, which raises that control's own event in turn. The loop
            // stops because assigning an equal Value raises no further change.
            numJpgQuality.Value = barJpgQuality.Value;
            // When the spinner already holds the same number, it raises no ValueChanged, so this
            // line is what records the value in that case.
            jpgQualty = barJpgQuality.Value;
        }

        private void numJpgQuality_ValueChanged(object sender, System.EventArgs e)
        {
            // NumericUpDown.Value is decimal, and the cast drops any fraction. Both controls use
            // 0..100, so the value always fits the bar. For example, typing 55 sets the bar to 55
            // and jpgQualty to 55.
            barJpgQuality.Value = (int)numJpgQuality.Value;
            jpgQualty = barJpgQuality.Value;
        }
    }
#endregion

#region Event 関係
    /// <summary>
    /// Holds the four save events and the error text shared by the plugins below. In
    /// SaveFilesUseEvent they fire in a fixed order: Start once, then Query and Retrieve for each
    /// page, then End once, and End is skipped when an exception occurs.
    /// </summary>
    [System.Security.Permissions.PermissionSet(System.Security.Permissions.SecurityAction.LinkDemand, Name="FullTrust"),
    System.Security.Permissions.PermissionSet(System.Security.Permissions.SecurityAction.InheritanceDemand, Name="FullTrust")]
    public class SaveFilesEvent
    {
        /// <summary>
        /// The upper bound of the page loop in SaveFilesUseEvent; five-digit file numbering leaves
        /// room for this many pages.
        /// </summary>
        protected const int MAX_SAVE_PAGES		= 999;

        /// <summary>
        /// Only the failure paths of SaveFilesUseEvent assign it, so a later success does not clear
        /// an earlier message.
        /// </summary>
        protected string _errMsg = string.Empty;

        //保存開始通知イベント
        public event StartSaveImageEventHandler StartSaveImageEvent;
    
        /// <summary>
        /// An event field is null while no handler is attached, and the check keeps the raise from
        /// throwing; with no subscribers each On method does nothing.
        /// </summary>
        protected virtual void OnStartSaveImageEvent(StartSaveImageEventArgs e)
        {
            if (StartSaveImageEvent != null)
            {
                StartSaveImageEvent(this, e);
            }
        }

        //保存画像要求イベント
        public event QuerySaveImageEventHandler QuerySaveImageEvent;
    
        /// <summary>
        /// Raised before each Retrieve, with a fresh args object for every page.
        /// </summary>
        protected virtual void OnQuerySaveImageEvent(QuerySaveImageEventArgs e)
        {
            if (QuerySaveImageEvent != null)
            {
                QuerySaveImageEvent(this, e);
            }
        }

        //保存画像取得イベント
        public event RetrieveSaveImageEventHandler RetrieveSaveImageEvent;
    
        /// <summary>
        /// The handler writes its answer into the args object: Image, HasMorePage and Canceled are
        /// read back after the call returns.
        /// </summary>
        protected virtual void OnRetrieveSaveImageEvent(RetrieveSaveImageEventArgs e)
        {
            if (RetrieveSaveImageEvent != null)
            {
                RetrieveSaveImageEvent(this, e);
            }
        }

        //保存終了通知イベント
        public event EndSaveImageEventHandler EndSaveImageEvent;
    
        /// <summary>
        /// Passes the final FileSaveReturn to the handlers once the page loop has finished without
        /// an exception.
        /// </summary>
        protected virtual void OnEndSaveImageEvent(EndSaveImageEventArgs e)
        {
            if (EndSaveImageEvent != null)
            {
                EndSaveImageEvent(this, e);
            }
        }

        /// <summary>
        /// These messages are copied into _errMsg on failure.
        /// </summary>
        protected static readonly string ERRMSG_DialogCanceled	= "The Cancel button was pushed by the dialog.";
        protected static readonly string ERRMSG_DialogUnknownErr	= "It failed in the file preservation.";
        protected static readonly string ERRMSG_DialogNoImage		= "The image is not specified.";
    }
#endregion

#region 保存プラグイン基底クラス
    //Q_Navi用　File保存／参照用の標準プラグイン　基底クラス
    [System.Security.Permissions.PermissionSet(System.Security.Permissions.SecurityAction.LinkDemand, Name="FullTrust"),
    System.Security.Permissions.PermissionSet(System.Security.Permissions.SecurityAction.InheritanceDemand, Name="FullTrust")]
    public class FileAccBase : SaveFilesEvent, IFileAccess
    {
        // 文字列は配置せず、サブクラスで設定を行う
        protected string _Name;
        /// <summary>
        /// The subclass constructors fill these fields. Any that stay null make the matching filter
        /// property return null.
        /// </summary>
        protected string _Version;
        protected string _Comment;
        protected string _SaveExtension;
        protected string _OpenExtension;
        protected string _SaveExtComment;
        protected string _OpenExtComment;

        //QNaviHostへの参照
        protected IFileAccessHost _IFileAccHost;

        #region プロパティ
        public virtual string Name
        {
            get
            {
                return (_Name);
            }
        }

        public virtual string Version
        {
            get
            {
                return (_Version);
            }
        }

        public virtual string Comment
        {
            get
            {
                return (_Comment);
            }
        }

        /// <summary>
        /// These capability flags default to false, and subclasses turn on what they support, as
        /// FileAccBmp does with ReCompressFlag.
        /// </summary>
        virtual public bool MultiPageFlag
        {
            get
            {
                return (false);
            }
        }

        virtual public bool ReCompressFlag
        {
            get
            {
                return (false);
            }
        }

        virtual public bool SecurityFlag
        {
            get
            {
                return (false);
            }
        }

        virtual public bool BookmarkFlag
        {
            get
            {
                return (false);
            }
        }

        virtual public bool HasSaveDialog
        {
            get
            {
                return (false);
            }
        }
        
        virtual public FileAccessType WriteFileType
        {
            get
            {
                return (FileAccessType.NONE);
            }
        }

        virtual public FileAccessType ReadFileType
        {
            get
            {
                return (FileAccessType.NONE);
            }
        }

        /// <summary>
        /// Builds a one-element array only when both the description and the pattern are set;
        /// otherwise callers get null, not an empty array. For FileAccBmp the result is one filter,
        /// ("Bitmap image file(*.bmp)", "*.BMP").
        /// </summary>
        virtual public FileFilter[] OpenFileFilters
        {
            get
            {
                if ((_OpenExtComment != null) && (_OpenExtension != null))
                {
                    FileFilter[] filters = new FileFilter[1];
                    filters[0] = new FileFilter(_OpenExtComment, _OpenExtension);
                    return (filters);
                }
                else
                {
                    return (null);
                }
            }
        }

        virtual public FileFilter[] SaveFileFilters
        {
            get
            {
                // Prefers the save-specific pair and falls back to the open pair. FileAccBmp sets
                // only the open fields, so its save filter is the same as its open filter.
                if ((_SaveExtComment != null) && (_SaveExtension != null))
                {
                    FileFilter[] filters = new FileFilter[1];
                    filters[0] = new FileFilter(_SaveExtComment, _SaveExtension);
                    return (filters);
                }
                else	if ((_OpenExtComment != null) && (_OpenExtension != null))  	//保存専用でなければ、参照可能な拡張子で
                {
                    FileFilter[] filters = new FileFilter[1];
                    filters[0] = new FileFilter(_OpenExtComment, _OpenExtension);
                    return (filters);
                }
                else
                {
                    return (null);
                }
            }
        }

        /// <summary>
        /// May be null. Each logging helper below checks it and does nothing while no host is set.
        /// </summary>
        virtual public IFileAccessHost FileAccHost
        {
            get
            {
                return (_IFileAccHost);
            }
            set
            {
                _IFileAccHost = value;
            }
        }
        #endregion

        #region パブリックメソッド

        virtual public void OpenFile(string fileName)
        {
        }

        virtual public Bitmap GetPageBitmap(int pageNumber)
        {
            return (null);
        }

        virtual public System.Drawing.Image GetPageImage(int pageNumber)
        {
            return (null);
        }

        virtual public int GetPageCount()
        {
            return (0);
        }

        //  bitmap保存
        virtual public FileSaveReturn SaveFile(ref Bitmap bmpImage, string fileName)
        {
            // The base class saves nothing and reports SaveError; the Flag and type properties
            // likewise default to off or NONE until a subclass overrides them.
            return (FileSaveReturn.SaveError);
        }

        virtual public FileSaveReturn SaveFile(SaveImageParam image, string fileName)
        {
            return (FileSaveReturn.SaveError);
        }

        virtual public FileSaveReturn SaveFiles(ref Bitmap[] bmpImages, string fileName)
        {
            return (FileSaveReturn.SaveError);
        }

        virtual public FileSaveReturn SaveFiles(SaveImageParam[] images, string fileName)
        {
            return (FileSaveReturn.SaveError);
        }

        virtual public FileSaveReturn SaveFilesUseEvent(string fileName)
        {
            return (FileSaveReturn.SaveError);
        }

        virtual public void CloseFile()
        {
        }
        #endregion

        #region ローカル関数　エラーログ出力

        //パブリックメソッドの開始を表示
        protected void StartPublicMethod(string methodName, string value)
        {
            // The helpers in this region all pass straight to the host with the same arguments, so
            // the plugin runs without logging when FileAccHost has not been set.
            if (FileAccHost != null)
            {
                FileAccHost.StartPublicMethod(methodName, value);
            }
        }

        protected void StartPublicMethod(string value)
        {
            if (FileAccHost != null)
            {
                FileAccHost.StartPublicMethod(value);
            }
        }

        //パブリックメソッドの終了を表示
        protected void EndPublicMethod(string methodName, string value)
        {
            if (FileAccHost != null)
            {
                FileAccHost.EndPublicMethod(methodName, value);
            }
        }

        protected void EndPublicMethod(string value)
        {
            if (FileAccHost != null)
            {
                FileAccHost.EndPublicMethod(value);
            }
        }

        protected void PublicInfoWriteline(string info)
        {
            if (FileAccHost != null)
            {
                FileAccHost.PublicInfoWriteline(info);
            }
        }

        //ローカルなメソッドの開始を表示
        protected void StartLocalMethod(string methodName, string value)
        {
            if (FileAccHost != null)
            {
                FileAccHost.StartLocalMethod(methodName, value);
            }
        }

        //ローカルなメソッドの終了を表示
        protected void EndLocalMethod(string methodName, string value)
        {
            if (FileAccHost != null)
            {
                FileAccHost.EndLocalMethod(methodName, value);
            }
        }

        //デバッグ用情報を出力
        protected void LocalInfoWriteline(string debuginfo)
        {
            if (FileAccHost != null)
            {
                FileAccHost.LocalInfoWriteline(debuginfo);
            }
        }

        //例外発生時のスタックトレースを出力
        protected void StackTrace(Exception ex)
        {
            if (FileAccHost != null)
            {
                FileAccHost.StackTrace(ex);
            }
        }

        #endregion

        //GDI+でエンコーダを取得する関数
        protected System.Drawing.Imaging.ImageCodecInfo GetEncoder(System.Drawing.Imaging.ImageFormat format)
        {
            // Scans the installed GDI+ encoders in order and returns the first whose FormatID
            // matches the format's Guid, or null when none matches.
            System.Drawing.Imaging.ImageCodecInfo encoder = null;
            foreach (System.Drawing.Imaging.ImageCodecInfo codec 
                in System.Drawing.Imaging.ImageCodecInfo.GetImageEncoders() )
            {
                if (codec.FormatID == format.Guid)
                {
                    encoder = codec;
                    break;
                }
            }
            return (encoder);
        }

        //  ColorDepth関数 (3.1	ビットマップデータ仕様)
        //  ImageのPixelFormat値からColorDepthを返す。返される値：1,4,8,16,24,32,48,64
        //  PixelFormatが取得できなかった時はデフォルト値32を返す。
        protected long GetColorDepth(System.Drawing.Imaging.PixelFormat pixFormat) 
        {
			// Returns 32 for any pixel format not listed. For example, Format16bppRgb565 gives 16
			// and Format4bppIndexed gives 4, even though 4-bit data is marked as unsupported.
			long result;

			switch (pixFormat) 
			{
				case PixelFormat.Format1bppIndexed :		//1ビットは　データ表現　＝　モノクロ
				result = 1;
				break;

				case PixelFormat.Format8bppIndexed :		//8ビットは　データ表現　＝　カラー（8ビットパレット）
				result = 8;
				break;

				case PixelFormat.Format16bppArgb1555 :		//以下１６ビットは　データ表現　＝　カラー（16ビットSHORT）
				case PixelFormat.Format16bppGrayScale :
				case PixelFormat.Format16bppRgb555 :
				case PixelFormat.Format16bppRgb565 :
				result = 16;
				break;

				case PixelFormat.Format24bppRgb :			//24ビットは　データ表現　＝　16,777,216色表示
				result = 24;
				break;

				case PixelFormat.Format32bppArgb :			//32ビットは　データ表現　＝　1,073,741,824色表示
				case PixelFormat.Format32bppPArgb :
				case PixelFormat.Format32bppRgb :
				result = 32;
				break;

				case PixelFormat.Format48bppRgb :			//48ビットは　データ表現　＝　281,474,976,710,656色表示
				result = 48;
				break;

				case PixelFormat.Format64bppArgb :			//64ビットは　データ表現　＝　18,446,744,073,709,600,000色表示
				case PixelFormat.Format64bppPArgb :
				result = 64;
				break;

				case PixelFormat.Format4bppIndexed :		//取扱対象データ：対応無
				result = 4;
				break;

				default :									//標準では32ビットカラー
				result = 32;
				break;
			}
			return (result);
        }
    }
#endregion

#region 基本プラグイン(GDI+)のひな型
    /// <summary>
    /// Q-Naviの基本プラグイン(GDI+のひな型)
    /// </summary>
    [System.Security.Permissions.PermissionSet(System.Security.Permissions.SecurityAction.LinkDemand, Name="FullTrust"),
    System.Security.Permissions.PermissionSet(System.Security.Permissions.SecurityAction.InheritanceDemand, Name="FullTrust")]
    public class FileAccGDIPlus : FileAccBase
    {
        // 文字列は配置せず、サブクラスで設定を行う
        private const string GDIPlus_Name		= "Base access plugin of GDI+";
        private const string GDIPlus_Version		= "1.00.000";
        private const string GDIPlus_Comment	= "Base access class";
        private const string GDIPlus_Extension	= null;
        private const string GDIPlus_ExtComment	= null;
        /// <summary>
        /// Only OpenFile sets this, and only after the path passes its checks. The page getters
        /// read it, so OpenFile must come first.
        /// </summary>
        protected string _filename;

        //ファイルをパスで指定して開く
        override public void OpenFile(string fileName)
        {
            // Logging starts before the checks, so either throw below leaves without
            // EndPublicMethod and the host log shows a start with no matching end.
            StartPublicMethod("fileName = " + ((fileName != null) ? fileName : ""));

            //nullか空文字列ならnullをスロー
            if ((fileName == null) || (fileName == ""))
            {
                throw new ArgumentNullException("Parameter(fileName) is null or null string");
            }

            //存在しなければ例外をスロー
            FileInfo fInfo = new FileInfo(fileName);
            if (!(fInfo.Exists))
            {
                throw new FileNotFoundException("Parameter(fileName) is not exist : " + fileName);
            }

            //パスを記憶
            _filename = fileName;
            EndPublicMethod(null);
        }

        //ページ番号を指定して、Bitmapで全ページを取得
        override public Bitmap GetPageBitmap(int pageNumber)
        {
            StartPublicMethod("pageNumber = " + pageNumber);

            // Pages are 1-based, and GetPageCount reports 1, so 1 is the only accepted number.
            // Each call opens a new Bitmap from the file, which the caller owns and must dispose;
            // GDI+ keeps the file locked until that Bitmap is disposed.
            if (pageNumber != 1)
            {
                throw new ArgumentException("pageNumber is wrong : " + pageNumber);
            }
            else
            {
                Bitmap bitmapImage = new Bitmap(_filename);
                EndPublicMethod(null);
                return (bitmapImage);
            }
        }

        //ページ番号を指定して、Imageで全ページを取得
        override public Image GetPageImage(int pageNumber)
        {
            StartPublicMethod("pageNumber = " + pageNumber);

            // Behaves like GetPageBitmap and returns the same kind of freshly loaded Bitmap, typed
            // as Image.
            if (pageNumber != 1)
            {
                throw new ArgumentException("pageNumber is wrong : " + pageNumber);
            }
            else
            {
                Bitmap bitmapImage = new Bitmap(_filename);
                EndPublicMethod(null);
                return (bitmapImage);
            }
        }

        //ページ数を取得
        override public int GetPageCount()
        {
            return (1);
        }

        //ビットマップで１ページ保存
        override public FileSaveReturn SaveFile(ref Bitmap bmpImage, string fileName)
        {
            StartPublicMethod("fileName = " + ((fileName != null) ? fileName : ""));

            FileSaveReturn result;

            // A null bitmap gives SaveError without an exception, but exceptions from Save, such
            // as a bad path or a null format, reach the caller because the method does not catch
            // them. The ref parameter is never reassigned.
            if (bmpImage != null)
            {
                bmpImage.Save(fileName, GetSaveGDIImageFormat());
                result = FileSaveReturn.SaveOK;
            }
            else
            {
                result = FileSaveReturn.SaveError;
            }
            EndPublicMethod(null);
            return (result);
        }

        //SaveImageParamで１ページ保存
        override public FileSaveReturn SaveFile(SaveImageParam image, string fileName)
        {
            StartPublicMethod("fileName = " + ((fileName != null) ? fileName : ""));

            FileSaveReturn result;

            // Only the bitmap from GetData is saved; the SaveImageParam itself is not changed.
            if (image.IsData() == true)
            {
                Bitmap bmpImage = image.GetData();
                bmpImage.Save(fileName, GetSaveGDIImageFormat());
                result = FileSaveReturn.SaveOK;
            }
            else
            {
                result = FileSaveReturn.SaveError;
            }
            EndPublicMethod(null);
            return (result);
        }

        //ビットマップで複数ページ保存
        override public FileSaveReturn SaveFiles(ref Bitmap[] bmpImages, string fileName)
        {
            // Reading Length means a null array throws before anything is saved. Names are built
            // from fileName: "scan.bmp" with three images gives scan.00001.bmp, scan.00002.bmp and
            // scan.00003.bmp in the same directory. For a bare name, GetDirectoryName returns an
            // empty string and Combine leaves the name relative. This overload returns SaveOK for
            // an empty array, and a null element throws partway through.
            StartPublicMethod("bmpImages.Count = " + bmpImages.Length + 
                ", fileName = " + ((fileName != null) ? fileName : ""));

            for (int i = 0; i < bmpImages.Length; i++)
            {
                //拡張子の前に５桁の番号を挿入
                string saveFileName = Path.Combine(Path.GetDirectoryName(fileName), 
                        Path.GetFileNameWithoutExtension(fileName)
                        + "." + (i + 1).ToString("00000") 
                        + Path.GetExtension(fileName));

                //指定ページを保存
                bmpImages[i].Save(saveFileName, GetSaveGDIImageFormat());
            }
            EndPublicMethod(null);
            return (FileSaveReturn.SaveOK);
        }

        //SaveImageParamで複数ページ保存
        override public FileSaveReturn SaveFiles(SaveImageParam[] images, string fileName)
        {
            StartPublicMethod("images.Count = " + images.Length + 
                ", fileName = " + ((fileName != null) ? fileName : ""));

            FileSaveReturn result = FileSaveReturn.SaveError;

            // Pages are numbered by array position. The first entry without data stops the loop,
            // so later pages are not written, while earlier files stay on disk. An empty array
            // returns SaveError, not SaveOK.
            for (int i = 0; i < images.Length; i++)
            {
                if (images[i].IsData() == true)
                {
                    //拡張子の前に５桁の番号を挿入
                    string saveFileName = Path.Combine(Path.GetDirectoryName(fileName), 
                            Path.GetFileNameWithoutExtension(fileName) + "."
                            + (i + 1).ToString("00000") 
                            + Path.GetExtension(fileName));

                    //指定ページを保存
                    images[i].GetData().Save(saveFileName, GetSaveGDIImageFormat());
                    // The result reflects only the last page processed; SaveOK means every page up
                    // to the end had data.
                    result = FileSaveReturn.SaveOK;
                }
                else
                {
                    result = FileSaveReturn.SaveError;
                    break;
                }
            }
            EndPublicMethod(null);
            return (result);
        }

        //イベントで画像を取得して保存
        override public FileSaveReturn SaveFilesUseEvent(string fileName)
        {
            StartPublicMethod("fileName = " + ((fileName != null) ? fileName : ""));

            FileSaveReturn result = FileSaveReturn.SaveError;
            // One args object is reused for every page, so a handler that does not reset Image,
            // HasMorePage or Canceled leaves the previous page's values in place for the next
            // call.
            RetrieveSaveImageEventArgs retrieveArgs 
                = new RetrieveSaveImageEventArgs();

            try
            {
                //開始通知イベント呼び出し
                StartSaveImageEventArgs startArgs = new StartSaveImageEventArgs();
                // Raised inside the try, so an exception thrown by any handler is caught below and
                // turned into SaveError.
                OnStartSaveImageEvent(startArgs);

                // pageCount is both the loop counter and the number in the file name, running from
                // 1 to 999.
                for (int pageCount = 1; pageCount <= FileAccBase.MAX_SAVE_PAGES; pageCount++)
                {
                    //要求通知イベント呼び出し
                    QuerySaveImageEventArgs queryArgs = new QuerySaveImageEventArgs();
                    // Each iteration raises Query and then Retrieve, so a handler can prepare the
                    // next page before it is asked for it.
                    OnQuerySaveImageEvent(queryArgs);

                    //ハンドラから画像の取得
                    OnRetrieveSaveImageEvent(retrieveArgs);

                    // Cancel ends the run with SaveOK, not an error, and pages already written stay
                    // on disk.
                    if (retrieveArgs.Canceled == true)
                    {
                        //キャンセルされたら終了
                        result = FileSaveReturn.SaveOK;
                        break;
                    }

                    // A page whose Image is null does not stop the loop; it records the error and
                    // asks again for the same page number, so the run ends only on cancel, a final
                    // page, or the page limit. If the limit is reached this way, SaveError is
                    // returned.
                    if (retrieveArgs.Image != null)
                    {
                        //拡張子の前に５桁の番号を挿入
                        string saveFileName = Path.Combine(Path.GetDirectoryName(fileName), 
                                Path.GetFileNameWithoutExtension(fileName) 
                                + "." 
                                + pageCount.ToString("00000") 
                                + Path.GetExtension(fileName));
                        //指定ページを保存
                        retrieveArgs.Image.Save(saveFileName, GetSaveGDIImageFormat());
                        // HasMorePage keeps the loop going to the next number; once it is false
                        // after a saved page, the run ends with SaveOK.
                        if (retrieveArgs.HasMorePage == true)
                        {
                            continue;
                        }
                        result = FileSaveReturn.SaveOK;
                        break;
                    }
                    else
                    {
                        _errMsg = ERRMSG_DialogNoImage;
                        result = FileSaveReturn.SaveError;
                    }
                }
                // Reached only when no exception occurred, so after a failure the End handlers are
                // not notified.
                OnEndSaveImageEvent(new EndSaveImageEventArgs(result));
            }
            catch (Exception objException)
            {
                // The stack trace goes to the host log, if there is one, and the caller sees only
                // SaveError.
                StackTrace(objException);
                _errMsg = ERRMSG_DialogUnknownErr;
                result = FileSaveReturn.SaveError;
            }

            EndPublicMethod(null);
            return (result);
        }

        //情報保存停止
        override public void CloseFile()
        {
            // Only logs; the path stored by OpenFile stays set.
            StartPublicMethod(null);
            EndPublicMethod(null);
        }

        //  bitmap解像度関数
        //  BitmapのHorizontalResolutionとVerticalResolutionが異なったら
        //  自身を表すSizeに矛盾が生じるので、短いSizeに合わせて長いSizeを比例縮小する。
        //  この場合、HorizontalResolutionとVerticalResolutionは同じ値が返される。
        protected Bitmap ChangeBitmap(Image img)
        {
            // The scale factor works out to the smaller of the two resolutions, since Width
            // divided by (Width / HR) is HR. For example, 300x200 pixels at 100 by 50 dpi gives a
            // physical size of 3 by 4 inches and a ratio of min(100, 50) = 50, so the result is
            // 150x200 pixels. The resolutions are compared as floats, so any difference at all
            // triggers the resize.
            if (img.HorizontalResolution != img.VerticalResolution)
            {
                System.Drawing.SizeF imgSzF = new SizeF(
                img.Width / img.HorizontalResolution, img.Height / img.VerticalResolution);

                float fRatio = Math.Min(img.Width / imgSzF.Width, img.Height / imgSzF.Height);

                // The ratio is 1 only when the smaller resolution is exactly 1 dpi; then, as for
                // equal resolutions, the input comes back unchanged.
                if (1.0f != fRatio)
                {
                    imgSzF.Width *= fRatio;
                    imgSzF.Height *= fRatio;

                    return (new Bitmap(img, Size.Round(imgSzF)));
                }
            }
            // Returns the same object, not a copy, and the cast requires img to be a Bitmap.
            return ((Bitmap)img);
        }

        //データタイプから一致するImageFormatを生成
        protected ImageFormat GetSaveGDIImageFormat()
        {
            // This depends on the subclass's WriteFileType. The base type returns NONE, which
            // falls through to null, and Image.Save then fails, so every saving subclass must
            // override WriteFileType.
            switch (WriteFileType)
            {
                // JPEG and JPG both map to Jpeg, and Tiff and Tif both map to Tiff. Saving calls
                // Image.Save(string, ImageFormat) with no encoder parameters, so the JPEG quality
                // chosen in SaveJpegDlg is not applied here. GDI+ has no encoder for Emf, Wmf or
                // Exif, and Image.Save writes PNG data for such a format.
                case FileAccessType.BMP : 
                    return (ImageFormat.Bmp);
            case FileAccessType.EMF : 
                return (ImageFormat.Emf);
            case FileAccessType.Exif : 
                return (ImageFormat.Exif);
            case FileAccessType.Gif : 
                return (ImageFormat.Gif);
            case FileAccessType.JPEG : 
                return (ImageFormat.Jpeg);
            case FileAccessType.JPG : 
                return (ImageFormat.Jpeg);
            case FileAccessType.Tiff : 
                return (ImageFormat.Tiff);
            case FileAccessType.Tif : 
                return (ImageFormat.Tiff);
            case FileAccessType.Wmf : 
                return (ImageFormat.Wmf);
            }
            return (null);
        }
    }
#endregion

#region 規定プラグイン（Bmp）
    /// <summary>
    /// Q-Naviの基本プラグイン(Bmp)
    /// </summary>
    [System.Security.Permissions.PermissionSet(System.Security.Permissions.SecurityAction.LinkDemand, Name="FullTrust"),
    System.Security.Permissions.PermissionSet(System.Security.Permissions.SecurityAction.InheritanceDemand, Name="FullTrust")]
    public class FileAccBmp : FileAccGDIPlus
    {
        /// <summary>
        /// These constants are copied into the base class fields by the constructor.
        /// </summary>
        private const string Bmp_Name = "Access plugin for BMP";
        private const string Bmp_Version = "1.00.000";
        private const string Bmp_Comment = "access for BMP file";
        private const string Bmp_Extension = "*.BMP";
        private const string Bmp_ExtComment = "Bitmap image file(*.bmp)";

        public FileAccBmp()
        {
            // Only the open extension and its description are set, so SaveFileFilters falls back
            // to the same *.BMP filter.
            _Name = Bmp_Name;
            _Version = Bmp_Version;
            _Comment = Bmp_Comment;
            _OpenExtension = Bmp_Extension;
            _OpenExtComment = Bmp_ExtComment;
        }

        /// <summary>
        /// Turns on the one capability flag this plugin reports as true.
        /// </summary>
        override public bool ReCompressFlag
        {
            get
            {
                return (true);
            }
        }

        /// <summary>
        /// Makes GetSaveGDIImageFormat return ImageFormat.Bmp, so every save method of this plugin
        /// writes BMP data whatever extension fileName has.
        /// </summary>
        override public FileAccessType WriteFileType
        {
            get
            {
                return (FileAccessType.BMP);
            }
        }
    
        override public FileAccessType ReadFileType
        {
            get
            {
                return (FileAccessType.BMP);
            }
        }
    }
#endregion
}
