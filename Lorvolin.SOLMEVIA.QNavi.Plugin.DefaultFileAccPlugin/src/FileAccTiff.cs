using System;
using System.IO;
using Lorvolin.SOLMEVIA.QNavi.HostFunction.QNaviCommon;
using System.Drawing;
using System.Drawing.Imaging;
using System.Diagnostics;
using System.Windows.Forms;
using System.Security.Permissions;
using Lorvolin.SOLMEVIA.QNavi.HostFunction;

namespace Lorvolin.SOLMEVIA.QNavi.Plugin.DefaultFileAccPlugin
{
    /// <summary>
    /// Summary description for FileAccTiff.
    /// </summary>
    [PermissionSetAttribute(SecurityAction.LinkDemand, Name = "FullTrust")]
    [PermissionSetAttribute(SecurityAction.InheritanceDemand, Name = "FullTrust")]
    public class FileAccTiff : FileAccGDIPlus
    {
        #region 定数定義
        private const string Tiff_Name = "Access plugin for TIFF";
        private const string Tiff_Version = "1.00.000";
        private const string Tiff_Comment = "access for TIF file";
        private const string Tiff_OpenExtension = "*.TIF,*.TIFF"; //ファイルダイアログフィルタ用
        private const string Tiff_OpenExtComment = "Tiff file(*.tif,*.tiff)"; //ファイルダイアログフィルタ用
        private const string Tiff_SaveExtension = "*.TIF"; //保存ダイヤログ指定拡張子
        private const string Tiff_SaveExtComment = "Tiff file(*.tif)"; //保存ダイヤログタイトル
        #endregion

        int _pageCount = 0;

	#region fip Property Layer
	/// <summary>
	/// Get Multi Page's Flag
	/// </summary>
	public override bool MultiPageFlag {
	    get { return true; }
	}
	/// <summary>
	/// Get flag has saving dialog
	/// </summary>
	public override bool HasSaveDialog {
	    get { return true;}
	}
	/// <summary>
	/// Get the FileAccess Type
	/// </summary>
	public override FileAccessType WriteFileType {
	    get { return FileAccessType.MultiPageWrite; }
	}
	/// <summary>
	/// Get the FileAccess Type
	/// </summary>
	public override FileAccessType ReadFileType {
	    get { return FileAccessType.Read | FileAccessType.MultiPageRead; }
	}
	#endregion

	/// <summary>
	/// This is the constructor of class FileAccTiff.
	/// </summary>
	public FileAccTiff()
	    : base()
	{
	    _Name = Tiff_Name;
	    _Version = Tiff_Version;
            _Comment = Tiff_Comment;
	    _OpenExtension = Tiff_OpenExtension;
	    _OpenExtComment = Tiff_OpenExtComment;
	    _SaveExtension = Tiff_SaveExtension;
	    _SaveExtComment = Tiff_SaveExtComment;
	}
        /// <summary>
        /// This method saves image in the TIFF file format by one page.
        /// </summary>
        /// <param name="bmpImage">a save target data</param>
        /// <param name="fileName">a save path</param>
        /// <returns>if normal end type is of FileSaveReturn.SaveOK, non normal is of FileSaveReturn.SaveCancel, abnormal end is of FileSaveReturn.SaveError</returns>
        public override FileSaveReturn SaveFile(ref Bitmap bmpImage,string fileName)
        {
            //-----判定-----
            bool isMono = false;
            bool isColor = false;
            if(bmpImage.PixelFormat == PixelFormat.Format1bppIndexed){
              isMono = true;
            }else {
              isColor = true;
            }

            using SaveTiffDlg saveDlg = new SaveTiffDlg(isMono, isColor);
            saveDlg.MultiPageFlag = false;
            if (saveDlg.ShowDialog() == DialogResult.OK)
            {
                long jpgQualty = saveDlg.jpgQualty;

                ImageCodecInfo tiffEncoder = GetTiffEncoder();
                EncoderParameters encoderParams;

                // Mono pages take the dialog's mono compression and all other formats its color
                // compression.
                encoderParams=GetTiffEncoderParameters(bmpImage.PixelFormat == PixelFormat.Format1bppIndexed ? saveDlg.MonoCompression : saveDlg.ColorCompression
                    ,bmpImage.PixelFormat, jpgQualty, TIFF_PAGE_TYPE.SinglePage);
                // The dialog's page setting is not consulted, so this always writes exactly one
                // page.
                bmpImage.Save(fileName, tiffEncoder, encoderParams);
                return FileSaveReturn.SaveOK;
            }
            else
            {
                return FileSaveReturn.SaveCancel;
            }
        }
        /// <summary>
        /// This method saves image in the TIFF file format by one page.
        /// </summary>
        /// <param name="image">a save target data</param>
        /// <param name="fileName">a save path</param>
        /// <returns>as SaveFile(ref Bitmap, string); FileSaveReturn.SaveError when image has no data</returns>
        public override FileSaveReturn SaveFile(SaveImageParam image, string fileName)
        {
            if (image.IsData())
            {
                Bitmap tmp = image.GetData();
                return SaveFile(ref tmp, fileName);
            }
            return FileSaveReturn.SaveError;
        }
        /// <summary>
        /// This method saves image in the TIFF file format by all page.
        /// </summary>
        /// <param name="images">save target data</param>
        /// <param name="fileName">save path</param>
        /// <returns>as SaveFiles(ref Bitmap[], string); FileSaveReturn.SaveError when an image has no data</returns>
        public override FileSaveReturn SaveFiles(SaveImageParam[] images, string fileName)
        {
            Bitmap[] tmp = new Bitmap[images.Length];
            for (int i = 0; i < images.Length; i++)
            {
                if (!images[i].IsData()) return FileSaveReturn.SaveError;
                tmp[i] = images[i].GetData();
            }
            return SaveFiles(ref tmp, fileName);
        }
        /// <summary>
        /// This method saves image in the TIFF file format by all page.
        /// </summary>
        /// <param name="bmpImages">save target data</param>
        /// <param name="fileName">save path</param>
        /// <returns>if normal end type is of FileSaveReturn.SaveOK, non normal is of FileSaveReturn.SaveCancel, abnormal end is of FileSaveReturn.SaveError</returns>
        public override FileSaveReturn SaveFiles(ref Bitmap[] bmpImages, string fileName)
        {
            // Both flags start false and are set while scanning; a mix of 1bpp and other pages
            // turns on both groups of compression options in the dialog.
            bool isMono = false;
            bool isColor = false;
            //----判定-----
            for(int i=0; i<bmpImages.Length; i++){ //持ってるビット数を判定
              if(bmpImages[i].PixelFormat == PixelFormat.Format1bppIndexed){
                 isMono=true;
              }else {
                 isColor = true;
              }
            }

            using SaveTiffDlg saveDlg = new SaveTiffDlg(isMono, isColor);
            // Only more than one image can be saved as a single multi-page file; a single image is
            // always written on its own.
            saveDlg.MultiPageFlag = bmpImages.Length>1;
            if (saveDlg.ShowDialog() == DialogResult.OK)
            {
                long jpgQualty = saveDlg.jpgQualty;

                ImageCodecInfo tiffEncoder = GetTiffEncoder();
                EncoderParameters encoderParams;
                // The dialog's value is read back after it closes, so the user's choice decides
                // between one multi-page file and numbered files.
                if (saveDlg.MultiPageFlag)
                {
                    // Page 0 opens the file with Save, and every later page is appended through
                    // page 0 with SaveAdd, so page 0 must stay undisposed until the flush.
                    for(int i=0;i<bmpImages.Length;i++)
                    {
                        encoderParams = GetTiffEncoderParameters(bmpImages[i].PixelFormat == PixelFormat.Format1bppIndexed ? saveDlg.MonoCompression : saveDlg.ColorCompression
                            , bmpImages[i].PixelFormat, jpgQualty, i == 0 ? TIFF_PAGE_TYPE.MultiTopPage : TIFF_PAGE_TYPE.MultiNotTopPage);
                        if (i == 0)
                        {
                            bmpImages[0].Save(fileName, tiffEncoder, encoderParams);
                        }
                        else
                        {
                            bmpImages[0].SaveAdd(bmpImages[i], encoderParams);
                        }
                        encoderParams.Dispose();
                    }
                    // Once the last page is appended, a SaveFlag of Flush closes the multi-page
                    // file.
                    encoderParams = new EncoderParameters(1);
                    encoderParams.Param[0] = new EncoderParameter(Encoder.SaveFlag, (long)EncoderValue.Flush);
                    bmpImages[0].SaveAdd(encoderParams);
                }
                else
                {
                    for (int i = 0; i < bmpImages.Length; i++)
                    {
                        encoderParams = GetTiffEncoderParameters(bmpImages[i].PixelFormat == PixelFormat.Format1bppIndexed ? saveDlg.MonoCompression : saveDlg.ColorCompression
                            , bmpImages[i].PixelFormat, jpgQualty, TIFF_PAGE_TYPE.SinglePage);
                        // With several images each file gets a five-digit, 1-based number before
                        // the extension, e.g. "c:\out\doc.tif" with i = 2 gives
                        // "c:\out\doc.00003.tif"; a single image keeps the name as given.
                        string saveFileName = bmpImages.Length != 1 ?
                            Path.Combine(Path.GetDirectoryName(fileName), Path.GetFileNameWithoutExtension(fileName) + "." + (i + 1).ToString("00000") + Path.GetExtension(fileName)) : fileName;
                        bmpImages[i].Save(saveFileName, tiffEncoder, encoderParams);
                    }
                }
                return FileSaveReturn.SaveOK;
            }
            else
            {
                return FileSaveReturn.SaveCancel;
            }
        }
        /// <summary>
        /// Saving all pages in the TIFF file format or saving a page in the format of a sequential number in the TIFF format.
        /// </summary>
        /// <param name="fileName">save file name</param>
        /// <returns>FileSaveReturn</returns>
        public override FileSaveReturn SaveFilesUseEvent(string fileName)
        {
            FileSaveReturn ret = FileSaveReturn.SaveError;
            // Both flags are true because the pages only arrive after the dialog closes, so every
            // compression option is offered.
            bool isMono = true;
            bool isColor = true;

            using SaveTiffDlg saveDlg = new SaveTiffDlg(isMono, isColor);
            saveDlg.MultiPageFlag = true;
            if (saveDlg.ShowDialog() == DialogResult.OK)
            {
                long jpgQualty = saveDlg.jpgQualty;

                ImageCodecInfo tiffEncoder = GetTiffEncoder();
                EncoderParameters encoderParams;
                RetrieveSaveImageEventArgs e = new RetrieveSaveImageEventArgs();
                if (saveDlg.MultiPageFlag)
                {
                    try
                    {
                        OnStartSaveImageEvent(new StartSaveImageEventArgs());


                        Image img = null;
                        // Pages are pulled from the host through events, one per pass, up to
                        // MAX_SAVE_PAGES.
                        for(int ii=1; ii<= MAX_SAVE_PAGES; ii++)
                        {
                            QuerySaveImageEventArgs e_query = new QuerySaveImageEventArgs();
                            OnQuerySaveImageEvent(e_query);

                            OnRetrieveSaveImageEvent(e);

                            if (e.Canceled){
                                ret = FileSaveReturn.SaveCancel;
                                break;
                            }
                            // A null image is skipped without ending the loop, so the loop stops
                            // only on cancel, on HasMorePage being false, or at MAX_SAVE_PAGES.
                            if (e.Image == null) continue;

                            // The first image that is not null opens the file and is kept in img
                            // as the owner of all later SaveAdd calls, so it is not disposed here.
                            if (img == null)
                            {
                                encoderParams = GetTiffEncoderParameters(e.Image.PixelFormat == PixelFormat.Format1bppIndexed ? saveDlg.MonoCompression : saveDlg.ColorCompression
                                    , e.Image.PixelFormat, jpgQualty, TIFF_PAGE_TYPE.MultiTopPage);
                                e.Image.Save(fileName, tiffEncoder, encoderParams);
                                img = e.Image;
                            }
                            else
                            {
                                encoderParams = GetTiffEncoderParameters(e.Image.PixelFormat == PixelFormat.Format1bppIndexed ? saveDlg.MonoCompression : saveDlg.ColorCompression
                                    , e.Image.PixelFormat, jpgQualty, TIFF_PAGE_TYPE.MultiNotTopPage);
                                img.SaveAdd(e.Image, encoderParams);
                                // Each appended page is disposed once it has been written; only
                                // the first page stays alive.
                                e.Image.Dispose();
                            }
                            encoderParams.Dispose();

                            if (!e.HasMorePage) { ret = FileSaveReturn.SaveOK; break; }
                        }
                        // The flush also runs after a cancel, to close the pages written so far; if
                        // no image ever arrived, img is still null here and the exception is
                        // handled by the catch below.
                        encoderParams = new EncoderParameters(1);
                        encoderParams.Param[0] = new EncoderParameter(Encoder.SaveFlag, (long)EncoderValue.Flush);
                        img.SaveAdd(encoderParams);
                        // A cancel from inside the loop is kept; any other end is a success once
                        // the file is closed.
                        if (ret != FileSaveReturn.SaveCancel) ret = FileSaveReturn.SaveOK;
                    }
                    catch (System.Exception ex)
                    {
                        StackTrace(ex);
                        ret = FileSaveReturn.SaveError;
                    }
                }
                else
                {
                    try
                    {
                        OnStartSaveImageEvent(new StartSaveImageEventArgs());

                        for(int ii=1; ii<= MAX_SAVE_PAGES; ii++)
                        {
                            QuerySaveImageEventArgs e_query = new QuerySaveImageEventArgs();
                            OnQuerySaveImageEvent(e_query);

                            OnRetrieveSaveImageEvent(e);

                            if (e.Canceled){
                                ret = FileSaveReturn.SaveCancel;
                                break;
                            }
                            // In numbered mode a null image ends the loop instead of being
                            // skipped.
                            if (e.Image == null) break;

                            encoderParams = GetTiffEncoderParameters(e.Image.PixelFormat == PixelFormat.Format1bppIndexed ? saveDlg.MonoCompression : saveDlg.ColorCompression
                                , e.Image.PixelFormat, jpgQualty, TIFF_PAGE_TYPE.SinglePage);
                            // Numbers follow the loop counter and start at 1, so "doc.tif" gives
                            // "doc.00001.tif", "doc.00002.tif" and so on.
                            string saveFileName = Path.Combine(Path.GetDirectoryName(fileName), Path.GetFileNameWithoutExtension(fileName) + "." + (ii).ToString("00000") + Path.GetExtension(fileName));
                            e.Image.Save(saveFileName, tiffEncoder, encoderParams);
                            e.Image.Dispose();
                            if (!e.HasMorePage) { ret = FileSaveReturn.SaveOK; break; }
                        }
                    }
                    catch (System.Exception ex)
                    {
                        StackTrace(ex);
                        ret = FileSaveReturn.SaveError;
                    }
                }
                // ret holds the result of either branch: OK, Cancel or Error.
                return ret;
            }
            else
            {
                ret = FileSaveReturn.SaveCancel;
            }
            return ret;
        }
        #region fip Method Layer

        #region public Method
        /// <summary>
		/// file open
		/// </summary>
		/// <param name="fileName">Path name of open objective</param>
		public override void OpenFile(string fileName)
		{
			if (fileName == null || fileName == "")
			{
				throw (new ArgumentNullException("Parameter(fileName) is null or null string"));
			}
			if (!(new FileInfo(fileName).Exists))
			{
				throw (new FileNotFoundException("Parameter(fileName) is not exist : "
					 + fileName));
			}

			_filename = fileName;
			// The file is opened only to count frames in its first frame dimension; later page
			// reads open it again from _filename.
			Image b = Image.FromFile(_filename);
			FrameDimension fd = new FrameDimension(b.FrameDimensionsList[0]);
			_pageCount = b.GetFrameCount(fd);
			b.Dispose();
		}
		/// <summary>
		/// Get the page specified from the file which is specified by open file.
		/// </summary>
		/// <param name="pageNumber">page number want to get(1 origin)</param>
		/// <returns>Instance of Drawing.Bitmap class</returns>
		public override Bitmap GetPageBitmap(int pageNumber)
		{
			// Page numbers start at 1 and must lie within the count found by OpenFile; before
			// OpenFile the count is 0, so every number is rejected.
			if (pageNumber < 1 || pageNumber > _pageCount)
			{
				throw (new ArgumentException("pageNumber is wrong : " + pageNumber));
			}

			Image b = Image.FromFile(_filename);
			FrameDimension fd = new FrameDimension(b.FrameDimensionsList[0]);
			// SelectActiveFrame takes a 0-based index, hence pageNumber - 1.
			b.SelectActiveFrame(fd, pageNumber - 1);

			return ChangeBitmap(b);
		}
		/// <summary>
		/// Get the page specified from the file which is specified by open file.
		/// </summary>
		/// <param name="pageNumber">page number want to get(1 origin)</param>
		/// <returns>Instance of Drawing.Image class</returns>
		public override Image GetPageImage(int pageNumber)
		{
			if (pageNumber < 1 || pageNumber > _pageCount)
			{
				throw (new ArgumentException("pageNumber is wrong : " + pageNumber));
			}

			Image b = Image.FromFile(_filename);
			FrameDimension fd = new FrameDimension(b.FrameDimensionsList[0]);
			b.SelectActiveFrame(fd, pageNumber - 1);

			return ChangeBitmap(b);

		}
		/// <summary>
		/// Get a number of pages of a specified file
		/// </summary>
		/// <returns>page count</returns>
		public override int GetPageCount()
		{
			return _pageCount;
		}

       #endregion

        #region private Method
        /// <summary>
        /// SinglePage writes a file alone, MultiTopPage starts a multi-frame file, and
        /// MultiNotTopPage appends a frame to it.
        /// </summary>
        private enum TIFF_PAGE_TYPE { SinglePage, MultiTopPage, MultiNotTopPage };
        private ImageCodecInfo GetTiffEncoder()
        {
            return GetEncoder(ImageFormat.Tiff);
        }
        private EncoderParameters GetTiffEncoderParameters(
            EncoderValue encValue, PixelFormat pix, long jpgQuality, TIFF_PAGE_TYPE pageType)
        {
            EncoderParameters encParams = null;
            // When CMYK or YCCK is chosen, no Compression parameter is set; quality and color
            // depth are passed instead.
            if (encValue == EncoderValue.ColorTypeCMYK || encValue == EncoderValue.ColorTypeYCCK)
            {
                if (pageType == TIFF_PAGE_TYPE.SinglePage)
                {
                    encParams = new EncoderParameters(2);
                    encParams.Param[0] = new EncoderParameter(Encoder.Quality, jpgQuality);
                    encParams.Param[1] = new EncoderParameter(Encoder.ColorDepth, GetColorDepth(pix));
                }
                else
                {
                    //C#ではCompressだけ指定してもエラーにならないので、上記と同様にしました 2009.10.23
                    encParams = new EncoderParameters(3);
                    encParams.Param[0] = new EncoderParameter(Encoder.Quality, jpgQuality);
                    encParams.Param[1] = new EncoderParameter(Encoder.ColorDepth, GetColorDepth(pix));
                    // The first page of a multi-page file gets SaveFlag MultiFrame and each later
                    // page FrameDimensionPage, which is what Save and SaveAdd expect in that
                    // order.
                    encParams.Param[2] = new EncoderParameter(Encoder.SaveFlag, pageType == TIFF_PAGE_TYPE.MultiTopPage ? (long)EncoderValue.MultiFrame : (long)EncoderValue.FrameDimensionPage);
                }
            }
            else
            {
                if (pageType == TIFF_PAGE_TYPE.SinglePage)
                {
                    encParams = new EncoderParameters(2);
                    encParams.Param[0] = new EncoderParameter(Encoder.ColorDepth, GetColorDepth(pix));
                    // The compression choice is an EncoderValue, passed as its numeric value in a
                    // long parameter as the Compression encoder requires.
                    encParams.Param[1] = new EncoderParameter(Encoder.Compression, (long)encValue);
                }
                else
                {
                    encParams = new EncoderParameters(3);
                    encParams.Param[0] = new EncoderParameter(Encoder.ColorDepth, GetColorDepth(pix));
                    encParams.Param[1] = new EncoderParameter(Encoder.Compression, (long)encValue);
                    encParams.Param[2] = new EncoderParameter(Encoder.SaveFlag, pageType == TIFF_PAGE_TYPE.MultiTopPage ? (long)EncoderValue.MultiFrame : (long)EncoderValue.FrameDimensionPage);
                }
            }
            return encParams;
        }
        #endregion

	#endregion
    }
}
