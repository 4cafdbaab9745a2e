/*
 * Checks the property-grid models for a controller's environment settings.
 * EquipmentEnviromentEditable validates each edit, warns through a message box and tracks changes
 * against an Original copy, while the type converters decide which rows show and which are
 * read-only. Each test builds a fresh DeviceInfoEx with NewInfo and sets values through
 * TypeDescriptor, the same way a PropertyGrid does. Apply wraps each set in Ui.Run and a
 * MessageBoxAnswerer, so any warning box is closed automatically and its text captured.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Net;
using Keyence.LJNavigator.Communication;
using Keyence.LJNavigator.Model;
using Xunit;

namespace Keyence.LJNavigator.Tests
{
    public class EquipmentEnviromentTests
    {
        /// <summary>
        /// Builds an Ethernet controller with valid static settings and an empty SystemConfig; each
        /// call returns new objects, so edits never leak between tests.
        /// </summary>
        private static DeviceInfoEx NewInfo()
        {
            return new DeviceInfoEx(new DeviceInfo { DeviceType = DeviceType.Ether, IP = IPAddress.Parse("192.0.2.10"), Name = "LineA", MAC = new MACAddress(new byte[] { 0, 0, 0x5E, 0, 0x53, 0x10 }) })
            {
                Enviroment = new EnvironmentSettings { Name = "LineA", IP = "192.0.2.10", SubnetMask = "255.255.255.0", Gateway = "192.0.2.1", BootMode = BootModeType.Static, CommandTCPPortNo = 24691, FastTCPPortNo = 24692, UDPPortNo = 24693, MTU = 1500 },
                System = new SystemConfig(),
            };
        }

        private static string Apply(EquipmentEnviromentEditable editable, string property, string value)
        {
            // Returns null when no message box appeared and the box text otherwise;
            // SingleOrDefault fails the test if more than one box is shown.
            string text = null;
            Ui.Run(() =>
            {
                using (var answerer = new MessageBoxAnswerer())
                {
                    // Setting through the property descriptor reaches the same path a PropertyGrid
                    // uses for typed text.
                    TypeDescriptor.GetProperties(editable)[property].SetValue(editable, value);
                    text = answerer.Texts.SingleOrDefault();
                }
            });
            return text;
        }

        /// <summary>
        /// Each case gives a property, a rejected value and a fragment the warning must contain.
        /// For example, 24692 for the command port equals the fast port set in NewInfo, so it is
        /// refused with "must differ".
        /// </summary>
        [Theory]
        [InlineData("Name", "A name that is longer than thirty-two bytes", "32 bytes")]
        [InlineData("IP", "0.0.0.0", "out of range")]
        [InlineData("IP", "192.0.2.255", "broadcast")]
        [InlineData("IP", "192.0.2.0", "network address")]
        [InlineData("SubnetMask", "255.0.255.0", "subnet mask is not valid")]
        [InlineData("SubnetMask", "255.255.255.254", "network address")]
        [InlineData("Gateway", "192.0.2.0", "network address")]
        [InlineData("TCPCommandPort", "24692", "must differ")]
        [InlineData("TCPFastPort", "0", "out of range")]
        [InlineData("MTU", "9217", "out of range")]
        public void RejectedValueWarnsAndKeepsTheOldValue(string property, string value, string warning)
        {
            var editable = new EquipmentEnviromentEditable(NewInfo());
            // The value is read back through the same descriptor, so the comparison uses the
            // displayed form.
            var before = TypeDescriptor.GetProperties(editable)[property].GetValue(editable);

            var text = Apply(editable, property, value);

            Assert.Contains(warning, text);
            Assert.Equal(before, TypeDescriptor.GetProperties(editable)[property].GetValue(editable));
            // A refused edit must leave Modified false, so the rejected value was never written.
            Assert.False(editable.Modified);
        }

        [Fact]
        public void AcceptedValueIsStoredAndMarksTheSettingsModified()
        {
            var editable = new EquipmentEnviromentEditable(NewInfo());
            string changed = null;
            // Records only the last property name raised.
            editable.PropertyChanged += (sender, e) => changed = e.PropertyName;

            Assert.Null(Apply(editable, "IP", "192.0.2.77"));

            Assert.Equal("192.0.2.77", editable.Info.Enviroment.IP);
            // Original keeps the value from construction, while Info.Enviroment carries the edit.
            Assert.Equal("192.0.2.10", editable.Original.IP);
            Assert.Equal("IP", changed);
            Assert.True(editable.Modified);
            // An address change counts as an Ethernet setting change, unlike the name change in
            // the next test.
            Assert.True(editable.EtherSettingsModified);
        }

        [Fact]
        public void NameChangeIsNoEthernetChangeAndResetRestoresIt()
        {
            var editable = new EquipmentEnviromentEditable(NewInfo());
            var name = TypeDescriptor.GetProperties(editable)["Name"];

            Assert.Null(Apply(editable, "Name", "Renamed"));

            Assert.True(editable.Modified);
            Assert.False(editable.EtherSettingsModified);
            // ShouldSerializeValue is true while the name differs from Original; ResetValue copies
            // the original back and clears Modified.
            Assert.True(name.ShouldSerializeValue(editable));
            name.ResetValue(editable);
            Assert.Equal("LineA", editable.Name);
            Assert.False(editable.Modified);
            Assert.False(name.ShouldSerializeValue(editable));
        }

        [Fact]
        public void AcceptChangesTakesTheEditsAsTheBaselineAndRejectChangesRestoresIt()
        {
            var info = NewInfo();
            var editable = new EquipmentEnviromentEditable(info);
            var notified = 0;
            editable.PropertyChanged += (sender, e) => notified++;

            // Modified becomes true even though the change goes straight to the settings object
            // and bypasses the editable's setters.
            editable.Info.Enviroment.MTU = 9000;
            Assert.True(editable.Modified);
            // AcceptChanges makes the current values the new Original and keeps the same Info
            // instance.
            editable.AcceptChanges();
            Assert.False(editable.Modified);
            Assert.Equal("9000", editable.Original.MTU);
            Assert.Same(info, editable.Info);

            editable.Info.Enviroment.MTU = 1500;
            // RejectChanges brings back the accepted 9000, not the constructed 1500, and gives
            // Info a settings object separate from Original's.
            editable.RejectChanges();
            Assert.False(editable.Modified);
            Assert.Equal("9000", editable.MTU);
            Assert.NotSame(editable.Original.Info.Enviroment, editable.Info.Enviroment);
            // Exactly two PropertyChanged notifications are expected across the two direct writes,
            // the accept and the reject.
            Assert.Equal(2, notified);
        }

        [Fact]
        public void ConverterLocksTheAddressRowsUnderBootpAndHidesItsHelperRows()
        {
            var editable = new EquipmentEnviromentEditable(NewInfo());
            editable.BOOTP = BootModeType.BOOTP;

            // With BrowsableAttribute.Yes as the filter only visible rows come back, so the helper
            // row BOOTPIsStatic is null.
            var rows = TypeDescriptor.GetConverter(editable).GetProperties(null, editable, new Attribute[] { BrowsableAttribute.Yes });

            Assert.True(rows["IP"].IsReadOnly);
            Assert.True(rows["SubnetMask"].IsReadOnly);
            Assert.True(rows["Gateway"].IsReadOnly);
            Assert.False(rows["Name"].IsReadOnly);
            Assert.Null(rows["BOOTPIsStatic"]);
            editable.BOOTP = BootModeType.Static;
            // The converter is asked again after the switch back to Static, and the IP row is no
            // longer read-only.
            Assert.False(TypeDescriptor.GetConverter(editable).GetProperties(null, editable, null)["IP"].IsReadOnly);
        }

        [Fact]
        public void ConverterHidesNameAndMacOfASystemErrorControllerAndEthernetRowsWithoutSettings()
        {
            var info = NewInfo();
            // A system-error controller with no SystemConfig hides its Name, MAC and Enviroment
            // rows and shows the rest read-only.
            info.System = null;
            info.IsSystemError = true;
            var converter = TypeDescriptor.GetConverter(typeof(EquipmentEnviromentImmutable));

            var rows = converter.GetProperties(null, new EquipmentEnviromentImmutable(info), new Attribute[] { BrowsableAttribute.Yes });
            Assert.Null(rows["Name"]);
            Assert.Null(rows["MAC"]);
            Assert.Null(rows["Enviroment"]);
            Assert.True(rows["MTU"].IsReadOnly);

            // Without environment settings only the IP row remains.
            info.Enviroment = null;
            rows = converter.GetProperties(null, new EquipmentEnviromentImmutable(info), new Attribute[] { BrowsableAttribute.Yes });
            Assert.Equal(new[] { "IP" }, rows.Cast<PropertyDescriptor>().Select(row => row.Name));
        }
    }
}
