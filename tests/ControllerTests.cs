/*
 * Exercises the controller services against the controllers that ControllerStandIn.Search()
 * returns. It covers discovery through ControllerInfoManager, choosing the active device, sending
 * environment settings, resetting configuration, error codes and backup files. Every test runs its
 * body inside Ui.Run, and most first pick a controller with Ui.Activate; the static
 * EquipmentManager calls then act on that active controller. Controller state carries over between
 * calls within one test, so the order of steps matters: settings saved before Reboot already show
 * in Search, but the old address keeps answering until the reboot.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using Keyence.LJNavigator.Communication;
using Keyence.LJNavigator.Equipments.Properties;
using Keyence.LJNavigator.FileIO.IOService;
using Keyence.LJNavigator.IOService.ControllerIO;
using Keyence.LJNavigator.IOService.Utility;
using Xunit;

namespace Keyence.LJNavigator.Tests
{
    public class ControllerTests
    {
        [Fact]
        public void SearchListsTheControllersOfTheFileWithTheDuplicatedAddresses()
        {
            // The handler is attached just before RefreshDeviceList and detached right after, so
            // completed counts only this refresh, and exactly one completion is expected.
            Ui.Run(() =>
            {
                var manager = ControllerInfoManager.Instance;
                var completed = 0;
                EventHandler handler = (sender, e) => completed++;
                manager.RefreshDeviceListCompleted += handler;
                manager.RefreshDeviceList();
                manager.RefreshDeviceListCompleted -= handler;

                Assert.Equal(1, completed);
                Assert.True(manager.Initialized);
                // Seven controllers are listed, yet the two entries sharing one address appear
                // only once in DuplicatedIPList.
                Assert.Equal(7, manager.DeviceList.Count);
                Assert.Equal(new[] { IPAddress.Parse("192.0.2.20") }, manager.DuplicatedIPList);
                // Single requires exactly one controller flagged with a system error; that one has
                // no System configuration but still carries environment settings.
                var faulty = manager.DeviceList.Single(item => item.IsSystemError);
                Assert.Null(faulty.System);
                Assert.Equal("Faulty", faulty.Enviroment.Name);
                var lineA = manager.DeviceList.First();
                // The first listed controller reports its MAC as the system unique address and has
                // three info rows.
                Assert.Equal(lineA.MAC, lineA.System.UniqueAddress);
                Assert.Equal(3, lineA.System.InfoList.Count);
                // The manager's environment object must be a different instance from the one
                // Search returns, so editing one does not alter the other.
                Assert.NotSame(lineA.Enviroment, ControllerStandIn.Search().First().Enviroment);
            });
        }

        [Fact]
        public void ActiveDeviceStartsAsUsbAndSwitchesToAnEthernetController()
        {
            Ui.Run(() =>
            {
                var manager = ControllerInfoManager.Instance;
                // The active device is expected to be USB before any SetActiveDevice call.
                Assert.Equal(DeviceType.USB, manager.GetActiveDeviceParameter().DeviceType);
                var changed = 0;
                EventHandler handler = (sender, e) => changed++;
                manager.ActiveDeviceChanged += handler;
                // Switching to an Ethernet address with two port numbers must raise
                // ActiveDeviceChanged exactly once and make the first port the TCP command port.
                manager.SetActiveDevice(IPAddress.Parse("192.0.2.11"), 24691, 24692);
                manager.ActiveDeviceChanged -= handler;

                Assert.Equal(1, changed);
                Assert.Equal(DeviceType.Ether, manager.GetActiveDeviceParameter().DeviceType);
                Assert.Equal(IPAddress.Parse("192.0.2.11"), manager.GetActiveDeviceParameter().IPAddress);
                Assert.Equal(24691, manager.TCPCommandPort);
            });
        }

        [Fact]
        public void SentSettingsReachTheNetworkOnlyAfterReboot()
        {
            Ui.Run(() =>
            {
                Ui.Activate("192.0.2.10");
                // Item2 of the returned tuple is the environment settings of the active
                // controller.
                var settings = EquipmentManager.GetEnvironmentSettingDirect().Item2;
                settings.IP = "192.0.2.99";
                settings.Name = "Moved";

                Assert.Equal(ReturnCode.Success, EquipmentManager.SaveEnvironmentSettings(settings));
                // After saving, the new name already shows through Search, while the controller
                // still answers at its old address.
                Assert.Equal("Moved", ControllerStandIn.Search().First().Enviroment.Name);
                Assert.Equal(ReturnCode.Success, EquipmentManager.GetSystemConfig().Item1);

                // After Reboot the old active address answers Device_Not_Found, and Search lists
                // the controller at the new address instead.
                Assert.Equal(ReturnCode.Success, EquipmentManager.Reboot());
                Assert.Equal(ReturnCode.Device_Not_Found, EquipmentManager.GetSystemConfig().Item1);
                // The error code maps to its localized message through ErrorUtility.
                Assert.Equal(LocalizeResource.ErrorMsgDeviceNotFound, ErrorUtility.GetMessage(ReturnCode.Device_Not_Found));
                Assert.Contains(ControllerStandIn.Search(), item => item.IP.Equals(IPAddress.Parse("192.0.2.99")));
            });
        }

        [Fact]
        public void InitializeClearsTheProgramSettings()
        {
            Ui.Run(() =>
            {
                Ui.Activate("192.0.2.10");
                // Item3 of the dump holds the program settings; they must be non-empty at the
                // start so that clearing them can be seen.
                Assert.NotEmpty(EquipmentManager.GetControllerDump().Item3);

                Assert.Equal(ReturnCode.Success, EquipmentManager.ResetConfiguration());

                var dump = EquipmentManager.GetControllerDump();
                Assert.Empty(dump.Item3);
                // Resetting also returns the active program number to 0.
                Assert.Equal(0, dump.Item2.ActiveProgramNo);
            });
        }

        [Fact]
        public void ErrorStatusAndSystemErrorAndNoControllerAnswerWithTheirCodes()
        {
            Ui.Run(() =>
            {
                Ui.Activate("192.0.2.40");
                Assert.Equal(ControllerStatus.ErrorStatus, EquipmentManager.GetEnvironmentSettingDirect().Item3.ControllerStatus);
                Ui.Activate("192.0.2.30");
                Assert.Equal(ReturnCode.Command_Result_Error, EquipmentManager.GetSystemConfig().Item1);
                // Calling SetActiveDevice without arguments is expected to leave nothing
                // reachable, so Reboot reports Device_Not_Found.
                ControllerInfoManager.Instance.SetActiveDevice();
                Assert.Equal(ReturnCode.Device_Not_Found, EquipmentManager.Reboot());
            });
        }

        [Fact]
        public void BackupRestoresOntoAControllerWithTheSameUnits()
        {
            // GetTempFileName creates an empty file that SaveFile overwrites; it is deleted after
            // Ui.Run returns.
            var path = Path.GetTempFileName();
            Ui.Run(() =>
            {
                Ui.Activate("192.0.2.10");
                var dump = EquipmentManager.GetControllerDump();
                // SaveFile takes the active program number, the program settings and Item4 of the
                // dump, and Item1 of its result reports success.
                Assert.True(BackupFileManager.SaveFile(path, dump.Item2.ActiveProgramNo, dump.Item3, dump.Item4).Item1);

                Ui.Activate("192.0.2.11");
                var loaded = BackupFileManager.LoadFile(path, EquipmentManager.GetSystemConfig().Item2);
                // SetControllerDump takes the loaded settings from Item2 and the program number
                // from Item1.
                Assert.Equal(ReturnCode.Success, EquipmentManager.SetControllerDump(loaded.Item2, loaded.Item1));

                var restored = EquipmentManager.GetControllerDump();
                Assert.Equal(dump.Item3, restored.Item3);
                // The restored active program is expected to be 2.
                Assert.Equal(2, restored.Item2.ActiveProgramNo);
            });
            File.Delete(path);
        }

        [Fact]
        public void LoadFileRefusesMissingForeignAndOtherUnitsFiles()
        {
            var path = Path.GetTempFileName();
            Ui.Run(() =>
            {
                Ui.Activate("192.0.2.50");
                var press = EquipmentManager.GetSystemConfig().Item2;
                Ui.Activate("192.0.2.10");
                var dump = EquipmentManager.GetControllerDump();

                // A missing file yields null settings in Item1 and a non-empty message in Item3
                // instead of an exception.
                var missing = BackupFileManager.LoadFile(path + ".none", press);
                Assert.Null(missing.Item1);
                Assert.NotEmpty(missing.Item3);

                // Plain text that is not a backup is rejected with the invalid-file message.
                File.WriteAllText(path, "not a backup");
                Assert.Equal(LocalizeResource.ErrorMsgInvalidFile, BackupFileManager.LoadFile(path, press).Item3);

                BackupFileManager.SaveFile(path, 1, dump.Item3, dump.Item4);
                var otherUnits = BackupFileManager.LoadFile(path, press);
                Assert.Null(otherUnits.Item1);
                Assert.Equal(LocalizeResource.ErrorMsgUnitMismatch, otherUnits.Item3);
            });
            File.Delete(path);
        }
    }
}
