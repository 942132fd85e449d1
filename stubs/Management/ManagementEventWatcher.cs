// Stand-in for WMI (System.Management), whose Mono copy throws NotImplementedException: an event
// watcher for the stand-in devices, the lines of DirectShowLib's device list, being plugged in
// and out.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using DirectShowLib;

namespace System.Management
{
    public class WqlEventQuery
    {
        internal readonly string EventClassName;
        internal readonly TimeSpan WithinInterval;

        /// <summary>
        /// The condition is not read: every stand-in device is a plug-and-play entity.
        /// </summary>
        public WqlEventQuery(string eventClassName, TimeSpan withinInterval, string condition)
        {
            EventClassName = eventClassName;
            WithinInterval = withinInterval;
        }
    }

    public delegate void EventArrivedEventHandler(object sender, EventArrivedEventArgs e);

    public class EventArrivedEventArgs : EventArgs
    {
        internal EventArrivedEventArgs(ManagementBaseObject newEvent)
        {
            NewEvent = newEvent;
        }

        public ManagementBaseObject NewEvent { get; private set; }
    }

    public class ManagementBaseObject
    {
        internal readonly Dictionary<string, object> Properties = new Dictionary<string, object>();

        public object this[string propertyName]
        {
            get { return Properties[propertyName]; }
        }
    }

    /// <summary>
    /// Reads the device list at the query's interval, on a thread of its own: each device that
    /// appeared raises an __InstanceCreationEvent, each that went an __InstanceDeletionEvent, its
    /// TargetInstance carrying the device's Name. No event is raised once Stop has returned.
    /// </summary>
    public class ManagementEventWatcher
    {
        private readonly WqlEventQuery _query;
        private Timer _timer;
        private string[] _devices;

        public event EventArrivedEventHandler EventArrived;

        public ManagementEventWatcher(WqlEventQuery query)
        {
            _query = query;
        }

        private static string[] ReadDevices()
        {
            return DsDevice.ReadDeviceList().Select(words => words[1]).ToArray();
        }

        public void Start()
        {
            lock (this)
            {
                _devices = ReadDevices();
                _timer = new Timer(Poll, null, _query.WithinInterval, _query.WithinInterval);
            }
        }

        public void Stop()
        {
            lock (this)
            {
                if (_timer != null)
                    _timer.Dispose();
                _timer = null;
            }
        }

        private void Poll(object state)
        {
            lock (this)
            {
                if (_timer == null)
                    return;
                string[] devices = ReadDevices();
                List<string> changed = (_query.EventClassName == "__InstanceCreationEvent" ?
                    devices.Except(_devices) : _devices.Except(devices)).ToList();
                _devices = devices;
                foreach (string name in changed)
                {
                    var device = new ManagementBaseObject();
                    device.Properties["Name"] = name;
                    var newEvent = new ManagementBaseObject();
                    newEvent.Properties["TargetInstance"] = device;
                    if (EventArrived != null)
                        EventArrived(this, new EventArrivedEventArgs(newEvent));
                }
            }
        }
    }
}
