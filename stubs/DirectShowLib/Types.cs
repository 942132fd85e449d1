// Stand-in for DirectShow (DirectShowLib), which needs Windows: the types, constants and interfaces
// that WelreLio's VideoCapture uses, in the forms it calls them, and nothing more.
using System;
using System.Drawing;
using System.Runtime.InteropServices;

namespace DirectShowLib
{
    // The identifiers only need to differ from each other within this process.
    public static class FilterCategory
    {
        /// <summary>
        /// Unlike DirectShowLib, where these are DirectShow's fixed GUIDs, each is a fresh random
        /// value in every process, so none matches a real DirectShow identifier and none holds
        /// across runs.
        /// </summary>
        public static readonly Guid VideoInputDevice = Guid.NewGuid();
        public static readonly Guid AudioInputDevice = Guid.NewGuid();
        public static readonly Guid VideoCompressorCategory = Guid.NewGuid();
        public static readonly Guid AudioCompressorCategory = Guid.NewGuid();
    }

    public static class PinCategory
    {
        public static readonly Guid Capture = Guid.NewGuid();
        public static readonly Guid Preview = Guid.NewGuid();
    }

    public static class MediaType
    {
        public static readonly Guid Video = Guid.NewGuid();
        public static readonly Guid Audio = Guid.NewGuid();
    }

    public static class MediaSubType
    {
        public static readonly Guid RGB24 = Guid.NewGuid();
        public static readonly Guid PCM = Guid.NewGuid();
        public static readonly Guid Avi = Guid.NewGuid();
    }

    public static class FormatType
    {
        public static readonly Guid VideoInfo = Guid.NewGuid();
        public static readonly Guid WaveEx = Guid.NewGuid();
    }

    public enum PinDirection { Input, Output }

    public enum FilterState { Stopped, Paused, Running }

    public enum EventCode { ErrorAbort = 3 }

    [Flags]
    public enum WindowStyle { Child = 0x40000000, ClipChildren = 0x02000000 }

    public enum OABool { False = 0, True = -1 }

    public enum VfwCompressDialogs { Config = 1 }

    /// <summary>
    /// A media type; formatPtr holds a VideoInfoHeader or a WaveFormatEx in task memory.
    /// </summary>
    public class AMMediaType
    {
        public Guid majorType;
        public Guid subType;
        public Guid formatType;
        public IntPtr formatPtr;
        public int formatSize;
    }

    /// <summary>
    /// Holds only three fields, whereas DirectShow's structure starts with a format GUID and a
    /// video standard and has many more size and cropping fields, so this layout does not match the
    /// buffer that GetStreamCaps fills in DirectShowLib.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public class VideoStreamConfigCaps
    {
        public Size InputSize;
        public long MinFrameInterval;
        public long MaxFrameInterval;
    }

    [StructLayout(LayoutKind.Sequential)]
    public class AudioStreamConfigCaps
    {
    }

    public struct BitmapInfoHeader
    {
        public int Width;
        public int Height;
        public short BitCount;
    }

    [StructLayout(LayoutKind.Sequential)]
    public class VideoInfoHeader
    {
        public long AvgTimePerFrame;
        public BitmapInfoHeader BmiHeader;
    }

    [StructLayout(LayoutKind.Sequential)]
    public class WaveFormatEx
    {
        public short nChannels;
        public int nSamplesPerSec;
        public int nAvgBytesPerSec;
        public short nBlockAlign;
        public short wBitsPerSample;
    }

    public struct PinInfo
    {
        public IBaseFilter filter;
        public PinDirection dir;
    }

    public struct FilterInfo
    {
        public string achName;
        public IGraphBuilder pGraph;
    }

    public struct DsCAUUID
    {
        public int cElems;
        public IntPtr pElems;
    }

    /// <summary>
    /// These are plain .NET interfaces with only the members used and no COM import attributes,
    /// unlike DirectShowLib, whose interfaces map onto DirectShow's COM interfaces.
    /// </summary>
    public interface IBaseFilter
    {
        int EnumPins(out IEnumPins ppEnum);
        int QueryFilterInfo(out FilterInfo pInfo);
    }

    public interface IEnumPins
    {
        int Next(int cPins, IPin[] ppPins, out int pcFetched);
        int Reset();
    }

    public interface IPin
    {
        int ConnectedTo(out IPin ppPin);
        int QueryPinInfo(out PinInfo pInfo);
        int Disconnect();
    }

    public interface IAMStreamConfig
    {
        int SetFormat(AMMediaType pmt);
        int GetFormat(out AMMediaType pmt);
        int GetNumberOfCapabilities(out int piCount, out int piSize);
        int GetStreamCaps(int iIndex, out AMMediaType ppmt, IntPtr pSCC);
    }

    public interface IGraphBuilder
    {
        int AddFilter(IBaseFilter pFilter, string pName);
        int RemoveFilter(IBaseFilter pFilter);
        int Connect(IPin ppinOut, IPin ppinIn);
        int Disconnect(IPin ppin);
    }

    public interface IMediaControl
    {
        int Run();
        int Pause();
        int StopWhenReady();
        int GetState(int msTimeout, out FilterState pfs);
    }

    public interface IMediaEventEx
    {
        int GetEvent(out EventCode lEventCode, out int lParam1, out int lParam2, int msTimeout);
        int FreeEventParams(EventCode lEvCode, int lParam1, int lParam2);
        int SetNotifyWindow(IntPtr hwnd, int lMsg, IntPtr lInstanceData);
    }

    public interface IVideoWindow
    {
        int put_Owner(IntPtr Owner);
        int put_WindowStyle(WindowStyle WindowStyle);
        int put_Visible(OABool Visible);
        int SetWindowPosition(int Left, int Top, int Width, int Height);
        int NotifyOwnerMessage(IntPtr hwnd, int msg, int wParam, int lParam);
    }

    public interface ICaptureGraphBuilder2
    {
        int SetFiltergraph(IGraphBuilder pfg);
        int RenderStream(Guid PinCategory, Guid MediaType, IBaseFilter pSource, IBaseFilter pfCompressor, IBaseFilter pfRenderer);
        int SetOutputFileName(Guid pType, string lpstrFile, out IBaseFilter ppbf, out IFileSinkFilter ppSink);
        int FindInterface(Guid pCategory, Guid pType, IBaseFilter pbf, Guid riid, out object ppint);
        int ControlStream(Guid pCategory, Guid? pType, IBaseFilter pFilter, long? pstart, long? pstop, short wStartCookie, short wStopCookie);
    }

    public interface IMediaSample
    {
    }

    public interface ISampleGrabberCB
    {
        int SampleCB(double SampleTime, IMediaSample pSample);
        int BufferCB(double SampleTime, IntPtr pBuffer, int BufferLen);
    }

    public interface ISampleGrabber
    {
        int SetOneShot(bool OneShot);
        int SetMediaType(AMMediaType pmt);
        int SetBufferSamples(bool BufferThem);
        int SetCallback(ISampleGrabberCB pCallback, int WhichMethodToCallback);
    }

    public interface IFileSinkFilter
    {
    }

    public interface IConfigAviMux
    {
        int SetMasterStream(int iStream);
        int SetOutputCompatibilityIndex(bool fOldIndex);
    }

    public interface ISpecifyPropertyPages
    {
        int GetPages(out DsCAUUID pPages);
    }

    public interface IAMVfwCompressDialogs
    {
        int ShowDialog(VfwCompressDialogs iDialog, IntPtr hwnd);
    }
}
