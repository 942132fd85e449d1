using System;
using System.Management;
using System.Windows.Forms;

namespace WelreLio
{
	/// <summary>
	/// Watches through WMI for plug-and-play devices being plugged in and out, and calls the
	/// delegates on the form's thread.
	/// </summary>
	public class MonitorUSBEvents
	{
		public delegate void DelegateDeviceAdded(string name);
		public delegate void DelegateDeviceRemoved();

		private ManagementEventWatcher _watcherAdded;
		private ManagementEventWatcher _watcherRemoved;

		public void Start(Form form, DelegateDeviceAdded deviceAdded, DelegateDeviceRemoved deviceRemoved)
		{
			_watcherAdded = Watch("__InstanceCreationEvent", delegate(object sender, EventArrivedEventArgs e)
			{
				var device = (ManagementBaseObject)e.NewEvent["TargetInstance"];
				form.BeginInvoke(deviceAdded, (string)device["Name"]);
			});
			_watcherRemoved = Watch("__InstanceDeletionEvent", delegate(object sender, EventArrivedEventArgs e)
			{
				form.BeginInvoke(deviceRemoved);
			});
		}

		private static ManagementEventWatcher Watch(string eventClass, EventArrivedEventHandler handler)
		{
			// WMI polls for the changes every two seconds.
			var watcher = new ManagementEventWatcher(new WqlEventQuery(eventClass, TimeSpan.FromSeconds(2), "TargetInstance ISA 'Win32_PnPEntity'"));
			watcher.EventArrived += handler;
			watcher.Start();
			return watcher;
		}

		public void Stop()
		{
			_watcherAdded.Stop();
			_watcherRemoved.Stop();
		}
	}
}
