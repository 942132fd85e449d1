// Stand-in for DirectShow (DirectShowLib): the filter graph, its filters and pins, and the capture
// graph builder. Samples are pushed from pin to connected pin on the sources' own threads.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using HarmonyLib;

namespace DirectShowLib
{
    /// <summary>
    /// Base of the stand-in's objects that stand for COM objects. They have no COM reference
    /// count, and Mono's Marshal.ReleaseComObject throws for every managed object, so a prefix
    /// installed before the first of them exists answers that call for them as released (0)
    /// and leaves every other object to the original.
    /// </summary>
    public abstract class ComObject
    {
        static ComObject()
        {
            new Harmony("DirectShowLib.StandIn").Patch(typeof(Marshal).GetMethod("ReleaseComObject"),
                prefix: new HarmonyMethod(typeof(ComObject), "ReleaseComObject"));
        }

        private static bool ReleaseComObject(object o, ref int __result)
        {
            if (!(o is ComObject))
                return true;
            __result = 0;
            return false;
        }
    }

    internal class Sample
    {
        internal byte[] Data;
        internal object Format;     // the source's VideoInfoHeader or WaveFormatEx
        internal double Time;       // seconds since the source started
    }

    internal class Pin : ComObject, IPin
    {
        internal readonly Filter Owner;
        internal readonly string Name;
        internal readonly PinDirection Direction;
        internal readonly Guid Category;
        internal Pin Peer;

        internal Pin(Filter owner, string name, PinDirection direction, Guid category)
        {
            Owner = owner;
            Name = name;
            Direction = direction;
            Category = category;
        }

        public int ConnectedTo(out IPin ppPin)
        {
            ppPin = Peer;
            return Peer == null ? HR.VFW_E_NOT_CONNECTED : HR.S_OK;
        }

        public int QueryPinInfo(out PinInfo pInfo)
        {
            pInfo = new PinInfo { filter = Owner, dir = Direction };
            return HR.S_OK;
        }

        /// <summary>
        /// Clears this side of the connection only, as in DirectShow.
        /// </summary>
        public int Disconnect()
        {
            if (Peer == null)
                return HR.S_FALSE;
            Peer = null;
            return HR.S_OK;
        }

        internal void Deliver(Sample sample)
        {
            Pin peer = Peer;
            if (peer != null)
                peer.Owner.Receive(peer, sample);
        }
    }

    internal class PinEnum : ComObject, IEnumPins
    {
        private readonly Pin[] _pins;
        private int _next;

        internal PinEnum(Pin[] pins)
        {
            _pins = pins;
        }

        public int Next(int cPins, IPin[] ppPins, out int pcFetched)
        {
            pcFetched = 0;
            while (pcFetched < cPins && _next < _pins.Length)
                ppPins[pcFetched++] = _pins[_next++];
            return pcFetched == cPins ? HR.S_OK : HR.S_FALSE;
        }

        public int Reset()
        {
            _next = 0;
            return HR.S_OK;
        }
    }

    /// <summary>
    /// A filter: its pins, its place in a graph, and what it does with a sample on an input
    /// (by default, pass it on through every output, as the Smart Tee and the codecs do).
    /// </summary>
    public abstract class Filter : ComObject, IBaseFilter
    {
        internal readonly List<Pin> Pins = new List<Pin>();
        internal FilterGraph Graph;
        internal string Name;

        public int EnumPins(out IEnumPins ppEnum)
        {
            ppEnum = new PinEnum(Pins.ToArray());
            return HR.S_OK;
        }

        public int QueryFilterInfo(out FilterInfo pInfo)
        {
            pInfo = new FilterInfo { achName = Name, pGraph = Graph };
            return HR.S_OK;
        }

        internal Pin AddPin(string name, PinDirection direction, Guid category = default(Guid))
        {
            var pin = new Pin(this, name, direction, category);
            Pins.Add(pin);
            return pin;
        }

        internal Pin FreeInput()
        {
            return Pins.FirstOrDefault(p => p.Direction == PinDirection.Input && p.Peer == null);
        }

        internal virtual void Connected(Pin input)
        {
        }

        internal virtual void SetState(FilterState state)
        {
        }

        internal virtual void Receive(Pin input, Sample sample)
        {
            foreach (Pin pin in Pins)
                if (pin.Direction == PinDirection.Output)
                    pin.Deliver(sample);
        }
    }

    public class FilterGraph : ComObject, IGraphBuilder, IMediaControl, IMediaEventEx, IVideoWindow
    {
        internal readonly List<Filter> Filters = new List<Filter>();
        internal bool CaptureHeld;
        private FilterState _state = FilterState.Stopped;
        private IntPtr _notifyWindow;
        private int _notifyMessage;

        public int AddFilter(IBaseFilter pFilter, string pName)
        {
            var filter = pFilter as Filter;
            if (filter == null || filter.Graph != null)
                return HR.E_INVALIDARG;
            filter.Graph = this;
            filter.Name = pName;
            Filters.Add(filter);
            return HR.S_OK;
        }

        public int RemoveFilter(IBaseFilter pFilter)
        {
            var filter = pFilter as Filter;
            if (filter == null || !Filters.Remove(filter))
                return HR.E_INVALIDARG;
            filter.Graph = null;
            return HR.S_OK;
        }

        public int Connect(IPin ppinOut, IPin ppinIn)
        {
            Pin output = ppinOut as Pin, input = ppinIn as Pin;
            if (output == null || input == null || output.Direction != PinDirection.Output || input.Direction != PinDirection.Input)
                return HR.E_INVALIDARG;
            if (output.Peer != null || input.Peer != null)
                return HR.VFW_E_ALREADY_CONNECTED;
            output.Peer = input;
            input.Peer = output;
            input.Owner.Connected(input);
            return HR.S_OK;
        }

        public int Disconnect(IPin ppin)
        {
            return ppin.Disconnect();
        }

        /// <summary>
        /// Downstream filters change state before the sources start, and after they stop, so no
        /// sample meets a filter that is not ready. Stopping joins the sources' threads.
        /// </summary>
        private int ChangeState(FilterState state)
        {
            foreach (Filter filter in Filters.OrderBy(f => (f is Source) == (state == FilterState.Running)).ToList())
                filter.SetState(state);
            _state = state;
            return HR.S_OK;
        }

        public int Run()
        {
            return ChangeState(FilterState.Running);
        }

        public int Pause()
        {
            return ChangeState(FilterState.Paused);
        }

        public int StopWhenReady()
        {
            return ChangeState(FilterState.Stopped);
        }

        public int GetState(int msTimeout, out FilterState pfs)
        {
            pfs = _state;
            return HR.S_OK;
        }

        /// <summary>
        /// The stand-in raises no graph events, so none is ever waiting.
        /// </summary>
        public int GetEvent(out EventCode lEventCode, out int lParam1, out int lParam2, int msTimeout)
        {
            lEventCode = 0;
            lParam1 = lParam2 = 0;
            return HR.E_ABORT;
        }

        public int FreeEventParams(EventCode lEvCode, int lParam1, int lParam2)
        {
            return HR.S_OK;
        }

        public int SetNotifyWindow(IntPtr hwnd, int lMsg, IntPtr lInstanceData)
        {
            _notifyWindow = hwnd;
            _notifyMessage = lMsg;
            return HR.S_OK;
        }

        // IVideoWindow answers for the video renderer in the graph at the time of the call.
        private VideoRendererDefault Renderer
        {
            get { return Filters.OfType<VideoRendererDefault>().FirstOrDefault(); }
        }

        public int put_Owner(IntPtr Owner)
        {
            return Renderer == null ? HR.E_NOINTERFACE : Renderer.SetOwner(Owner);
        }

        public int put_WindowStyle(WindowStyle WindowStyle)
        {
            // The video is always shown in a child control of the owner.
            return Renderer == null ? HR.E_NOINTERFACE : HR.S_OK;
        }

        public int put_Visible(OABool Visible)
        {
            return Renderer == null ? HR.E_NOINTERFACE : Renderer.SetVisible(Visible == OABool.True);
        }

        public int SetWindowPosition(int Left, int Top, int Width, int Height)
        {
            return Renderer == null ? HR.E_NOINTERFACE : Renderer.SetPosition(Left, Top, Width, Height);
        }

        public int NotifyOwnerMessage(IntPtr hwnd, int msg, int wParam, int lParam)
        {
            // The child control follows its owner's messages through Windows Forms itself.
            return Renderer == null ? HR.E_NOINTERFACE : HR.S_OK;
        }
    }

    public class CaptureGraphBuilder2 : ComObject, ICaptureGraphBuilder2
    {
        private FilterGraph _graph;

        public int SetFiltergraph(IGraphBuilder pfg)
        {
            _graph = pfg as FilterGraph;
            return _graph == null ? HR.E_INVALIDARG : HR.S_OK;
        }

        /// <summary>
        /// Connects the source's pin of the category, through the compressor if one is given, to
        /// the renderer, or to a new video renderer. A source without a preview pin gets its
        /// preview from a Smart Tee on its capture pin, and the answer is VFW_S_NOPREVIEWPIN. Each
        /// stand-in device has a single stream, so the media type picks nothing more.
        /// </summary>
        public int RenderStream(Guid PinCategory, Guid MediaType, IBaseFilter pSource, IBaseFilter pfCompressor, IBaseFilter pfRenderer)
        {
            if (_graph == null)
                return HR.E_FAIL;
            var pin = (Pin)DsFindPin.ByCategory(pSource, PinCategory, 0);
            int hrDone = HR.S_OK;
            if (pin == null && PinCategory == DirectShowLib.PinCategory.Preview)
            {
                var capture = (Pin)DsFindPin.ByCategory(pSource, DirectShowLib.PinCategory.Capture, 0);
                if (capture == null)
                    return HR.E_FAIL;
                Filter tee = capture.Peer == null ? null : capture.Peer.Owner as SmartTee;
                if (tee == null)
                {
                    tee = new SmartTee();
                    _graph.AddFilter(tee, "Smart Tee");
                    Pin downstream = capture.Peer;
                    if (downstream != null)
                    {
                        capture.Disconnect();
                        downstream.Disconnect();
                        _graph.Connect(DsFindPin.ByName(tee, "Capture"), downstream);
                    }
                    _graph.Connect(capture, tee.FreeInput());
                }
                pin = (Pin)DsFindPin.ByName(tee, "Preview");
                hrDone = HR.VFW_S_NOPREVIEWPIN;
            }
            if (pin == null)
                return HR.E_FAIL;
            if (pfRenderer == null)
            {
                pfRenderer = new VideoRendererDefault();
                _graph.AddFilter(pfRenderer, "Video Renderer");
            }
            if (pfCompressor != null)
            {
                int hrCompressor = _graph.Connect(pin, ((Filter)pfCompressor).FreeInput());
                if (hrCompressor < 0)
                    return hrCompressor;
                pin = (Pin)DsFindPin.ByDirection(pfCompressor, PinDirection.Output, 0);
            }
            int hr = _graph.Connect(pin, ((Filter)pfRenderer).FreeInput());
            return hr < 0 ? hr : hrDone;
        }

        /// <summary>
        /// Adds an AVI mux and a file writer for the file, the mux's output connected to the
        /// writer.
        /// </summary>
        public int SetOutputFileName(Guid pType, string lpstrFile, out IBaseFilter ppbf, out IFileSinkFilter ppSink)
        {
            ppbf = null;
            ppSink = null;
            if (_graph == null || pType != MediaSubType.Avi)
                return HR.E_INVALIDARG;
            var mux = new AviMux();
            var writer = new FileWriter(lpstrFile);
            _graph.AddFilter(mux, "AVI Mux");
            _graph.AddFilter(writer, "File Writer");
            _graph.Connect(DsFindPin.ByDirection(mux, PinDirection.Output, 0), writer.FreeInput());
            ppbf = mux;
            ppSink = writer;
            return HR.S_OK;
        }

        public int FindInterface(Guid pCategory, Guid pType, IBaseFilter pbf, Guid riid, out object ppint)
        {
            IPin pin = DsFindPin.ByCategory(pbf, pCategory, 0);
            ppint = pin != null && pin.GetType().GetInterfaces().Any(i => i.GUID == riid) ? pin : null;
            return ppint == null ? HR.E_NOINTERFACE : HR.S_OK;
        }

        /// <summary>
        /// A start of long.MaxValue (never) holds the capture stream back from the file; a start
        /// of null (now) lets it through.
        /// </summary>
        public int ControlStream(Guid pCategory, Guid? pType, IBaseFilter pFilter, long? pstart, long? pstop, short wStartCookie, short wStopCookie)
        {
            if (_graph == null || pCategory != PinCategory.Capture)
                return HR.E_INVALIDARG;
            _graph.CaptureHeld = pstart == long.MaxValue;
            return HR.S_OK;
        }
    }
}
