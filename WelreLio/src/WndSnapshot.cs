using System.Drawing;
using System.Windows.Forms;

namespace WelreLio
{
	/// <summary>
	/// Shows the last picture taken, with its file name and size.
	/// </summary>
	public class WndSnapshot : Form
	{
		private PictureBox _picture = new PictureBox();
		private Label _lblInfo = new Label();
		private Bitmap _snapshot;
		private string _filename = "";
		private Size _resolution;

		public WndSnapshot()
		{
			_picture.Dock = DockStyle.Fill;
			_picture.SizeMode = PictureBoxSizeMode.Zoom;
			_lblInfo.Dock = DockStyle.Bottom;
			_lblInfo.TextAlign = ContentAlignment.MiddleCenter;
			Controls.Add(_picture);
			Controls.Add(_lblInfo);
			ClientSize = new Size(320, 263);
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;
			Text = "Picture";
		}

		public Bitmap Snapshot
		{
			get { return _snapshot; }
			set
			{
				_snapshot = value;
				// Shown as a 32-bit copy: Mono's GDI+ draws a 24-bit bitmap at its own size as nothing.
				if (_picture.Image != null)
					_picture.Image.Dispose();
				_picture.Image = new Bitmap(value);
			}
		}

		public string Filename
		{
			get { return _filename; }
			set { _filename = value; ShowInfo(); }
		}

		public Size Resolution
		{
			get { return _resolution; }
			set { _resolution = value; ShowInfo(); }
		}

		private void ShowInfo()
		{
			_lblInfo.Text = _filename + "   " + _resolution.Width + " x " + _resolution.Height;
		}
	}
}
