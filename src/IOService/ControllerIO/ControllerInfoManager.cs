using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading;
using System.Windows.Forms;
using Keyence.LJNavigator.Communication;

namespace Keyence.LJNavigator.IOService.ControllerIO
{
    /// <summary>
    /// Keeps the controllers found on the network and the connection to the active one.
    /// </summary>
    public sealed class ControllerInfoManager
    {
        private static ControllerInfoManager _instance;

        // The events are raised through the context of the thread that created the instance,
        // the UI thread, so the windows can handle them directly.
        private readonly SynchronizationContext _context;
        private IDeviceOpenParameter _activeDevice = new DeviceOpenParameter { DeviceType = DeviceType.USB };

        private ControllerInfoManager()
        {
            _context = SynchronizationContext.Current ?? new WindowsFormsSynchronizationContext();
            this.DeviceList = new List<DeviceInfoEx>();
            this.DuplicatedIPList = new IPAddress[0];
            this.MainMonitor = new ControllerMonitor();
        }

        /// <summary>Gets the instance; the first call must be made on the UI thread.</summary>
        public static ControllerInfoManager Instance
        {
            get { return _instance ?? (_instance = new ControllerInfoManager()); }
        }

        /// <summary>Occurs when a search has completed.</summary>
        public event EventHandler RefreshDeviceListCompleted;

        /// <summary>Occurs when another device was made active.</summary>
        public event EventHandler ActiveDeviceChanged;

        /// <summary>Gets the controllers found by the last search.</summary>
        public List<DeviceInfoEx> DeviceList { get; private set; }

        /// <summary>Gets the addresses found on more than one controller by the last search.</summary>
        public IPAddress[] DuplicatedIPList { get; private set; }

        /// <summary>Gets whether a search has completed.</summary>
        public bool Initialized { get; private set; }

        /// <summary>Gets the monitor of the active controller.</summary>
        public ControllerMonitor MainMonitor { get; private set; }

        /// <summary>Gets the TCP command port of the active connection.</summary>
        public ushort TCPCommandPort
        {
            get { return _activeDevice.CommandPort; }
        }

        /// <summary>Searches the controllers and raises <see cref="RefreshDeviceListCompleted"/>.</summary>
        public void RefreshDeviceList()
        {
            var list = ControllerStandIn.Search();
            this.DuplicatedIPList = list.GroupBy(item => item.IP).Where(group => group.Count() > 1).Select(group => group.Key).ToArray();
            this.DeviceList = list;
            this.Initialized = true;
            Raise(this.RefreshDeviceListCompleted);
        }

        /// <summary>Searches the controllers on a worker thread.</summary>
        public void RefreshDeviceListAsync()
        {
            ThreadPool.QueueUserWorkItem(state => RefreshDeviceList());
        }

        /// <summary>Gets the connection to the active device; USB while no Ethernet controller was chosen.</summary>
        /// <returns>The connection.</returns>
        public IDeviceOpenParameter GetActiveDeviceParameter()
        {
            return _activeDevice;
        }

        /// <summary>Makes the USB device active.</summary>
        public void SetActiveDevice()
        {
            _activeDevice = new DeviceOpenParameter { DeviceType = DeviceType.USB };
            Raise(this.ActiveDeviceChanged);
        }

        /// <summary>Makes the Ethernet controller at an address active.</summary>
        /// <param name="address">The address.</param>
        /// <param name="commandPort">The TCP command port.</param>
        /// <param name="fastPort">The TCP fast port.</param>
        public void SetActiveDevice(IPAddress address, ushort commandPort, ushort fastPort)
        {
            _activeDevice = new DeviceOpenParameter { DeviceType = DeviceType.Ether, IPAddress = address, CommandPort = commandPort, FastPort = fastPort };
            Raise(this.ActiveDeviceChanged);
        }

        private void Raise(EventHandler handler)
        {
            if (handler != null)
            {
                _context.Send(state => handler(this, EventArgs.Empty), null);
            }
        }
    }

    /// <summary>
    /// Monitors the active controller while other windows measure.
    /// </summary>
    public class ControllerMonitor
    {
        /// <summary>Stops monitoring, asking first; nothing in this program starts it, so nothing is stopped.</summary>
        /// <param name="owner">The window that asks.</param>
        /// <returns>true when the caller may go on.</returns>
        public bool StopMonitoringWithConfirmAndProgress(IWin32Window owner)
        {
            return true;
        }
    }
}
