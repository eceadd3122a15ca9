/*
 * Shows an EMF file as a single page through the shared GDI+ file access base. The constructor
 * fills in the plugin's name, version and open-dialog filter, both capability properties report
 * NotAvailable, and page requests accept only page 1. GetPageBitmap and GetImage rasterize the
 * metafile onto white, while GetPageImage returns the file as loaded. Every page method reads the
 * path already held in _filename.
 */
using System;
using Lorvolin.SOLMEVIA.QNavi.HostFunction.QNaviCommon;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;
using System.Security.Permissions;
using Lorvolin.SOLMEVIA.QNavi.HostFunction;

namespace Lorvolin.SOLMEVIA.QNavi.Plugin.DefaultFileAccPlugin
{
    /// <summary>
    /// クラス EMFファイルへのアクセスを行うクラス
    /// </summary>
    [PermissionSetAttribute(SecurityAction.LinkDemand, Name = "FullTrust")]
    [PermissionSetAttribute(SecurityAction.InheritanceDemand, Name = "FullTrust")]
    public class FileAccEmf : FileAccGDIPlus
    {
        #region 定数定義
        private const String Emf_Name = "Access plugin for EMF";
        private const String Emf_Version = "1.00.000";
        private const String Emf_Comment = "access for EMF";
        private const String Emf_Extension = "*.EMF"; //ファイルダイアログフィルタ用
        private const String Emf_ExtComment = "Emf file(*.emf)"; //ファイルダイアログフィルタ用
		#endregion

		#region	Property
		/// <summary>
		/// 書込可能性取得プロパティ
		/// </summary>
		public override FileAccessType WriteFileType {
			get { return FileAccessType.NotAvailable; }
		}
		/// <summary>
		/// 読込可能性取得プロパティ
		/// </summary>
		public override FileAccessType ReadFileType {
			get { return FileAccessType.NotAvailable; }
		}

		#endregion		

		/// <summary>
		/// コンストラクタ
		/// </summary>
		public FileAccEmf(): base()
		{
			_Name = Emf_Name;
			_Version = Emf_Version;
			_Comment = Emf_Comment;
			_OpenExtension = Emf_Extension;
			_OpenExtComment = Emf_ExtComment;
		}

		/// <summary>
		/// 取得
		/// </summary>
		/// <param name="pageNumber">取得したいページ数(1オリジン)</param>
		/// <returns>Drawing.Bitmapのインスタンス</returns>
		public override Bitmap GetPageBitmap(int pageNumber)
		{
			//デバッグ用記述
			StartPublicMethod("pageNumber = " + pageNumber);

			// An EMF is treated as exactly one page, so any other number, e.g. 0 or 2, is rejected
			// before the file is touched.
			if (pageNumber != 1) {
				throw (new ArgumentException("pageNumber is wrong : " + pageNumber));
			}

			//EmfイmageはARGBっぽい
			Image emf = new Bitmap(_filename);
			// The clone gives a Bitmap of the metafile's size to paint into; it is covered with
			// white and the metafile is drawn over it, so transparent areas come out white rather
			// than clear.
			Bitmap bmp = (Bitmap)emf.Clone();
			Graphics g = Graphics.FromImage(bmp);
			g.FillRectangle(Brushes.White, new Rectangle(0,0, emf.Width, emf.Height));

			g.DrawImage(emf, new Point(0,0));
			// Only the working Graphics and the source image are released; the returned bitmap
			// belongs to the caller.
			g.Dispose();
			emf.Dispose();

			EndPublicMethod(null);
			return bmp;
		}
		/// <summary>
		/// 取得
		/// </summary>
		/// <param name="pageNumber">取得したいページ数(1オリジン)</param>
		/// <returns>Drawing.Imageのインスタンス</returns>
		public override Image GetPageImage(int pageNumber)
		{
			//デバッグ用記述
			StartPublicMethod("pageNumber = " + pageNumber);

			if (pageNumber != 1) {
				throw (new ArgumentException("pageNumber is wrong : " + pageNumber));
			}

			// The returned Image keeps the file open until the caller disposes it.
			Image img = Image.FromFile(_filename, true);

			EndPublicMethod(null);
			return img;
		}

        /// <summary>
        /// 指定されたファイルの取得
        /// </summary>
        /// <returns>Drawing.Bitmapのインスタンス</returns>
        private Bitmap GetImage()
		{
			//EmfイmageはARGBっぽい
			Image emf = new Bitmap(_filename);
			// Same white flattening as GetPageBitmap, without the page check or the debug trace
			// calls.
			Bitmap bmp = (Bitmap)emf.Clone();
			Graphics g = Graphics.FromImage(bmp);
			g.FillRectangle(Brushes.White, new Rectangle(0,0, emf.Width, emf.Height));

			g.DrawImage(emf, new Point(0,0));
			g.Dispose();
			emf.Dispose();

			return bmp;
		}

    }
}
