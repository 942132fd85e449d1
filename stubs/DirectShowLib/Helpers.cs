// Stand-in for DirectShow (DirectShowLib): the device list and the helper classes VideoCapture
// calls. The devices are the lines of a text file (see DsDevice).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

[assembly: InternalsVisibleTo("ManagementStandIn")]

namespace DirectShowLib
{
    /// <summary>
    /// A device of one category, read from the device list: one line a device, a category word
    /// (camera, microphone, videocodec, audiocodec) and a name. The list is the file that
    /// STANDIN_DEVICES names, else devices.txt beside the program; it is read at each call, so
    /// a line added or removed is a device plugged in or out.
    /// </summary>
    public class DsDevice
    {
        private static readonly Dictionary<string, Guid> Categories = new Dictionary<string, Guid>
        {
            { "camera", FilterCategory.VideoInputDevice },
            { "microphone", FilterCategory.AudioInputDevice },
            { "videocodec", FilterCategory.VideoCompressorCategory },
            { "audiocodec", FilterCategory.AudioCompressorCategory },
        };

        public string Name { get; private set; }
        public DeviceMoniker Mon { get; private set; }

        /// <summary>
        /// The category word and the name of each listed device; other lines are skipped.
        /// </summary>
        internal static IEnumerable<string[]> ReadDeviceList()
        {
            string path = Environment.GetEnvironmentVariable("STANDIN_DEVICES") ??
                Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "devices.txt");
            return (File.Exists(path) ? File.ReadAllLines(path) : new string[0])
                .Select(line => line.Trim().Split(new[] { ' ' }, 2))
                .Where(words => words.Length == 2 && Categories.ContainsKey(words[0])).ToList();
        }

        public static DsDevice[] GetDevicesOfCat(Guid category)
        {
            var devices = new List<DsDevice>();
            foreach (string[] words in ReadDeviceList())
            {
                if (Categories[words[0]] == category)
                    devices.Add(new DsDevice { Name = words[1], Mon = new DeviceMoniker(words[0], words[1], devices.Count) });
            }
            return devices.ToArray();
        }
    }

    /// <summary>
    /// Makes the filter of one listed device; index is its place among the devices of its category.
    /// </summary>
    public class DeviceMoniker
    {
        private readonly string _kind, _name;
        private readonly int _index;

        internal DeviceMoniker(string kind, string name, int index)
        {
            _kind = kind;
            _name = name;
            _index = index;
        }

        public void BindToObject(object pbc, object pmkToLeft, ref Guid riidResult, out object ppvResult)
        {
            ppvResult = null;
            if (riidResult != typeof(IBaseFilter).GUID)
                return;
            if (_kind == "camera")
                ppvResult = new Camera(_name, _index);
            else if (_kind == "microphone")
                ppvResult = new Microphone(_name);
            else
                ppvResult = new Codec();
        }
    }

    public static class DsError
    {
        public static void ThrowExceptionForHR(int hr)
        {
            if (hr < 0)
                throw new COMException("DirectShow stand-in error 0x" + hr.ToString("X8"), hr);
        }
    }

    public static class DsResults
    {
        public const int S_NoPreviewPin = HR.VFW_S_NOPREVIEWPIN;
    }

    public static class DsUtils
    {
        public static void FreeAMMediaType(AMMediaType mt)
        {
            if (mt.formatPtr != IntPtr.Zero)
                Marshal.FreeCoTaskMem(mt.formatPtr);
            mt.formatPtr = IntPtr.Zero;
            mt.formatSize = 0;
        }

        /// <summary>
        /// A media type whose format block is a task-memory copy of format.
        /// </summary>
        internal static AMMediaType MediaTypeOf(Guid major, Guid sub, Guid formatType, object format)
        {
            var mt = new AMMediaType { majorType = major, subType = sub, formatType = formatType };
            mt.formatSize = Marshal.SizeOf(format);
            mt.formatPtr = Marshal.AllocCoTaskMem(mt.formatSize);
            Marshal.StructureToPtr(format, mt.formatPtr, false);
            return mt;
        }
    }

    public static class DsFindPin
    {
        public static IPin ByCategory(IBaseFilter filter, Guid category, int index)
        {
            return ((Filter)filter).Pins.Where(p => p.Category == category).ElementAtOrDefault(index);
        }

        public static IPin ByDirection(IBaseFilter filter, PinDirection direction, int index)
        {
            return ((Filter)filter).Pins.Where(p => p.Direction == direction).ElementAtOrDefault(index);
        }

        public static IPin ByName(IBaseFilter filter, string name)
        {
            return ((Filter)filter).Pins.FirstOrDefault(p => p.Name == name);
        }
    }

    /// <summary>
    /// The HRESULTs the stand-in answers.
    /// </summary>
    internal static class HR
    {
        internal const int S_OK = 0, S_FALSE = 1, VFW_S_NOPREVIEWPIN = 0x4027E;
        internal const int E_FAIL = unchecked((int)0x80004005), E_INVALIDARG = unchecked((int)0x80070057);
        internal const int E_NOINTERFACE = unchecked((int)0x80004002), E_NOTIMPL = unchecked((int)0x80004001);
        internal const int E_ABORT = unchecked((int)0x80004004);
        internal const int VFW_E_INVALIDMEDIATYPE = unchecked((int)0x80040200), VFW_E_ALREADY_CONNECTED = unchecked((int)0x80040204);
        internal const int VFW_E_NOT_CONNECTED = unchecked((int)0x80040209), VFW_E_TYPE_NOT_ACCEPTED = unchecked((int)0x8004022A);
    }
}
