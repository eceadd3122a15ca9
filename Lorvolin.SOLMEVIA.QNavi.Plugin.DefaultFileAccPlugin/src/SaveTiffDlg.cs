/*
 * Shows a modal TIFF save-options dialog: single or multi-page output, a compression choice for
 * mono images, a compression choice for colour images, and a JPEG quality from 0 to 100. The
 * constructor fills both combo boxes with ComboBoxItem entries, each pairing a display name with a
 * GDI+ EncoderValue, and selects a default in each. The quality slider and numeric box mirror each
 * other into _qualty. They are enabled only when the selected colour entry carries ColorTypeCMYK
 * or ColorTypeYCCK. After the dialog closes, the caller reads MultiPageFlag, MonoCompression,
 * ColorCompression and jpgQualty.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.ComponentModel;
using System.Windows.Forms;
using System.Security.Authentication;
using System.Security.Permissions;

namespace Lorvolin.SOLMEVIA.QNavi.Plugin.DefaultFileAccPlugin
{
	/// <summary>
	/// Under code access security, direct callers and any subclass must hold FullTrust.
	/// </summary>
	[PermissionSet(SecurityAction.LinkDemand, Name="FullTrust")]
	[PermissionSet(SecurityAction.InheritanceDemand, Name="FullTrust")]
	public class SaveTiffDlg : System.Windows.Forms.Form
	{
        public enum ArchiveType
        {
            unknown = 0,
            none = 1,
            jpeg = 2,
            jpeg_old = 3,
            packbits = 4,
            lzw = 0x10,
            mh = 0x20,
            mr = 0x30,
            mmr = 0x40,
        }
        /// <summary>
        /// Seeds both quality controls in the constructor and afterwards holds the last value
        /// either control produced.
        /// </summary>
        int _qualty = 80;
        string CompressionNone = "none";
        string CompressionMH = "MH";
        string CompressionMR = "MR";
        string CompressionMMR = "MMR";
        string CompressionLZW = "LZW";
        string CompressionJPG = "JPEG";
        string TITLE_TEXT = "TIFF option";
        string BUTTON_OK_TEXT = "OK";
        string BUTTON_CANCEL_TEXT = "Cancel";

        string GROUP_COLOR_TEXT = "Color/Glay";
        string GROUP_MONO_TEXT = "Mono";
        string GROUP_FILETYPE_TEXT = "File Type";
        string RADIO_MULTI_TEXT = "Multi Page";
        string RADIO_SINGLE_TEXT = "Single Page";

		private System.ComponentModel.IContainer components;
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
        /// The combo boxes display ToString, so Name is the visible text, and the public properties
        /// read Encode from the selected entry.
        /// </summary>
        private class ComboBoxItem
        {
            ArchiveType _type;
            EncoderValue _encode;
            string _name = "";
            public ComboBoxItem(string name,ArchiveType type,EncoderValue encode)
            {
                _type = type;
                _name = name;
                _encode = encode;
            }
            public override string ToString()
            {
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
            public EncoderValue Encode
            {
                get { return _encode; }
                set { _encode = value; }
            }
        }

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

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
            this.radSinglePage.Size = new System.Drawing.Size(97, 16);
            this.radSinglePage.TabIndex = 1;
            this.radSinglePage.Text = "SinglePageTiff";
            this.radSinglePage.UseVisualStyleBackColor = true;
            // 
            // radMulitiPage
            // 
            this.radMulitiPage.AutoSize = true;
            this.radMulitiPage.Checked = true;
            this.radMulitiPage.Location = new System.Drawing.Point(6, 18);
            this.radMulitiPage.Name = "radMulitiPage";
            this.radMulitiPage.Size = new System.Drawing.Size(91, 16);
            this.radMulitiPage.TabIndex = 0;
            this.radMulitiPage.TabStop = true;
            this.radMulitiPage.Text = "MultiPageTiff";
            this.radMulitiPage.UseVisualStyleBackColor = true;
            // 
            // SaveTiffDlg
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(362, 234);
            this.Controls.Add(this.grpFileType);
            this.Controls.Add(this.grpColorComp);
            this.Controls.Add(this.grpMonoComp);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnOK);
            this.Name = "SaveTiffDlg";
            this.Text = "SaveTiffDlg";
            this.grpMonoComp.ResumeLayout(false);
            this.grpColorComp.ResumeLayout(false);
            this.grpColorComp.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numJpgQuality)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.barJpgQuality)).EndInit();
            this.grpFileType.ResumeLayout(false);
            this.grpFileType.PerformLayout();
            this.ResumeLayout(false);

		}

        public int jpgQualty
        {
            get { return this._qualty; }
            set { this._qualty = value; }
        }
        public EncoderValue ColorCompression
        {
            // The constructor always selects an entry, so the cast reads the Encode of a
            // ComboBoxItem.
            get { return ((ComboBoxItem)this.cmbColorType.SelectedItem).Encode; }
        }
        public EncoderValue MonoCompression
        {
            get { return ((ComboBoxItem)this.cmbMonoType.SelectedItem).Encode; }
        }

        public bool MultiPageFlag
        {
            get { return this.radMulitiPage.Checked; }
            set 
            { 
               // The radio buttons share grpFileType, so checking one unchecks the other. With
               // false, multi-page also becomes unselectable until the flag is set back to true.
               if(false == value)
               {
                    this.radSinglePage.Checked=true;
                    //日単位、月単位のように１ページに複数日/月月分を１ページに表示する場合、マルチページオプションを選択不可にする。
                    this.radMulitiPage.Enabled = false;
               }
               else
               {
                   this.radMulitiPage.Enabled = true;
                   this.radMulitiPage.Checked = true;
               }

            }
        }



        public SaveTiffDlg(bool enableMono, bool enableColor)
		{
			// Must run first, because everything below touches controls it creates and replaces
			// the captions it sets.
			InitializeComponent();

            this.SuspendLayout();
            this.Text = TITLE_TEXT;
            this.btnOK.Text = BUTTON_OK_TEXT;
            this.btnCancel.Text = BUTTON_CANCEL_TEXT;

            this.grpColorComp.Text = GROUP_COLOR_TEXT;
            this.grpMonoComp.Text = GROUP_MONO_TEXT;
            this.grpFileType.Text = GROUP_FILETYPE_TEXT;
            this.radMulitiPage.Text = RADIO_MULTI_TEXT;
            this.radSinglePage.Text = RADIO_SINGLE_TEXT;

            //モノクロの設定
            object item = null;
            this.cmbMonoType.Items.Add(new ComboBoxItem(CompressionNone, ArchiveType.none, EncoderValue.CompressionNone));
            // MH and MR both map to CompressionCCITT3, so MonoCompression returns the same value
            // for either choice.
            this.cmbMonoType.Items.Add(new ComboBoxItem(CompressionMH, ArchiveType.mh, EncoderValue.CompressionCCITT3));
            this.cmbMonoType.Items.Add(new ComboBoxItem(CompressionMR, ArchiveType.mr, EncoderValue.CompressionCCITT3));
            this.cmbMonoType.Items.Add(item = new ComboBoxItem(CompressionMMR, ArchiveType.mmr, EncoderValue.CompressionCCITT4));
            this.cmbMonoType.Items.Add(new ComboBoxItem(CompressionLZW, ArchiveType.lzw, EncoderValue.CompressionLZW));
            // Makes MMR (CompressionCCITT4) the default mono choice.
            this.cmbMonoType.SelectedItem = item;
            //カラーの設定
            this.cmbColorType.Items.Add(new ComboBoxItem(CompressionNone, ArchiveType.none, EncoderValue.CompressionNone));

            // The JPEG entry carries ColorTypeCMYK, which is what the enable checks below and in
            // cmbColorType_SelectedIndexChanged test for.
            this.cmbColorType.Items.Add(item = new ComboBoxItem(CompressionJPG, ArchiveType.jpeg, EncoderValue.ColorTypeCMYK));

            this.cmbColorType.Items.Add(item = new ComboBoxItem(CompressionLZW, ArchiveType.lzw, EncoderValue.CompressionLZW));
            // item was reassigned by the LZW entry, so LZW is the default colour choice. Setting
            // it raises SelectedIndexChanged, and the block below then overrides the enabled state
            // by enableColor.
            this.cmbColorType.SelectedItem = item;

            // Maximum is raised before Value is assigned, because a TrackBar's default Maximum is
            // 10. Assigning 80 first would throw ArgumentOutOfRangeException.
            this.barJpgQuality.Maximum = 100;
            this.barJpgQuality.Minimum = 0;
            this.barJpgQuality.Value = this.jpgQualty;
            this.barJpgQuality.LargeChange = 10;
            this.barJpgQuality.SmallChange = 1;
            this.barJpgQuality.TickFrequency = 10;


            this.numJpgQuality.Maximum = 100;
            this.numJpgQuality.Minimum = 0;
            // This raises ValueChanged, which writes the same 80 back to the slider and _qualty.
            this.numJpgQuality.Value = this.jpgQualty;

            this.cmbMonoType.Enabled = enableMono;
            this.cmbColorType.Enabled = enableColor;
            // With colour disabled, quality stays disabled whatever entry is selected. With colour
            // enabled, it follows the default entry, which is LZW and so starts disabled.
            if (enableColor)
            {
                if (EncoderValue.ColorTypeCMYK == ((ComboBoxItem)this.cmbColorType.SelectedItem).Encode ||
                    EncoderValue.ColorTypeYCCK == ((ComboBoxItem)this.cmbColorType.SelectedItem).Encode)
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

            this.CenterToParent();

            this.ResumeLayout(false);

		}

        private void barJpgQuality_Scroll(object sender, EventArgs e)
        {
            // Setting the box's Value raises its ValueChanged, which assigns the slider's Value.
            // That assignment raises ValueChanged, not Scroll, so the two handlers do not loop.
            this.numJpgQuality.Value = barJpgQuality.Value;
            this.jpgQualty = barJpgQuality.Value;
        }

        private void numJpgQuality_ValueChanged(object sender, EventArgs e)
        {
            // Both controls span 0 to 100, so the decimal cast always lands inside the slider's
            // range.
            this.barJpgQuality.Value = (int)this.numJpgQuality.Value;
            this.jpgQualty = barJpgQuality.Value;
        }

        private void cmbColorType_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Only the JPEG entry's value passes this test. Choosing none or LZW disables the
            // quality controls but leaves _qualty unchanged.
            if (EncoderValue.ColorTypeCMYK == ((ComboBoxItem)this.cmbColorType.SelectedItem).Encode ||
                EncoderValue.ColorTypeYCCK == ((ComboBoxItem)this.cmbColorType.SelectedItem).Encode)
            {
                this.barJpgQuality.Enabled = true;
                this.numJpgQuality.Enabled = true;
            }
            else
            {
                this.barJpgQuality.Enabled = false;
                this.numJpgQuality.Enabled = false;
            }
            // Forces an immediate repaint so the changed enabled state shows at once.
            this.Update();
        }

    }
}
