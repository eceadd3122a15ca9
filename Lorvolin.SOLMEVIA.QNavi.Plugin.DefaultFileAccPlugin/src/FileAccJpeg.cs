/*
 * Saves bitmaps as JPEG files after asking the user for a quality in SaveJpegDlg, and reports
 * single-page read and write support through the capability properties. The SaveImageParam
 * overloads unwrap their data and hand it to the Bitmap overloads, returning SaveError without
 * showing a dialog when an entry has no data. A single image is written to the given path, and an
 * array is written as one file per image under numbered names. A cancelled dialog returns
 * SaveCancel, while encoding or write failures propagate as exceptions.
 */
using System;
using System.IO;
using Lorvolin.SOLMEVIA.QNavi.HostFunction.QNaviCommon;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;
using System.Security.Permissions;
using Lorvolin.SOLMEVIA.QNavi.HostFunction;

namespace Lorvolin.SOLMEVIA.QNavi.Plugin.DefaultFileAccPlugin
{
	/// <summary>
	/// Summary description for FileAccJpeg.
	/// </summary>
	[PermissionSetAttribute(SecurityAction.LinkDemand, Name = "FullTrust")]
	[PermissionSetAttribute(SecurityAction.InheritanceDemand, Name = "FullTrust")]
	public class FileAccJpeg : FileAccGDIPlus
	{
		#region 定数定義
        private const String Jpeg_Name = "Access plugin for JPG";
        private const String Jpeg_Version = "1.00.000";
        private const String Jpeg_Comment = "access for JPG file";
        private const String Jpeg_OpenExtension = "*.JPG,*.JPEG"; //ファイルダイアログフィルタ用
        private const String Jpeg_OpenExtComment = "Jpeg file(*.jpg,*.jpeg)"; //ファイルダイアログフィルタ用
        /// <summary>
        /// Saving offers only the .JPG extension, although opening accepts both .JPG and .JPEG.
        /// </summary>
        private const String Jpeg_SaveExtension = "*.JPG"; //保存ダイヤログ指定拡張子
        private const String Jpeg_SaveExtComment = "Jpeg file(*.jpg)"; //保存ダイヤログタイトル
		#endregion

		#region	fip Property Layer
		/// <summary>
		/// 保存機能としてダイアログを持っているか
		/// </summary>
		public override bool HasSaveDialog 
		{
			get { return true;}
		}
		/// <summary>
		/// 書込可能性取得プロパティ
		/// </summary>
		public override FileAccessType WriteFileType 
		{
			get {return FileAccessType.SinglePageWrite; }
		}
		/// <summary>
		/// 読込可能性取得プロパティ
		/// </summary>
		public override FileAccessType ReadFileType 
		{
			// Read capability is a flag combination: general read plus single-page read.
			get { return FileAccessType.Read | FileAccessType.SinglePageRead; }
		}

		#endregion		
		
		/// <summary>
		/// コンストラクタ
		/// </summary>
		public FileAccJpeg() 
			: base()
		{
			_Name = Jpeg_Name;
			_Version = Jpeg_Version;
			_Comment = Jpeg_Comment;
			_OpenExtension = Jpeg_OpenExtension;
			_OpenExtComment = Jpeg_OpenExtComment;
			_SaveExtension = Jpeg_SaveExtension;
			_SaveExtComment = Jpeg_SaveExtComment;
		}

		/// <summary>
		/// ファイル保存　保存メソッドを持つ場合は上書き
		/// </summary>
		/// <param name="bmpImage">保存対象データ</param>
		/// <param name="fileName">保存先パス</param>
		/// <returns>正常終了の場合はFileSaveReturn.SaveOK 非正常終了はFileSaveReturn.SaveCancel 異常終了はFileSaveReturn.SaveError</returns>
		public override FileSaveReturn SaveFile(ref Bitmap bmpImage,string fileName)
		{
			using SaveJpegDlg saveDlg = new SaveJpegDlg();
			if (saveDlg.ShowDialog() == DialogResult.OK)
			{
				try
				{
					// The quality from the dialog goes to the encoder unchanged as a long, and the
					// color depth follows the bitmap's own pixel format.
					long jpgQualty = saveDlg.jpgQualty;
		
					ImageCodecInfo jpegEncoder = GetEncoder(ImageFormat.Jpeg);
		
					EncoderParameters encoderParams = new EncoderParameters(2);
		
					encoderParams.Param[0]=new EncoderParameter(Encoder.Quality,jpgQualty);
					encoderParams.Param[1]=new EncoderParameter(Encoder.ColorDepth,GetColorDepth(bmpImage.PixelFormat));

					bmpImage.Save(fileName, jpegEncoder, encoderParams);
				
					return FileSaveReturn.SaveOK;
				}
				catch(Exception)
				{
					// The exception is rethrown as is, so a failure reaches the caller instead of
					// becoming SaveError.
					throw;
				}
				
			}
			return FileSaveReturn.SaveCancel;

		}
		/// <summary>
		/// ファイル保存
		/// </summary>
		/// <param name="image">保存対象データ</param>
		/// <param name="fileName">保存先フルパス</param>
		/// <returns>正常終了の場合はFileSaveReturn.SaveOK 非正常終了はFileSaveReturn.SaveCancel 異常終了はFileSaveReturn.SaveError</returns>
		public override FileSaveReturn SaveFile( SaveImageParam image, string fileName )
		{
			if( image.IsData() )
			{
				Bitmap tmp = image.GetData();
				return SaveFile( ref tmp, fileName );
			}
			return FileSaveReturn.SaveError;
		}
		/// <summary>
		/// ファイル保存　保存メソッドを持つ場合は上書き
		/// </summary>
		/// <param name="bmpImages">保存対象データ</param>
		/// <param name="fileName">保存先パス</param>
		/// <returns>正常終了の場合はFileSaveReturn.SaveOK 非正常終了はFileSaveReturn.SaveCancel 異常終了はFileSaveReturn.SaveError</returns>
        public override FileSaveReturn SaveFiles(ref Bitmap[] bmpImages, string fileName)
		{
			using SaveJpegDlg saveDlg = new SaveJpegDlg();
			if (saveDlg.ShowDialog() == DialogResult.OK)
			{
				try
				{
					long jpgQualty = saveDlg.jpgQualty;
		
					ImageCodecInfo jpegEncoder = GetEncoder(ImageFormat.Jpeg);

					EncoderParameter paramQuality = new EncoderParameter(Encoder.Quality, jpgQualty);
					// Unlike the single-image save, every page here is encoded with a fixed color
					// depth of 8 regardless of its pixel format.
					EncoderParameter paramColor = new EncoderParameter(Encoder.ColorDepth, 8L);

					System.Drawing.Imaging.EncoderParameters encoderParams = new EncoderParameters(2);
					encoderParams.Param[0]=paramQuality;
					encoderParams.Param[1]=paramColor;
					// One dialog covers all images. An empty array writes nothing and still
					// returns SaveOK, and a failure part-way leaves the files already written in
					// place.
					for (int i = 0; i < bmpImages.Length; i++)
					{
						// A number is inserted before the extension, even for a single image: for
						// fileName docs\scan.jpg the first image goes to docs\scan.00001.jpg and
						// the second to docs\scan.00002.jpg.
						string saveFileName = Path.Combine(Path.GetDirectoryName(fileName),
							Path.GetFileNameWithoutExtension(fileName) + "." +
							(i+1).ToString("00000") + Path.GetExtension(fileName));
						bmpImages[i].Save(saveFileName, jpegEncoder, encoderParams);
					}
				
					return FileSaveReturn.SaveOK;
				}
				catch(Exception)
				{
					throw;
				}
				
			}
			return FileSaveReturn.SaveCancel;
		}
		/// <summary>
		/// ファイル保存
		/// </summary>
		/// <param name="images">保存対象データ</param>
		/// <param name="fileName">保存先パス</param>
		/// <returns>SaveFiles(ref Bitmap[], string) と同じ。データの無い画像があればFileSaveReturn.SaveError</returns>
		public override FileSaveReturn SaveFiles( SaveImageParam[] images, string fileName )
		{
			Bitmap[] tmp = new Bitmap[images.Length];
			// Every entry is unwrapped before saving, so one entry without data at any index
			// returns SaveError before the dialog is shown and nothing is written.
			for( int i = 0; i < images.Length; i++ )
			{
				if( !images[i].IsData() ) return FileSaveReturn.SaveError;
				tmp[i] = images[i].GetData();
			}
			return SaveFiles( ref tmp, fileName );
		}
	}
}
