// Stand-in for DirectShow (DirectShowLib): the devices (cameras and a microphone that make their own
// samples), the Smart Tee, the codecs, the sample grabber and the video renderer.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;

namespace DirectShowLib
{
    public class SmartTee : Filter
    {
        public SmartTee()
        {
            AddPin("Input", PinDirection.Input);
            AddPin("Capture", PinDirection.Output);
            AddPin("Preview", PinDirection.Output);
        }
    }

    /// <summary>
    /// A listed codec: it passes the samples through unchanged.
    /// </summary>
    internal class Codec : Filter
    {
        internal Codec()
        {
            AddPin("In", PinDirection.Input);
            AddPin("Out", PinDirection.Output);
        }
    }

    public class SampleGrabber : Filter, ISampleGrabber
    {
        private ISampleGrabberCB _callback;

        public SampleGrabber()
        {
            // This stub has only an input pin, so the grabber ends its branch of the graph; the
            // library's Sample Grabber also has an output pin that passes each sample on
            // downstream.
            AddPin("Input", PinDirection.Input);
        }

        /// <summary>
        /// Samples keep flowing to the callback; one-shot grabbing is not offered.
        /// </summary>
        public int SetOneShot(bool OneShot)
        {
            return OneShot ? HR.E_NOTIMPL : HR.S_OK;
        }

        /// <summary>
        /// The stand-in cameras stream RGB24 video, the one type taken.
        /// </summary>
        public int SetMediaType(AMMediaType pmt)
        {
            // The library's grabber takes any type here as a pattern for its connection, while
            // this stub refuses everything except RGB24 video.
            return pmt.majorType == MediaType.Video && pmt.subType == MediaSubType.RGB24 ? HR.S_OK : HR.VFW_E_TYPE_NOT_ACCEPTED;
        }

        /// <summary>
        /// Nothing reads a buffered copy of a sample, so none is kept.
        /// </summary>
        public int SetBufferSamples(bool BufferThem)
        {
            return HR.S_OK;
        }

        /// <summary>
        /// Only BufferCB (1) is called; SampleCB (0) needs media sample objects the stand-in lacks.
        /// </summary>
        public int SetCallback(ISampleGrabberCB pCallback, int WhichMethodToCallback)
        {
            if (WhichMethodToCallback != 1)
                return HR.E_NOTIMPL;
            _callback = pCallback;
            return HR.S_OK;
        }

        internal override void Receive(Pin input, Sample sample)
        {
            ISampleGrabberCB callback = _callback;
            if (callback == null)
                return;
            GCHandle pinned = GCHandle.Alloc(sample.Data, GCHandleType.Pinned);
            try
            {
                callback.BufferCB(sample.Time, pinned.AddrOfPinnedObject(), sample.Data.Length);
            }
            finally
            {
                pinned.Free();
            }
        }
    }

    /// <summary>
    /// Shows the frames, upright, in a child control of the owner window. The streaming thread
    /// only hands the newest frame over; the owner's thread shows it.
    /// </summary>
    public class VideoRendererDefault : Filter
    {
        private Control _owner;
        private PictureBox _view;
        private Bitmap _pending;

        public VideoRendererDefault()
        {
            AddPin("Input", PinDirection.Input);
        }

        internal int SetOwner(IntPtr owner)
        {
            if (_view != null)
            {
                _owner.Controls.Remove(_view);
                if (_view.Image != null)
                    _view.Image.Dispose();
                _view.Dispose();
                _view = null;
            }
            _owner = Control.FromHandle(owner);
            if (_owner == null)
                return owner == IntPtr.Zero ? HR.S_OK : HR.E_INVALIDARG;
            _view = new PictureBox { SizeMode = PictureBoxSizeMode.StretchImage, Visible = false };
            _owner.Controls.Add(_view);
            return HR.S_OK;
        }

        internal int SetVisible(bool visible)
        {
            if (_view == null)
                return HR.E_FAIL;
            _view.Visible = visible;
            return HR.S_OK;
        }

        internal int SetPosition(int left, int top, int width, int height)
        {
            if (_view == null)
                return HR.E_FAIL;
            _view.SetBounds(left, top, width, height);
            return HR.S_OK;
        }

        internal override void Receive(Pin input, Sample sample)
        {
            Control owner = _owner;
            // Without an owner, this stub drops the frames; the library's renderer shows them in a
            // top-level window of its own.
            if (owner == null)
                return;
            var format = ((VideoInfoHeader)sample.Format).BmiHeader;
            // Shown as a 32-bit bitmap: Mono's GDI+ draws a 24-bit one at its own size as nothing.
            var bmp = new Bitmap(format.Width, format.Height, PixelFormat.Format32bppRgb);
            BitmapData bits = bmp.LockBits(new Rectangle(Point.Empty, bmp.Size), ImageLockMode.WriteOnly, PixelFormat.Format24bppRgb);
            int stride = sample.Data.Length / format.Height;
            // The rows come bottom-up.
            for (int y = 0; y < format.Height; y++)
                Marshal.Copy(sample.Data, (format.Height - 1 - y) * stride, bits.Scan0 + y * bits.Stride, format.Width * 3);
            bmp.UnlockBits(bits);
            Bitmap unshown = Interlocked.Exchange(ref _pending, bmp);
            if (unshown != null)
                unshown.Dispose();
            else
                owner.BeginInvoke(new MethodInvoker(ShowPending));
        }

        private void ShowPending()
        {
            Bitmap bmp = Interlocked.Exchange(ref _pending, null);
            if (bmp == null)
                return;
            if (_view == null)
            {
                bmp.Dispose();
                return;
            }
            Image shown = _view.Image;
            _view.Image = bmp;
            if (shown != null)
                shown.Dispose();
        }
    }

    /// <summary>
    /// A capture device: while the graph runs, a thread of its own makes a sample at each
    /// interval and sends it out of the capture pin.
    /// </summary>
    internal abstract class Source : Filter
    {
        private Thread _thread;
        private readonly ManualResetEvent _stop = new ManualResetEvent(false);

        protected abstract long Interval100ns { get; }

        protected abstract Sample MakeSample(long n);

        internal override void SetState(FilterState state)
        {
            if (state == FilterState.Running && _thread == null)
            {
                _stop.Reset();
                _thread = new Thread(Stream) { IsBackground = true, Name = Name };
                _thread.Start();
            }
            else if (state != FilterState.Running && _thread != null)
            {
                _stop.Set();
                _thread.Join();
                _thread = null;
            }
        }

        private void Stream()
        {
            Pin capture = Pins[0];
            Stopwatch clock = Stopwatch.StartNew();
            for (long n = 0; !_stop.WaitOne((int)Math.Max(0, n * Interval100ns / 10000 - clock.ElapsedMilliseconds)); n++)
            {
                Sample sample = MakeSample(n);
                sample.Time = clock.Elapsed.TotalSeconds;
                capture.Deliver(sample);
            }
        }
    }

    /// <summary>
    /// A camera streaming RGB24 frames, rows bottom-up: its own colour, a white band along the top
    /// and a dark bar that moves across from frame to frame.
    /// </summary>
    internal class Camera : Source
    {
        private readonly CameraPin _pin;
        private readonly Color _color;

        internal Camera(string name, int index)
        {
            Name = name;
            Pins.Add(_pin = new CameraPin(this, index));
            _color = Color.FromArgb((index * 70 + 40) % 256, (index * 130 + 80) % 256, (200 + index * 196) % 256);
        }

        protected override long Interval100ns
        {
            get { return _pin.Format.AvgTimePerFrame; }
        }

        protected override Sample MakeSample(long n)
        {
            VideoInfoHeader format = _pin.Format;
            int width = format.BmiHeader.Width, height = format.BmiHeader.Height;
            int stride = (width * 3 + 3) & ~3;
            var data = new byte[stride * height];
            byte[] band = Row(Color.White, stride), body = Row(_color, stride);
            for (int y = 0; y < height; y++)
                Buffer.BlockCopy(y < height / 8 ? band : body, 0, data, (height - 1 - y) * stride, stride);
            int bar = (int)(n * 4 % width);
            for (int y = 0; y < height; y++)
                for (int x = bar; x < Math.Min(width, bar + 8); x++)
                    data[y * stride + x * 3] = data[y * stride + x * 3 + 1] = data[y * stride + x * 3 + 2] = 20;
            return new Sample { Data = data, Format = format };
        }

        private static byte[] Row(Color color, int stride)
        {
            var row = new byte[stride];
            for (int x = 0; x + 2 < stride; x += 3)
            {
                row[x] = color.B;
                row[x + 1] = color.G;
                row[x + 2] = color.R;
            }
            return row;
        }
    }

    /// <summary>
    /// A camera's capture pin: the formats it lists, and the one it streams.
    /// </summary>
    internal class CameraPin : Pin, IAMStreamConfig
    {
        private static readonly Guid OtherSubType = Guid.NewGuid();     // a YUV format, say
        private readonly List<KeyValuePair<Guid, VideoStreamConfigCaps>> _caps = new List<KeyValuePair<Guid, VideoStreamConfigCaps>>();
        internal VideoInfoHeader Format = new VideoInfoHeader { AvgTimePerFrame = 333333,
            BmiHeader = new BitmapInfoHeader { Width = 640, Height = 480, BitCount = 24 } };

        internal CameraPin(Filter owner, int index)
            : base(owner, "Capture", PinDirection.Output, PinCategory.Capture)
        {
            foreach (var size in new[] { new Size(640, 480), new Size(320, 240), new Size(160, 120) })
                AddCaps(MediaSubType.RGB24, size, 333333);
            AddCaps(OtherSubType, new Size(640, 480), 333333);
            // The second camera does not state its shortest frame interval for one size.
            if (index == 1)
                AddCaps(MediaSubType.RGB24, new Size(352, 288), 0);
        }

        private void AddCaps(Guid subType, Size size, long minFrameInterval)
        {
            _caps.Add(new KeyValuePair<Guid, VideoStreamConfigCaps>(subType,
                new VideoStreamConfigCaps { InputSize = size, MinFrameInterval = minFrameInterval, MaxFrameInterval = 2000000 }));
        }

        public int GetNumberOfCapabilities(out int piCount, out int piSize)
        {
            piCount = _caps.Count;
            piSize = Marshal.SizeOf(typeof(VideoStreamConfigCaps));
            return HR.S_OK;
        }

        public int GetStreamCaps(int iIndex, out AMMediaType ppmt, IntPtr pSCC)
        {
            ppmt = null;
            if (iIndex < 0 || iIndex >= _caps.Count)
                return HR.E_INVALIDARG;
            VideoStreamConfigCaps caps = _caps[iIndex].Value;
            var format = new VideoInfoHeader { AvgTimePerFrame = caps.MaxFrameInterval,
                BmiHeader = new BitmapInfoHeader { Width = caps.InputSize.Width, Height = caps.InputSize.Height, BitCount = 24 } };
            ppmt = DsUtils.MediaTypeOf(MediaType.Video, _caps[iIndex].Key, FormatType.VideoInfo, format);
            Marshal.StructureToPtr(caps, pSCC, false);
            return HR.S_OK;
        }

        public int GetFormat(out AMMediaType pmt)
        {
            pmt = DsUtils.MediaTypeOf(MediaType.Video, MediaSubType.RGB24, FormatType.VideoInfo, Format);
            return HR.S_OK;
        }

        /// <summary>
        /// Takes an RGB24 size the camera lists, at a frame interval within its range (an unstated
        /// shortest interval limits nothing).
        /// </summary>
        public int SetFormat(AMMediaType pmt)
        {
            if (pmt.subType != MediaSubType.RGB24 || pmt.formatType != FormatType.VideoInfo)
                return HR.VFW_E_INVALIDMEDIATYPE;
            var format = new VideoInfoHeader();
            Marshal.PtrToStructure(pmt.formatPtr, format);
            bool listed = _caps.Any(c => c.Key == MediaSubType.RGB24 &&
                c.Value.InputSize == new Size(format.BmiHeader.Width, format.BmiHeader.Height) &&
                format.AvgTimePerFrame >= c.Value.MinFrameInterval && format.AvgTimePerFrame <= c.Value.MaxFrameInterval);
            if (!listed || format.BmiHeader.BitCount != 24)
                return HR.VFW_E_INVALIDMEDIATYPE;
            Format = format;
            return HR.S_OK;
        }
    }

    /// <summary>
    /// A microphone streaming 16-bit PCM: a 440 Hz tone in tenth-second samples.
    /// </summary>
    internal class Microphone : Source
    {
        private readonly MicrophonePin _pin;

        internal Microphone(string name)
        {
            Name = name;
            Pins.Add(_pin = new MicrophonePin(this));
        }

        protected override long Interval100ns
        {
            get { return 1000000; }
        }

        protected override Sample MakeSample(long n)
        {
            WaveFormatEx format = _pin.Format;
            int frames = format.nSamplesPerSec / 10;
            var data = new byte[frames * format.nBlockAlign];
            for (int i = 0; i < frames; i++)
            {
                short value = (short)(3000 * Math.Sin(2 * Math.PI * 440 * (n * frames + i) / format.nSamplesPerSec));
                for (int c = 0; c < format.nChannels; c++)
                    BitConverter.GetBytes(value).CopyTo(data, i * format.nBlockAlign + 2 * c);
            }
            return new Sample { Data = data, Format = format };
        }
    }

    /// <summary>
    /// A microphone's capture pin: 16-bit PCM at any rate and channel count.
    /// </summary>
    internal class MicrophonePin : Pin, IAMStreamConfig
    {
        internal WaveFormatEx Format = new WaveFormatEx { nChannels = 1, nSamplesPerSec = 22050, wBitsPerSample = 16, nBlockAlign = 2, nAvgBytesPerSec = 44100 };

        internal MicrophonePin(Filter owner)
            : base(owner, "Capture", PinDirection.Output, PinCategory.Capture)
        {
        }

        public int GetNumberOfCapabilities(out int piCount, out int piSize)
        {
            piCount = 1;
            piSize = Marshal.SizeOf(typeof(AudioStreamConfigCaps));
            return HR.S_OK;
        }

        public int GetStreamCaps(int iIndex, out AMMediaType ppmt, IntPtr pSCC)
        {
            ppmt = null;
            return iIndex == 0 ? GetFormat(out ppmt) : HR.E_INVALIDARG;
        }

        public int GetFormat(out AMMediaType pmt)
        {
            pmt = DsUtils.MediaTypeOf(MediaType.Audio, MediaSubType.PCM, FormatType.WaveEx, Format);
            return HR.S_OK;
        }

        public int SetFormat(AMMediaType pmt)
        {
            if (pmt.subType != MediaSubType.PCM || pmt.formatType != FormatType.WaveEx)
                return HR.VFW_E_INVALIDMEDIATYPE;
            var format = new WaveFormatEx();
            Marshal.PtrToStructure(pmt.formatPtr, format);
            if (format.wBitsPerSample != 16 || format.nChannels < 1 || format.nSamplesPerSec < 1)
                return HR.VFW_E_INVALIDMEDIATYPE;
            format.nBlockAlign = (short)(2 * format.nChannels);
            format.nAvgBytesPerSec = format.nSamplesPerSec * format.nBlockAlign;
            Format = format;
            return HR.S_OK;
        }
    }
}
