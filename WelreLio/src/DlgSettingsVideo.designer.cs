using System.Windows.Forms;

namespace WelreLio
{
	partial class DlgSettingsVideo
	{
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;
		private System.Windows.Forms.NumericUpDown updnMaxRecordingTime;
		private System.Windows.Forms.FolderBrowserDialog _dlgFolderBrowser;
		private System.Windows.Forms.Button btnFolderVideo;
		private System.Windows.Forms.Label lblVideoPath;
		private System.Windows.Forms.ComboBox cboxVideoCompressors;
		private System.Windows.Forms.ComboBox cboxAudioCompressors;
		private System.Windows.Forms.CheckBox chkConfirmRecord;

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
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
			this.updnMaxRecordingTime = new System.Windows.Forms.NumericUpDown();
			this._dlgFolderBrowser = new System.Windows.Forms.FolderBrowserDialog();
			this.btnFolderVideo = new System.Windows.Forms.Button();
			this.lblVideoPath = new System.Windows.Forms.Label();
			this.cboxVideoCompressors = new System.Windows.Forms.ComboBox();
			this.cboxAudioCompressors = new System.Windows.Forms.ComboBox();
			this.chkConfirmRecord = new System.Windows.Forms.CheckBox();
			System.Windows.Forms.Label lblMaxTime = new System.Windows.Forms.Label();
			System.Windows.Forms.Label lblSeconds = new System.Windows.Forms.Label();
			System.Windows.Forms.Button btnOK = new System.Windows.Forms.Button();
			System.Windows.Forms.Button btnCancel = new System.Windows.Forms.Button();
			System.Windows.Forms.Label label1 = new System.Windows.Forms.Label();
			System.Windows.Forms.Label label2 = new System.Windows.Forms.Label();
			System.Windows.Forms.ToolTip tooltipMain = new System.Windows.Forms.ToolTip(this.components);
			((System.ComponentModel.ISupportInitialize)(this.updnMaxRecordingTime)).BeginInit();
			this.SuspendLayout();
			// 
			// lblMaxTime
			// 
			lblMaxTime.AutoSize = true;
			lblMaxTime.Location = new System.Drawing.Point(12, 44);
			lblMaxTime.Name = "lblMaxTime";
			lblMaxTime.Size = new System.Drawing.Size(166, 13);
			lblMaxTime.TabIndex = 1;
			lblMaxTime.Text = "&Automatically stop recording after:";
			// 
			// lblSeconds
			// 
			lblSeconds.Anchor = ((AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			lblSeconds.AutoSize = true;
			lblSeconds.Location = new System.Drawing.Point(235, 44);
			lblSeconds.Name = "lblSeconds";
			lblSeconds.Size = new System.Drawing.Size(47, 13);
			lblSeconds.TabIndex = 3;
			lblSeconds.Text = "seconds";
			// 
			// btnOK
			// 
			btnOK.Anchor = ((AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			btnOK.Location = new System.Drawing.Point(265, 212);
			btnOK.Name = "btnOK";
			btnOK.Size = new System.Drawing.Size(75, 23);
			btnOK.TabIndex = 10;
			btnOK.Text = "OK";
			btnOK.UseVisualStyleBackColor = true;
			btnOK.Click += new System.EventHandler(this.btnOK_Click);
			// 
			// btnCancel
			// 
			btnCancel.Anchor = ((AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			btnCancel.CausesValidation = false;
			btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			btnCancel.Location = new System.Drawing.Point(360, 212);
			btnCancel.Name = "btnCancel";
			btnCancel.Size = new System.Drawing.Size(75, 23);
			btnCancel.TabIndex = 11;
			btnCancel.Text = "Cancel";
			btnCancel.UseVisualStyleBackColor = true;
			btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
			// 
			// label1
			// 
			label1.AutoSize = true;
			label1.Location = new System.Drawing.Point(12, 82);
			label1.Name = "label1";
			label1.Size = new System.Drawing.Size(70, 13);
			label1.TabIndex = 4;
			label1.Text = "&Video codec:";
			// 
			// label2
			// 
			label2.AutoSize = true;
			label2.Location = new System.Drawing.Point(12, 114);
			label2.Name = "label2";
			label2.Size = new System.Drawing.Size(70, 13);
			label2.TabIndex = 6;
			label2.Text = "Au&dio codec:";
			// 
			// updnMaxRecordingTime
			// 
			this.updnMaxRecordingTime.Anchor = ((AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.updnMaxRecordingTime.DataBindings.Add(new System.Windows.Forms.Binding("Value", global::WelreLio.Properties.Settings.Default, "MaxRecordingSeconds", true, System.Windows.Forms.DataSourceUpdateMode.OnPropertyChanged));
			this.updnMaxRecordingTime.Location = new System.Drawing.Point(190, 39);
			this.updnMaxRecordingTime.Maximum = new decimal(new int[] {
            600,
            0,
            0,
            0});
			this.updnMaxRecordingTime.Minimum = new decimal(new int[] {
            3,
            0,
            0,
            0});
			this.updnMaxRecordingTime.Name = "updnMaxRecordingTime";
			this.updnMaxRecordingTime.Size = new System.Drawing.Size(44, 20);
			this.updnMaxRecordingTime.TabIndex = 2;
			tooltipMain.SetToolTip(this.updnMaxRecordingTime, "Limit recorded video to this amount of time");
			this.updnMaxRecordingTime.Value = global::WelreLio.Properties.Settings.Default.MaxRecordingSeconds;
			// 
			// btnFolderVideo
			// 
			this.btnFolderVideo.Location = new System.Drawing.Point(12, 147);
			this.btnFolderVideo.Name = "btnFolderVideo";
			this.btnFolderVideo.Size = new System.Drawing.Size(101, 23);
			this.btnFolderVideo.TabIndex = 8;
			this.btnFolderVideo.Text = "Video &Folder";
			tooltipMain.SetToolTip(this.btnFolderVideo, "Specify the folder where recorded video files are saved");
			this.btnFolderVideo.UseVisualStyleBackColor = true;
			this.btnFolderVideo.Click += new System.EventHandler(this.btnFolderVideo_Click);
			// 
			// lblVideoPath
			// 
			this.lblVideoPath.Anchor = ((AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
						| System.Windows.Forms.AnchorStyles.Right)));
			this.lblVideoPath.AutoEllipsis = true;
			this.lblVideoPath.DataBindings.Add(new System.Windows.Forms.Binding("Text", global::WelreLio.Properties.Settings.Default, "SavePathVideos", true, System.Windows.Forms.DataSourceUpdateMode.OnPropertyChanged));
			this.lblVideoPath.Location = new System.Drawing.Point(12, 181);
			this.lblVideoPath.Name = "lblVideoPath";
			this.lblVideoPath.Size = new System.Drawing.Size(420, 13);
			this.lblVideoPath.TabIndex = 9;
			this.lblVideoPath.Text = global::WelreLio.Properties.Settings.Default.SavePathVideos;
			// 
			// cboxVideoCompressors
			// 
			this.cboxVideoCompressors.Anchor = ((AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.cboxVideoCompressors.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cboxVideoCompressors.FormattingEnabled = true;
			this.cboxVideoCompressors.Location = new System.Drawing.Point(190, 79);
			this.cboxVideoCompressors.Name = "cboxVideoCompressors";
			this.cboxVideoCompressors.Size = new System.Drawing.Size(245, 21);
			this.cboxVideoCompressors.TabIndex = 5;
			tooltipMain.SetToolTip(this.cboxVideoCompressors, "Use this method to compress recorded video");
			// 
			// cboxAudioCompressors
			// 
			this.cboxAudioCompressors.Anchor = ((AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.cboxAudioCompressors.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cboxAudioCompressors.FormattingEnabled = true;
			this.cboxAudioCompressors.Location = new System.Drawing.Point(190, 111);
			this.cboxAudioCompressors.Name = "cboxAudioCompressors";
			this.cboxAudioCompressors.Size = new System.Drawing.Size(245, 21);
			this.cboxAudioCompressors.TabIndex = 7;
			tooltipMain.SetToolTip(this.cboxAudioCompressors, "Use this method to compress recorded audio");
			// 
			// chkConfirmRecord
			// 
			this.chkConfirmRecord.AutoSize = true;
			this.chkConfirmRecord.Checked = global::WelreLio.Properties.Settings.Default.ConfirmVideoRecordStart;
			this.chkConfirmRecord.CheckState = System.Windows.Forms.CheckState.Checked;
			this.chkConfirmRecord.DataBindings.Add(new System.Windows.Forms.Binding("Checked", global::WelreLio.Properties.Settings.Default, "ConfirmVideoRecordStart", true, System.Windows.Forms.DataSourceUpdateMode.OnPropertyChanged));
			this.chkConfirmRecord.Location = new System.Drawing.Point(12, 12);
			this.chkConfirmRecord.Name = "chkConfirmRecord";
			this.chkConfirmRecord.Size = new System.Drawing.Size(176, 17);
			this.chkConfirmRecord.TabIndex = 0;
			this.chkConfirmRecord.Text = "&Confirm before starting to record";
			tooltipMain.SetToolTip(this.chkConfirmRecord, "Prompt before starting actual recording process");
			this.chkConfirmRecord.UseVisualStyleBackColor = true;
			// 
			// DlgSettingsVideo
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(450, 247);
			this.Controls.Add(this.chkConfirmRecord);
			this.Controls.Add(this.cboxAudioCompressors);
			this.Controls.Add(label2);
			this.Controls.Add(this.cboxVideoCompressors);
			this.Controls.Add(label1);
			this.Controls.Add(lblSeconds);
			this.Controls.Add(this.btnFolderVideo);
			this.Controls.Add(this.lblVideoPath);
			this.Controls.Add(this.updnMaxRecordingTime);
			this.Controls.Add(lblMaxTime);
			this.Controls.Add(btnCancel);
			this.Controls.Add(btnOK);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "DlgSettingsVideo";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Video Settings";
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.DlgSettingsVideo_FormClosing);
			((System.ComponentModel.ISupportInitialize)(this.updnMaxRecordingTime)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();

		}

		#endregion
	}
}
