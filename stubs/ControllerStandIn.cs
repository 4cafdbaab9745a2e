// Stand-in for the controllers of the measurement system and for their communication library,
// which are hardware and vendor code this program cannot reach here. It reads the controllers
// from controllers.xml beside the program (or the file named by the environment variable
// EQUIPMENT_CONTROLLERS_FILE) and keeps their state in memory for the run.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Xml.Linq;

namespace Keyence.LJNavigator.Communication
{
    /// <summary>
    /// Stand-in for the controllers on the network: search, settings, reboot, reset and dumps.
    /// </summary>
    public static class ControllerStandIn
    {
        /// <summary>The environment variable that names another controllers file.</summary>
        public const string FileVariable = "EQUIPMENT_CONTROLLERS_FILE";

        private static readonly object _lock = new object();
        private static List<Controller> _controllers;

        private class Controller
        {
            public IPAddress IP;
            public MACAddress MAC;
            public EnvironmentSettings Settings;
            public List<SystemInfo> Units;
            public bool SystemError;
            public ControllerStatus Status;
            public int ProgramNo;
            public byte[] Program;
        }

        /// <summary>Loads the controllers from a file, dropping the state of the run so far.</summary>
        /// <param name="path">The controllers file.</param>
        public static void Load(string path)
        {
            var controllers = XDocument.Load(path).Root.Elements("controller").Select(x => new Controller
            {
                IP = IPAddress.Parse((string)x.Attribute("ip")),
                MAC = new MACAddress(((string)x.Attribute("mac")).Split('-').Select(h => Convert.ToByte(h, 16)).ToArray()),
                Settings = new EnvironmentSettings
                {
                    Name = (string)x.Attribute("name"),
                    IP = (string)x.Attribute("ip"),
                    SubnetMask = (string)x.Attribute("mask"),
                    Gateway = (string)x.Attribute("gateway"),
                    BootMode = (BootModeType)Enum.Parse(typeof(BootModeType), (string)x.Attribute("boot")),
                    CommandTCPPortNo = (ushort)(int)x.Attribute("command"),
                    FastTCPPortNo = (ushort)(int)x.Attribute("fast"),
                    UDPPortNo = (ushort)(int)x.Attribute("udp"),
                    MTU = (ushort)(int)x.Attribute("mtu"),
                    FastCommunicationRateLimiting = (RateLimitingType)Enum.Parse(typeof(RateLimitingType), (string)x.Attribute("rate")),
                },
                Units = x.Elements("unit").Select(u => new SystemInfo
                {
                    ID = (DeviceID)Enum.Parse(typeof(DeviceID), (string)u.Attribute("id")),
                    Version = (int)u.Attribute("version"),
                    TypeName = (string)u.Attribute("type"),
                    SerialNo = (string)u.Attribute("serial"),
                }).ToList(),
                SystemError = (bool?)x.Attribute("systemError") ?? false,
                Status = (ControllerStatus)Enum.Parse(typeof(ControllerStatus), (string)x.Attribute("status") ?? "Normal"),
                ProgramNo = (int)x.Attribute("programNo"),
                Program = HexToBytes((string)x.Attribute("program")),
            }).ToList();
            lock (_lock)
            {
                _controllers = controllers;
            }
        }

        /// <summary>Searches the network: a copy of every controller that answers.</summary>
        /// <returns>The controllers found.</returns>
        public static List<DeviceInfoEx> Search()
        {
            lock (_lock)
            {
                return Controllers.Select(c => new DeviceInfoEx(new DeviceInfo { DeviceType = DeviceType.Ether, IP = c.IP, Name = c.Settings.Name, MAC = c.MAC })
                {
                    Enviroment = c.Settings.Clone(),
                    System = c.SystemError ? null : NewSystemConfig(c),
                    IsSystemError = c.SystemError,
                }).ToList();
            }
        }

        /// <summary>Reads the system configuration of the controller at the connection.</summary>
        public static Tuple<ReturnCode, SystemConfig> GetSystemConfig(IDeviceOpenParameter parameter)
        {
            SystemConfig config = null;
            var code = Call(parameter, c => { config = NewSystemConfig(c); });
            return Tuple.Create(code, config);
        }

        /// <summary>Reads the stored settings and the status of the controller at the connection.</summary>
        public static Tuple<ReturnCode, EnvironmentSettings, ControllerStatusInfo> GetEnvironmentSettings(IDeviceOpenParameter parameter)
        {
            EnvironmentSettings settings = null;
            ControllerStatusInfo status = null;
            var code = Call(parameter, c => { settings = c.Settings.Clone(); status = NewStatus(c); });
            return Tuple.Create(code, settings, status);
        }

        /// <summary>Stores settings in the controller at the connection; its address changes at the next reboot.</summary>
        public static ReturnCode SaveEnvironmentSettings(IDeviceOpenParameter parameter, EnvironmentSettings settings)
        {
            return Call(parameter, c => { c.Settings = settings.Clone(); });
        }

        /// <summary>Reboots the controller at the connection: a static address stored in it takes effect.</summary>
        public static ReturnCode Reboot(IDeviceOpenParameter parameter)
        {
            return Call(parameter, c =>
            {
                if (c.Settings.BootMode == BootModeType.Static)
                {
                    c.IP = IPAddress.Parse(c.Settings.IP);
                }
            });
        }

        /// <summary>Clears the program settings of the controller at the connection.</summary>
        public static ReturnCode ResetConfiguration(IDeviceOpenParameter parameter)
        {
            return Call(parameter, c => { c.ProgramNo = 0; c.Program = new byte[0]; });
        }

        /// <summary>Reads the status, program number, program settings and unit list of the controller at the connection.</summary>
        public static Tuple<ReturnCode, ControllerStatusInfo, byte[], byte[]> GetControllerDump(IDeviceOpenParameter parameter)
        {
            ControllerStatusInfo status = null;
            byte[] settings = null, units = null;
            var code = Call(parameter, c => { status = NewStatus(c); settings = (byte[])c.Program.Clone(); units = NewSystemConfig(c).GetDeviceEnvironmentBytes(); });
            return Tuple.Create(code, status, settings, units);
        }

        /// <summary>Writes a program number and program settings into the controller at the connection.</summary>
        public static ReturnCode SetControllerDump(IDeviceOpenParameter parameter, int programNo, byte[] settings)
        {
            return Call(parameter, c => { c.ProgramNo = programNo; c.Program = (byte[])settings.Clone(); });
        }

        private static List<Controller> Controllers
        {
            get
            {
                if (_controllers == null)
                {
                    Load(Environment.GetEnvironmentVariable(FileVariable)
                        ?? Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "controllers.xml"));
                }
                return _controllers;
            }
        }

        private static ReturnCode Call(IDeviceOpenParameter parameter, Action<Controller> action)
        {
            lock (_lock)
            {
                // Only an Ethernet connection reaches a controller, and the first one that
                // answers at the address takes the call.
                var controller = parameter.DeviceType != DeviceType.Ether ? null
                    : Controllers.FirstOrDefault(c => c.IP.Equals(parameter.IPAddress));
                if (controller == null)
                {
                    return ReturnCode.Device_Not_Found;
                }
                if (controller.SystemError)
                {
                    return ReturnCode.Command_Result_Error;
                }
                action(controller);
                return ReturnCode.Success;
            }
        }

        private static SystemConfig NewSystemConfig(Controller controller)
        {
            return new SystemConfig { UniqueAddress = controller.MAC, InfoList = controller.Units.ToList() };
        }

        private static ControllerStatusInfo NewStatus(Controller controller)
        {
            return new ControllerStatusInfo { ControllerStatus = controller.Status, ActiveProgramNo = controller.ProgramNo };
        }

        private static byte[] HexToBytes(string hex)
        {
            hex = hex ?? string.Empty;
            return Enumerable.Range(0, hex.Length / 2).Select(i => Convert.ToByte(hex.Substring(i * 2, 2), 16)).ToArray();
        }
    }
}
