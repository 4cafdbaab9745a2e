/*
 * Tests the smaller view pieces: ControllerListViewSorter ordering, the ControllerInfomation copy,
 * local network enumeration, and IPAddressControl with its UITypeEditor. EditorService supplies
 * the services a PropertyGrid host gives an editor: it returns itself for every service and passes
 * the dropped-down control to a callback that types into it, so EditValue runs without a visible
 * grid. Keystrokes are delivered by invoking the TextBox's protected methods through reflection,
 * so the control's own key handling runs.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using Keyence.LJNavigator.Common;
using Keyence.LJNavigator.Model;
using Keyence.LJNavigator.View;
using Xunit;

namespace Keyence.LJNavigator.Tests
{
    public class ViewTests
    {
        [Fact]
        public void SorterOrdersTheIPColumnByAddressAndTogglesOnTheSameColumn()
        {
            // Each row holds a name in column 0 and an address in column 1, and one address does
            // not parse.
            var rows = new[] { "192.0.2.10", "192.0.2.9", "not an address", "192.0.2.100" }
                .Select(ip => new ListViewItem(new[] { "name " + ip, ip })).ToArray();
            var sorter = new ControllerListViewSorter { IPColumNumber = 1 };
            sorter.Column = 1;

            // Addresses compare numerically, so .9 comes before .10 and .100, and the unparsable
            // value sorts after every address.
            Array.Sort(rows, sorter);
            Assert.Equal(new[] { "192.0.2.9", "192.0.2.10", "192.0.2.100", "not an address" }, rows.Select(row => row.SubItems[1].Text));

            // Setting Column to the column already sorted flips the order to Descending; choosing
            // another column resets it to Ascending.
            sorter.Column = 1;
            Array.Sort(rows, sorter);
            Assert.Equal(SortOrder.Descending, sorter.Order);
            Assert.Equal("not an address", rows[0].SubItems[1].Text);

            sorter.Column = 0;
            Array.Sort(rows, sorter);
            Assert.Equal(SortOrder.Ascending, sorter.Order);
            Assert.Equal("name 192.0.2.10", rows[0].Text);
        }

        [Fact]
        public void ControllerInfomationCopySharesNoAddressAndKnowsAnEmptyIP()
        {
            var info = new ControllerInfomation { Name = "LineA", IP = IPAddress.Parse("192.0.2.10") };
            // A default instance counts as having an empty IP.
            Assert.True(new ControllerInfomation().IsEmptyIP);
            Assert.False(info.IsEmptyIP);

            var copy = info.Copy();
            Assert.Equal(info.IP, copy.IP);
            // Copy creates new IPAddress objects, so replacing the copy's address below leaves the
            // original's intact.
            Assert.NotSame(info.IP, copy.IP);
            Assert.NotSame(info.Gateway, copy.Gateway);
            // An address built from 0 counts as empty.
            copy.IP = new IPAddress(0);
            Assert.True(copy.IsEmptyIP);
            Assert.False(info.IsEmptyIP);
        }

        [Fact]
        public void LocalNetworkSettingsLeaveOutLoopbackAndAddressesWithoutMask()
        {
            // Assert.All also passes when the machine reports no settings at all.
            Assert.All(LocalNetworkSearcher.GetAllLocalNetworkSettings(), settings =>
            {
                Assert.NotEqual(IPAddress.Loopback, settings.Address);
                Assert.NotEqual(IPAddress.Any, settings.SubnetMask);
            });
        }

        private sealed class EditorService : IWindowsFormsEditorService, IServiceProvider, ITypeDescriptorContext
        {
            /// <summary>
            /// Receives the IPAddressControl that the editor drops down and types into it in place
            /// of the user.
            /// </summary>
            private readonly Action<IPAddressControl> _edit;

            public EditorService(string property, Action<IPAddressControl> edit)
            {
                _edit = edit;
                // The editor finds out which property it edits from this descriptor, and that
                // choice decides the validation in the theory below.
                this.PropertyDescriptor = TypeDescriptor.GetProperties(typeof(EquipmentEnviromentEditable))[property];
            }

            public PropertyDescriptor PropertyDescriptor { get; }

            public IContainer Container => null;

            public object Instance => null;

            /// <summary>
            /// Returning this for every service type gives the editor the
            /// IWindowsFormsEditorService it asks for.
            /// </summary>
            public object GetService(Type serviceType) => this;

            public void DropDownControl(Control control)
            {
                // Returns as soon as the callback finishes, as if the user had closed the
                // drop-down.
                _edit((IPAddressControl)control);
            }

            public void CloseDropDown()
            {
            }

            public DialogResult ShowDialog(Form dialog) => DialogResult.None;

            public bool OnComponentChanging() => true;

            public void OnComponentChanged()
            {
            }
        }

        [Theory]
        [InlineData("IP", "192.0.2.10", "192.0.2.77", "192.0.2.77", false)]
        [InlineData("IP", "192.0.2.10", "0.0.0.0", "192.0.2.10", true)]
        [InlineData("SubnetMask", "255.255.255.0", "255.255.254.0", "255.255.254.0", false)]
        [InlineData("SubnetMask", "255.255.255.0", "255.0.255.0", "255.255.255.0", true)]
        [InlineData("Gateway", "192.0.2.1", "0.0.0.0", "0.0.0.0", false)]
        public void EditorReturnsTheEditedAddressOrWarnsAndKeepsTheOldOne(string property, string old, string typed, string expected, bool warns)
        {
            Ui.Run(() =>
            {
                var service = new EditorService(property, control => control.Text = typed);
                using (var answerer = new MessageBoxAnswerer())
                {
                    var editor = (UITypeEditor)service.PropertyDescriptor.GetEditor(typeof(UITypeEditor));
                    Assert.Equal(expected, editor.EditValue(service, service, old));
                    Assert.Equal(warns, answerer.Texts.Count == 1);
                }
            });
        }

        [Fact]
        public void DotTypedAfterAThirdDigitSeparatesTheOctetOnce()
        {
            Ui.Run(() =>
            {
                using (var form = new Form())
                {
                    var control = new IPAddressControl();
                    form.Controls.Add(control);
                    form.Show();
                    Func<string, string> type = typed =>
                    {
                        // Each run resets the text and selects the whole first field so that
                        // typing replaces it.
                        control.Text = "192.0.2.10";
                        var first = control.Controls.OfType<TextBox>().OrderBy(field => field.Left).First();
                        first.Focus();
                        first.SelectAll();
                        foreach (var character in typed)
                        {
                            // Focus is looked up for every character because the control moves it
                            // between fields while typing.
                            var focused = control.Controls.OfType<TextBox>().Single(field => field.Focused);
                            var message = Message.Create(focused.Handle, 0x0102, (IntPtr)character, IntPtr.Zero);
                            // Invoking the protected WndProc directly runs the TextBox handling of
                            // a message carrying the typed character, without a message loop.
                            typeof(TextBox).GetMethod("WndProc", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(focused, new object[] { message });
                        }
                        return control.Text;
                    };

                    // After the three-digit octet 192, the following dot is expected to advance
                    // only one field; the second case uses short octets.
                    Assert.Equal("192.0.2.12", type("192.0.2.12"));
                    Assert.Equal("10.1.1.1", type("10.1.1.1"));
                }
            });
        }

        [Fact]
        public void EditorRefusesAFirstOctetAboveTheIPRange()
        {
            Ui.Run(() =>
            {
                var refused = false;
                var service = new EditorService("IP", control =>
                {
                    var first = control.Controls.OfType<TextBox>().OrderBy(field => field.Left).First();
                    // With 22 in the first field and the caret at its end, a 4 would make 224;
                    // Handled set to true means the keystroke is refused.
                    first.Text = "22";
                    first.SelectionStart = 2;
                    var key = new KeyPressEventArgs('4');
                    typeof(TextBox).GetMethod("OnKeyPress", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(first, new object[] { key });
                    refused = key.Handled;
                    // The text is then set directly to an accepted address, which EditValue
                    // returns.
                    control.Text = "223.1.2.3";
                });

                Assert.Equal("223.1.2.3", new IPAddressEditor().EditValue(service, service, "192.0.2.10"));
                Assert.True(refused);
            });
        }
    }
}
