/*
 * Wraps a DirectShow filter graph that takes video, and optionally audio, from capture devices
 * chosen by name and shows the video in a child window inside a WinForms panel. It can either
 * preview with optional still snapshots or record to an AVI file. The constructor binds the
 * devices and reads their RGB24 formats. PreviewStart or CaptureStart then builds and runs a
 * graph, and StopAndRaze stops it and strips its filters, so a later start can build again on the
 * same graph objects. The graph posts UM_GRAPH_NOTIFY to the event-sink form, whose messages must
 * be handed to HandleGraphNotifyEvent. Snapshots cross threads: TakeSnapshot raises a flag and
 * waits on an event that BufferCB sets on the streaming thread.
 */
using System;
using System.Collections.Specialized;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using DirectShowLib;
using WelreLio.Properties;

namespace WelreLio
{
    /// <summary>
    /// Implements ISampleGrabberCB so that the grabber added in BuildGraphPreviewWithSnapshot calls
    /// back into this object. COM objects are released only through Dispose, because Dispose(false)
    /// from the finalizer does no work.
    /// </summary>
    internal class VideoCapture : IDisposable, ISampleGrabberCB
    {
        /// <summary>
        /// Results of HandleGraphNotifyEvent; of these, that method returns only OK and ERROR.
        /// </summary>
        public enum CaptureEventTypes
        {
            OK,
            ERROR,
            DEVICE_LOST,
            DEVICE_ADDED,
        }

        /// <summary>
        /// Message id passed to SetNotifyWindow; 0x8001 lies in the WM_APP range, which starts at
        /// 0x8000, so it cannot clash with system messages.
        /// </summary>
        protected const int UM_GRAPH_NOTIFY = 0x8001;

        /// <summary>
        /// Bit depth written into the capture pin format, matching the RGB24 filter in
        /// ReadVideoCapabilities and the 3 bytes a pixel that BufferCB copies.
        /// </summary>
        private const short _formatBPP = 24;

        [DllImport("Kernel32.dll", EntryPoint = "RtlMoveMemory")]
        private static extern void CopyMemory(IntPtr Destination, IntPtr Source,
            [MarshalAs(UnmanagedType.U4)] int Length);

        /// <summary>
        /// Used by DisplayPropertyPages to show a filter's property pages as a modal frame owned by
        /// the panel.
        /// </summary>
        [DllImport("olepro32.dll")]
        public static extern int OleCreatePropertyFrame(IntPtr hwndOwner, int x, int y,
            [MarshalAs(UnmanagedType.LPWStr)] string lpszCaption, int cObjects,
            [MarshalAs(UnmanagedType.Interface)] ref object ppUnk, int cPages, IntPtr lpPageClsID, int lcid,
            int dwReserved, IntPtr lpvReserved);

        /// <summary>
        /// Panel that owns the video window; its client size is what ResizeVideoWindowToParent fits
        /// the video into.
        /// </summary>
        private Panel _parent;
        /// <summary>
        /// Form whose window handle receives UM_GRAPH_NOTIFY; AcquireInterfaces reads its Handle
        /// while the object is being constructed.
        /// </summary>
        private Form _eventSink;
        /// <summary>
        /// Frame size asked for by the last PreviewStart or CaptureStart; it gives the aspect ratio
        /// for resizing and the geometry BufferCB uses to read frames.
        /// </summary>
        protected Size _sizeVideo;

        /// <summary>
        /// Output path for BuildGraphCapture; only the five-argument constructor sets it, so it
        /// stays null otherwise.
        /// </summary>
        private string _strFilename;
        /// <summary>
        /// Created once in AcquireInterfaces and reused for every build; RazeGraph empties the
        /// graph but does not release these objects.
        /// </summary>
        private ICaptureGraphBuilder2 _graphBuilderCapture;
        private IGraphBuilder _graphBuilder;
        /// <summary>
        /// Another interface on the same filter graph object as _graphBuilder; RazeGraph clears it
        /// and InitializeVideoWindow fetches it again.
        /// </summary>
        private IVideoWindow _wndwVideo;
        /// <summary>
        /// Cleared by RazeGraph and set only in AcquireInterfaces, so after the first raze
        /// HandleGraphNotifyEvent no longer reads graph events.
        /// </summary>
        private IMediaEventEx _mediaEvent;
        private IBaseFilter _srcVideo;
        private IBaseFilter _srcAudio;

        /// <summary>
        /// True only after a sample grabber has been connected to a Smart Tee preview pin;
        /// PreviewStart resets it before each build.
        /// </summary>
        private bool _bSnapshotSupport;
        /// <summary>
        /// Set by TakeSnapshot on the caller's thread and cleared by BufferCB on the streaming
        /// thread, so one frame answers each request.
        /// </summary>
        protected bool _bTakeSnapshot;
        /// <summary>
        /// Holds the bitmap from the last handled request; BufferCB sets it to null first, so a
        /// failed copy leaves null behind.
        /// </summary>
        protected Bitmap _bmpSnapshot;

        /// <summary>
        /// Signalled by BufferCB after each handled request, whether or not a bitmap was made, so
        /// TakeSnapshot never waits for a failure.
        /// </summary>
        protected AutoResetEvent _evtBufferReady = new AutoResetEvent(false);

        public bool SupportsSnapshot
        {
            get { return _bSnapshotSupport; }
        }

        /// <summary>
        /// Each of these listings returns null, not an empty collection, when no device of the
        /// category is installed.
        /// </summary>
        public static StringCollection GetVideoDevices()
        {
            return GetFilterNames(FilterCategory.VideoInputDevice);
        }

        public static StringCollection GetAudioDevices()
        {
            return GetFilterNames(FilterCategory.AudioInputDevice);
        }

        public static StringCollection GetVideoCompressors()
        {
            return GetFilterNames(FilterCategory.VideoCompressorCategory);
        }

        public static StringCollection GetAudioCompressors()
        {
            return GetFilterNames(FilterCategory.AudioCompressorCategory);
        }

        /// <summary>
        /// Gives null when the category has no devices at all. It can still give an empty
        /// collection when every device has an empty name, and duplicate names are all kept.
        /// </summary>
        protected static StringCollection GetFilterNames(Guid filterCategory)
        {
            DsDevice[] devs = DsDevice.GetDevicesOfCat(filterCategory);
            if (devs.Length == 0)
            {
                return null;
            }
            StringCollection scNames = new StringCollection();
            foreach (DsDevice dev in devs)
            {
                if (dev.Name != "")
                {
                    scNames.Add(dev.Name);
                }
            }
            return scNames;
        }

        /// <summary>
        /// Filled by ReadVideoCapabilities; GetSupportedVideoFormats hands out this same list
        /// object, so callers see it change when capabilities are read again.
        /// </summary>
        protected System.Collections.Generic.List<FormatVideo> _formatsVideoSupports = new System.Collections.Generic.List<FormatVideo>();

        public System.Collections.Generic.List<FormatVideo> GetSupportedVideoFormats()
        {
            return _formatsVideoSupports;
        }

        /// <summary>
        /// AcquireInterfaces runs first because it creates the graph and registers the event window
        /// that later steps rely on. An empty audio name means no audio. A null or unmatched audio
        /// name also leaves _srcAudio null without error. A missing video device releases what was
        /// acquired and throws.
        /// </summary>
        public VideoCapture(string strVideoDeviceName, string strAudioDeviceName, Panel parent, Form eventSink)
        {
            _parent = parent;
            _eventSink = eventSink;
            AcquireInterfaces();
            if (strAudioDeviceName != "")
            {
                _srcAudio = GetFilterByName(FilterCategory.AudioInputDevice, strAudioDeviceName);
            }
            _srcVideo = GetFilterByName(FilterCategory.VideoInputDevice, strVideoDeviceName);
            if (_srcVideo == null)
            {
                ReleaseInterfaces();
                throw new NullReferenceException("Was the previously-used video device removed?");
            }
            ReadVideoCapabilities();
        }

        /// <summary>
        /// The chained constructor has already bound the devices and read capabilities by the time
        /// the file name is stored.
        /// </summary>
        public VideoCapture(string strVideoDeviceName, string strAudioDeviceName, Panel parent, Form eventSink,
            string strFilename)
            : this(strVideoDeviceName, strAudioDeviceName, parent, eventSink)
        {
            _strFilename = strFilename;
        }

        /// <summary>
        /// Binds the moniker of the first device whose name matches exactly, so with duplicate
        /// names the earlier device wins; returns null when none matches.
        /// </summary>
        private static IBaseFilter GetFilterByName(Guid category, string strName)
        {
            foreach (DsDevice device in DsDevice.GetDevicesOfCat(category))
            {
                if (device.Name == strName)
                {
                    Guid filterID = typeof (IBaseFilter).GUID;
                    object filterObj;
                    device.Mon.BindToObject(null, null, ref filterID, out filterObj);
                    return filterObj as IBaseFilter;
                }
            }
            return null;
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        ~VideoCapture()
        {
            Dispose(false);
        }

        /// <summary>
        /// Only the explicit path does work. StopAndRaze runs before ReleaseInterfaces because it
        /// needs the graph and source fields still set.
        /// </summary>
        protected virtual void Dispose(bool bExplicit)
        {
            if (bExplicit)
            {
                StopAndRaze();
                ReleaseInterfaces();
            }
        }

        /// <summary>
        /// Walks every stream capability of the video capture pin and keeps only RGB24 entries,
        /// each with its input size and frame rate range. The list is cleared first so repeated
        /// calls do not pile up entries. A failed count leaves it empty, and running out of memory
        /// midway keeps the entries read so far.
        /// </summary>
        protected void ReadVideoCapabilities()
        {
            _formatsVideoSupports.Clear();
            IPin pin = DsFindPin.ByCategory(_srcVideo, PinCategory.Capture, 0);
            IAMStreamConfig video = pin as IAMStreamConfig;
            int iCount, iSize;
            int hr = video.GetNumberOfCapabilities(out iCount, out iSize);
            if (!IsHRESULTok(hr))
            {
                return;
            }
            VideoStreamConfigCaps streamCaps = new VideoStreamConfigCaps();
            IntPtr ipCaps = IntPtr.Zero;
            try
            {
                // A single unmanaged buffer sized for one caps structure is reused for every index
                // and freed in the outer finally.
                ipCaps = Marshal.AllocCoTaskMem(Marshal.SizeOf(typeof (VideoStreamConfigCaps)));
                for (int n = 0; n < iCount; n++)
                {
                    AMMediaType mediaType = null;
                    try
                    {
                        hr = video.GetStreamCaps(n, out mediaType, ipCaps);
                        if (!IsHRESULTok(hr))
                        {
                            continue;
                        }
                        Marshal.PtrToStructure(ipCaps, streamCaps);
                        if (mediaType.subType != MediaSubType.RGB24)
                        {
                            continue;
                        }


                        // Frame intervals are in 100 ns units, and 10,000,000 / interval gives
                        // frames per second; 333333 gives 30. The longest interval yields the
                        // lowest rate. 6 and 32 stay in place when the interval to divide by is
                        // zero or negative.
                        int iMinFramesPerSecond = 6;
                        if (streamCaps.MaxFrameInterval > 0)
                        {
                            iMinFramesPerSecond =
                                (int)(10 * 1000 * 1000 / streamCaps.MaxFrameInterval);
                        }
                        int iMaxFramesPerSecond = 32;
                        if (streamCaps.MinFrameInterval > 0)
                        {
                            iMaxFramesPerSecond =
                                (int)(10 * 1000 * 1000 / streamCaps.MinFrameInterval);
                        }

                        // Entries of the same size reported at several indices are each added, so
                        // the list can hold repeats.
                        _formatsVideoSupports.Add(new FormatVideo(streamCaps.InputSize, iMinFramesPerSecond, iMaxFramesPerSecond));
                    }
                    finally
                    {
                        // Runs also for the skipped entries, because continue inside try still
                        // passes through finally.
                        if (mediaType != null)
                        {
                            DsUtils.FreeAMMediaType(mediaType);
                        }
                    }
                }
            }
            catch (OutOfMemoryException)
            {
            }
            finally
            {
                Marshal.FreeCoTaskMem(ipCaps);
            }
        }

        /// <summary>
        /// Walks the audio capture pin's capabilities in the same way as ReadVideoCapabilities,
        /// with one reused buffer, PCM entries passing the check and each media type freed in
        /// finally.
        /// </summary>
        protected void ReadAudioCapabilities()
        {
            IPin pin = DsFindPin.ByCategory(_srcAudio, PinCategory.Capture, 0);
            IAMStreamConfig audio = pin as IAMStreamConfig;
            int iCount, iSize;
            int hr = audio.GetNumberOfCapabilities(out iCount, out iSize);
            if (!IsHRESULTok(hr))
            {
                return;
            }
            AudioStreamConfigCaps streamCaps = new AudioStreamConfigCaps();
            IntPtr ipCaps = IntPtr.Zero;
            try
            {
                ipCaps = Marshal.AllocCoTaskMem(Marshal.SizeOf(typeof (AudioStreamConfigCaps)));
                for (int n = 0; n < iCount; n++)
                {
                    AMMediaType mediaType = null;
                    try
                    {
                        hr = audio.GetStreamCaps(n, out mediaType, ipCaps);
                        if (!IsHRESULTok(hr))
                        {
                            continue;
                        }
                        Marshal.PtrToStructure(ipCaps, streamCaps);
                        if (mediaType.subType != MediaSubType.PCM)
                        {
                            continue;
                        }
                    }
                    finally
                    {
                        if (mediaType != null)
                        {
                            DsUtils.FreeAMMediaType(mediaType);
                        }
                    }
                }
            }
            catch (OutOfMemoryException)
            {
            }
            finally
            {
                Marshal.FreeCoTaskMem(ipCaps);
            }
        }

        /// <summary>
        /// Stores the size before building because InitializeVideoWindow sizes the window from
        /// _sizeVideo. It tries the snapshot graph first and, if that fails, the plain preview
        /// graph. A failed build razes the graph, so the fallback starts from an emptied graph.
        /// Run's result counts as success for any non-negative HRESULT, including a pending
        /// transition.
        /// </summary>
        public bool PreviewStart(Size sizeVideo, int nFramesPerSecond)
        {
            _bSnapshotSupport = false;
            _sizeVideo = sizeVideo;
            if (_srcVideo == null)
            {
                return false;
            }

            if (!BuildGraphPreviewWithSnapshot(sizeVideo, nFramesPerSecond))
            {
                if (!BuildGraphPreview(sizeVideo, nFramesPerSecond))
                {
                    return false;
                }
            }

            IMediaControl mc = _graphBuilder as IMediaControl;
            int hr = mc.Run();

            return IsHRESULTok(hr);
        }

        /// <summary>
        /// Records to _strFilename. If the capture graph builder supports ControlStream, the graph
        /// runs with the capture stream held back, since a start time of long.MaxValue never
        /// arrives. The optional confirmation box is then shown, and after it a second
        /// ControlStream call with a null start releases the stream at once. Otherwise the graph is
        /// paused and then run after the box. Any thrown failure tears the graph down and returns
        /// false.
        /// </summary>
        public bool CaptureStart(Size sizeVideo, int nFramesPerSecond, string strVideoCompressor,
            string strAudioCompressor)
        {
            _sizeVideo = sizeVideo;
            if (_srcVideo == null)
            {
                return false;
            }

            if (!BuildGraphCapture(sizeVideo, nFramesPerSecond, strVideoCompressor, strAudioCompressor))
            {
                return false;
            }

            try
            {
                int hr = _graphBuilderCapture.ControlStream(PinCategory.Capture, null, null, long.MaxValue, null, 0, 0);
                bool bRunImmediately = IsHRESULTok(hr);

                IMediaControl mc = _graphBuilder as IMediaControl;
                if (bRunImmediately)
                {
                    mc.Run();
                }
                else
                {
                    mc.Pause();
                }
                if (Settings.Default.ConfirmVideoRecordStart)
                {
                    MessageBox.Show(_parent, StringsApp.Video_StartCapture, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
                if (bRunImmediately)
                {
                    hr = _graphBuilderCapture.ControlStream(PinCategory.Capture, null, null, null, long.MaxValue, 0, 0);
                }
                else
                {
                    hr = mc.Run();
                }
                // Only the last step's HRESULT is checked; the earlier Run or Pause results are
                // not.
                DsError.ThrowExceptionForHR(hr);
                return true;
            }
            catch (Exception)
            {
                StopAndRaze();
                return false;
            }
        }

        /// <summary>
        /// Does nothing once ReleaseInterfaces has cleared _srcVideo. Pause blocks until the graph
        /// reports Stopped, and only then are filters pulled apart.
        /// </summary>
        public void StopAndRaze()
        {
            if (_srcVideo == null)
            {
                return;
            }
            Pause();
            RazeGraph();
        }

        /// <summary>
        /// The video window and event interfaces are cast from the one filter graph object.
        /// SetNotifyWindow makes the graph post UM_GRAPH_NOTIFY to the sink form, and a failure
        /// here throws out of the constructor.
        /// </summary>
        protected void AcquireInterfaces()
        {
            _graphBuilderCapture = new CaptureGraphBuilder2() as ICaptureGraphBuilder2;
            _graphBuilder = new FilterGraph() as IGraphBuilder;
            _wndwVideo = _graphBuilder as IVideoWindow;
            _mediaEvent = _graphBuilder as IMediaEventEx;

            int hr = _mediaEvent.SetNotifyWindow(_eventSink.Handle, UM_GRAPH_NOTIFY, IntPtr.Zero);
            DsError.ThrowExceptionForHR(hr);
        }

        /// <summary>
        /// Each field is set to null after release, so a second call does nothing and StopAndRaze
        /// and RazeGraph return early afterwards.
        /// </summary>
        protected void ReleaseInterfaces()
        {
            if (_srcAudio != null)
            {
                Marshal.ReleaseComObject(_srcAudio);
                _srcAudio = null;
            }
            if (_srcVideo != null)
            {
                Marshal.ReleaseComObject(_srcVideo);
                _srcVideo = null;
            }
            if (_graphBuilder != null)
            {
                Marshal.ReleaseComObject(_graphBuilder);
                _graphBuilder = null;
            }
            if (_graphBuilderCapture != null)
            {
                Marshal.ReleaseComObject(_graphBuilderCapture);
                _graphBuilderCapture = null;
            }
        }

        /// <summary>
        /// Lets the capture graph builder choose the intermediate filters and renderer for the
        /// preview pin. The format must be set after the device joins the graph and before
        /// RenderStream connects its pin.
        /// </summary>
        protected bool BuildGraphPreview(Size sizeVideo, int nFramesPerSecond)
        {
            try
            {
                int hr = _graphBuilderCapture.SetFiltergraph(_graphBuilder);
                DsError.ThrowExceptionForHR(hr);
                hr = _graphBuilder.AddFilter(_srcVideo, "Video Device");
                DsError.ThrowExceptionForHR(hr);
                SetVideoFormat(sizeVideo, _formatBPP, nFramesPerSecond);
                hr = _graphBuilderCapture.RenderStream(PinCategory.Preview, MediaType.Video, _srcVideo, null, null);
                DsError.ThrowExceptionForHR(hr);
                InitializeVideoWindow();
                return true;
            }
            catch (Exception)
            {
                RazeGraph();
                return false;
            }
        }

        /// <summary>
        /// Builds the graph by hand. The device capture pin feeds a Smart Tee, the tee's Capture
        /// output goes to the default renderer for display, and its Preview output goes to a sample
        /// grabber for snapshots. If the tee cannot be added or connected, pinCapture is still the
        /// device's own pin and is wired straight to the renderer, with no grabber and no snapshot
        /// support.
        /// </summary>
        protected bool BuildGraphPreviewWithSnapshot(Size sizeVideo, int nFramesPerSecond)
        {
            try
            {
                int hr = _graphBuilderCapture.SetFiltergraph(_graphBuilder);
                DsError.ThrowExceptionForHR(hr);
                hr = _graphBuilder.AddFilter(_srcVideo, "Video Device");
                DsError.ThrowExceptionForHR(hr);

                IPin pinPreview = null;
                IPin pinCapture = DsFindPin.ByCategory(_srcVideo, PinCategory.Capture, 0);
                IBaseFilter filtSmartTee = new SmartTee() as IBaseFilter;
                hr = _graphBuilder.AddFilter(filtSmartTee, "SmartTee");
                if (IsHRESULTok(hr))
                {
                    IPin p1in = DsFindPin.ByDirection(filtSmartTee, PinDirection.Input, 0);
                    hr = _graphBuilder.Connect(pinCapture, p1in);
                    if (IsHRESULTok(hr))
                    {
                        // The pins are looked up by the names the Smart Tee gives its outputs; if
                        // a name is not found the variable stays null.
                        pinPreview = DsFindPin.ByName(filtSmartTee, "Preview");
                        pinCapture = DsFindPin.ByName(filtSmartTee, "Capture");
                    }
                }

                SetVideoFormat(sizeVideo, _formatBPP, nFramesPerSecond);

                IBaseFilter filtRenderer = new VideoRendererDefault() as IBaseFilter;
                hr = _graphBuilder.AddFilter(filtRenderer, "Default Video Renderer");
                IPin p2in = DsFindPin.ByDirection(filtRenderer, PinDirection.Input, 0);
                hr = _graphBuilder.Connect(pinCapture, p2in);
                DsError.ThrowExceptionForHR(hr);
                if (pinPreview != null)
                {
                    ISampleGrabber grabber = new SampleGrabber() as ISampleGrabber;
                    ConfigureSampleGrabber(grabber);
                    IBaseFilter filtGrabber = grabber as IBaseFilter;
                    hr = _graphBuilder.AddFilter(filtGrabber, "SampleGrabber");
                    DsError.ThrowExceptionForHR(hr);
                    IPin pGrabIn = DsFindPin.ByDirection(filtGrabber, PinDirection.Input, 0);
                    hr = _graphBuilder.Connect(pinPreview, pGrabIn);
                    DsError.ThrowExceptionForHR(hr);
                    // Set only after the grabber is connected, so a throw on the grabber path
                    // leaves SupportsSnapshot false.
                    _bSnapshotSupport = true;
                }
                InitializeVideoWindow();
                return true;
            }
            catch (Exception)
            {
                RazeGraph();
                return false;
            }
        }

        /// <summary>
        /// Asks for continuous, buffered RGB24 frames with a VideoInfo format and no format block,
        /// so any frame size is accepted. Callback mode 1 selects BufferCB, while 0 would select
        /// SampleCB. The media type must be set before the grabber's input is connected, because it
        /// limits what the connection accepts.
        /// </summary>
        protected void ConfigureSampleGrabber(ISampleGrabber grabber)
        {
            grabber.SetOneShot(false);
            grabber.SetBufferSamples(true);
            AMMediaType mediaType = new AMMediaType();
            mediaType.majorType = MediaType.Video;
            mediaType.subType = MediaSubType.RGB24;
            mediaType.formatType = FormatType.VideoInfo;
            mediaType.formatPtr = IntPtr.Zero;
            mediaType.formatSize = 0;
            int hr = grabber.SetMediaType(mediaType);
            DsError.ThrowExceptionForHR(hr);
            hr = grabber.SetCallback(this, 1);
            DsError.ThrowExceptionForHR(hr);
        }

        #region ISampleGrabberCB Members

        int ISampleGrabberCB.SampleCB(double SampleTime, IMediaSample pSample)
        {
            // Not used
            return 0;
        }

        /// <summary>
        /// Runs on the streaming thread for every frame and returns at once unless a snapshot is
        /// pending. The flag is cleared first so only this frame answers the request. Stride is
        /// derived from the buffer: a 640x480 RGB24 frame of 921600 bytes gives 921600 / 480 = 1920
        /// = 640 * 3. The bitmap's own Stride is used on the other side because its rows are padded
        /// to 4 bytes; width 642 gives 1926 bytes of pixels in a 1928-byte row.
        /// </summary>
        int ISampleGrabberCB.BufferCB(double secondsSampleTime, IntPtr buffer, int cbBufferSize)
        {
            if (!_bTakeSnapshot)
            {
                return 0;
            }
            _bTakeSnapshot = false;
            _bmpSnapshot = null;
            try
            {
                // An empty buffer leaves _bmpSnapshot null, and the finally still signals the
                // event, so TakeSnapshot returns null.
                if (cbBufferSize == 0)
                {
                    return 0;
                }
                int stride = cbBufferSize / _sizeVideo.Height;
                // The rows are copied out into a bitmap of its own, because the grabber's buffer
                // is not ours to keep; a bitmap made around that buffer would not do, as Mono's
                // GDI+ reads such a 24-bit bitmap as 32 bits a pixel.
                _bmpSnapshot = new Bitmap(_sizeVideo.Width, _sizeVideo.Height, PixelFormat.Format24bppRgb);
                BitmapData bits = _bmpSnapshot.LockBits(new Rectangle(Point.Empty, _sizeVideo),
                    ImageLockMode.WriteOnly, PixelFormat.Format24bppRgb);
                byte[] row = new byte[_sizeVideo.Width * 3];
                for (int y = 0; y < _sizeVideo.Height; y++)
                {
                    Marshal.Copy(buffer + y * stride, row, 0, row.Length);
                    Marshal.Copy(row, 0, bits.Scan0 + y * bits.Stride, row.Length);
                }
                _bmpSnapshot.UnlockBits(bits);
            }
            finally
            {
                _evtBufferReady.Set();
            }
            return 0;
        }

        #endregion

        /// <summary>
        /// Waits up to 3000 ms for BufferCB. It returns null on timeout, on a failed copy, or when
        /// no grabber is connected, since then no callback ever arrives. The returned object is the
        /// one held in _bmpSnapshot, and the next snapshot replaces that field with a new bitmap.
        /// </summary>
        public Bitmap TakeSnapshot()
        {
            // A frame that came after an earlier call had timed out has left the event set.
            _evtBufferReady.Reset();
            _bTakeSnapshot = true;
            if (!_evtBufferReady.WaitOne(3000, false))
            {
                return null;
            }
            return _bmpSnapshot;
        }

        /// <summary>
        /// SetOutputFileName adds an AVI mux and file writer for _strFilename; the sink interface
        /// is not needed and is released at once. Video is rendered into the mux before audio, so
        /// the audio stream is the mux's second input, index 1, and SetMasterStream(1) makes it the
        /// master. An optional compressor that cannot be found or added is dropped, and the stream
        /// is written uncompressed.
        /// </summary>
        protected bool BuildGraphCapture(Size sizeVideo, int nFramesPerSecond,
            string strVideoCompressor, string strAudioCompressor)
        {
            try
            {
                int hr = _graphBuilderCapture.SetFiltergraph(_graphBuilder);
                DsError.ThrowExceptionForHR(hr);

                IBaseFilter filtMux;
                IFileSinkFilter sink;
                hr = _graphBuilderCapture.SetOutputFileName(MediaSubType.Avi, _strFilename, out filtMux, out sink);
                DsError.ThrowExceptionForHR(hr);
                Marshal.ReleaseComObject(sink);
                // Configure avi mux
                IConfigAviMux mux = filtMux as IConfigAviMux;
                if (mux != null)
                {
                    mux.SetOutputCompatibilityIndex(true);
                    if (_srcAudio != null)
                    {
                        mux.SetMasterStream(1);
                    }
                }

                hr = _graphBuilder.AddFilter(_srcVideo, "Video Device");
                DsError.ThrowExceptionForHR(hr);
                IBaseFilter filtVideoCpr = null;
                if (strVideoCompressor != null)
                {
                    filtVideoCpr = GetFilterByName(FilterCategory.VideoCompressorCategory, strVideoCompressor);
                    if (filtVideoCpr != null)
                    {
                        hr = _graphBuilder.AddFilter(filtVideoCpr, "Video Compressor");
                        if (!IsHRESULTok(hr))
                        {
                            filtVideoCpr = null;
                        }
                    }
                }
                SetVideoFormat(sizeVideo, _formatBPP, nFramesPerSecond);
                hr = _graphBuilderCapture.RenderStream(PinCategory.Capture, MediaType.Video, _srcVideo, filtVideoCpr, filtMux);
                DsError.ThrowExceptionForHR(hr);
                hr = _graphBuilderCapture.RenderStream(PinCategory.Preview, MediaType.Video, _srcVideo, null, null);
                // Only failures other than S_NoPreviewPin abort the build. The capture path is
                // already rendered at this point, so recording does not depend on a preview
                // branch.
                if (!IsHRESULTok(hr) && hr != DsResults.S_NoPreviewPin)
                {
                    DsError.ThrowExceptionForHR(hr);
                }

                if (_srcAudio != null)
                {
                    hr = _graphBuilder.AddFilter(_srcAudio, "Audio Filter");
                    if (IsHRESULTok(hr))
                    {
                        object device;
                        Guid filterID = typeof (IAMStreamConfig).GUID;
                        // Used as a check that the audio device has a capture pin with
                        // IAMStreamConfig; when it has none, audio is left out and recording goes
                        // on without it.
                        hr = _graphBuilderCapture.FindInterface(PinCategory.Capture, MediaType.Audio, _srcAudio,
                            filterID, out device);
                        if (IsHRESULTok(hr))
                        {
                            IBaseFilter filtAudioCpr = null;
                            if (strAudioCompressor != null)
                            {
                                filtAudioCpr = GetFilterByName(FilterCategory.AudioCompressorCategory,
                                    strAudioCompressor);
                                if (filtAudioCpr != null)
                                {
                                    hr = _graphBuilder.AddFilter(filtAudioCpr, "Audio Compressor");
                                    if (!IsHRESULTok(hr))
                                    {
                                        filtAudioCpr = null;
                                    }
                                }
                            }
                            // This HRESULT is not checked, so an audio rendering failure does not
                            // stop the build.
                            hr = _graphBuilderCapture.RenderStream(PinCategory.Capture, MediaType.Audio, _srcAudio,
                                filtAudioCpr, filtMux);
                        }
                    }
                }

                InitializeVideoWindow();
                return true;
            }
            catch (Exception)
            {
                RazeGraph();
                return false;
            }
        }

        /// <summary>
        /// Reads the capture pin's current format and rewrites its width, height, bit count and
        /// frame time in place before setting it back. Formats that are not VideoInfo with an exact
        /// VideoInfoHeader size are left as they are. Frame time is in 100 ns units: 30 fps gives
        /// 1000000000 / 30 / 100 = 333333. Zero fps throws DivideByZeroException, which the calling
        /// build method catches and turns into a failed build.
        /// </summary>
        private void SetVideoFormat(Size sizeVideo, short bpp, int nFramesPerSecond)
        {
            IPin pin = DsFindPin.ByCategory(_srcVideo, PinCategory.Capture, 0);
            IAMStreamConfig video = pin as IAMStreamConfig;
            AMMediaType mediaType;
            int hr = video.GetFormat(out mediaType);
            if (!IsHRESULTok(hr))
            {
                return;
            }
            if ((mediaType.formatType != FormatType.VideoInfo) ||
                (mediaType.formatSize != Marshal.SizeOf(typeof (VideoInfoHeader))))
            {
                DsUtils.FreeAMMediaType(mediaType);
                return;
            }
            try
            {
                VideoInfoHeader infoHeader = new VideoInfoHeader();
                Marshal.PtrToStructure(mediaType.formatPtr, infoHeader);
                infoHeader.BmiHeader.Width = sizeVideo.Width;
                infoHeader.BmiHeader.Height = sizeVideo.Height;
                infoHeader.BmiHeader.BitCount = bpp;
                infoHeader.AvgTimePerFrame = 1000L * 1000 * 1000 / nFramesPerSecond / 100L;
                Marshal.StructureToPtr(infoHeader, mediaType.formatPtr, false);
                hr = video.SetFormat(mediaType);
                if (!IsHRESULTok(hr))
                {
                    return;
                }
            }
            finally
            {
                DsUtils.FreeAMMediaType(mediaType);
            }
        }

        /// <summary>
        /// Rewrites a PCM WaveEx format to mono, 16-bit samples at 11025 Hz. The block align
        /// becomes 1 * 16 / 8 = 2 bytes, and the average rate 11025 * 2 = 22050 bytes a second.
        /// Other format types or sizes, and non-PCM subtypes, are left unchanged.
        /// </summary>
        private void SetAudioFormat()
        {
            if (_srcAudio == null)
            {
                return;
            }
            IPin pin = DsFindPin.ByCategory(_srcAudio, PinCategory.Capture, 0);
            IAMStreamConfig audio = pin as IAMStreamConfig;
            AMMediaType mediaType;
            int hr = audio.GetFormat(out mediaType);
            if (!IsHRESULTok(hr))
            {
                return;
            }
            if ((mediaType.formatType != FormatType.WaveEx) ||
                (mediaType.formatSize != Marshal.SizeOf(typeof (WaveFormatEx))))
            {
                DsUtils.FreeAMMediaType(mediaType);
                return;
            }
            try
            {
                WaveFormatEx waveFormat = new WaveFormatEx();
                Marshal.PtrToStructure(mediaType.formatPtr, waveFormat);
                if (mediaType.subType != MediaSubType.PCM)
                {
                    return;
                }
                waveFormat.nChannels = 1; // 1 = mono
                waveFormat.nSamplesPerSec = 11025;
                waveFormat.wBitsPerSample = 16;
                waveFormat.nBlockAlign = (short) (waveFormat.nChannels*waveFormat.wBitsPerSample/8);
                waveFormat.nAvgBytesPerSec = waveFormat.nSamplesPerSec*waveFormat.nBlockAlign;
                Marshal.StructureToPtr(waveFormat, mediaType.formatPtr, false);
                hr = audio.SetFormat(mediaType);
                if (!IsHRESULTok(hr))
                {
                    return;
                }
            }
            finally
            {
                DsUtils.FreeAMMediaType(mediaType);
            }
        }

        private void InitializeVideoWindow()
        {
            // The owner is set before the child style, and the window is sized before it is made
            // visible, so it first appears inside the panel at its final position. RazeGraph drops
            // the video window, so it is taken from the graph again for each new build.
            _wndwVideo = _graphBuilder as IVideoWindow;
            int hr = _wndwVideo.put_Owner(_parent.Handle);
            DsError.ThrowExceptionForHR(hr);
            _wndwVideo.put_WindowStyle(WindowStyle.Child | WindowStyle.ClipChildren);
            ResizeVideoWindowToParent();
            hr = _wndwVideo.put_Visible(OABool.True);
            DsError.ThrowExceptionForHR(hr);
        }

        /// <summary>
        /// Fits the largest rectangle with the video's aspect ratio into the panel and centres it.
        /// For a 640x480 video in an 800x400 panel the ratio is 1.333; 800 &lt;= 533.3 fails, so
        /// the width becomes 533 and x = (800 - 533) / 2 = 133. For a 400x600 panel, 400 &lt;= 800
        /// holds, so the height becomes 300 and y = 150. Does nothing while no video window is set.
        /// </summary>
        public void ResizeVideoWindowToParent()
        {
            if (_wndwVideo == null)
            {
                return;
            }
            Size sizeVideo = _parent.ClientSize;
            double dRatio = (double) _sizeVideo.Width/_sizeVideo.Height;
            if (sizeVideo.Width <= sizeVideo.Height*dRatio)
            {
                sizeVideo.Height = (int) (sizeVideo.Width/dRatio);
            }
            else
            {
                sizeVideo.Width = (int) (sizeVideo.Height*dRatio);
            }
            _wndwVideo.SetWindowPosition(
                (_parent.ClientSize.Width - sizeVideo.Width)/2, (_parent.ClientSize.Height - sizeVideo.Height)/2,
                sizeVideo.Width, sizeVideo.Height);
        }

        /// <summary>
        /// Detaches the event window and hands the video window back from the panel. It then strips
        /// every filter downstream of each source and removes the sources themselves. The graph
        /// builders and the source objects stay alive for the next build. After ReleaseInterfaces
        /// it returns at once.
        /// </summary>
        public void RazeGraph()
        {
            if (_graphBuilderCapture == null)
            {
                return;
            }
            if (_mediaEvent != null)
            {
                _mediaEvent.SetNotifyWindow(IntPtr.Zero, UM_GRAPH_NOTIFY, IntPtr.Zero);
                _mediaEvent = null;
            }
            if (_wndwVideo != null)
            {
                _wndwVideo.put_Visible(OABool.False);
                _wndwVideo.put_Owner(IntPtr.Zero);
                _wndwVideo = null;
            }
            DisconnectFilters(_srcVideo);
            _graphBuilder.RemoveFilter(_srcVideo);
            if (_srcAudio != null)
            {
                DisconnectFilters(_srcAudio);
                _graphBuilder.RemoveFilter(_srcAudio);
            }
        }

        /// <summary>
        /// Depth-first teardown. For each pin connected to a downstream input pin, that downstream
        /// filter is cleared first, then disconnected and removed, and this pin is disconnected in
        /// the finally. Pins joined to an upstream output are only disconnected on this side. Next
        /// returns 0 only when it fetched a pin, so the loop ends at the end of the enumeration.
        /// </summary>
        private void DisconnectFilters(IBaseFilter filter)
        {
            if (filter == null)
            {
                return;
            }
            IEnumPins ppEPins;
            int hr = filter.EnumPins(out ppEPins);
            if (!IsHRESULTok(hr))
            {
                return;
            }
            ppEPins.Reset();
            try
            {
                IPin[] aPins = new IPin[1];
                int iFetched;
                while (ppEPins.Next(aPins.Length, aPins, out iFetched) == 0)
                {
                    IPin pThisPin = aPins[0];
                    try
                    {
                        IPin pPinConnectedTo;
                        pThisPin.ConnectedTo(out pPinConnectedTo);
                        if (pPinConnectedTo == null)
                        {
                            // Leaving through continue still runs the finally, so the pin is
                            // disconnected and released.
                            continue;
                        }
                        PinInfo pPinInfo;
                        hr = pPinConnectedTo.QueryPinInfo(out pPinInfo);
                        if (IsHRESULTok(hr) && (pPinInfo.dir == PinDirection.Input))
                        {
                            DisconnectFilters(pPinInfo.filter);
                            _graphBuilder.Disconnect(pPinConnectedTo);
                            _graphBuilder.RemoveFilter(pPinInfo.filter);
                        }
                        Marshal.ReleaseComObject(pPinConnectedTo);
                    }
                    finally
                    {
                        pThisPin.Disconnect();
                        Marshal.ReleaseComObject(pThisPin);
                    }
                }
            }
            finally
            {
                Marshal.ReleaseComObject(ppEPins);
            }
        }

        /// <summary>
        /// Drains every queued graph event with a zero timeout and frees each one's parameters in
        /// finally, also on the early return. An ErrorAbort returns ERROR at once and leaves any
        /// later events for the next notification. Otherwise the message is also passed to the
        /// video window, which handles owner messages such as display changes.
        /// </summary>
        public CaptureEventTypes HandleGraphNotifyEvent(Message m)
        {
            if ((m.Msg == UM_GRAPH_NOTIFY) && (_mediaEvent != null))
            {
                EventCode ec;
                int param1, param2;
                while (_mediaEvent.GetEvent(out ec, out param1, out param2, 0) == 0)
                {
                    try
                    {
                        if (ec == EventCode.ErrorAbort)
                        {
                            return CaptureEventTypes.ERROR;
                        }
                    }
                    finally
                    {
                        _mediaEvent.FreeEventParams(ec, param1, param2);
                    }
                }
            }
            if (_wndwVideo != null)
            {
                _wndwVideo.NotifyOwnerMessage(m.HWnd, m.Msg, m.WParam.ToInt32(), m.LParam.ToInt32());
            }
            return CaptureEventTypes.OK;
        }

        public bool DisplayVideoPropertyPages()
        {
            return DisplayPropertyPages(_srcVideo);
        }

        public bool DisplayAudioPropertyPages()
        {
            return DisplayPropertyPages(_srcAudio);
        }

        public bool HasPropertyPagesVideo()
        {
            return HasPropertyPages(_srcVideo);
        }

        public bool HasPropertyPagesAudio()
        {
            return HasPropertyPages(_srcAudio);
        }

        /// <summary>
        /// A filter without ISpecifyPropertyPages still counts as having pages when it offers the
        /// VfW compressor dialogs. GetPages is called only to check that it succeeds, and its GUID
        /// array is freed at once. A null filter, such as an absent audio device, gives false.
        /// </summary>
        private static bool HasPropertyPages(IBaseFilter filter)
        {
            if (filter == null)
            {
                return false;
            }
            ISpecifyPropertyPages specifyPages = filter as ISpecifyPropertyPages;
            if (specifyPages == null)
            {
                IAMVfwCompressDialogs compressDialogs = filter as IAMVfwCompressDialogs;
                return (compressDialogs != null);
            }
            try
            {
                GetFilterName(filter);
                DsCAUUID caGuid;
                int hr = specifyPages.GetPages(out caGuid);
                DsError.ThrowExceptionForHR(hr);
                Marshal.FreeCoTaskMem(caGuid.pElems);
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// VfW compressor filters get their configuration dialog with the graph stopped around it.
        /// Afterwards Run starts the graph whatever its state was before. Other filters get a modal
        /// OLE property frame, owned by the panel and captioned with the filter name, and the page
        /// GUID array is freed after it closes. Any failure gives false, as does a null filter.
        /// </summary>
        private bool DisplayPropertyPages(IBaseFilter filter)
        {
            ISpecifyPropertyPages specifyPages = filter as ISpecifyPropertyPages;
            if (specifyPages == null)
            {
                IAMVfwCompressDialogs compressDialogs = filter as IAMVfwCompressDialogs;
                if (compressDialogs == null)
                {
                    return false;
                }
                try
                {
                    Pause();
                    compressDialogs.ShowDialog(VfwCompressDialogs.Config, IntPtr.Zero);
                }
                finally
                {
                    Run();
                }
                return true;
            }
            try
            {
                string strName = GetFilterName(filter);
                object filterObject = filter;
                if (filterObject == null)
                {
                    throw new NullReferenceException("Cannot cast filter to object");
                }
                DsCAUUID caGuid;
                int hr = specifyPages.GetPages(out caGuid);
                DsError.ThrowExceptionForHR(hr);
                try
                {
                    hr = OleCreatePropertyFrame(
                        _parent.Handle, 0, 0, strName,
                        1, ref filterObject, caGuid.cElems, caGuid.pElems,
                        0, 0, IntPtr.Zero
                        );
                    DsError.ThrowExceptionForHR(hr);
                }
                finally
                {
                    Marshal.FreeCoTaskMem(caGuid.pElems);
                }
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// GetState with a zero timeout returns 0 only once the state has settled, so a graph still
        /// in transition counts as not stopped. It is also false when there is no graph.
        /// </summary>
        public bool IsStopped()
        {
            IMediaControl mc = _graphBuilder as IMediaControl;
            if (mc == null)
            {
                return false;
            }
            FilterState filterState;
            return (mc.GetState(0, out filterState) == 0) && (filterState == FilterState.Stopped);
        }

        /// <summary>
        /// Despite the name, this stops the graph: StopWhenReady lets filters cue data before
        /// stopping, and the loop polls every 100 ms until Stopped is reported. Nothing is done
        /// when the state query returns anything but 0, including during a transition.
        /// </summary>
        public void Pause()
        {
            IMediaControl mc = _graphBuilder as IMediaControl;
            if (mc == null)
            {
                return;
            }
            FilterState filterState;
            if ((mc.GetState(0, out filterState) == 0) && (filterState != FilterState.Stopped))
            {
                mc.StopWhenReady();
                while (!IsStopped())
                {
                    Thread.Sleep(100);
                }
            }
        }

        /// <summary>
        /// Starts the graph unless it is already running or its state cannot be read at once.
        /// </summary>
        public void Run()
        {
            IMediaControl mc = _graphBuilder as IMediaControl;
            if (mc == null)
            {
                return;
            }
            FilterState filterState;
            if ((mc.GetState(0, out filterState) == 0) && (filterState != FilterState.Running))
            {
                mc.Run();
            }
        }

        /// <summary>
        /// QueryFilterInfo adds a reference to the graph pointer it returns, which is released
        /// here. Gives an empty string when the query fails.
        /// </summary>
        protected static string GetFilterName(IBaseFilter filter)
        {
            FilterInfo filterInfo;
            int hr = filter.QueryFilterInfo(out filterInfo);
            if (!IsHRESULTok(hr))
            {
                return "";
            }
            if (filterInfo.pGraph != null)
            {
                Marshal.ReleaseComObject(filterInfo.pGraph);
            }
            return filterInfo.achName;
        }

        /// <summary>
        /// True for any non-negative HRESULT, so S_FALSE and other success codes count as OK,
        /// because ThrowExceptionForHR throws only for failure codes.
        /// </summary>
        protected static bool IsHRESULTok(int hr)
        {
            try
            {
                DsError.ThrowExceptionForHR(hr);
                return true;
            }
            catch
            {
                return false;
            }
        }
    }
}
