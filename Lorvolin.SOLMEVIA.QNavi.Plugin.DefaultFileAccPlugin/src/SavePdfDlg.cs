//==============================================================================
// PDFSavePage Dialog : PDFSavePage オプションダイアログ
//==============================================================================

using System;
using System.Drawing;
using System.Windows.Forms;
using System.Security.Permissions;

namespace Lorvolin.SOLMEVIA.QNavi.Plugin.DefaultFileAccPlugin
{
	/// <summary>
	/// SavePagedlg のダイアログ。
	/// </summary>
    // 信頼範囲 : フルトラスト
    [PermissionSet(SecurityAction.LinkDemand, Name = "FullTrust")]
    [PermissionSet(SecurityAction.InheritanceDemand, Name = "FullTrust")]
    public class SavePdfDlg : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Button btnOK;
		private System.Windows.Forms.Button btnCancel;
		private System.Windows.Forms.GroupBox grpMonoComp;
		private System.Windows.Forms.GroupBox grpColorComp;
        private System.Windows.Forms.ComboBox cmbMonoType;
        private System.Windows.Forms.NumericUpDown numJpgQuality;
        private System.Windows.Forms.TrackBar barJpgQuality;
        private System.Windows.Forms.ComboBox cmbColorType;
        private System.Windows.Forms.GroupBox grpFileType;
        private System.Windows.Forms.RadioButton radSinglePage;
        private System.Windows.Forms.RadioButton radMulitiPage;
        /// <summary>
        /// 必要なデザイナ変数。
        /// </summary>
        private System.ComponentModel.Container components = null;

        /// <summary>
        /// Codes carried by each ComboBoxItem next to its GDI+ encoder value. unknown through
        /// packbits count up 0..4, and lzw, mh, mr and mmr are spaced at 0x10 steps, so they can
        /// never collide with the low values.
        /// </summary>
        public enum ArchiveType
        {
            unknown = 0,/**< 初期値    */
            none,       /**< 無圧縮 */
            jpeg,       /**< jpeg 縮約 */
            jpeg_old,   /**< jpeg   旧規格*/
            packbits,   /**< 圧縮 */
            lzw = 0x10, /**< 圧縮 */
            mh  = 0x20, /**< mh（unknown） */
            mr  = 0x30, /**< mr */ 
            mmr = 0x40, /**< mmr */           
        }


        #region DialogControl Member

        /// <summary>
        /// Default JPEG quality. The constructor copies it into both the trackbar and the numeric
        /// box, whose ranges are 0..100.
        /// </summary>
        private int _qualty = 80;

        /// <summary>
        /// Setting this does not move either control; the controls read it only in the constructor,
        /// and the two quality handlers write it back on each change.
        /// </summary>
        public int jpgQualty
        {
            get {
                return _qualty;
            }
            set {
                _qualty = value;
            }
        }

        public System.Drawing.Imaging.EncoderValue ColorCompression
        {
            get 
            {
                // Needs an item to be selected, because the cast of a null SelectedItem would
                // leave nothing to read Encode from. The constructor selects a default before
                // anything reads this.
                return ((ComboBoxItem)cmbColorType.SelectedItem).Encode;
            }
        }

        public System.Drawing.Imaging.EncoderValue MonoCompression
        {
            get 
            {
                return ((ComboBoxItem)cmbMonoType.SelectedItem).Encode;
            }
        }

        public bool MultiPageFlag 
        {
            // When true, the multi-page option is checked; single page is the only other choice.
            get { return radMulitiPage.Checked; }
            set 
            {
                // false forces single page and disables the multi-page button, so the user cannot
                // switch back; true re-enables the button and checks it.
                if (value == false)
                {
                    radSinglePage.Checked = true;
                    radMulitiPage.Enabled = false;
                }
                else
                {
                    radMulitiPage.Enabled = true;
                    radMulitiPage.Checked = true;
                }
            }
        }

        /// <summary>
        /// ComboBox entry pairing a display name with an ArchiveType and the GDI+ encoder value
        /// that the compression properties return.
        /// </summary>
        private class ComboBoxItem
        {
            private ArchiveType _type;
            private string _name = "";
            private System.Drawing.Imaging.EncoderValue _encode;


            public ComboBoxItem(string name, ArchiveType type, System.Drawing.Imaging.EncoderValue encode)
            {
                _type = type;
                _name = name;
                _encode = encode;
            }

            public override string ToString()
            {
                // The combo boxes show an item's ToString, so the name given here is the visible
                // text.
                return _name;
            }

            public ArchiveType Type
            {
                get { return _type; }
                set { _type = value; }
            }
            public string Name
            {
                get { return _name; }
                set { _name = value; }
            }
            public System.Drawing.Imaging.EncoderValue Encode
            {
                get { return _encode; }
                set { _encode = value; }
            }
        }

        private void barJpgQuality_Scroll(object sender, System.EventArgs e)
        {

            // Setting the numeric box raises its ValueChanged handler, which assigns the same
            // value back to the trackbar. A programmatic Value change does not raise Scroll, so
            // the two handlers do not loop.
            numJpgQuality.Value = barJpgQuality.Value;
            this.jpgQualty = barJpgQuality.Value;
        }

        private void numJpgQuality_ValueChanged(object sender, System.EventArgs e)
        {

            // The two handlers keep the trackbar, the numeric box and jpgQualty on one value; for
            // example, typing 55 sets the bar to 55 and the quality to 55.
            barJpgQuality.Value = (int)numJpgQuality.Value;
            this.jpgQualty = barJpgQuality.Value;
        }

        private void cmbColorType_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            //もしcmbColorTypeにそもそも「JPEG」が項目にない場合はスライドバー等を無効化しておくこと

            if ((ColorCompression == System.Drawing.Imaging.EncoderValue.ColorTypeCMYK) || (ColorCompression == System.Drawing.Imaging.EncoderValue.ColorTypeYCCK))
            {
                this.barJpgQuality.Enabled = true;
                this.numJpgQuality.Enabled = true;
            }
            else
            {
                this.barJpgQuality.Enabled = false;
                this.numJpgQuality.Enabled = false;
            }

            this.Update();
        }

        //------------------------------------
        //ダイアログラベル用文字列
        const string TITLE_TEXT = "PDF option";
        const string BUTTON_OK_TEXT = "OK";
        const string BUTTON_CANCEL_TEXT = "Cancel";
        const string GROUP_COLOR_TEXT = "Color/Glay";
        const string GROUP_MONO_TEXT = "Mono";
        const string GROUP_FILETYPE_TEXT = "File Type";
        const string RADIO_MULTI_TEXT = "Multi Page";
        const string RADIO_SINGLE_TEXT = "Single Page";

        /// <summary>
        /// Display names for the combo entries. MH and MR both map to CCITT3 below and differ only
        /// in their ArchiveType.
        /// </summary>
        string CompressionNone = "none";
        string CompressionMH = "MH";
        string CompressionMR = "MR";
        string CompressionMMR = "MMR";
        string CompressionLZW = "LZW";
        string CompressionJPG = "JPEG";
        #endregion 

        
        /// <summary>
        /// Constructor
        /// </summary>
        public SavePdfDlg(bool enableMono, bool enableColor)
		{
			//
			// Windows フォーム デザイナ サポートに必要です。
			//
			InitializeComponent();
			
            // Paired with ResumeLayout(false) at the end, so the text and item changes below do
            // not relayout the form one at a time.
            this.SuspendLayout();

            // These texts overwrite the ones set in InitializeComponent; for example, the Cancel
            // button's designer text is replaced by "Cancel".
            this.Text = TITLE_TEXT;
            btnOK.Text = BUTTON_OK_TEXT;
            btnCancel.Text = BUTTON_CANCEL_TEXT;
            grpColorComp.Text = GROUP_COLOR_TEXT;
            grpMonoComp.Text = GROUP_MONO_TEXT;
            grpFileType.Text = GROUP_FILETYPE_TEXT;
            radMulitiPage.Text = RADIO_MULTI_TEXT;
            radSinglePage.Text = RADIO_SINGLE_TEXT;

            object temp;

            //[Mono]
            cmbMonoType.Items.Add(new ComboBoxItem(CompressionNone, ArchiveType.none, System.Drawing.Imaging.EncoderValue.CompressionNone));
            cmbMonoType.Items.Add(new ComboBoxItem(CompressionMH, ArchiveType.mh, System.Drawing.Imaging.EncoderValue.CompressionCCITT3));
            cmbMonoType.Items.Add(new ComboBoxItem(CompressionMR, ArchiveType.mr, System.Drawing.Imaging.EncoderValue.CompressionCCITT3));
            cmbMonoType.Items.Add(temp = new ComboBoxItem(CompressionMMR, ArchiveType.mmr, System.Drawing.Imaging.EncoderValue.CompressionCCITT4));
            cmbMonoType.Items.Add(new ComboBoxItem(CompressionLZW, ArchiveType.lzw, System.Drawing.Imaging.EncoderValue.CompressionLZW));
            // The default mono compression is MMR (CCITT4).
            cmbMonoType.SelectedItem = temp;

            //[COLOR/Glay]
            cmbColorType.Items.Add(new ComboBoxItem(CompressionNone, ArchiveType.none, System.Drawing.Imaging.EncoderValue.CompressionNone));
            cmbColorType.Items.Add(temp = new ComboBoxItem(CompressionJPG, ArchiveType.jpeg, System.Drawing.Imaging.EncoderValue.ColorTypeCMYK));
            // temp is reassigned here, so the LZW item, not JPEG, becomes the default color
            // selection. Selecting it raises SelectedIndexChanged, which leaves the quality
            // controls disabled.
            cmbColorType.Items.Add(temp = new ComboBoxItem(CompressionLZW, ArchiveType.lzw, System.Drawing.Imaging.EncoderValue.CompressionLZW));
            cmbColorType.SelectedItem = temp;

            //[JPGスライド量情報初期化]
            barJpgQuality.Maximum = 100;
            barJpgQuality.Minimum = 0;
            barJpgQuality.Value = this.jpgQualty;
            barJpgQuality.LargeChange = 10;
            barJpgQuality.SmallChange = 1;
            barJpgQuality.TickFrequency = 10;
                        
            numJpgQuality.Maximum = 100;
            numJpgQuality.Minimum = 0;
            // Raising ValueChanged here syncs the trackbar again with the same value of 80.
            numJpgQuality.Value = this.jpgQualty;


            // A disabled combo still keeps its default selection, so the compression properties
            // remain readable.
            if (enableMono == false)
            {
                this.cmbMonoType.Enabled = false;
            }
            else
            {
                this.cmbMonoType.Enabled = true;
            }

            if (enableColor == false)
            {
                this.cmbColorType.Enabled = false;
            }
            else
            {
                this.cmbColorType.Enabled = true;
            }

            //もしcmbColorTypeにそもそも「JPEG」が項目にない場合はスライドバー等を無効化しておくこと
            if (cmbColorType.Enabled == true)
            {
                if ((ColorCompression == System.Drawing.Imaging.EncoderValue.ColorTypeCMYK) || (ColorCompression == System.Drawing.Imaging.EncoderValue.ColorTypeYCCK))
                {
                    this.barJpgQuality.Enabled = true;
                    this.numJpgQuality.Enabled = true;
                }
                else
                {
                    this.barJpgQuality.Enabled = false;
                    this.numJpgQuality.Enabled = false;
                }
            }
            else
            {
                this.barJpgQuality.Enabled = false;
                this.numJpgQuality.Enabled = false;
            }

            // Centering happens after all setup, while layout is still suspended.
            this.CenterToParent();
            this.ResumeLayout(false);
		}

		/// <summary>
		/// 使用されているリソースに後処理を実行します。
		/// </summary>
		protected override void Dispose( bool disposing )
		{			
			// The components container is released only on an explicit dispose. The base class is
			// always called afterwards so it can free the form's own resources.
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
		/// デザイナ サポートに必要なメソッドです。
		/// </summary>
		private void InitializeComponent()
		{
            this.btnOK = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.grpMonoComp = new System.Windows.Forms.GroupBox();
            this.cmbMonoType = new System.Windows.Forms.ComboBox();
            this.grpColorComp = new System.Windows.Forms.GroupBox();
            this.cmbColorType = new System.Windows.Forms.ComboBox();
            this.numJpgQuality = new System.Windows.Forms.NumericUpDown();
            this.barJpgQuality = new System.Windows.Forms.TrackBar();
            this.grpFileType = new System.Windows.Forms.GroupBox();
            this.radSinglePage = new System.Windows.Forms.RadioButton();
            this.radMulitiPage = new System.Windows.Forms.RadioButton();
            this.grpMonoComp.SuspendLayout();
            this.grpColorComp.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numJpgQuality)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.barJpgQuality)).BeginInit();
            this.grpFileType.SuspendLayout();
            this.SuspendLayout();
            // 
            // btnOK
            // 
            this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnOK.Location = new System.Drawing.Point(275, 18);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(75, 23);
            this.btnOK.TabIndex = 3;
            this.btnOK.Text = "OK";
            this.btnOK.UseVisualStyleBackColor = true;
            // 
            // btnCancel
            // 
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(275, 47);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 23);
            this.btnCancel.TabIndex = 4;
            this.btnCancel.Text = "キャンセル";
            this.btnCancel.UseVisualStyleBackColor = true;
            // 
            // grpMonoComp
            // 
            this.grpMonoComp.Controls.Add(this.cmbMonoType);
            this.grpMonoComp.Location = new System.Drawing.Point(12, 67);
            this.grpMonoComp.Name = "grpMonoComp";
            this.grpMonoComp.Size = new System.Drawing.Size(257, 49);
            this.grpMonoComp.TabIndex = 6;
            this.grpMonoComp.TabStop = false;
            this.grpMonoComp.Text = "Mono";
            // 
            // cmbMonoType
            // 
            this.cmbMonoType.FormattingEnabled = true;
            this.cmbMonoType.Location = new System.Drawing.Point(19, 18);
            this.cmbMonoType.Name = "cmbMonoType";
            this.cmbMonoType.Size = new System.Drawing.Size(218, 20);
            this.cmbMonoType.TabIndex = 11;
            // 
            // grpColorComp
            // 
            this.grpColorComp.Controls.Add(this.cmbColorType);
            this.grpColorComp.Controls.Add(this.numJpgQuality);
            this.grpColorComp.Controls.Add(this.barJpgQuality);
            this.grpColorComp.Location = new System.Drawing.Point(12, 122);
            this.grpColorComp.Name = "grpColorComp";
            this.grpColorComp.Size = new System.Drawing.Size(257, 100);
            this.grpColorComp.TabIndex = 7;
            this.grpColorComp.TabStop = false;
            this.grpColorComp.Text = "Color/Glay";
            // 
            // cmbColorType
            // 
            this.cmbColorType.FormattingEnabled = true;
            this.cmbColorType.Location = new System.Drawing.Point(19, 15);
            this.cmbColorType.Name = "cmbColorType";
            this.cmbColorType.Size = new System.Drawing.Size(218, 20);
            this.cmbColorType.TabIndex = 0;
            this.cmbColorType.SelectedIndexChanged += new System.EventHandler(this.cmbColorType_SelectedIndexChanged);
            // 
            // numJpgQuality
            // 
            this.numJpgQuality.Location = new System.Drawing.Point(186, 56);
            this.numJpgQuality.Name = "numJpgQuality";
            this.numJpgQuality.Size = new System.Drawing.Size(51, 19);
            this.numJpgQuality.TabIndex = 10;
            this.numJpgQuality.ValueChanged += new System.EventHandler(this.numJpgQuality_ValueChanged);
            // 
            // barJpgQuality
            // 
            this.barJpgQuality.Location = new System.Drawing.Point(19, 41);
            this.barJpgQuality.Name = "barJpgQuality";
            this.barJpgQuality.Size = new System.Drawing.Size(161, 45);
            this.barJpgQuality.TabIndex = 9;
            this.barJpgQuality.Scroll += new System.EventHandler(this.barJpgQuality_Scroll);
            // 
            // grpFileType
            // 
            this.grpFileType.Controls.Add(this.radSinglePage);
            this.grpFileType.Controls.Add(this.radMulitiPage);
            this.grpFileType.Location = new System.Drawing.Point(12, 12);
            this.grpFileType.Name = "grpFileType";
            this.grpFileType.Size = new System.Drawing.Size(257, 49);
            this.grpFileType.TabIndex = 8;
            this.grpFileType.TabStop = false;
            this.grpFileType.Text = "File Type";
            // 
            // radSinglePage
            // 
            this.radSinglePage.AutoSize = true;
            this.radSinglePage.Location = new System.Drawing.Point(138, 18);
            this.radSinglePage.Name = "radSinglePage";
            this.radSinglePage.Size = new System.Drawing.Size(79, 16);
            this.radSinglePage.TabIndex = 1;
            this.radSinglePage.Text = "SinglePage";
            this.radSinglePage.UseVisualStyleBackColor = true;
            // 
            // radMulitiPage
            // 
            this.radMulitiPage.AutoSize = true;
            this.radMulitiPage.Checked = true;
            this.radMulitiPage.Location = new System.Drawing.Point(6, 18);
            this.radMulitiPage.Name = "radMulitiPage";
            this.radMulitiPage.Size = new System.Drawing.Size(73, 16);
            this.radMulitiPage.TabIndex = 0;
            this.radMulitiPage.TabStop = true;
            this.radMulitiPage.Text = "MultiPage";
            this.radMulitiPage.UseVisualStyleBackColor = true;
            // 
            // SavePdfDlg
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(362, 234);
            this.Controls.Add(this.grpFileType);
            this.Controls.Add(this.grpColorComp);
            this.Controls.Add(this.grpMonoComp);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnOK);
            this.Name = "SavePdfDlg";
            this.Text = "SavePdfDlg";
            this.grpMonoComp.ResumeLayout(false);
            this.grpColorComp.ResumeLayout(false);
            this.grpColorComp.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numJpgQuality)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.barJpgQuality)).EndInit();
            this.grpFileType.ResumeLayout(false);
            this.grpFileType.PerformLayout();
            this.ResumeLayout(false);

		}
		#endregion
	}
}
