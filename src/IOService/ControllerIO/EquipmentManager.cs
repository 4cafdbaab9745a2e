using System;
using Keyence.LJNavigator.Communication;

namespace Keyence.LJNavigator.IOService.ControllerIO
{
    /// <summary>
    /// Commands to the active controller.
    /// </summary>
    public static class EquipmentManager
    {
        private static IDeviceOpenParameter ActiveDevice
        {
            get { return ControllerInfoManager.Instance.GetActiveDeviceParameter(); }
        }

        /// <summary>Reads the system configuration (unique address and units).</summary>
        public static Tuple<ReturnCode, SystemConfig> GetSystemConfig()
        {
            return ControllerStandIn.GetSystemConfig(ActiveDevice);
        }

        /// <summary>Reads the stored environment settings and the status from the controller.</summary>
        public static Tuple<ReturnCode, EnvironmentSettings, ControllerStatusInfo> GetEnvironmentSettingDirect()
        {
            return ControllerStandIn.GetEnvironmentSettings(ActiveDevice);
        }

        /// <summary>Stores environment settings; network changes take effect at the next reboot.</summary>
        /// <param name="settings">The settings.</param>
        public static ReturnCode SaveEnvironmentSettings(EnvironmentSettings settings)
        {
            return ControllerStandIn.SaveEnvironmentSettings(ActiveDevice, settings);
        }

        /// <summary>Reboots the controller.</summary>
        public static ReturnCode Reboot()
        {
            return ControllerStandIn.Reboot(ActiveDevice);
        }

        /// <summary>Resets the program settings of the controller.</summary>
        public static ReturnCode ResetConfiguration()
        {
            return ControllerStandIn.ResetConfiguration(ActiveDevice);
        }

        /// <summary>Reads the status, program number, program settings and device environment.</summary>
        public static Tuple<ReturnCode, ControllerStatusInfo, byte[], byte[]> GetControllerDump()
        {
            return ControllerStandIn.GetControllerDump(ActiveDevice);
        }

        /// <summary>Writes a program number and program settings.</summary>
        /// <param name="programNo">The active program number.</param>
        /// <param name="settings">The program settings.</param>
        public static ReturnCode SetControllerDump(int programNo, byte[] settings)
        {
            return ControllerStandIn.SetControllerDump(ActiveDevice, programNo, settings);
        }
    }
}
