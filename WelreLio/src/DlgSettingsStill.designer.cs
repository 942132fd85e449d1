using System.Windows.Forms;

namespace WelreLio
{
	partial class DlgSettingsStill
	{
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">True if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose(bool disposing)
		{
			if( disposing && (components != null) ) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this._dlgFolderBrowser = new System.Windows.Forms.FolderBrowserDialog();
			this.lblPicturePath = new System.Windows.Forms.Label();
			System.Windows.Forms.Label lblFormat = new System.Windows.Forms.Label();
			System.Windows.Forms.Button btnOK = new System.Windows.Forms.Button();
			System.Windows.Forms.Button btnCancel = new System.Windows.Forms.Button();
			System.Windows.Forms.ToolTip tooltipMain = new System.Windows.Forms.ToolTip(this.components);
			this.btnFolderPicture = new System.Windows.Forms.Button();
			this.chkShutterSound = new System.Windows.Forms.CheckBox();
			this.cboxPictureFormats = new System.Windows.Forms.ComboBox();
			this.chkFlipHorizontal = new System.Windows.Forms.CheckBox();
			this.chkFlipVertical = new System.Windows.Forms.CheckBox();
			this.SuspendLayout();
			// 
			// lblFormat
			// 
			lblFormat.AutoSize = true;
			lblFormat.Location = new System.Drawing.Point(14, 51);
			lblFormat.Name = "lblFormat";
			lblFormat.Size = new System.Drawing.Size(42, 13);
			lblFormat.TabIndex = 1;
			lblFormat.Text = "&Format:";
			// 
			// btnOK
			// 
			btnOK.Anchor = ((AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			btnOK.Location = new System.Drawing.Point(247, 212);
			btnOK.Name = "btnOK";
			btnOK.Size = new System.Drawing.Size(75, 23);
			btnOK.TabIndex = 7;
			btnOK.Text = "OK";
			btnOK.UseVisualStyleBackColor = true;
			btnOK.Click += new System.EventHandler(this.btnOK_Click);
			// 
			// btnCancel
			// 
			btnCancel.Anchor = ((AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			btnCancel.CausesValidation = false;
			btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			btnCancel.Location = new System.Drawing.Point(342, 212);
			btnCancel.Name = "btnCancel";
			btnCancel.Size = new System.Drawing.Size(75, 23);
			btnCancel.TabIndex = 8;
			btnCancel.Text = "Cancel";
			btnCancel.UseVisualStyleBackColor = true;
			btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
			// 
			// btnFolderPicture
			// 
			this.btnFolderPicture.Location = new System.Drawing.Point(14, 148);
			this.btnFolderPicture.Name = "btnFolderPicture";
			this.btnFolderPicture.Size = new System.Drawing.Size(101, 23);
			this.btnFolderPicture.TabIndex = 5;
			this.btnFolderPicture.Text = "&Picture Folder";
			tooltipMain.SetToolTip(this.btnFolderPicture, "Specify the folder where photographs are saved");
			this.btnFolderPicture.UseVisualStyleBackColor = true;
			this.btnFolderPicture.Click += new System.EventHandler(this.btnFolderPicture_Click);
			// 
			// chkShutterSound
			// 
			this.chkShutterSound.AutoSize = true;
			this.chkShutterSound.Checked = true;
			this.chkShutterSound.CheckState = System.Windows.Forms.CheckState.Checked;
			this.chkShutterSound.Location = new System.Drawing.Point(14, 18);
			this.chkShutterSound.Name = "chkShutterSound";
			this.chkShutterSound.Size = new System.Drawing.Size(151, 17);
			this.chkShutterSound.TabIndex = 0;
			this.chkShutterSound.Text = "Play camera &shutter sound";
			tooltipMain.SetToolTip(this.chkShutterSound, "Play the sound of a camera shutter when taking a photograph");
			this.chkShutterSound.UseVisualStyleBackColor = true;
			// 
			// cboxPictureFormats
			// 
			this.cboxPictureFormats.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cboxPictureFormats.Location = new System.Drawing.Point(118, 48);
			this.cboxPictureFormats.Name = "cboxPictureFormats";
			this.cboxPictureFormats.Size = new System.Drawing.Size(189, 21);
			this.cboxPictureFormats.TabIndex = 2;
			tooltipMain.SetToolTip(this.cboxPictureFormats, "Save photographs in this image format");
			// 
			// chkFlipHorizontal
			// 
			this.chkFlipHorizontal.AutoSize = true;
			this.chkFlipHorizontal.Checked = global::WelreLio.Properties.Settings.Default.ImageFlipHorizontal;
			this.chkFlipHorizontal.DataBindings.Add(new System.Windows.Forms.Binding("Checked", global::WelreLio.Properties.Settings.Default, "ImageFlipHorizontal", true, System.Windows.Forms.DataSourceUpdateMode.OnPropertyChanged));
			this.chkFlipHorizontal.Location = new System.Drawing.Point(14, 86);
			this.chkFlipHorizontal.Name = "chkFlipHorizontal";
			this.chkFlipHorizontal.Size = new System.Drawing.Size(162, 17);
			this.chkFlipHorizontal.TabIndex = 3;
			this.chkFlipHorizontal.Text = "Flip image &horizontally (mirror)";
			tooltipMain.SetToolTip(this.chkFlipHorizontal, "Flip the saved image around its y-axis");
			this.chkFlipHorizontal.UseVisualStyleBackColor = true;
			// 
			// chkFlipVertical
			// 
			this.chkFlipVertical.AutoSize = true;
			this.chkFlipVertical.Checked = global::WelreLio.Properties.Settings.Default.ImageFlipVertical;
			this.chkFlipVertical.DataBindings.Add(new System.Windows.Forms.Binding("Checked", global::WelreLio.Properties.Settings.Default, "ImageFlipVertical", true, System.Windows.Forms.DataSourceUpdateMode.OnPropertyChanged));
			this.chkFlipVertical.Location = new System.Drawing.Point(14, 114);
			this.chkFlipVertical.Name = "chkFlipVertical";
			this.chkFlipVertical.Size = new System.Drawing.Size(117, 17);
			this.chkFlipVertical.TabIndex = 4;
			this.chkFlipVertical.Text = "Flip image &vertically";
			tooltipMain.SetToolTip(this.chkFlipVertical, "Flip the saved image around its x-axis");
			this.chkFlipVertical.UseVisualStyleBackColor = true;
			// 
			// lblPicturePath
			// 
			this.lblPicturePath.Anchor = ((AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
						| System.Windows.Forms.AnchorStyles.Right)));
			this.lblPicturePath.AutoEllipsis = true;
			this.lblPicturePath.DataBindings.Add(new System.Windows.Forms.Binding("Text", global::WelreLio.Properties.Settings.Default, "SavePathPictures", true, System.Windows.Forms.DataSourceUpdateMode.OnPropertyChanged));
			this.lblPicturePath.Location = new System.Drawing.Point(14, 180);
			this.lblPicturePath.Name = "lblPicturePath";
			this.lblPicturePath.Size = new System.Drawing.Size(403, 13);
			this.lblPicturePath.TabIndex = 6;
			this.lblPicturePath.Text = global::WelreLio.Properties.Settings.Default.SavePathPictures;
			// 
			// DlgSettingsStill
			// 
			this.AcceptButton = btnOK;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = btnCancel;
			this.ClientSize = new System.Drawing.Size(430, 249);
			this.Controls.Add(this.chkFlipVertical);
			this.Controls.Add(this.chkFlipHorizontal);
			this.Controls.Add(lblFormat);
			this.Controls.Add(this.cboxPictureFormats);
			this.Controls.Add(this.chkShutterSound);
			this.Controls.Add(this.btnFolderPicture);
			this.Controls.Add(this.lblPicturePath);
			this.Controls.Add(btnCancel);
			this.Controls.Add(btnOK);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "DlgSettingsStill";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Picture Settings";
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.DlgSettings_FormClosing);
			this.ResumeLayout(false);
			this.PerformLayout();

		}

		#endregion

		private System.Windows.Forms.FolderBrowserDialog _dlgFolderBrowser;
		private System.Windows.Forms.Label lblPicturePath;
		private System.Windows.Forms.Button btnFolderPicture;
		private System.Windows.Forms.CheckBox chkShutterSound;
		private System.Windows.Forms.ComboBox cboxPictureFormats;
		private System.Windows.Forms.CheckBox chkFlipHorizontal;
		private System.Windows.Forms.CheckBox chkFlipVertical;
	}
}
