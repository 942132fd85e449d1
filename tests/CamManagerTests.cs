using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using WelreLio;
using Timer = System.Windows.Forms.Timer;
using WelreLio.Properties;
using Xunit;

/// <summary>
/// The jobs, through CamManager as Program starts it, on the stand-in devices of a device list
/// of the test's own.
/// </summary>
public class CamManagerTests : IDisposable
{
    /// <summary>
    /// Camera A and camera B show these colours at row 400 of their frames, so the tests can tell
    /// which camera a frame came from; pictures are also white near the top, which the flip checks
    /// use.
    /// </summary>
    static readonly Color CameraA = Color.FromArgb(40, 80, 200), CameraB = Color.FromArgb(110, 210, 140);
    /// <summary>
    /// A new folder per test instance, so file numbering always starts at 1 in an empty folder;
    /// Dispose deletes it.
    /// </summary>
    readonly string _dir = Path.Combine(Path.GetTempPath(), "welrelio-" + Guid.NewGuid());
    readonly string _devices;
    /// <summary>
    /// A Windows Forms timer ticks only while messages are pumped, by PumpUntil, DoEvents or a
    /// modal dialog's loop, so it can catch a box that would otherwise block the test.
    /// </summary>
    readonly Timer _guard = new Timer { Interval = 200 };
    int _messageBoxes;
    CamManager _cam;

    public CamManagerTests()
    {
        Directory.CreateDirectory(_dir);
        _devices = Path.Combine(_dir, "devices.txt");
        // Copied so that a test that appends a device changes only its own list, not the file
        // beside the test assembly.
        File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "devices.txt"), _devices);
        Environment.SetEnvironmentVariable("STANDIN_DEVICES", _devices);
        // Reset first so that a flip, folder or size stored by an earlier test does not carry
        // over.
        Settings.Default.Reset();
        Settings.Default.SavePathPictures = Settings.Default.SavePathVideos = _dir;
        // A message box is an error here: it is closed, so that the test fails instead of waiting.
        _guard.Tick += (s, e) =>
        {
            // Matched by type name; ToList copies the list, because closing a form removes it from
            // OpenForms during the loop.
            foreach (Form box in Application.OpenForms.Cast<Form>().Where(f => f.GetType().Name == "MessageBoxForm").ToList())
            {
                _messageBoxes++;
                box.Close();
            }
        };
        _guard.Start();
    }

    public void Dispose()
    {
        // Disposed first so it cannot tick while the forms below are being closed.
        _guard.Dispose();
        // Closes CamManager and any snapshot windows; the copy is needed because each Close
        // shrinks OpenForms.
        foreach (Form form in Application.OpenForms.Cast<Form>().ToList())
            form.Close();
        // Cleared so that no later test reads a device file that is about to be deleted.
        Environment.SetEnvironmentVariable("STANDIN_DEVICES", null);
        Directory.Delete(_dir, true);
        // Checked last, so a failure here still leaves no window, variable or folder behind.
        Assert.Equal(0, _messageBoxes);
    }

    /// <summary>
    /// Finds a private instance field by its exact name; a field declared in a base class is not
    /// found this way, and a wrong name gives a null FieldInfo and so a NullReferenceException.
    /// </summary>
    static T Get<T>(object o, string field)
    {
        return (T)o.GetType().GetField(field, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(o);
    }

    void Start()
    {
        _cam = new CamManager();
        _cam.Show();
        // Fails the test if no preview image appears within 5 seconds.
        Assert.True(Ui.PumpUntil(() => Preview() != null, 5000));
    }

    Bitmap Preview()
    {
        // Null until CamManager has put a PictureBox into the left panel, so callers can poll it.
        PictureBox view = Get<SplitContainer>(_cam, "splitContainer1").Panel1.Controls.OfType<PictureBox>().FirstOrDefault();
        return view == null ? null : (Bitmap)view.Image;
    }

    ToolStripMenuItem[] Devices(string field)
    {
        // One menu item per device, in the order of the device list.
        return Get<ToolStripMenuItem[]>(_cam, field);
    }

    // The moving bar is 8 pixels wide, so it covers at most one of two columns far apart.
    static bool ShowsAt(Bitmap bmp, int y, Color color)
    {
        // For a 640-pixel frame these are columns 4 and 635, and for a 160-pixel frame columns 4
        // and 155. ToArgb is compared because Color equality also compares names, so a named
        // colour would not equal the same value made by FromArgb.
        return new[] { 4, bmp.Width - 5 }.Any(x => bmp.GetPixel(x, y).ToArgb() == color.ToArgb());
    }

    static void Click(Form dialog, string text)
    {
        // First throws if no button has exactly this text.
        dialog.Controls.OfType<Button>().First(b => b.Text == text).PerformClick();
    }

    // Clicks the folder button and chooses the folder in the folder browser that it opens.
    static void ChooseFolder(Form dialog, string button, string folder, string answer)
    {
        // The class-name filter stops this from answering the settings dialog itself, which is
        // also an open Form of a matching type.
        Ui.Answer<Form>(browser =>
        {
            Get<FolderBrowserDialog>(dialog, "_dlgFolderBrowser").SelectedPath = folder;
            Click(browser, answer);
        }, "DialogForm");
        // Clicked last, so the answer above is already waiting when the browser shows.
        Get<Button>(dialog, button).PerformClick();
    }

    [Fact]
    public void Start_lists_the_devices_and_previews_the_first_camera()
    {
        Start();
        Assert.Equal(new[] { "Stand-in Camera A", "Stand-in Camera B" }, Devices("_menuitemsVideoDevices").Select(m => m.Text));
        Assert.Equal(new[] { "Stand-in Microphone" }, Devices("_menuitemsAudioDevices").Select(m => m.Text));
        Assert.True(Devices("_menuitemsVideoDevices")[0].Checked);
        // Row 400 of the 480 rows shows camera A's colour, so the first camera is the one being
        // previewed.
        Assert.True(ShowsAt(Preview(), 400, CameraA));
        Panel panel = Get<SplitContainer>(_cam, "splitContainer1").Panel1;
        // With the settings reset, the panel takes the preview's size of 640 by 480.
        Assert.Equal(new Size(640, 480), panel.ClientSize);
        Assert.True(Get<Button>(_cam, "btnSnapshot").Enabled && Get<Button>(_cam, "btnRecord").Enabled);

        // A panel a little wider than tall, but narrower than 4:3, fits the video by its width.
        _cam.ClientSize += new Size(-110, 20);
        // One pump lets the resize and layout handlers run before the view is measured. For
        // example, a 530 by 500 panel is wider than tall (1.06) but narrower than 4:3 (1.33), so a
        // 4:3 picture fits at 530 by about 398.
        Application.DoEvents();
        PictureBox view = panel.Controls.OfType<PictureBox>().Single();
        Assert.True(panel.ClientSize.Width > panel.ClientSize.Height && panel.ClientRectangle.Contains(view.Bounds));
        Assert.Equal(panel.ClientSize.Width, view.Width);
    }

    [Fact]
    public void Choosing_the_other_camera_previews_it()
    {
        Start();
        Devices("_menuitemsVideoDevices")[1].PerformClick();
        // The check is on colour, not only on an image being present, because camera A's picture
        // may still be showing while the switch is under way.
        Assert.True(Ui.PumpUntil(() => Preview() != null && ShowsAt(Preview(), 400, CameraB), 5000));
        Assert.True(Devices("_menuitemsVideoDevices")[1].Checked);
    }

    [Fact]
    public void Format_at_another_size_restarts_the_preview_and_resizes_the_panel()
    {
        Start();
        Ui.Answer<DlgVideoFormat>(dialog =>
        {
            // Index 1 is 320 by 240, as the assertions below expect.
            Get<ComboBox>(dialog, "cboxResolution").SelectedIndex = 1;
            Click(dialog, "OK");
        });
        Get<ToolStripMenuItem>(_cam, "menuitemVideoResolution").PerformClick();
        // The check is on width because the old 640-wide picture may still be showing until the
        // preview has restarted.
        Assert.True(Ui.PumpUntil(() => Preview() != null && Preview().Width == 320, 5000));
        Assert.Equal(new Size(320, 240), Get<SplitContainer>(_cam, "splitContainer1").Panel1.ClientSize);
        // The chosen size is also stored in the settings.
        Assert.Equal(new Size(320, 240), Settings.Default.VideoSize);
    }

    [Fact]
    public void Picture_is_saved_numbered_upright_and_shown_and_flipped_when_set()
    {
        // Set before CamManager exists.
        Settings.Default.PictureSaveFormat = ImageFormat.Png;
        Start();
        Get<Button>(_cam, "btnSnapshot").PerformClick();
        using (var picture = new Bitmap(Path.Combine(_dir, "Picture1.png")))
        {
            Assert.Equal(ImageFormat.Png, picture.RawFormat);
            Assert.Equal(new Size(640, 480), picture.Size);
            // Unflipped, white is near the top (row 5) and the camera colour near the bottom (row
            // 475); the vertical flip below swaps the two.
            Assert.True(ShowsAt(picture, 5, Color.White) && ShowsAt(picture, 475, CameraA));
        }
        // Single also checks that exactly one snapshot window opened.
        WndSnapshot shown = Application.OpenForms.OfType<WndSnapshot>().Single();
        Assert.Equal("Picture1.png", shown.Filename);
        Assert.Equal(new Size(640, 480), shown.Resolution);

        Ui.Answer<DlgSettingsStill>(dialog =>
        {
            Get<CheckBox>(dialog, "chkFlipVertical").Checked = true;
            Click(dialog, "OK");
        });
        // menuitemSettings under the first top-level menu opens the still-picture settings dialog
        // answered above.
        _cam.MainMenuStrip.Items.OfType<ToolStripMenuItem>().First().DropDownItems["menuitemSettings"].PerformClick();
        Get<Button>(_cam, "btnSnapshot").PerformClick();
        using (var picture = new Bitmap(Path.Combine(_dir, "Picture2.png")))
            Assert.True(ShowsAt(picture, 5, CameraA) && ShowsAt(picture, 475, Color.White));
        Assert.True(Settings.Default.ImageFlipVertical);

        // A format chosen and then closed away with the close box does not take effect.
        Ui.Answer<DlgSettingsStill>(dialog =>
        {
            // A format other than PNG is picked, but the dialog is then closed with Close instead
            // of OK; the third picture must still be a PNG.
            Get<ComboBox>(dialog, "cboxPictureFormats").SelectedIndex = 2;
            dialog.Close();
        });
        _cam.MainMenuStrip.Items.OfType<ToolStripMenuItem>().First().DropDownItems["menuitemSettings"].PerformClick();
        Get<Button>(_cam, "btnSnapshot").PerformClick();
        using (var picture = new Bitmap(Path.Combine(_dir, "Picture3.png")))
            Assert.Equal(ImageFormat.Png, picture.RawFormat);
    }

    [Fact]
    public void Recording_ends_at_the_limit_with_an_avi_file_and_the_preview_back()
    {
        // No start confirmation to answer, a 3-second limit, and a small frame size to keep the
        // file small.
        Settings.Default.ConfirmVideoRecordStart = false;
        Settings.Default.MaxRecordingSeconds = 3;
        Settings.Default.VideoSize = new Size(160, 120);
        Start();
        Button record = Get<Button>(_cam, "btnRecord");
        record.PerformClick();
        Assert.True(Get<Control>(_cam, "_clockLED").Visible);
        // Waits up to 10 seconds for the 3-second recording to end and for the record button and
        // the preview to come back.
        Assert.True(Ui.PumpUntil(() => record.Visible && record.Enabled && Preview() != null, 10000));

        byte[] avi = File.ReadAllBytes(Path.Combine(_dir, "Video1.avi"));
        Assert.Equal("RIFF", Encoding.ASCII.GetString(avi, 0, 4));
        Assert.Equal("AVI ", Encoding.ASCII.GetString(avi, 8, 4));
        // The ASCII decoder turns each byte into exactly one character, so a character index
        // equals a byte offset; the 8 skips the chunk's four-letter id and its size to reach the
        // main AVI header.
        int avih = Encoding.ASCII.GetString(avi).IndexOf("avih") + 8;
        // The header gives the frame total at offset 16; 30 to 150 frames over 3 seconds allows 10
        // to 50 frames per second.
        Assert.InRange(BitConverter.ToInt32(avi, avih + 16), 30, 150);     // frames
        Assert.Equal(2, BitConverter.ToInt32(avi, avih + 24));              // video and audio
        // Width and height are at offsets 32 and 36 and must match the stored size of 160 by 120.
        Assert.Equal(160, BitConverter.ToInt32(avi, avih + 32));
        Assert.Equal(120, BitConverter.ToInt32(avi, avih + 36));
    }

    [Fact]
    public void Picture_and_video_settings_keep_on_OK_and_restore_on_Cancel()
    {
        Start();
        Ui.Answer<DlgSettingsStill>(dialog =>
        {
            Get<CheckBox>(dialog, "chkFlipHorizontal").Checked = true;
            Click(dialog, "Cancel");
        });
        _cam.MainMenuStrip.Items.OfType<ToolStripMenuItem>().First().DropDownItems["menuitemSettings"].PerformClick();
        // CamManager keeps one dialog object in _dlgOptionsStill across openings, so its
        // properties show what was kept after Cancel.
        Assert.False(Get<DlgSettingsStill>(_cam, "_dlgOptionsStill").FlipHorizontal);
        Assert.False(Settings.Default.ImageFlipHorizontal);
        Ui.Answer<DlgSettingsStill>(dialog =>
        {
            Get<CheckBox>(dialog, "chkFlipHorizontal").Checked = true;
            dialog.Close();
        });
        _cam.MainMenuStrip.Items.OfType<ToolStripMenuItem>().First().DropDownItems["menuitemSettings"].PerformClick();
        // Closing with the close box also puts the check box back to the kept value.
        Assert.False(Get<CheckBox>(Get<DlgSettingsStill>(_cam, "_dlgOptionsStill"), "chkFlipHorizontal").Checked);

        // The same dialog object is used for all three openings below.
        var video = Get<DlgSettingsVideo>(_cam, "_dlgOptionsVideo");
        Ui.Answer<DlgSettingsVideo>(dialog =>
        {
            Get<NumericUpDown>(dialog, "updnMaxRecordingTime").Value = 5;
            Get<CheckBox>(dialog, "chkConfirmRecord").Checked = false;
            Click(dialog, "OK");
        });
        Get<ToolStripMenuItem>(_cam, "menuitemVideoSettings").PerformClick();
        Ui.Answer<DlgSettingsVideo>(dialog =>
        {
            Get<NumericUpDown>(dialog, "updnMaxRecordingTime").Value = 9;
            Click(dialog, "Cancel");
        });
        Get<ToolStripMenuItem>(_cam, "menuitemVideoSettings").PerformClick();
        Ui.Answer<DlgSettingsVideo>(dialog =>
        {
            Get<NumericUpDown>(dialog, "updnMaxRecordingTime").Value = 9;
            dialog.Close();
        });
        Get<ToolStripMenuItem>(_cam, "menuitemVideoSettings").PerformClick();
        // 5 stands from the first OK; the 9 is dropped both after Cancel and after the close box.
        Assert.Equal(5, video.MaxRecordingSeconds);
        Assert.False(video.ConfirmRecordStart);
        Assert.Equal(5, Settings.Default.MaxRecordingSeconds);
    }

    [Fact]
    public void Chosen_folders_hold_on_OK_and_the_old_ones_stand_again_after_Cancel()
    {
        string chosen = Directory.CreateDirectory(Path.Combine(_dir, "chosen")).FullName;
        Start();
        Ui.Answer<DlgSettingsStill>(dialog =>
        {
            // A nested Answer: the folder browser is answered from inside the open settings
            // dialog.
            ChooseFolder(dialog, "btnFolderPicture", chosen, "OK");
            Click(dialog, "OK");
        });
        _cam.MainMenuStrip.Items.OfType<ToolStripMenuItem>().First().DropDownItems["menuitemSettings"].PerformClick();
        Get<Button>(_cam, "btnSnapshot").PerformClick();
        // With the settings reset, pictures are saved as JPEG.
        Assert.True(File.Exists(Path.Combine(chosen, "Picture1.jpg")));

        var video = Get<DlgSettingsVideo>(_cam, "_dlgOptionsVideo");
        string shown = null;
        Ui.Answer<DlgSettingsVideo>(dialog =>
        {
            ChooseFolder(dialog, "btnFolderVideo", chosen, "OK");
            // Read while the dialog is still open, so the chosen folder shows here before Cancel
            // undoes it.
            shown = video.PathVideos;
            Click(dialog, "Cancel");
        });
        Get<ToolStripMenuItem>(_cam, "menuitemVideoSettings").PerformClick();
        Assert.Equal(chosen, shown);
        Assert.Equal(_dir, video.PathVideos);
        Assert.Equal(_dir, Settings.Default.SavePathVideos);
    }

    [Fact]
    public void A_device_plugged_in_joins_the_menu()
    {
        Start();
        File.AppendAllText(_devices, "camera Stand-in Camera C\n");
        // The line is appended to this test's copy of the device list; up to 8 seconds are allowed
        // for the change to be noticed and the menu rebuilt.
        Assert.True(Ui.PumpUntil(() => Devices("_menuitemsVideoDevices").Length == 3, 8000));
        Assert.Equal("Stand-in Camera C", Devices("_menuitemsVideoDevices")[2].Text);
        // The new device joins the menu without taking the selection away from the first camera.
        Assert.True(Devices("_menuitemsVideoDevices")[0].Checked);
    }

    [Fact]
    public void Closing_saves_the_device_names()
    {
        Start();
        Devices("_menuitemsVideoDevices")[1].PerformClick();
        _cam.Close();
        // Reload rereads the stored values, so the assertions check what closing saved and not
        // just what is held in memory.
        Settings.Default.Reload();
        Assert.Equal("Stand-in Camera B", Settings.Default.VideoDeviceName);
        Assert.Equal("Stand-in Microphone", Settings.Default.AudioDeviceName);
    }
}

public class WelreLioRulesTests
{
    [Fact]
    public void FileSeries_numbers_past_existing_files_and_never_back()
    {
        string dir = Path.Combine(Path.GetTempPath(), "series-" + Guid.NewGuid());
        Directory.CreateDirectory(dir);
        // There is a gap at 3 and files up to 4, so the first name fills the gap and the next
        // skips past 4 to 5, never going back.
        foreach (string name in new[] { "Video1.avi", "Video2.avi", "Video4.avi" })
            File.WriteAllText(Path.Combine(dir, name), "");
        var series = new FileSeries(dir, "Video", "avi");
        Assert.Equal(Path.Combine(dir, "Video3.avi"), series.getNext());
        Assert.Equal(Path.Combine(dir, "Video5.avi"), series.getNext());
        Directory.Delete(dir, true);
    }

    [Fact]
    public void Format_dialog_falls_back_to_the_largest_size_for_a_stored_size_the_device_lacks()
    {
        // The last two arguments bound the frame rate, as the final case shows with 15.
        var formats = new List<FormatVideo> { new FormatVideo(new Size(320, 240), 5, 30), new FormatVideo(new Size(640, 480), 5, 30) };
        // 800 by 600 is not offered, so the dialog falls back to the largest size, 640 by 480.
        Settings.Default.VideoSize = new Size(800, 600);
        Assert.Equal(new Size(640, 480), new DlgVideoFormat(formats).Resolution);
        Settings.Default.VideoSize = new Size(320, 240);
        Assert.Equal(new Size(320, 240), new DlgVideoFormat(formats).Resolution);
        // A stored rate above what the fallback size allows is brought within its limits.
        formats[1] = new FormatVideo(new Size(640, 480), 5, 15);
        Settings.Default.VideoSize = new Size(800, 600);
        Settings.Default.VideoFramesPerSecond = 30;
        // The stored 30 is brought down to the fallback size's upper limit of 15.
        Assert.Equal(15, new DlgVideoFormat(formats).FrameRate);
    }

    [Fact]
    public void Codec_none_entry_stands_for_no_codec_and_for_one_no_longer_installed()
    {
        Settings.Default.CompressorVideo = "Uninstalled Codec";
        Settings.Default.CompressorAudio = "Stand-in Audio Codec";
        var dialog = new DlgSettingsVideo();
        Assert.Null(dialog.VideoCompressor);
        Assert.Equal("Stand-in Audio Codec", dialog.AudioCompressor);
        Settings.Default.CompressorVideo = Settings.Default.CompressorAudio = "";
        Assert.Null(new DlgSettingsVideo().AudioCompressor);
        // With no codecs installed at all, both lists stay empty.
        string devices = Path.GetTempFileName();
        File.WriteAllText(devices, "camera Stand-in Camera A\n");
        Environment.SetEnvironmentVariable("STANDIN_DEVICES", devices);
        try
        {
            dialog = new DlgSettingsVideo();
            Assert.Null(dialog.VideoCompressor);
            Assert.Null(dialog.AudioCompressor);
        }
        finally
        {
            // Cleared and deleted in finally, so a failed assertion does not leave other tests
            // reading this list.
            Environment.SetEnvironmentVariable("STANDIN_DEVICES", null);
            File.Delete(devices);
        }
    }

    [Fact]
    public void Preview_starts_again_after_StopAndRaze()
    {
        using (var form = new Form())
        using (var capture = new VideoCapture("Stand-in Camera A", "", new Panel { Parent = form }, form))
        {
            Assert.True(capture.PreviewStart(new Size(320, 240), 30));
            // StopAndRaze tears the capture down, so the second PreviewStart must build it again
            // from nothing.
            capture.StopAndRaze();
            Assert.True(capture.PreviewStart(new Size(320, 240), 30));
            Assert.True(capture.SupportsSnapshot);
        }
    }
}
