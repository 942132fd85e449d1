using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing.Imaging;
using FenbeNor;

namespace WelreLio
{
	public partial class DlgSettingsStill : Form
	{
		// Owner-assigned values. The owner is responsible for storing these in long-term storage (ie: the registry).
		protected Boolean _bShutterSound = Properties.Settings.Default.ShutterSound;
		protected ImageFormat _formatPicture = Properties.Settings.Default.PictureSaveFormat;
		protected Boolean _bFlipHorizontal = Properties.Settings.Default.ImageFlipHorizontal;
		protected Boolean _bFlipVertical = Properties.Settings.Default.ImageFlipVertical;
		protected String _strPathPictures = Properties.Settings.Default.SavePathPictures;


		// Read-only properties.
		public Boolean PlayShutterSound							{ get { return _bShutterSound; } }
		public ImageFormat PictureFormat			{ get { return _formatPicture; } }
		public Boolean FlipHorizontal											{ get { return _bFlipHorizontal; } }
		public Boolean FlipVertical												{ get { return _bFlipVertical; } }
		/// <summary>
		/// The label is bound to the SavePathPictures setting, so this returns the folder last
		/// written there.
		/// </summary>
		public String PathPictures												{ get { return lblPicturePath.Text; } }


		// Construction.
		public DlgSettingsStill()
		{
			// Make sure pictures save path exists, or fallback to something safe. (If not, .Net will not be able to instantiate the file save dialog.)
			if( (_strPathPictures == "") || !System.IO.Directory.Exists(_strPathPictures) ) {
				// Stored before InitializeComponent so that the bound path label starts with the
				// fallback folder.
				_strPathPictures = Environment.GetFolderPath(Environment.SpecialFolder.MyPictures);
				Properties.Settings.Default.SavePathPictures = _strPathPictures;
			}

			// Initialize dialog.
			InitializeComponent();
			
			// Populate picture format methods (must do via data binding, and format object must be const rather than property).
			List<ListControlMap<ImageFormat>> cmaps = new List<ListControlMap<ImageFormat>>();
			cmaps.Add( new ListControlMap<ImageFormat>(ImageFormat.Jpeg, StringsApp.Format_ImageJPEG) );
			cmaps.Add( new ListControlMap<ImageFormat>(ImageFormat.Png, StringsApp.Format_ImagePNG) );
			cmaps.Add( new ListControlMap<ImageFormat>(ImageFormat.Bmp, StringsApp.Format_ImageBMP) );
			// The list must be bound before RestoreStoredValues selects an item by value.
			cboxPictureFormats.ValueMember = ListControlMap<ImageFormat>.GetNameOfValueMethod();
			cboxPictureFormats.DisplayMember = ListControlMap<ImageFormat>.GetNameOfNameMethod();
			cboxPictureFormats.DataSource = cmaps;

			// Set initial state from stored values.
			RestoreStoredValues();
		}
		
		// Event handlers.
		private void DlgSettings_FormClosing(object sender, FormClosingEventArgs e)
		{
			// The close box discards the changes, as Cancel does.
			if( DialogResult != DialogResult.OK ) RestoreStoredValues();
			// Update program settings, in case user selects OK but program is closed without form being closed (ie. ShutdownMode.OnMainFormClose). This also guarantees settings take affect if they are used after the dialog is returned.
			Properties.Settings.Default.ShutterSound				= _bShutterSound;
			// Runs after OK and Cancel alike. After Cancel the fields still hold their opening
			// values, which undoes changes the bound flip check boxes pushed into settings.
			Properties.Settings.Default.PictureSaveFormat			= _formatPicture;
			Properties.Settings.Default.ImageFlipHorizontal			= _bFlipHorizontal;
			Properties.Settings.Default.ImageFlipVertical			= _bFlipVertical;
			Properties.Settings.Default.SavePathPictures			= _strPathPictures;
		}
		
		private void btnOK_Click(object sender, EventArgs e)
		{
			// Store settings until their values are read or until dialog is discarded.
			_bShutterSound				= chkShutterSound.Checked;
			_formatPicture				= cboxPictureFormats.SelectedValue as ImageFormat;
			_bFlipHorizontal			= chkFlipHorizontal.Checked;
			_bFlipVertical				= chkFlipVertical.Checked;
			_strPathPictures			= lblPicturePath.Text;
			// Closes only now, after the values are stored: Mono closes a dialog from a button
			// with a DialogResult before the button's Click handlers run.
			DialogResult = DialogResult.OK;
		}
		
		private void btnCancel_Click(object sender, EventArgs e)
		{
			RestoreStoredValues();
		}
		
		// Control override methods.
		protected void RestoreStoredValues()
		{
			chkShutterSound.Checked					= _bShutterSound;
			cboxPictureFormats.SelectedValue		= _formatPicture;
			chkFlipHorizontal.Checked				= _bFlipHorizontal;
			chkFlipVertical.Checked					= _bFlipVertical;
			// The label follows this setting through its binding, so restoring the setting
			// restores the shown path.
			Properties.Settings.Default.SavePathPictures		= _strPathPictures;
		}
		
		// Misc methods.
		private void btnFolderPicture_Click(object sender, EventArgs e)
		{
			_dlgFolderBrowser.Description = StringsApp.FolderBrowse_Pictures;
			_dlgFolderBrowser.SelectedPath = lblPicturePath.Text;
			if( _dlgFolderBrowser.ShowDialog(this) == DialogResult.Cancel ) return;
			// Changes only the setting. The binding updates the label, and Cancel restores the old
			// path.
			Properties.Settings.Default.SavePathPictures = _dlgFolderBrowser.SelectedPath;
		}
	}
}
