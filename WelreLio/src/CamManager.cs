/*
 * Runs a Windows Forms main window that previews a chosen camera and microphone, saves still
 * pictures and timed video recordings into numbered file series, and rebuilds its device menus
 * when USB devices are added or removed. The constructor reads an optional UI-language argument,
 * builds the Audio and Video device menus, restores the saved device names and starts the preview
 * by clicking the chosen video item. Capture changes go through StopVideo, which disposes the
 * shared VideoCapture and disables the capture controls, followed by StartPreview or a new
 * recording instance. The format dialog's resolution sizes the video panel and the form. WndProc
 * hands each window message to the capture object, and on close the selected device names are
 * written back to user settings.
 */
namespace WelreLio
{
	using System;
	using System.Collections.Specialized;
	using System.ComponentModel;
	using System.Deployment.Application;
	using System.Diagnostics;
	using System.Drawing;
	using System.Drawing.Imaging;
	using System.IO;
	using System.Management;
	using System.Resources;
	using System.Threading;
	using System.Windows.Forms;
	using Microsoft.VisualBasic;
	using Microsoft.VisualBasic.Devices;
	using LEDClockCtrl;
	using WelreLio.Properties;
	using FenbeNor;

	public class CamManager : Form
	{
		/// <summary>
		/// Looks up localized messages and file prefixes; created in the constructor before any
		/// capture or menu handler can run.
		/// </summary>
		private ResourceManager _resource_manager;
		/// <summary>
		/// The single active capture object, either previewing or recording; null whenever video is
		/// stopped, so code that reaches it either checks for null or relies on its control being
		/// disabled.
		/// </summary>
		private VideoCapture _videocap;
		private MonitorUSBEvents _monitorUSBDevices = new MonitorUSBEvents();

		protected DlgSettingsStill _dlgOptionsStill = new DlgSettingsStill();
		protected DlgSettingsVideo _dlgOptionsVideo = new DlgSettingsVideo();
		protected DlgVideoFormat _dlgVideoFormat;
		/// <summary>
		/// Current device items in menu order; BuildDeviceMenu replaces these arrays, and the one
		/// checked item is how the selected device is recorded.
		/// </summary>
		protected ToolStripMenuItem[] _menuitemsVideoDevices;
		protected ToolStripMenuItem[] _menuitemsAudioDevices;
		/// <summary>
		/// Created lazily from the current options and set back to null after the matching settings
		/// dialog is accepted, so the next file uses the new folder, prefix or extension.
		/// </summary>
		protected FileSeries _seriesVideos;
		protected FileSeries _seriesPictures;
		/// <summary>
		/// Reused while still visible, so consecutive snapshots update one window instead of
		/// opening several.
		/// </summary>
		protected WndSnapshot _wndSnapshot;

		private IContainer components;
		private SplitContainer splitContainer1;
		private Button btnRecord;
		private Button btnSnapshot;
		private ProgressBar barRecording;
		private MenuStrip menuMain;
		private ToolStripMenuItem menuVideo;
		private ToolStripMenuItem menuitemVideoResolution;
		private ToolStripMenuItem menuitemVideoProps;
		private ToolStripMenuItem fileToolStripMenuItem;
		private Button btnStop;
		private ToolStripMenuItem menuAudio;
		private ToolStripMenuItem menuitemAudioProps;
		private ToolStripMenuItem _menuitemCheckForUpdate;
		private Label lblNoImage;
		private ToolStripMenuItem menuitemVideoSettings;
		private ToolStripMenuItem menuitemVideoCodecProps;
		private ToolStripMenuItem menuitemAudioCodecProps;
		private Button btnFolderVideo;
		private Button btnFolderPictures;
		private ToolStripSeparator _menusepVideo;
		private ToolStripSeparator _menusepAudio;
		private Label lblPreparing;
		private LEDClockControl _clockLED;


		/// <summary>
		/// Constructor
		/// </summary>
		public CamManager()
		{
			// handle command-line arguments
			foreach (string str in Environment.GetCommandLineArgs())
			{
				if (str.StartsWith("-lang=") || str.StartsWith("/lang="))
				{
					// "-lang=" and "/lang=" have the same length, so one Substring strips either
					// prefix: "/lang=fr-FR" yields "fr-FR". This runs before InitializeComponent
					// so localized resources load in that culture; only the first matching
					// argument is used.
					Thread.CurrentThread.CurrentUICulture = new System.Globalization.CultureInfo(str.Substring("-lang=".Length));	// CLR 2.0 can throw an exception here if the format is incorrect
					break;
				}
			}

			// initialization
			InitializeComponent();
			this.Text = Application.ProductName;
			_resource_manager = new ResourceManager("WelreLio.StringsApp", this.GetType().Assembly);

			// setup the update menu item
			if (!ApplicationDeployment.IsNetworkDeployed)
			{
				// Only network-deployed installs can check for updates, so the item is disabled
				// for any other install.
				_menuitemCheckForUpdate.Enabled = false;
			}

			// build submenu items
			BuildDeviceMenu(VideoCapture.GetAudioDevices(),
							menuAudio, ref _menuitemsAudioDevices, _menusepAudio,
							new EventHandler(this.menuitemAudioDeviceName_Click),
							false);
			// Passing false means building the menu never clicks an item, so no preview starts
			// before the saved selection is applied below.
			BuildDeviceMenu(VideoCapture.GetVideoDevices(),
							menuVideo, ref _menuitemsVideoDevices, _menusepVideo,
							new EventHandler(this.menuitemVideoDeviceName_Click),
							false);

			// determine what device to use
			SelectDevice(_menuitemsAudioDevices, Settings.Default.AudioDeviceName, false);
			// Falls back to the first device when the saved name is not listed; returns null only
			// when no device list was obtained.
			ToolStripMenuItem itemVideoDevice = SelectDevice(_menuitemsVideoDevices, Settings.Default.VideoDeviceName, false);

			// initialize and start video capture
			if (itemVideoDevice == null)
			{
				menuitemVideoProps.Enabled = false;
				menuitemVideoResolution.Enabled = false;
				menuitemVideoCodecProps.Enabled = false;
				menuitemAudioProps.Enabled = false;
				menuitemAudioCodecProps.Enabled = false;
			}
			else
			{
				// Unchecking is needed because the click handler returns early for an
				// already-checked item; PerformClick then runs menuitemVideoDeviceName_Click,
				// which starts the preview.
				itemVideoDevice.Checked = false;
				itemVideoDevice.PerformClick();
			}
			// When no device was found there is no format dialog yet, so this returns without
			// resizing.
			this.ResizeVideoPanel();

			// listen for video device connect/disconnect events
			_monitorUSBDevices.Start(this, new MonitorUSBEvents.DelegateDeviceAdded(this.USBDeviceAdded), new MonitorUSBEvents.DelegateDeviceRemoved(this.USBDeviceRemoved));
		}


		/// <summary>
		/// Stops USB monitoring first so no device event rebuilds menus or restarts capture during
		/// teardown, then releases the capture before saving the device names.
		/// </summary>
		private void CamManager_FormClosing(object sender, FormClosingEventArgs e)
		{
			if (_monitorUSBDevices != null)
			{
				_monitorUSBDevices.Stop();
				_monitorUSBDevices = null;
			}

			if (_videocap != null)
			{
				_videocap.Dispose();
				_videocap = null;
			}

			// save the settings
			Settings.Default.VideoDeviceName = this.getSelectedVideoDeviceMenuItemText();
			Settings.Default.AudioDeviceName = this.getSelectedAudioDeviceMenuItemText();
			Settings.Default.Save();  // save user settings
		}


		private void exitToolStripMenuItem_Click(object sender, EventArgs e)
		{
			this.Close();
		}



		/// <summary>
		/// NOTE:  If there is a matching name, it remains selected.  Otherwise, the first item is selected.
		/// </summary>
		private void BuildDeviceMenu(StringCollection namesDevices, ToolStripMenuItem menuOwner, ref ToolStripMenuItem[] menuitems, ToolStripSeparator menuSep, EventHandler onSelectDevice, bool bClickIfDifferent)
		{
			// Old items are removed while their checked text is remembered; the fixed entries and
			// separator stay in the dropdown, and the new device items are appended after the
			// separator.
			string namePrevSelected = null;

			if (menuitems != null)
			{
				// get the name of the item that was selected, so we can preserve that if possible
				foreach (var item in menuitems)
				{
					if (item.Checked)
					{
						namePrevSelected = item.Text;
					}

					// Removing inside the loop is fine because the loop walks the array, not
					// DropDownItems.
					menuOwner.DropDownItems.Remove(item);
				}
				menuitems = null;
			}

			// A null list hides the separator and leaves menuitems null, which SelectDevice and
			// getSelectedDeviceMenuItem treat as having no device.
			if (namesDevices == null)
			{
				menuSep.Visible = false;
				return;
			}
			menuSep.Visible = true;

			// add the audio/video devices to the menu
			menuitems = new ToolStripMenuItem[namesDevices.Count];
			for (int i = 0; i < namesDevices.Count; i++)
			{
				menuitems[i] = new ToolStripMenuItem(namesDevices[i], null, onSelectDevice);
			}
			menuOwner.DropDownItems.AddRange(menuitems);

			// On the first build namePrevSelected is null, so the first device is taken; on USB
			// events a still-present device is only rechecked, leaving the running capture alone.
			SelectDevice(menuitems, namePrevSelected, bClickIfDifferent);
		}

		/// <summary>
		/// Returns the item whose text matches, otherwise the first item; null only when menuitems
		/// is null. Example: items "Cam A" and "Cam B" with strSelected "Cam B" checks and returns
		/// "Cam B".
		/// </summary>
		private ToolStripMenuItem SelectDevice(ToolStripMenuItem[] menuitems, string strSelected, bool bClickIfDifferent)
		{
			if (menuitems == null)
			{
				return null;
			}

			// reset the checked property for all items
			foreach (var item in menuitems)
			{
				// Clearing every item first guarantees at most one checked item afterwards.
				item.Checked = false;
			}

			// if we can't find the previously-selected item, set the first item as selected
			foreach (var item in menuitems)
			{
				if (item.Text == strSelected)
				{
					item.Checked = true;
					return item;
				}
			}

			// select the first item
			if (bClickIfDifferent)
			{
				// The first item was just unchecked, so PerformClick passes the handler's early
				// return; the handler checks it and restarts capture on that device.
				menuitems[0].PerformClick();
			}
			else
			{
				menuitems[0].Checked = true;
			}
			return menuitems[0];
		}


		protected void menuitemVideoDeviceName_Click(object sender, EventArgs e)
		{
			// Shared by every video device item; the early return makes picking the current device
			// a no-op.
			ToolStripMenuItem item = sender as ToolStripMenuItem;

			if (item.Checked)
			{
				return;
			}

			foreach (var itemOther in _menuitemsVideoDevices)
			{
				itemOther.Checked = false;
			}
			item.Checked = true;

			// The old format dialog is closed and dropped so StartPreview builds a new one from
			// the new device's supported formats; its resolution is kept to decide whether the
			// window must be refit.
			Size size = new Size(0, 0);
			if (_dlgVideoFormat != null)
			{
				size = _dlgVideoFormat.Resolution;
				_dlgVideoFormat.Close();
				_dlgVideoFormat = null;
			}

			this.StopVideo();
			this.StartPreview();

			// The dialog is null here only if capture construction failed. Example: 640x480 before
			// and 1280x720 for the new device refits the panel and form.
			if (_dlgVideoFormat != null  &&
				_dlgVideoFormat.Resolution != size)
			{
				this.ResizeVideoPanel();
			}
		}

		protected void menuitemAudioDeviceName_Click(object sender, EventArgs e)
		{
			ToolStripMenuItem item = sender as ToolStripMenuItem;

			if (item.Checked)
			{
				return;
			}

			foreach (var itemOther in _menuitemsAudioDevices)
			{
				itemOther.Checked = false;
			}
			item.Checked = true;

			// A new audio device takes effect only by rebuilding the capture, done only while
			// video runs; otherwise the checked item is read at the next StartPreview.
			if (_videocap != null  &&  !_videocap.IsStopped())
			{
				this.StopVideo();
				this.StartPreview();
			}
		}

		/// <summary>
		/// Returns "" when nothing is checked; the result is the device name passed to
		/// VideoCapture.
		/// </summary>
		protected string getSelectedVideoDeviceMenuItemText()
		{
			ToolStripMenuItem item = this.getSelectedDeviceMenuItem(_menuitemsVideoDevices);
			if (item != null)
			{
				return item.Text;
			}
			return "";
		}

		protected string getSelectedAudioDeviceMenuItemText()
		{
			ToolStripMenuItem item = this.getSelectedDeviceMenuItem(_menuitemsAudioDevices);
			if (item != null)
			{
				return item.Text;
			}
			return "";
		}

		protected ToolStripMenuItem getSelectedDeviceMenuItem(ToolStripMenuItem[] menuitems)
		{
			if (menuitems != null)
			{
				foreach (var item in menuitems)
				{
					if (item.Checked)
					{
						return item;
					}
				}
			}
			return null;
		}


		/// <summary>
		/// Loads video capture.
		/// </summary>
		private void StartPreview()
		{
			// Every capture control is disabled first and re-enabled only after its step succeeds,
			// so after a failure none of them is left enabled.
			menuitemVideoProps.Enabled = false;
			menuitemVideoResolution.Enabled = false;
			menuitemVideoCodecProps.Enabled = false;
			menuitemAudioProps.Enabled = false;
			menuitemAudioCodecProps.Enabled = false;
			btnSnapshot.Enabled = false;
			btnRecord.Enabled = false;

			try
			{
				// initialize the video device
				Cursor.Current = Cursors.WaitCursor;

				_videocap = new VideoCapture(	this.getSelectedVideoDeviceMenuItemText(),
												this.getSelectedAudioDeviceMenuItemText(),
												splitContainer1.Panel1,
												this	);
				menuitemVideoResolution.Enabled = true;
				menuitemVideoProps.Enabled = _videocap.HasPropertyPagesVideo();
				menuitemAudioProps.Enabled = _videocap.HasPropertyPagesAudio();

				// The dialog is kept across restarts so the chosen resolution and frame rate
				// persist; it is rebuilt only after a device change sets it to null.
				if (_dlgVideoFormat == null)
				{
					_dlgVideoFormat = new DlgVideoFormat(_videocap.GetSupportedVideoFormats());
				}

				// start the preview
				if (!_videocap.PreviewStart(_dlgVideoFormat.Resolution, _dlgVideoFormat.FrameRate))
				{
					// Thrown so a failed start takes the same catch path as a construction
					// failure: capture disposed and one message shown.
					throw new ApplicationException("Error starting video preview.");
				}

				btnSnapshot.Enabled = _videocap.SupportsSnapshot;
				btnRecord.Enabled = true;
			}
			catch
			{
				// StopVideo disposes any partly built capture and leaves _videocap null.
				this.StopVideo();
				MessageBox.Show(_resource_manager.GetString("Error_CannotStartPreview"),
						Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
			finally
			{
				Cursor.Current = Cursors.Default;
			}
		}



		private void btnRecord_Click(object sender, EventArgs e)
		{
			// The menu and minimize box stay locked during recording; StopVideo restores them.
			btnRecord.Enabled = false;
			btnSnapshot.Enabled = false;
			menuMain.Enabled = false;
			this.MinimizeBox = false;

			try
			{
				// start recording
				Cursor.Current = Cursors.WaitCursor;

				// The preview instance is released before recording starts with a separate
				// VideoCapture built with the output filename.
				_videocap.StopAndRaze();

				lblPreparing.Visible = true;
				// Update paints the label immediately, since the UI thread stays busy until
				// capture has started.
				lblPreparing.Update();

				btnRecord.Visible = false;
				btnStop.Visible = true;
				_clockLED.Visible = true;
				// Seconds are converted to milliseconds: a 60-second limit gives 60000.
				_clockLED.SetCountdown(_dlgOptionsVideo.MaxRecordingSeconds * 1000);

				if (_seriesVideos == null)
				{
					_seriesVideos = new FileSeries(_dlgOptionsVideo.PathVideos, _resource_manager.GetString("PrefixVideo"), "avi");
				}
				string filenameVideo = _seriesVideos.getNext();
				_videocap = new VideoCapture(	this.getSelectedVideoDeviceMenuItemText(),
												this.getSelectedAudioDeviceMenuItemText(),
												splitContainer1.Panel1,
												this,
												filenameVideo				);
				if (!_videocap.CaptureStart(	_dlgVideoFormat.Resolution,
												_dlgVideoFormat.FrameRate,
												_dlgOptionsVideo.VideoCompressor,
												_dlgOptionsVideo.AudioCompressor)  )
				{
					throw new ApplicationException("Error starting video capture.");
				}

				btnStop.Enabled = true;
				// When the countdown ends, clockLED_CountdownCompleted clicks Stop, which ends the
				// recording and returns to preview.
				_clockLED.Start(_dlgOptionsVideo.MaxRecordingSeconds * 1000);
			}
			catch
			{
				// On failure the UI is reset and preview restarted so the user can try recording
				// again.
				this.StopVideo();

				MessageBox.Show(_resource_manager.GetString("Error_CannotStartCapture"),
						Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);

				this.StartPreview();
			}
			finally
			{
				lblPreparing.Visible = false;
				Cursor.Current = Cursors.Default;
			}
		}

		private void clockLED_CountdownCompleted(object sender, EventArgs e)
		{
			// Clicking Stop reuses its exact stop-then-preview sequence.
			btnStop.PerformClick();
		}

		private void btnStop_Click(object sender, EventArgs e)
		{
			this.StopVideo();
			this.StartPreview();
			btnRecord.Focus();
		}

		/// <summary>
		/// Leaves every capture control disabled and Record visible; callers wanting live video
		/// must call StartPreview afterwards.
		/// </summary>
		private void StopVideo()
		{
			_clockLED.Visible = false;
			btnStop.Enabled = false;

			if (_videocap != null)
			{
				_videocap.Dispose();
				_videocap = null;
			}

			this.MinimizeBox = true;
			this.menuMain.Enabled = true;

			btnSnapshot.Enabled = false;
			btnStop.Visible = false;
			btnRecord.Enabled = false;
			btnRecord.Visible = true;
			menuitemVideoProps.Enabled = false;
			menuitemVideoResolution.Enabled = false;
			menuitemVideoCodecProps.Enabled = false;
			menuitemAudioProps.Enabled = false;
			menuitemAudioCodecProps.Enabled = false;
		}


		private void btnSnapshot_Click(object sender, EventArgs e)
		{
			try
			{
				Cursor.Current = Cursors.WaitCursor;

				btnSnapshot.Enabled = false;

				// A null bitmap means no frame was obtained; an open snapshot window is closed so
				// it does not keep showing an older picture.
				Bitmap bmp = _videocap.TakeSnapshot();
				if (bmp == null)
				{
					if (_wndSnapshot != null)
					{
						_wndSnapshot.Close();
						_wndSnapshot = null;
					}
					MessageBox.Show(_resource_manager.GetString("Error_CannotTakePicture"),
									Application.ProductName,
									MessageBoxButtons.OK,
									MessageBoxIcon.Error);
					return;
				}

				// handle translations needed by the options specified by the user
				if (_dlgOptionsStill.PlayShutterSound)
				{
					var comp = new Computer();
					// WaitToComplete blocks until the sound has played, so saving follows the
					// click.
					comp.Audio.Play(Resources.ShutterClick, AudioPlayMode.WaitToComplete);
				}

				if (_dlgOptionsStill.FlipHorizontal)
				{
					bmp.RotateFlip(RotateFlipType.RotateNoneFlipX);
				}

				if (!_dlgOptionsStill.FlipVertical)
				{
					bmp.RotateFlip(RotateFlipType.Rotate180FlipX);
				}

				// save image as a file
				if (_seriesPictures == null)
				{
					// The extension follows the picture format: Png gives "png", Jpeg "jpg",
					// anything else "bmp". It is fixed when the series is built, which is why
					// accepting the still settings dialog resets the series.
					string strExt = "bmp";
					if (_dlgOptionsStill.PictureFormat == ImageFormat.Png)
					{
						strExt = "png";
					}
					else if (_dlgOptionsStill.PictureFormat == ImageFormat.Jpeg)
					{
						strExt = "jpg";
					}
					_seriesPictures = new FileSeries(_dlgOptionsStill.PathPictures, _resource_manager.GetString("PrefixPicture"), strExt);
				}
				string filename = _seriesPictures.getNext();
				// Saved before the clipboard copy, so a clipboard failure below only warns and the
				// file is kept.
				bmp.Save(filename, _dlgOptionsStill.PictureFormat);

				// copy image to the clipboard
				try
				{
					Clipboard.SetImage(bmp);	// sometimes fails with an exception
				}
				catch
				{
					MessageBox.Show(_resource_manager.GetString("Error_CannotAccessClipboard"),
									Application.ProductName,
									MessageBoxButtons.OK,
									MessageBoxIcon.Warning);
				}

				// update the dialog with the new information
				if (_wndSnapshot == null  ||  !_wndSnapshot.Visible)
				{
					_wndSnapshot = new WndSnapshot();
				}
				_wndSnapshot.Snapshot = bmp;
				_wndSnapshot.Filename = Path.GetFileName(filename);
				_wndSnapshot.Resolution = bmp.Size;

				// display the snapshot window
				if ( ! _wndSnapshot.Visible)
				{
					_wndSnapshot.Show();
				}
			}
			finally
			{
				// Runs even after the early return for a null bitmap, so the snapshot button is
				// always re-enabled.
				btnSnapshot.Enabled = true;
				btnSnapshot.Focus();
				Cursor.Current = Cursors.Default;
				if (_wndSnapshot != null) _wndSnapshot.BringToFront();
			}
		}

		private void about_Click(object sender, EventArgs e)
		{
			(new About()).ShowDialog(this);
		}

		private void menuitemVideoSettings_Click(object sender, EventArgs e)
		{
			if (_dlgOptionsVideo.ShowDialog(this) == DialogResult.Cancel)
			{
				return;
			}
			// The next recording builds a new series from the accepted video settings.
			_seriesVideos = null;
		}

		private void menuitemStillSettings_Click(object sender, EventArgs e)
		{
			if (_dlgOptionsStill.ShowDialog(this) == DialogResult.Cancel)
			{
				return;
			}
			_seriesPictures = null;
		}

		private void menuitemVideoFormat_Click(object sender, EventArgs e)
		{
			// A new format requires restarting the preview and refitting the window to the new
			// resolution.
			if (_dlgVideoFormat.ShowDialog(this) == DialogResult.Cancel)
			{
				return;
			}

			this.StopVideo();
			this.StartPreview();
			this.ResizeVideoPanel();
		}


		private void menuitemVideoProps_Click(object sender, EventArgs e)
		{
			// False means the device's property pages could not be displayed.
			if ( ! _videocap.DisplayVideoPropertyPages())
			{
				MessageBox.Show(_resource_manager.GetString("Error_CannotDisplayPropsVideo"),
						Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}

		private void menuitemAudioProps_Click(object sender, EventArgs e)
		{
			if ( ! _videocap.DisplayAudioPropertyPages())
			{
				MessageBox.Show(_resource_manager.GetString("Error_CannotDisplayPropsAudio"),
						Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}


		/// <summary>
		/// Minimizing pauses the capture; restoring runs it again if stopped and refits the video
		/// window to its panel.
		/// </summary>
		private void CamManager_SizeChanged(object sender, EventArgs e)
		{
			if (_videocap == null)
			{
				return;
			}

			if (this.WindowState == FormWindowState.Minimized)
			{
				_videocap.Pause();
			}
			else
			{
	            // Make sure we get things back to a run state if the window returns from the minimized state.
				if (_videocap.IsStopped())
				{
					_videocap.Run();
				}

				_videocap.ResizeVideoWindowToParent();
			}
		}


		protected override void OnShown(EventArgs e)
		{
			base.OnShown(e);
			// Mono sizes the split container's panels only when the form loads, after the
			// constructor's fit, so the panel is fitted again once they are laid out.
			this.ResizeVideoPanel();
		}


		protected void ResizeVideoPanel()
		{
			// No format dialog exists until a preview has started, so there is no size to fit.
			if (_dlgVideoFormat == null)
			{
				return;
			}

			Size size = _dlgVideoFormat.Resolution;
			// Returning when equal avoids resizing the form on repeated calls, such as from
			// OnShown.
			if (size == this.splitContainer1.Panel1.ClientSize)
			{
				return;
			}

			this.splitContainer1.Panel1.ClientSize = size;

			// Form client width is video width plus the fixed right panel and splitter; height
			// adds the menu bar. Example: 640x480 video, 100-wide Panel2, 1-pixel splitter and
			// 24-high menu give 741x504.
			size.Width += this.splitContainer1.Panel2.Width + this.splitContainer1.SplitterWidth;
			size.Height += menuMain.Height;
			this.ClientSize = size;
		}


		protected override void WndProc(ref Message m)
		{
			// catch graph notify events
			if (_videocap != null)
			{
				// Each message goes to the capture object, which reports graph events; an ERROR
				// result stops video without restarting the preview.
				VideoCapture.CaptureEventTypes eventType = _videocap.HandleGraphNotifyEvent(m);
				if (VideoCapture.CaptureEventTypes.ERROR == eventType)
				{
					this.StopVideo();
				}
			}

			base.WndProc(ref m);
		}



		/// <summary>
		/// Both USB handlers rebuild both menus with bClickIfDifferent true, so if the selected
		/// device vanished the first listed device is clicked and capture restarts on it.
		/// </summary>
		public void USBDeviceAdded(string strName)
		{
			try
			{
				this.BuildDeviceMenu(	VideoCapture.GetAudioDevices(),
										menuAudio, ref _menuitemsAudioDevices, _menusepAudio,
										new EventHandler(this.menuitemAudioDeviceName_Click),
										true	);
				this.BuildDeviceMenu(	VideoCapture.GetVideoDevices(),
										menuVideo, ref _menuitemsVideoDevices, _menusepVideo,
										new EventHandler(this.menuitemVideoDeviceName_Click),
										true	);
			}
			catch (Exception)
			{
			}
		}
		
		public void USBDeviceRemoved()
		{
			try
			{
				this.BuildDeviceMenu(	VideoCapture.GetAudioDevices(),
										menuAudio, ref _menuitemsAudioDevices, _menusepAudio,
										new EventHandler(this.menuitemAudioDeviceName_Click),
										true	);
				this.BuildDeviceMenu(	VideoCapture.GetVideoDevices(),
										menuVideo, ref _menuitemsVideoDevices, _menusepVideo,
										new EventHandler(this.menuitemVideoDeviceName_Click),
										true	);
			}
			catch (Exception)
			{
			}
		}


		private void menuitemCheckForUpdate_Click(object sender, EventArgs e)
		{
			// Reached only through a menu item that the constructor disables unless the install is
			// network deployed.
			ApplicationDeployment ad = ApplicationDeployment.CurrentDeployment;
			UpdateCheckInfo info = null;

			Cursor.Current = Cursors.WaitCursor;

			try
			{
				// Each check failure resets the cursor, shows its own message and returns, so info
				// is set whenever execution continues below.
				info = ad.CheckForDetailedUpdate();
				Cursor.Current = Cursors.Default;
			}
			catch (DeploymentDownloadException)
			{
				Cursor.Current = Cursors.Default;
				MessageBox.Show(_resource_manager.GetString("Update_CannotDownload"),
								Application.ProductName,
								MessageBoxButtons.OK,
								MessageBoxIcon.Error);
				return;
			}
			catch (InvalidDeploymentException)
			{
				Cursor.Current = Cursors.Default;
				MessageBox.Show(_resource_manager.GetString("Update_CannotCheck"),
								Application.ProductName,
								MessageBoxButtons.OK,
								MessageBoxIcon.Error);
				return;
			}
			catch (InvalidOperationException)
			{
				Cursor.Current = Cursors.Default;
				MessageBox.Show(_resource_manager.GetString("Update_CannotUpdate"),
								Application.ProductName,
								MessageBoxButtons.OK,
								MessageBoxIcon.Error);
				return;
			}

			if ( ! info.UpdateAvailable)
			{
				// no update is available
				MessageBox.Show(_resource_manager.GetString("Update_NoUpdateAvailable"),
								Application.ProductName,
								MessageBoxButtons.OK,
								MessageBoxIcon.Information);
				return;
			}

			// A required update only changes the prompt text; answering No still returns without
			// updating.
			if (MessageBox.Show(_resource_manager.GetString(info.IsUpdateRequired ? "Update_MustUpdatePrompt"
																				   : "Update_WantUpdatePrompt"),
								Application.ProductName,
								MessageBoxButtons.YesNo,
								MessageBoxIcon.Warning)
					!= DialogResult.Yes)
			{
				// user is not anxious to update
				return;
			}

			try
			{
				// update
				Cursor.Current = Cursors.WaitCursor;
				ad.Update();
				Cursor.Current = Cursors.Default;
				MessageBox.Show(_resource_manager.GetString("Update_Succeeded"), Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Information);
				// Restart relaunches the application so the updated version runs.
				Application.Restart();
			}
			catch (DeploymentDownloadException)
			{
				Cursor.Current = Cursors.Default;
				MessageBox.Show(_resource_manager.GetString("Update_Failed"), Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
				return;
			}
		}


		private void btnFolderVideo_Click(object sender, EventArgs e)
		{
			// The path is quoted so a folder name with spaces reaches Explorer as one argument.
			Process.Start("explorer.exe", "\"" + _dlgOptionsVideo.PathVideos + "\"");
		}

		private void btnFolderPictures_Click(object sender, EventArgs e)
		{
			Process.Start("explorer.exe", "\"" + _dlgOptionsStill.PathPictures + "\"");
		}


		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Builds the layout: menu bar on top, a split container whose black left panel hosts the
		/// video and whose fixed right panel holds the buttons and LED countdown, and a hidden
		/// progress bar at the bottom. Record and Stop share one location, and the handlers keep
		/// only one of them visible.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			ToolStripMenuItem menuitemStillSettings;
			ToolStripMenuItem menuitemAbout;
			ToolStripMenuItem menuitemExit;
			ToolTip toolTip;
			ToolStripSeparator toolStripSeparator2;
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CamManager));
			this.btnFolderPictures = new Button();
			this.btnFolderVideo = new Button();
			this.btnSnapshot = new Button();
			this.btnRecord = new Button();
			this.splitContainer1 = new SplitContainer();
			this.lblPreparing = new Label();
			this.lblNoImage = new Label();
			this._clockLED = new LEDClockCtrl.LEDClockControl();
			this.btnStop = new Button();
			this.barRecording = new ProgressBar();
			this.menuMain = new MenuStrip();
			this.fileToolStripMenuItem = new ToolStripMenuItem();
			this.menuitemVideoSettings = new ToolStripMenuItem();
			this._menuitemCheckForUpdate = new ToolStripMenuItem();
			this.menuVideo = new ToolStripMenuItem();
			this.menuitemVideoResolution = new ToolStripMenuItem();
			this.menuitemVideoProps = new ToolStripMenuItem();
			this.menuitemVideoCodecProps = new ToolStripMenuItem();
			this._menusepVideo = new ToolStripSeparator();
			this.menuAudio = new ToolStripMenuItem();
			this.menuitemAudioProps = new ToolStripMenuItem();
			this.menuitemAudioCodecProps = new ToolStripMenuItem();
			this._menusepAudio = new ToolStripSeparator();
			menuitemStillSettings = new ToolStripMenuItem();
			menuitemAbout = new ToolStripMenuItem();
			menuitemExit = new ToolStripMenuItem();
			toolTip = new ToolTip(this.components);
			toolStripSeparator2 = new ToolStripSeparator();
			this.splitContainer1.Panel1.SuspendLayout();
			this.splitContainer1.Panel2.SuspendLayout();
			this.splitContainer1.SuspendLayout();
			this.menuMain.SuspendLayout();
			this.SuspendLayout();
			// 
			// menuitemStillSettings
			// 
			menuitemStillSettings.Name = "menuitemSettings";
			menuitemStillSettings.Size = new System.Drawing.Size(169, 22);
			menuitemStillSettings.Text = "&Picture Settings";
			menuitemStillSettings.ToolTipText = "Modify the settings for saving photographs";
			menuitemStillSettings.Click += new System.EventHandler(this.menuitemStillSettings_Click);
			// 
			// menuitemAbout
			// 
			menuitemAbout.Name = "aboutToolStripMenuItem";
			menuitemAbout.Size = new System.Drawing.Size(169, 22);
			menuitemAbout.Text = "&About";
			menuitemAbout.ToolTipText = "Display information about the application";
			menuitemAbout.Click += new System.EventHandler(this.about_Click);
			// 
			// menuitemExit
			// 
			menuitemExit.Name = "exitToolStripMenuItem";
			menuitemExit.ShortcutKeys = System.Windows.Forms.Keys.F4 | System.Windows.Forms.Keys.Alt;
			menuitemExit.Size = new System.Drawing.Size(169, 22);
			menuitemExit.Text = "E&xit";
			menuitemExit.ToolTipText = "Exit the application";
			menuitemExit.Click += new System.EventHandler(this.exitToolStripMenuItem_Click);
			// 
			// btnFolderPictures
			// 
			this.btnFolderPictures.Anchor = AnchorStyles.Top | AnchorStyles.Right;
			this.btnFolderPictures.FlatStyle = FlatStyle.Popup;
			this.btnFolderPictures.Image = Resources.FolderPhotos;
			this.btnFolderPictures.Location = new System.Drawing.Point(54, 15);
			this.btnFolderPictures.Name = "btnFolderPictures";
			this.btnFolderPictures.Size = new System.Drawing.Size(35, 35);
			this.btnFolderPictures.TabIndex = 7;
			toolTip.SetToolTip(this.btnFolderPictures, "Open pictures folder in Windows Explorer");
			this.btnFolderPictures.UseVisualStyleBackColor = true;
			this.btnFolderPictures.Click += new System.EventHandler(this.btnFolderPictures_Click);
			// 
			// btnFolderVideo
			// 
			this.btnFolderVideo.Anchor = AnchorStyles.Top | AnchorStyles.Right;
			this.btnFolderVideo.FlatStyle = FlatStyle.Popup;
			this.btnFolderVideo.Image = Resources.FolderVideos;
			this.btnFolderVideo.Location = new System.Drawing.Point(54, 72);
			this.btnFolderVideo.Name = "btnFolderVideo";
			this.btnFolderVideo.Size = new System.Drawing.Size(35, 35);
			this.btnFolderVideo.TabIndex = 6;
			toolTip.SetToolTip(this.btnFolderVideo, "Open videos folder in Windows Explorer");
			this.btnFolderVideo.UseVisualStyleBackColor = true;
			this.btnFolderVideo.Click += new System.EventHandler(this.btnFolderVideo_Click);
			// 
			// btnSnapshot
			// 
			this.btnSnapshot.Anchor = AnchorStyles.Top | AnchorStyles.Right;
			this.btnSnapshot.Enabled = false;
			this.btnSnapshot.FlatAppearance.BorderSize = 0;
			this.btnSnapshot.FlatStyle = FlatStyle.Popup;
			this.btnSnapshot.Image = Resources.Photograph;
			this.btnSnapshot.Location = new System.Drawing.Point(10, 16);
			this.btnSnapshot.Name = "btnSnapshot";
			this.btnSnapshot.Size = new System.Drawing.Size(35, 35);
			this.btnSnapshot.TabIndex = 1;
			toolTip.SetToolTip(this.btnSnapshot, "Save current image to a file and copy to the clipboard");
			this.btnSnapshot.UseVisualStyleBackColor = true;
			this.btnSnapshot.Click += new System.EventHandler(this.btnSnapshot_Click);
			// 
			// btnRecord
			// 
			this.btnRecord.Anchor = AnchorStyles.Top | AnchorStyles.Right;
			this.btnRecord.Enabled = false;
			this.btnRecord.FlatAppearance.BorderSize = 0;
			this.btnRecord.FlatStyle = FlatStyle.Popup;
			this.btnRecord.Image = Resources.Record;
			this.btnRecord.Location = new System.Drawing.Point(10, 72);
			this.btnRecord.Name = "btnRecord";
			this.btnRecord.Size = new System.Drawing.Size(35, 35);
			this.btnRecord.TabIndex = 2;
			toolTip.SetToolTip(this.btnRecord, "Save video to a file");
			this.btnRecord.UseVisualStyleBackColor = true;
			this.btnRecord.Click += new System.EventHandler(this.btnRecord_Click);
			// 
			// toolStripSeparator2
			// 
			toolStripSeparator2.Name = "toolStripSeparator3";
			toolStripSeparator2.Size = new System.Drawing.Size(166, 6);
			// 
			// splitContainer1
			// 
			this.splitContainer1.Dock = DockStyle.Fill;
			this.splitContainer1.FixedPanel = FixedPanel.Panel2;
			this.splitContainer1.IsSplitterFixed = true;
			this.splitContainer1.Location = new System.Drawing.Point(0, 24);
			this.splitContainer1.Name = "splitContainer1";
			// 
			// splitContainer1.Panel1
			// 
			this.splitContainer1.Panel1.BackColor = Color.Black;
			this.splitContainer1.Panel1.Controls.Add(this.lblPreparing);
			this.splitContainer1.Panel1.Controls.Add(this.lblNoImage);
			this.splitContainer1.Panel1MinSize = 160;
			// 
			// splitContainer1.Panel2
			// 
			this.splitContainer1.Panel2.Controls.Add(this._clockLED);
			this.splitContainer1.Panel2.Controls.Add(this.btnFolderPictures);
			this.splitContainer1.Panel2.Controls.Add(this.btnFolderVideo);
			this.splitContainer1.Panel2.Controls.Add(this.btnSnapshot);
			this.splitContainer1.Panel2.Controls.Add(this.btnRecord);
			this.splitContainer1.Panel2.Controls.Add(this.btnStop);
			this.splitContainer1.Panel2.Padding = new Padding(8);
			this.splitContainer1.Panel2MinSize = 100;
			this.splitContainer1.Size = new System.Drawing.Size(451, 335);
			this.splitContainer1.SplitterDistance = 350;
			this.splitContainer1.SplitterWidth = 1;
			this.splitContainer1.TabIndex = 4;
			// 
			// lblPreparing
			// 
			this.lblPreparing.AutoSize = true;
			this.lblPreparing.BackColor = SystemColors.Window;
			this.lblPreparing.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
			this.lblPreparing.ForeColor = SystemColors.WindowText;
			this.lblPreparing.Location = new System.Drawing.Point(13, 16);
			this.lblPreparing.Name = "lblPreparing";
			this.lblPreparing.Size = new System.Drawing.Size(178, 20);
			this.lblPreparing.TabIndex = 1;
			this.lblPreparing.Text = "Preparing to record...";
			this.lblPreparing.Visible = false;
			// 
			// lblNoImage
			// 
			this.lblNoImage.AutoSize = true;
			this.lblNoImage.Font = new System.Drawing.Font("Microsoft Sans Serif", 18F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
			this.lblNoImage.Location = new System.Drawing.Point(26, 15);
			this.lblNoImage.Name = "lblNoImage";
			this.lblNoImage.Size = new System.Drawing.Size(0, 29);
			this.lblNoImage.TabIndex = 0;
			this.lblNoImage.Visible = false;
			// 
			// _clockLED
			// 
			this._clockLED.BackColor = Color.Black;
			this._clockLED.ColonShape = LEDClockCtrl.DigitalDisplay.ColonType.Circular;
			this._clockLED.ForeColor = Color.Red;
			this._clockLED.Location = new System.Drawing.Point(10, 123);
			this._clockLED.Name = "_clockLED";
			this._clockLED.Size = new System.Drawing.Size(79, 28);
			this._clockLED.TabIndex = 8;
			this._clockLED.Visible = false;
			this._clockLED.CountdownCompleted += new System.EventHandler(this.clockLED_CountdownCompleted);
			// 
			// btnStop
			// 
			this.btnStop.Anchor = AnchorStyles.Top | AnchorStyles.Right;
			this.btnStop.Enabled = false;
			this.btnStop.FlatAppearance.BorderSize = 0;
			this.btnStop.FlatStyle = FlatStyle.Popup;
			this.btnStop.Image = Resources.Stop;
			this.btnStop.Location = new System.Drawing.Point(10, 72);
			this.btnStop.Name = "btnStop";
			this.btnStop.Size = new System.Drawing.Size(35, 35);
			this.btnStop.TabIndex = 5;
			this.btnStop.UseVisualStyleBackColor = true;
			this.btnStop.Click += new System.EventHandler(this.btnStop_Click);
			// 
			// barRecording
			// 
			this.barRecording.Dock = DockStyle.Bottom;
			this.barRecording.Location = new System.Drawing.Point(0, 351);
			this.barRecording.Name = "barRecording";
			this.barRecording.Size = new System.Drawing.Size(451, 8);
			this.barRecording.Step = 5;
			this.barRecording.Style = ProgressBarStyle.Continuous;

			this.barRecording.TabIndex = 4;
			this.barRecording.Visible = false;
			// 
			// menuMain
			// 
			this.menuMain.Items.AddRange(new ToolStripItem[] {
			this.fileToolStripMenuItem,
			this.menuVideo,
			this.menuAudio});
			this.menuMain.Location = new System.Drawing.Point(0, 0);
			this.menuMain.Name = "menuMain";
			this.menuMain.RenderMode = ToolStripRenderMode.Professional;
			this.menuMain.Size = new System.Drawing.Size(451, 24);
			this.menuMain.TabIndex = 2;
			this.menuMain.Text = "MainMenu";
			// 
			// fileToolStripMenuItem
			// 
			this.fileToolStripMenuItem.DropDownItems.AddRange(new ToolStripItem[] {
			menuitemStillSettings,
			this.menuitemVideoSettings,
			toolStripSeparator2,
			this._menuitemCheckForUpdate,
			menuitemAbout,
			menuitemExit});
			this.fileToolStripMenuItem.Name = "fileToolStripMenuItem";
			this.fileToolStripMenuItem.Size = new System.Drawing.Size(35, 20);
			this.fileToolStripMenuItem.Text = "&File";
			// 
			// menuitemVideoSettings
			// 
			this.menuitemVideoSettings.Name = "menuitemVideoSettings";
			this.menuitemVideoSettings.Size = new System.Drawing.Size(169, 22);
			this.menuitemVideoSettings.Text = "&Video Settings";
			this.menuitemVideoSettings.ToolTipText = "Modify the settings for recording video";
			this.menuitemVideoSettings.Click += new System.EventHandler(this.menuitemVideoSettings_Click);
			// 
			// _menuitemCheckForUpdate
			// 
			this._menuitemCheckForUpdate.Name = "_menuitemCheckForUpdate";
			this._menuitemCheckForUpdate.Size = new System.Drawing.Size(169, 22);
			this._menuitemCheckForUpdate.Text = "Check for &Update";
			this._menuitemCheckForUpdate.ToolTipText = "Check if there is a newer version available";
			this._menuitemCheckForUpdate.Visible = false;
			this._menuitemCheckForUpdate.Click += new System.EventHandler(this.menuitemCheckForUpdate_Click);
			// 
			// menuVideo
			// 
			this.menuVideo.DropDownItems.AddRange(new ToolStripItem[] {
			this.menuitemVideoResolution,
			this.menuitemVideoProps,
			this.menuitemVideoCodecProps,
			this._menusepVideo});
			this.menuVideo.Name = "menuVideo";
			this.menuVideo.Size = new System.Drawing.Size(45, 20);
			this.menuVideo.Text = "&Video";
			// 
			// menuitemVideoResolution
			// 
			this.menuitemVideoResolution.Name = "menuitemVideoResolution";
			this.menuitemVideoResolution.Size = new System.Drawing.Size(167, 22);
			this.menuitemVideoResolution.Text = "&Format";
			this.menuitemVideoResolution.ToolTipText = "Modify the format of the video from the camera";
			this.menuitemVideoResolution.Click += new System.EventHandler(this.menuitemVideoFormat_Click);
			// 
			// menuitemVideoProps
			// 
			this.menuitemVideoProps.Name = "menuitemVideoProps";
			this.menuitemVideoProps.Size = new System.Drawing.Size(167, 22);
			this.menuitemVideoProps.Text = "&Properties";
			this.menuitemVideoProps.ToolTipText = "Display the video device\'s property pages";
			this.menuitemVideoProps.Click += new System.EventHandler(this.menuitemVideoProps_Click);
			// 
			// menuitemVideoCodecProps
			// 
			this.menuitemVideoCodecProps.Name = "menuitemVideoCodecProps";
			this.menuitemVideoCodecProps.Size = new System.Drawing.Size(167, 22);
			this.menuitemVideoCodecProps.Text = "&Codec Properties";
			this.menuitemVideoCodecProps.ToolTipText = "Modify the video compression settings";
			this.menuitemVideoCodecProps.Visible = false;
			// 
			// _menusepVideo
			// 
			this._menusepVideo.Name = "_menusepVideo";
			this._menusepVideo.Size = new System.Drawing.Size(164, 6);
			// 
			// menuAudio
			// 
			this.menuAudio.DropDownItems.AddRange(new ToolStripItem[] {
			this.menuitemAudioProps,
			this.menuitemAudioCodecProps,
			this._menusepAudio});
			this.menuAudio.Name = "menuAudio";
			this.menuAudio.Size = new System.Drawing.Size(46, 20);
			this.menuAudio.Text = "&Audio";
			// 
			// menuitemAudioProps
			// 
			this.menuitemAudioProps.Name = "menuitemAudioProps";
			this.menuitemAudioProps.Size = new System.Drawing.Size(167, 22);
			this.menuitemAudioProps.Text = "&Properties";
			this.menuitemAudioProps.ToolTipText = "Display the audio device\'s property pages";
			this.menuitemAudioProps.Click += new System.EventHandler(this.menuitemAudioProps_Click);
			// 
			// menuitemAudioCodecProps
			// 
			this.menuitemAudioCodecProps.Name = "menuitemAudioCodecProps";
			this.menuitemAudioCodecProps.Size = new System.Drawing.Size(167, 22);
			this.menuitemAudioCodecProps.Text = "&Codec Properties";
			this.menuitemAudioCodecProps.ToolTipText = "Modify the audio compression settings";
			this.menuitemAudioCodecProps.Visible = false;
			// 
			// _menusepAudio
			// 
			this._menusepAudio.Name = "_menusepAudio";
			this._menusepAudio.Size = new System.Drawing.Size(164, 6);
			// 
			// CamManager
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = AutoScaleMode.Font;
			this.AutoSizeMode = AutoSizeMode.GrowAndShrink;
			this.ClientSize = new System.Drawing.Size(451, 359);
			this.Controls.Add(this.barRecording);
			this.Controls.Add(this.splitContainer1);
			this.Controls.Add(this.menuMain);
			this.Icon = ((Icon)(resources.GetObject("$this.Icon")));
			this.MainMenuStrip = this.menuMain;
			this.MaximizeBox = false;
			this.MinimumSize = new System.Drawing.Size(390, 250);
			this.Name = "CamManager";
			this.SizeGripStyle = SizeGripStyle.Show;
			this.StartPosition = FormStartPosition.CenterScreen;
			this.Text = "(product name)";
			this.SizeChanged += new System.EventHandler(this.CamManager_SizeChanged);
			this.FormClosing += new FormClosingEventHandler(this.CamManager_FormClosing);
			this.splitContainer1.Panel1.ResumeLayout(false);
			this.splitContainer1.Panel1.PerformLayout();
			this.splitContainer1.Panel2.ResumeLayout(false);
			this.splitContainer1.ResumeLayout(false);
			this.menuMain.ResumeLayout(false);
			this.menuMain.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}
}
