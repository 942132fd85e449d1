using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Collections.Specialized;

namespace WelreLio
{
	public partial class DlgSettingsVideo : Form
	{
		// Owner-assigned values. The owner is responsible for storing these in long-term storage (ie: the registry).
		protected Boolean _bConfirmRecordStart = Properties.Settings.Default.ConfirmVideoRecordStart;
		protected Int32 _nMaxRecordingSeconds = (Int32)Properties.Settings.Default.MaxRecordingSeconds;
		protected String _strVideoCompressor = Properties.Settings.Default.CompressorVideo;
		protected String _strAudioCompressor = Properties.Settings.Default.CompressorAudio;
		protected String _strPathVideos = Properties.Settings.Default.SavePathVideos;


		// Read-only properties.
		public Boolean ConfirmRecordStart				{ get { return chkConfirmRecord.Checked; } }
		public Int32 MaxRecordingSeconds					{ get { return (Int32)updnMaxRecordingTime.Value; } }
		/// <summary>
		/// Index 0 is the inserted "none" entry, which is reported as null.
		/// </summary>
		public String VideoCompressor			{ get { if( cboxVideoCompressors.SelectedIndex == 0 ) return null; return cboxVideoCompressors.SelectedItem as String; } }
		public String AudioCompressor			{ get { if( cboxAudioCompressors.SelectedIndex == 0 ) return null; return cboxAudioCompressors.SelectedItem as String; } }
		public String PathVideos											{ get { return lblVideoPath.Text; } }


		// Construction.
		public DlgSettingsVideo()
		{
			// Make sure saving path exists, or fallback on something safe.
			if( (_strPathVideos == "") || !System.IO.Directory.Exists(_strPathVideos) ) {
				_strPathVideos = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
				Properties.Settings.Default.SavePathVideos = _strPathVideos;
			}

			// Initialize dialog.
			InitializeComponent();
			
			// Initialize video and audio codec (compressor) combo boxes with available compressor methods. Note that these may change anytime new software is installed on the system. No compressors are still OK.
			StringCollection sc = VideoCapture.GetVideoCompressors();
			if( sc != null ) {
				String[] astr = new String[sc.Count];
				sc.CopyTo(astr, 0);
				cboxVideoCompressors.Items.AddRange(astr);
				// Inserted after AddRange so that "none" is always at index 0. A null collection
				// leaves the list empty.
				cboxVideoCompressors.Items.Insert(0, StringsApp.Dialog_VideoCompressorNone);
			}
			sc = VideoCapture.GetAudioCompressors();
			if( sc != null ) {
				String[] astr = new String[sc.Count];
				sc.CopyTo(astr, 0);
				cboxAudioCompressors.Items.AddRange(astr);
				cboxAudioCompressors.Items.Insert(0, StringsApp.Dialog_AudioCompressorNone);
			}


			// Set initial state from stored values.
			RestoreStoredValues();
		}
		
		// Event handlers.
		private void btnOK_Click(object sender, EventArgs e)
		{
			// Store settings until their values are read or until dialog is discarded.
			_bConfirmRecordStart				= chkConfirmRecord.Checked;
			_nMaxRecordingSeconds				= (Int32)updnMaxRecordingTime.Value;
			// An empty string stands for "none", and RestoreStoredValues maps it back to index 0.
			if( cboxVideoCompressors.SelectedIndex == 0 ) _strVideoCompressor = "";				// When the first (default) item is selected but not yet stored below, means user should have "none" to clear out any current setting.
			else _strVideoCompressor = cboxVideoCompressors.SelectedItem as String;
			// Codec choices reach settings only here, on OK. The other controls are bound and
			// write their settings as they change.
			Properties.Settings.Default.CompressorVideo = _strVideoCompressor;
			if( cboxAudioCompressors.SelectedIndex == 0 ) _strAudioCompressor = "";
			else _strAudioCompressor = cboxAudioCompressors.SelectedItem as String;
			Properties.Settings.Default.CompressorAudio = _strAudioCompressor;
			_strPathVideos = lblVideoPath.Text;
		}
		
		private void btnCancel_Click(object sender, EventArgs e)
		{
			RestoreStoredValues();
		}
		
		private void DlgSettingsVideo_FormClosing(object sender, FormClosingEventArgs e)
		{
			// The close box discards the changes, as Cancel does.
			if( DialogResult != DialogResult.OK ) RestoreStoredValues();
		}
		
		// Overrides.
		protected void RestoreStoredValues()
		{
			chkConfirmRecord.Checked			= _bConfirmRecordStart;
			// The stored value must lie within the control's range of 3 to 600 seconds, or setting
			// Value throws.
			updnMaxRecordingTime.Value			= _nMaxRecordingSeconds;

			// Note lack of codec selections are always OK.
			if( (_strVideoCompressor == "") && (cboxVideoCompressors.Items.Count > 0) ) cboxVideoCompressors.SelectedIndex = 0;
			else {
				cboxVideoCompressors.SelectedItem = _strVideoCompressor;
				// A stored codec that is no longer installed leaves nothing selected, so this
				// falls back to "none". The count check avoids selecting in an empty list.
				if( (cboxVideoCompressors.SelectedIndex == -1) && (cboxVideoCompressors.Items.Count > 0) ) cboxVideoCompressors.SelectedIndex = 0;
			}
			if( (_strAudioCompressor == "") && (cboxAudioCompressors.Items.Count > 0) ) cboxAudioCompressors.SelectedIndex = 0;
			else {
				cboxAudioCompressors.SelectedItem = _strAudioCompressor;
				if( (cboxAudioCompressors.SelectedIndex == -1) && (cboxAudioCompressors.Items.Count > 0) ) cboxAudioCompressors.SelectedIndex = 0;
			}
			// The path label is bound to this setting, so restoring the setting restores the
			// label.
			Properties.Settings.Default.SavePathVideos			= _strPathVideos;
		}
		
		// Misc methods.
		private void btnFolderVideo_Click(object sender, EventArgs e)
		{
			_dlgFolderBrowser.Description = StringsApp.FolderBrowse_Videos;
			_dlgFolderBrowser.SelectedPath = lblVideoPath.Text;
			if( _dlgFolderBrowser.ShowDialog(this) == DialogResult.Cancel ) return;
			// Only the setting changes. The bound label shows the new folder, and Cancel restores
			// the old one.
			Properties.Settings.Default.SavePathVideos = _dlgFolderBrowser.SelectedPath;
		}
	}
}
