/*
 * Lets the user pick a capture size from a list of supported video formats, and a frame rate
 * within that format's range, starting from the values kept in application settings. The
 * constructor sorts the formats largest first, binds them to the combo box and then selects the
 * stored size. Each change of selection sets the frame-rate control's Minimum and Maximum for the
 * chosen format. OK copies the chosen size and rate into the fields, and closing the form writes
 * those fields back to the settings, whichever button closed it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using WelreLio.Properties;
using FenbeNor;

namespace WelreLio {
	public class DlgVideoFormat : Form {
		protected Size _sizeVideo = Settings.Default.VideoSize;
		public Size Resolution { get { return _sizeVideo; } }

		protected int _nFrameRate = Settings.Default.VideoFramesPerSecond;
		public int FrameRate { get { return _nFrameRate; } }

		protected List<FormatVideo> _formatsSupported;

		public DlgVideoFormat(List<FormatVideo> formatsSupported) {
			InitializeComponent();
			_formatsSupported = formatsSupported;

			var resolutions = new List<ListControlMap<FormatVideo>>();
			// With no supported formats, one 320x240 entry is offered. _formatsSupported stays
			// empty, so lookups find nothing and the selection handler uses rates 6 to 32.
			if (_formatsSupported.Count == 0) {
				resolutions.Add(new ListControlMap<FormatVideo>(
					new FormatVideo(new Size(320, 240), 6, 32),
					FormatResolutionEntry(new Size(320, 240))
				));
			} else {
				// Sort resolutions descending
				_formatsSupported.Sort(new FormatVideo());
				// Sort orders by FormatVideo's own comparison, ascending. Reversing puts the
				// largest format first, so the fallback to index 0 in RestoreStoredValues picks
				// the largest.
				_formatsSupported.Reverse();
				foreach (FormatVideo format in _formatsSupported) {
					resolutions.Add(new ListControlMap<FormatVideo>(
						format,
						FormatResolutionEntry(format._sizeImage)
					));
				}
			}
			cboxResolution.ValueMember = ListControlMap<FormatVideo>.GetNameOfValueMethod();
			cboxResolution.DisplayMember = ListControlMap<FormatVideo>.GetNameOfNameMethod();
			// The combo box's SelectedValue is the FormatVideo itself, which the handlers cast and
			// read.
			cboxResolution.DataSource = resolutions;

			RestoreStoredValues();
		}

		private static string FormatResolutionEntry(Size sz) {
			return string.Format(StringsApp.Format_ResolutionEntry2, sz.Width, sz.Height);
		}

		/// <summary>
		/// Runs on every close, so the settings receive whatever the fields hold at that moment.
		/// </summary>
		private void DlgVideoFormat_FormClosing(object sender, FormClosingEventArgs e) {
			Settings.Default.VideoSize = _sizeVideo;
			Settings.Default.VideoFramesPerSecond = _nFrameRate;
		}

		private void btnOK_Click(object sender, EventArgs e) {
			FormatVideo format = (FormatVideo) cboxResolution.SelectedValue;
			_sizeVideo = format._sizeImage;
			_nFrameRate = (int) updnFrameRate.Value;
			// Closes only now, after the values are stored: Mono closes a dialog from a button
			// with a DialogResult before the button's Click handlers run.
			DialogResult = DialogResult.OK;
		}

		private void btnCancel_Click(object sender, EventArgs e) {
			// Puts the controls back to the held values. The button's DialogResult closes the
			// dialog, and FormClosing then saves those values.
			RestoreStoredValues();
		}

		protected void RestoreStoredValues() {
			// FindSize reads the static _sizeFind, so it must be set just before each Find.
			FormatVideo._sizeFind = _sizeVideo;
			FormatVideo found = _formatsSupported.Find(FormatVideo.FindSize);
			// A result equal to new FormatVideo(0) means no format has the stored size. The first,
			// largest entry is then chosen, and its size replaces the stored one.
			if (!found.Equals(new FormatVideo(0))) {
				cboxResolution.SelectedValue = found;
			} else {
				cboxResolution.SelectedIndex = 0;
				FormatVideo format = (FormatVideo) cboxResolution.SelectedValue;
				_sizeVideo = format._sizeImage;
			}
			// Value throws if it lies outside Minimum..Maximum, which the selection change has set
			// for this size, so a stored rate beyond them is brought within them.
			_nFrameRate = (int) Math.Max(updnFrameRate.Minimum, Math.Min(updnFrameRate.Maximum, _nFrameRate));
			// For example, a stored 60 with a format allowing 6 to 30 becomes 30.
			updnFrameRate.Value = _nFrameRate;
		}

		private void cboxResolution_SelectedIndexChanged(object sender, EventArgs e) {
			var cbox = (ComboBox) sender;
			var format = (FormatVideo) cbox.SelectedValue;
			FormatVideo._sizeFind = format._sizeImage;
			FormatVideo found = _formatsSupported.Find(FormatVideo.FindSize);
			if (!found.Equals(new FormatVideo(0))) {
				// These bounds must be in place before RestoreStoredValues clamps the rate.
				updnFrameRate.Minimum = found._nFrameRateMinimum;
				updnFrameRate.Maximum = found._nFrameRateMaximum;
			} else {
				updnFrameRate.Minimum = 6;
				updnFrameRate.Maximum = 32;
			}
		}

		#region Windows Form Designer generated code

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing) {
			if (disposing) {
				if (components != null) {
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent() {
			this.components = new System.ComponentModel.Container();
			this.updnFrameRate = new System.Windows.Forms.NumericUpDown();
			this.cboxResolution = new System.Windows.Forms.ComboBox();
			System.Windows.Forms.Button btnOK;
			System.Windows.Forms.Label lblFrameRate;
			System.Windows.Forms.Label lblFPS;
			System.Windows.Forms.Label lblResolution;
			System.Windows.Forms.Button btnCancel;
			System.Windows.Forms.ToolTip tttFormats;
			tttFormats = new System.Windows.Forms.ToolTip(this.components);
			((System.ComponentModel.ISupportInitialize)(this.updnFrameRate)).BeginInit();
			this.SuspendLayout();
			// 
			// btnOK
			// 
			btnOK = new System.Windows.Forms.Button();
			btnOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			btnOK.Location = new System.Drawing.Point(74, 98);
			btnOK.Name = "btnOK";
			btnOK.Size = new System.Drawing.Size(75, 23);
			btnOK.TabIndex = 7;
			btnOK.Text = "OK";
			btnOK.UseVisualStyleBackColor = true;
			btnOK.Click += new System.EventHandler(this.btnOK_Click);
			// 
			// lblFrameRate
			// 
			lblFrameRate = new System.Windows.Forms.Label();
			lblFrameRate.AutoSize = true;
			lblFrameRate.Location = new System.Drawing.Point(12, 47);
			lblFrameRate.Name = "lblFrameRate";
			lblFrameRate.Size = new System.Drawing.Size(60, 13);
			lblFrameRate.TabIndex = 2;
			lblFrameRate.Text = "&Frame rate:";
			// 
			// lblFPS
			// 
			lblFPS = new System.Windows.Forms.Label();
			lblFPS.AutoSize = true;
			lblFPS.Location = new System.Drawing.Point(155, 47);
			lblFPS.Name = "lblFPS";
			lblFPS.Size = new System.Drawing.Size(78, 13);
			lblFPS.TabIndex = 4;
			lblFPS.Text = "frames/second";
			// 
			// lblResolution
			// 
			lblResolution = new System.Windows.Forms.Label();
			lblResolution.AutoSize = true;
			lblResolution.Location = new System.Drawing.Point(12, 15);
			lblResolution.Name = "lblResolution";
			lblResolution.Size = new System.Drawing.Size(60, 13);
			lblResolution.TabIndex = 0;
			lblResolution.Text = "&Image size:";
			// 
			// btnCancel
			// 
			btnCancel = new System.Windows.Forms.Button();
			btnCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			btnCancel.CausesValidation = false;
			btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			btnCancel.Location = new System.Drawing.Point(158, 98);
			btnCancel.Name = "btnCancel";
			btnCancel.Size = new System.Drawing.Size(75, 23);
			btnCancel.TabIndex = 8;
			btnCancel.Text = "Cancel";
			btnCancel.UseVisualStyleBackColor = true;
			btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
			// 
			// updnFrameRate
			// 
			this.updnFrameRate.Location = new System.Drawing.Point(105, 45);
			this.updnFrameRate.Maximum = new decimal(new int[] {
            60,
            0,
            0,
            0});
			this.updnFrameRate.Minimum = new decimal(new int[] {
            6,
            0,
            0,
            0});
			this.updnFrameRate.Name = "updnFrameRate";
			this.updnFrameRate.Size = new System.Drawing.Size(44, 20);
			this.updnFrameRate.TabIndex = 3;
			tttFormats.SetToolTip(this.updnFrameRate, "Record video using this frame rate");
			this.updnFrameRate.Value = new decimal(new int[] {
            30,
            0,
            0,
            0});
			// 
			// cboxResolution
			// 
			this.cboxResolution.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cboxResolution.FormattingEnabled = true;
			this.cboxResolution.Location = new System.Drawing.Point(105, 12);
			this.cboxResolution.Name = "cboxResolution";
			this.cboxResolution.Size = new System.Drawing.Size(128, 21);
			this.cboxResolution.TabIndex = 1;
			tttFormats.SetToolTip(this.cboxResolution, "Use this size when saving photographs and recording video");
			this.cboxResolution.SelectedIndexChanged += new System.EventHandler(this.cboxResolution_SelectedIndexChanged);
			// 
			// DlgVideoFormat
			// 
			this.AcceptButton = btnOK;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = btnCancel;
			this.ClientSize = new System.Drawing.Size(250, 133);
			this.Controls.Add(this.cboxResolution);
			this.Controls.Add(lblResolution);
			this.Controls.Add(lblFPS);
			this.Controls.Add(this.updnFrameRate);
			this.Controls.Add(lblFrameRate);
			this.Controls.Add(btnCancel);
			this.Controls.Add(btnOK);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "DlgVideoFormat";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Video Format";
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.DlgVideoFormat_FormClosing);
			((System.ComponentModel.ISupportInitialize)(this.updnFrameRate)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();

		}

		#endregion

		private NumericUpDown updnFrameRate;
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;
		private ComboBox cboxResolution;
	}
}
