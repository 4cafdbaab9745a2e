/*
 * Drives EquipmentInfoForm the way a user would. Each test opens the form through WithShownForm,
 * selects tree nodes and clicks buttons found by control name, and answers every message box
 * through MessageBoxAnswerer. Nodes are found by the address at the start of their text, and once
 * a controller is made active its node's Tag holds the editable model. The tests check the tree
 * labels, the property grid and unit list, the send, close and initialize flows, and the
 * unsaved-edit query that the form answers through MessageManager.
 */
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Keyence.LJNavigator.Common;
using Keyence.LJNavigator.Communication;
using Keyence.LJNavigator.IOService.ControllerIO;
using Keyence.LJNavigator.Model;
using Keyence.LJNavigator.View;
using Xunit;

namespace Keyence.LJNavigator.Tests
{
    public class FormTests
    {
        private static void WithShownForm(System.Action<EquipmentInfoForm, TreeView> test)
        {
            Ui.Run(() =>
            {
                using (var form = new EquipmentInfoForm())
                {
                    using (var answerer = new MessageBoxAnswerer())
                    {
                        form.Show();
                        Ui.PumpUntil(() => answerer.Texts.Count == 1);
                        Assert.Contains("192.0.2.20", answerer.Texts[0]);
                    }
                    // The opening answerer is disposed before the body runs, so boxes raised later
                    // are captured only by answerers the body creates.
                    test(form, Ui.Find<TreeView>(form, "_equipmentTree"));
                }
            });
        }

        private static TreeNode Node(TreeView tree, string text)
        {
            return tree.Nodes[0].Nodes.Cast<TreeNode>().Single(node => node.Text.StartsWith(text));
        }

        private static EquipmentEnviromentEditable MakeActive(EquipmentInfoForm form, TreeView tree, string text)
        {
            // Selection comes before the click, and the Tag read afterwards is the editable model
            // that activation puts on the node.
            tree.SelectedNode = Node(tree, text);
            Ui.Find<Button>(form, "_btnActiveConnection").PerformClick();
            return (EquipmentEnviromentEditable)Node(tree, text).Tag;
        }

        private static bool AskUnsavedEdits()
        {
            var answer = false;
            // The form listens on EnviromentModifiedGroupKey and answers through the Action
            // callback; RaiseEvent must return true for the answer to count.
            Assert.True(MessageManager.RaiseEvent(EquipmentInfoForm.EnviromentModifiedGroupKey, null, new ViewActionEventArgs<bool> { Action = modified => answer = modified }));
            return answer;
        }

        [Fact]
        public void OpeningListsTheControllersByAddressAndSelectingOneShowsItsUnits()
        {
            WithShownForm((form, tree) =>
            {
                // Nodes are expected in address order, and the two duplicated entries are compared
                // by their address prefix only.
                Assert.Equal(new[] { "192.0.2.10(LineA)", "192.0.2.11(LineB)", "192.0.2.20", "192.0.2.20", "192.0.2.30(Faulty)", "192.0.2.40(Stopped)", "192.0.2.50(Press)" },
                    tree.Nodes[0].Nodes.Cast<TreeNode>().Select(node => node.Text.StartsWith("192.0.2.20") ? "192.0.2.20" : node.Text));

                tree.SelectedNode = Node(tree, "192.0.2.10");

                // A controller that is not active is shown as EquipmentEnviromentImmutable, and
                // sending stays disabled until a controller is made active.
                Assert.IsType<EquipmentEnviromentImmutable>(Ui.Find<PropertyGrid>(form, "_property").SelectedObject);
                var units = Ui.Find<ListView>(form, "_deviceInfo").Items.Cast<ListViewItem>();
                // The subitem texts of each unit row are joined with | for comparison.
                Assert.Equal(new[] { "Controller|MC-7000|C0001", "Head A|MH-70|H0001", "Extension unit|MX-7|X0001" },
                    units.Select(unit => string.Join("|", unit.SubItems.Cast<ListViewItem.ListViewSubItem>().Select(sub => sub.Text))));
                Assert.True(Ui.Find<Button>(form, "_btnActiveConnection").Enabled);
                Assert.False(Ui.Find<Button>(form, "_btnSendSetting").Enabled);
            });
        }

        [Fact]
        public void ActiveControllerIsEditedMarkedAndAskedAboutOnClose()
        {
            WithShownForm((form, tree) =>
            {
                var editable = MakeActive(form, tree, "192.0.2.11");
                Assert.Same(editable, Ui.Find<PropertyGrid>(form, "_property").SelectedObject);
                Assert.False(AskUnsavedEdits());

                // Editing the name through the model updates the node label with the new name and
                // an asterisk, and sets a bold font.
                editable.Name = "Renamed";

                var node = Node(tree, "192.0.2.11");
                Assert.Equal("192.0.2.11(Renamed)*", node.Text);
                Assert.True(node.NodeFont.Bold);
                Assert.True(AskUnsavedEdits());

                // The first close is answered No and keeps the form open; the second is answered
                // Yes and closes it, dropping the edit so the label returns to LineB.
                using (var answerer = new MessageBoxAnswerer("No", "Yes"))
                {
                    Ui.Find<Button>(form, "_btnClose").PerformClick();
                    Assert.True(form.Visible);
                    Ui.Find<Button>(form, "_btnClose").PerformClick();
                    Assert.False(form.Visible);
                    Assert.Equal(2, answerer.Texts.Count);
                }
                Assert.False(AskUnsavedEdits());
                Assert.Equal("192.0.2.11(LineB)", Node(tree, "192.0.2.11").Text);
            });
        }

        [Fact]
        public void SendingANameCompletesWithoutRebootAndAControllerInErrorGetsNothing()
        {
            WithShownForm((form, tree) =>
            {
                // A name-only change is sent with one confirmation box and is read back from the
                // controller afterwards.
                MakeActive(form, tree, "192.0.2.10").Name = "Sent";
                using (var answerer = new MessageBoxAnswerer())
                {
                    Ui.Find<Button>(form, "_btnSendSetting").PerformClick();
                    Assert.Equal(new[] { "The settings have been sent." }, answerer.Texts);
                }
                Assert.Equal("Sent", ControllerStandIn.Search().First().Enviroment.Name);

                MakeActive(form, tree, "192.0.2.40").Name = "Never";
                using (var answerer = new MessageBoxAnswerer())
                {
                    Ui.Find<Button>(form, "_btnSendSetting").PerformClick();
                    Assert.Contains("refused the command", answerer.Texts.Single());
                }
                Assert.Equal("Stopped", ControllerStandIn.Search()[5].Enviroment.Name);
            });
        }

        [Fact]
        public void SendingANewAddressRebootsAndReconnectsToIt()
        {
            WithShownForm((form, tree) =>
            {
                // An address change needs four boxes, answered Yes, OK, Yes, OK, after which the
                // new address is the active device and answers.
                MakeActive(form, tree, "192.0.2.11").IP = "192.0.2.12";
                using (var answerer = new MessageBoxAnswerer("Yes", "OK", "Yes", "OK"))
                {
                    Ui.Find<Button>(form, "_btnSendSetting").PerformClick();
                    Assert.Equal(4, answerer.Texts.Count);
                }
                Assert.Equal("192.0.2.12", ControllerInfoManager.Instance.GetActiveDeviceParameter().IPAddress.ToString());
                Assert.Equal(ReturnCode.Success, EquipmentManager.GetSystemConfig().Item1);
            });
        }

        [Fact]
        public void InitializeAsksTwiceAndClearsTheProgramSettings()
        {
            WithShownForm((form, tree) =>
            {
                MakeActive(form, tree, "192.0.2.10");
                tree.SelectedNode = Node(tree, "192.0.2.10");
                // The two initialize confirmations are answered Yes, then No, and the program
                // settings are expected to be cleared afterwards.
                using (var answerer = new MessageBoxAnswerer("Yes", "No"))
                {
                    Ui.Find<Button>(form, "_btnInitialize").PerformClick();
                    Assert.Equal(2, answerer.Texts.Count);
                }
                Assert.Empty(EquipmentManager.GetControllerDump().Item3);
            });
        }
    }
}
