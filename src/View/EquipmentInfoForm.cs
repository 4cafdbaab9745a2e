/*
 * Shows the connected measurement controllers in a tree, lets the user pick the active one, and
 * edits, sends, initializes, backs up and restores its environment settings. Device data comes
 * from the ControllerInfoManager singleton; its refresh and active-device events rebuild the tree
 * through RefresDeviceList, which also decides which node holds the single editable environment.
 * TargetEnviroment holds the only editable copy, and each tree node's Tag holds either that copy
 * or a read-only wrapper. Every controller command follows the same order: check the connected
 * unit's address, stop monitoring, read its status, then run the command in a progress dialog.
 * Closing hides the form rather than disposing it, so the same instance and its event
 * subscriptions are reused.
 */
using Keyence.LJNavigator.Common;
using Keyence.LJNavigator.Common.Utility;
using Keyence.LJNavigator.Communication;
using Keyence.LJNavigator.Equipments.Properties;
using Keyence.LJNavigator.IOService.ControllerIO;
using Keyence.LJNavigator.IOService.Utility;
using Keyence.LJNavigator.Model;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Net;
using System.Reflection;
using System.Security.Permissions;
using System.Text;
using System.Windows.Forms;
using Keyence.LJNavigator.FileIO.IOService;
using System.Globalization;
using System.IO;
using System.Threading;

namespace Keyence.LJNavigator.View
{
	/// <summary>
	/// A form for viewing/setting settings.
	/// </summary>
	public class EquipmentInfoForm : Form
	{

		/// <summary>
		/// Key under which EnviromentModified is registered with MessageManager, so other code can
		/// ask whether unsaved edits exist without holding a reference to this form.
		/// </summary>
		public static readonly string EnviromentModifiedGroupKey = "EnviromentModifiedGroupKey";
		/// <summary>
		/// Constants 32 to 39 are indexes into _imageList and follow the order of the SetKeyName
		/// calls in InitializeComponent; reordering either side changes which icon each node shows.
		/// </summary>
		private const int UsbConnection = 0;
		private const int EthernetConnection = 1;
		private const int Controller = 2;
		private const int ActiveController = 3;
		private const int SystemError = 4;
		private const int ActiveSystemError = 5;
		private const int ActiveNotFound = 6;
		private const int DummyImage = 7;
		/// <summary>
		/// Column count of _deviceInfo when the version column is present; the designer creates
		/// three columns, so four means the version column was inserted at
		/// DeviceVersionColumnIndex.
		/// </summary>
		private const int MaxColumnNumber = 4;
		private const int DeviceVersionColumnIndex = 1;
		private const string TreeViewNodeFormat = "{0}({1})";
		private const string TreeViewNodeEditMark = "*";
		/// <summary>
		/// Pads the version number to five digits before FormatDeviceVersionString inserts the
		/// separators.
		/// </summary>
		private const string VersionConvertFormat = "00000";
		private const string VersionConvertSeparator = ".";

		private const string UnknownDeviceName = "???";

		private IContainer components;
		private Button _btnRefreshTree;
		private Button _btnActiveConnection;
		private Label label1;
		private SplitContainer _splitContainer;
		private TreeView _equipmentTree;
		private PropertyGrid _property;
		private ImageList _imageList;
		private ContextMenuStrip _contextMenu;
		private ToolStripMenuItem _activeConnectionToolStripMenuItem;
		private GroupBox _groupBox1;
		private FixColumnWidthListView _deviceInfo;
		private ColumnHeader _columnHeader1;
		private ColumnHeader _columnHeader3;
		private GroupBox _groupBox2;
		private Button _btnSendSetting;
		private Button _btnInitialize;
		private Button _btnBackup;
		private Button _btnRestore;
		private Button _btnClose;
		private ToolStripMenuItem _refreshToolStripMenuItem;
		private SaveFileDialog _saveFileDialog;
		private OpenFileDialog _openFileDialog;
		private Panel _dummyPanel;
		private ColumnHeader _columnHeader4;

		/// <summary>
		/// Root nodes created once in the constructor and reused; refreshes clear only their
		/// children.
		/// </summary>
		private TreeNode UsbNode { get; }
		private TreeNode EtherNode { get; }

		/// <summary>
		/// Backing field for the single editable environment, used by the active non-error
		/// controller; null when no such controller has been loaded or after a refresh with no
		/// pending edits.
		/// </summary>
		private EquipmentEnviromentEditable _targetEnviroment;
		private EquipmentEnviromentEditable TargetEnviroment
		{
			get
			{
				return _targetEnviroment;
			}
			// Moves the PropertyChanged subscription from the old object to the new one, so only
			// edits to the current environment rebuild the tree and the old object no longer calls
			// back into this form.
			set
			{
				if (_targetEnviroment != null)
				{
					_targetEnviroment.PropertyChanged -= TargetEnviroment_PropertyChanged;
				}

				_targetEnviroment = value;
				if (_targetEnviroment != null)
				{
					value.PropertyChanged += TargetEnviroment_PropertyChanged;
				}
			}
		}

		public bool NeedBackupFocus { get; set; }

		/// <summary>
		/// Called from the Shown handler when NeedBackupFocus is set; clears the flag so the focus
		/// request happens once.
		/// </summary>
		public void BackupButtonFocus()
		{
			_btnBackup.Focus();
			NeedBackupFocus = false;
		}
		/// <summary>
		/// Rebuilds the tree on every property edit so the bold font and "*" mark on the active
		/// node match the Modified state.
		/// </summary>
		private void TargetEnviroment_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			RefresDeviceList();
		}

		/// <summary>
		/// Creates an instance.
		/// </summary>
		public EquipmentInfoForm()
		{
			InitializeComponent();
			_equipmentTree.TreeViewNodeSorter = Comparer<TreeNode>.Create((x, y) =>
			{
				if (x.Level == 0)
				{
					return x.ImageIndex - y.ImageIndex;
				}

				int result = 0;
				var left = (EquipmentEnviroment)x.Tag;
				var right = (EquipmentEnviroment)y.Tag;

				if ((left == null) && (right == null))
				{
					result = 0;
				}
				else if ((left != null) && (right == null))
				{
					result = -1;
				}
				else if (left == null)
				{
					result = 1;
				}
				else
				{
					byte[] leftBytes = left.Info.IP.GetAddressBytes();
					byte[] rightBytes = right.Info.IP.GetAddressBytes();
					result = leftBytes.Length - rightBytes.Length;

					if (result == 0)
					{
						for (int index = 0; index < leftBytes.Length; ++index)
						{
							result = leftBytes[index] - rightBytes[index];
							if (result != 0)
							{
								break;
							}
						}
					}
				}

				return result;
			});

			Icon = CommonResource.EquipmentInfoIcon;
			_equipmentTree.Nodes.Clear();
			UsbNode = _equipmentTree.Nodes.Add(LocalizeResource.DefineMsgUSB);
			UsbNode.ImageIndex = UsbConnection;
			UsbNode.SelectedImageIndex = UsbConnection;
			EtherNode = _equipmentTree.Nodes.Add(LocalizeResource.DefineMsgEthernet);
			EtherNode.ImageIndex = EthernetConnection;
			EtherNode.SelectedImageIndex = EthernetConnection;
			// The USB root is detached from the tree, so only the Ethernet root is shown; UsbNode
			// still collects USB children, but they are not displayed.
			_equipmentTree.Nodes.Remove(UsbNode);

			_equipmentTree.Sort();
			SetControllerNotFoundMessage();
			_equipmentTree.ExpandAll();

			// Both events run the same rebuild, so switching the active device and finishing a
			// device scan both redraw the tree; Dispose removes these handlers.
			ControllerInfoManager.Instance.RefreshDeviceListCompleted += Instance_RefreshDeviceListCompleted;
			ControllerInfoManager.Instance.ActiveDeviceChanged += Instance_RefreshDeviceListCompleted;
			MessageManager.RegisterEventHandler<ViewActionEventArgs<bool>>(EnviromentModifiedGroupKey, EnviromentModified);

			_saveFileDialog.AddExtension = false;
			_saveFileDialog.OverwritePrompt = false;
			_saveFileDialog.SupportMultiDottedExtensions = false;
			// Validates the chosen name before the dialog closes. The backup extension is appended
			// when missing (case-insensitive check), and because OverwritePrompt is off, the
			// overwrite question is asked here against the final name. Answering anything but Yes
			// keeps the dialog open. An IOException is reported and also keeps the dialog open.
			_saveFileDialog.FileOk +=
				(s, ea) =>
					{
						try
						{
							if (Path.GetExtension(_saveFileDialog.FileName).ToLower()
								!= Literals.PrivateDefineBatckupFileExtention.ToLower())
							{
								_saveFileDialog.FileName +=
									Literals.PrivateDefineBatckupFileExtention;
							}
							if (File.Exists(_saveFileDialog.FileName))
							{
								ea.Cancel = (MessageForm
									.Show(
										this,
										string.Format(
											Literals.WarningMsgFileExists,
											_saveFileDialog.FileName),
										Literals.DefineFileSaveCaption,
										MessageBoxButtons.YesNo,
										MessageBoxIcon.Warning,
										MessageBoxDefaultButton.Button1)) != DialogResult.Yes;
							}
						}
						catch (IOException exception)
						{
							MessageForm.Show(
								this,
								exception.Message,
								Application.ProductName,
								MessageBoxButtons.OK,
								MessageBoxIcon.Error,
								MessageBoxDefaultButton.Button1,
								true);
							ea.Cancel = true;
						}
					};

			_saveFileDialog.DefaultExt = Literals.PrivateDefineBatckupFileExtention;
			_saveFileDialog.Filter = Resources.ControllerBackupFileFilterString;
		}

		/// <summary>
		/// Answers a MessageManager query by calling the supplied callback with true only when an
		/// editable environment exists and has unsaved changes.
		/// </summary>
		private void EnviromentModified(object sender, ViewActionEventArgs<bool> e)
		{
			bool state = (TargetEnviroment != null) && TargetEnviroment.Modified;
			e.Action(state);
		}

		/// <summary>
		/// Releases all used resources.
		/// </summary>
		/// <param name="disposing">set true to release also managed resources.</param>
		protected override void Dispose(bool disposing)
		{
			// The singleton event sources outlive this form, so their handlers must be removed
			// here; otherwise they keep the form alive and call into disposed controls.
			if (disposing)
			{
				MessageManager.RemoveEventHandler(EnviromentModifiedGroupKey);
				ControllerInfoManager.Instance.RefreshDeviceListCompleted -= Instance_RefreshDeviceListCompleted;
				ControllerInfoManager.Instance.ActiveDeviceChanged -= Instance_RefreshDeviceListCompleted;

				if (components != null)
				{
					components.Dispose();
				}
			}

			base.Dispose(disposing);
		}

		/// <summary>
		/// Refresh device list.
		/// </summary>
		private void RefresDeviceList()
		{
			// Rebuilds both device lists from ControllerInfoManager.DeviceList. The active
			// parameter and the current selection are captured before the nodes are cleared, so
			// the same device, matched by device type and MAC, can be selected again. If nothing
			// was selected, the editable (active) node is chosen. When no listed device matches
			// the active connection, a gray placeholder with the ActiveNotFound icon is added for
			// it. Redraw is paused for the whole rebuild and resumed in finally, even when an
			// exception occurs.
			IDeviceOpenParameter activeDeviceParam = ControllerInfoManager.Instance.GetActiveDeviceParameter();
			EquipmentEnviroment selectedEnviroment = GetSelectedNodeEnviroment();

			_equipmentTree.SelectedNode = null;
			bool activeFound = false;

			_splitContainer.PauseRedraw();
			try
			{
				UsbNode.Nodes.Clear();
				EtherNode.Nodes.Clear();
				_deviceInfo.Items.Clear();

				foreach (var item in ControllerInfoManager.Instance.DeviceList)
				{
					var node = CreateDeviceTreeNode(item);

					if (IsActiveContorller(item))
					{
						activeFound = true;

						// An active controller in system error gets a read-only wrapper and clears
						// TargetEnviroment, so no edits can be sent to it.
						if (item.IsSystemError)
						{
							node.ImageIndex = ActiveSystemError;
							node.SelectedImageIndex = ActiveSystemError;
							node.Tag = new EquipmentEnviromentImmutable(item);
							TargetEnviroment = null;
							_property.SelectedObject = node.Tag;
						}
						else
						{
							node.ImageIndex = ActiveController;
							node.SelectedImageIndex = ActiveController;
							// The existing editable copy is kept while it still refers to the same
							// device type and MAC and has an environment loaded; this keeps
							// unsaved edits across refreshes. Otherwise a new copy is made from
							// the fresh device info.
							if ((TargetEnviroment == null)
								|| (TargetEnviroment.Info.Enviroment == null)
								|| (TargetEnviroment.Info.DeviceType != item.DeviceType)
								|| (TargetEnviroment.MAC != item.MAC))
							{
								TargetEnviroment = new EquipmentEnviromentEditable(item);
								_property.SelectedObject = TargetEnviroment;
							}
							node.Tag = TargetEnviroment;
							if (TargetEnviroment.Modified)
							{
								node.NodeFont = new Font(_equipmentTree.Font, FontStyle.Bold);
								node.Text += TreeViewNodeEditMark;
							}

							// System information is copied on every refresh, even into a reused
							// editable copy, so the device list below reflects the latest scan.
							TargetEnviroment.Info.System = item.System;
						}
					}
					else
					{
						if (item.IsSystemError)
						{
							node.ImageIndex = SystemError;
							node.SelectedImageIndex = SystemError;
						}
						else
						{
							node.ImageIndex = Controller;
							node.SelectedImageIndex = Controller;
						}
						node.Tag = new EquipmentEnviromentImmutable(item);
					}

					if ((selectedEnviroment == null) && (node.Tag is EquipmentEnviromentEditable))
					{
						_equipmentTree.SelectedNode = node;
					}
					else if ((selectedEnviroment != null)
						&& (selectedEnviroment.Info.DeviceType == item.DeviceType)
						&& (selectedEnviroment.Info.MAC == item.MAC))
					{
						_equipmentTree.SelectedNode = node;
					}
				} // foreach

				if (!activeFound)
				{
					TreeNode subnode;

					if (activeDeviceParam.DeviceType == DeviceType.USB)
					{
						subnode = UsbNode.Nodes.Add(LocalizeResource.DefineMsgUSB);
						subnode.ForeColor = Color.Gray;
					}
					else
					{
						subnode = EtherNode.Nodes.Add(
							string.Format(
								CultureInfo.CurrentCulture,
								TreeViewNodeFormat,
								activeDeviceParam.IPAddress.ToString(),
								UnknownDeviceName));
						subnode.ForeColor = Color.Gray;
					}
					subnode.ImageIndex = ActiveNotFound;
					subnode.SelectedImageIndex = ActiveNotFound;
					// The placeholder's Tag carries the active connection's type and IP with an
					// empty MAC, so the node can still be selected and compared, but its System is
					// unset and connect/initialize stay disabled for it.
					subnode.Tag = new EquipmentEnviromentImmutable(
						new DeviceInfoEx(
							new DeviceInfo
							{
								DeviceType = activeDeviceParam.DeviceType,
								IP = activeDeviceParam.IPAddress,
								Name = UnknownDeviceName,
								MAC = MACAddress.Empty
							}));
				}

				// Sort reorders the nodes, so the selection chosen above is read back and
				// reassigned after sorting.
				TreeNode last = _equipmentTree.SelectedNode;
				_equipmentTree.Sort();
				_equipmentTree.SelectedNode = last;
				RefreshButtons();
				SetControllerNotFoundMessage();
				_equipmentTree.ExpandAll();
			}
			finally
			{
				_splitContainer.ResumeRedraw();
			}
		}

		/// <summary>
		/// Returns null for no selection and for placeholder nodes, whose Tag is null.
		/// </summary>
		private EquipmentEnviroment GetSelectedNodeEnviroment()
		{
			if (_equipmentTree.SelectedNode != null)
			{
				return _equipmentTree.SelectedNode.Tag as EquipmentEnviroment;
			}
			else
			{
				return null;
			}
		}

		/// <summary>
		/// Copies the selected node's environment into every DeviceList entry with the same type
		/// and MAC. Requires a selected node whose Tag is an EquipmentEnviroment.
		/// </summary>
		private void SetSelectedNodeEnviroment()
		{
			SetTargetNodeEnvironment(GetSelectedNodeEnviroment().Info);
		}

		/// <summary>
		/// Used after the user accepts a different unit at the active connection: every entry
		/// matching the active connection takes the new MAC, also as the system unique address, and
		/// the editable copy is accepted and pushed back to DeviceList.
		/// </summary>
		private void SetSelectedNodeMacAddress(MACAddress mac)
		{
			foreach (DeviceInfoEx item in ControllerInfoManager.Instance.DeviceList)
			{
				if (IsActiveContorller(item))
				{
					item.MAC = mac;
					if (item.System != null)
					{
						item.System.UniqueAddress = mac;
					}
					TargetEnviroment.AcceptChanges();
					SetSelectedNodeEnviroment();
					_property.SelectedObject = TargetEnviroment;
				}
			}
		}

		/// <summary>
		/// USB nodes show the environment name or a generic USB label. Ethernet nodes show
		/// "IP(name)", or the bare IP when no environment was read.
		/// </summary>
		private TreeNode CreateDeviceTreeNode(DeviceInfoEx item)
		{
			TreeNode node;

			if (item.DeviceType == DeviceType.USB)
			{
				if (item.Enviroment != null)
				{
					node = UsbNode.Nodes.Add(item.Enviroment.Name);
				}
				else
				{
					node = UsbNode.Nodes.Add(LocalizeResource.DefineMsgUSB);
				}
			}
			else
			{
				if (item.Enviroment != null)
				{
					node = EtherNode.Nodes.Add(
						string.Format(
							CultureInfo.CurrentCulture,
							TreeViewNodeFormat,
							item.IP.ToString(),
							item.Enviroment.Name));
				}
				else
				{
					node = EtherNode.Nodes.Add(item.IP.ToString());
				}
			}

			return node;
		}

		/// <summary>
		/// USB devices match any active USB connection. Ethernet devices match by IP alone; ports
		/// are not compared. Returns false when no active parameter exists.
		/// </summary>
		private bool IsActiveContorller(DeviceInfoEx item)
		{
			var param = ControllerInfoManager.Instance.GetActiveDeviceParameter();

			return (param != null) && (((item.DeviceType == DeviceType.USB) && (param.DeviceType == DeviceType.USB))
				|| ((item.DeviceType == DeviceType.Ether) && item.IP.Equals(param.IPAddress)));
		}

		/// <summary>
		/// Adds a "not found" child with a blank icon and no Tag to an empty root. Because the Tag
		/// is null, selecting this child enables no buttons.
		/// </summary>
		private void SetControllerNotFoundMessage()
		{
			if (UsbNode.Nodes.Count == 0)
			{
				TreeNode subnode = UsbNode.Nodes.Add(LocalizeResource.DefineMsgControllerNotFound);
				subnode.ImageIndex = DummyImage;
				subnode.SelectedImageIndex = DummyImage;
			}

			if (EtherNode.Nodes.Count == 0)
			{
				TreeNode subnode = EtherNode.Nodes.Add(LocalizeResource.DefineMsgControllerNotFound);
				subnode.ImageIndex = DummyImage;
				subnode.SelectedImageIndex = DummyImage;
			}
		}

		private static string GetDeviceName(DeviceID deviceID)
		{
			switch (deviceID)
			{
				case DeviceID.Controller:
					return LocalizeResource.DefineMsgController;
				case DeviceID.HeadA:
					return LocalizeResource.DefineMsgHeadA;
				case DeviceID.ExtendUnit:
					return LocalizeResource.DefineMsgExtendUnit;
				case DeviceID.DisplayUnit:
					return LocalizeResource.DefineMsgDisplayUnit;
				default:
					return LocalizeResource.DefineMsgUnknownDevice;
			}
		}

		/// <summary>
		/// Lists each duplicated IP on its own line, indented with a U+3000 space, inside one
		/// warning; nothing is shown when the list is empty.
		/// </summary>
		private void ShowDuplicatedIPList()
		{
			if (0 < ControllerInfoManager.Instance.DuplicatedIPList.Length)
			{
				var builder = new StringBuilder();
				foreach (var ip in ControllerInfoManager.Instance.DuplicatedIPList)
				{
					builder.AppendLine("\u3000" + ip);
				}
				var message = string.Format(LocalizeResource.WarningMsgDuplicatedIP, builder.ToString());
				MessageForm.Show(
					this,
					message,
					Application.ProductName,
					MessageBoxButtons.OK,
					MessageBoxIcon.Warning);
			}
		}

		/// <summary>
		/// A user cancel stays silent. Command_Result_Error goes through the system-error display,
		/// and every other code becomes a plain error box naming the action.
		/// </summary>
		private void ShowErrorUnlessCancelled(ReturnCode result, string actionName)
		{
			if (result != ReturnCode.Cancel)
			{
				string message = string.Format(CultureInfo.CurrentCulture, LocalizeResource.WarningMsgActionError, actionName, ErrorUtility.GetMessage(result));
				if (result == ReturnCode.Command_Result_Error)
				{
					ErrorUtility.ShowSystemErrorMessage(this, true, message);
				}
				else
				{
					MessageForm.Show(this, message, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
				}
			}
		}

		private void Instance_RefreshDeviceListCompleted(object sender, EventArgs e)
		{
			RefresDeviceList();
		}

		/// <summary>
		/// The node under the mouse, not the selected node, decides the menu. Device nodes (level
		/// 1) show "make active", enabled only when the node has an environment and is not already
		/// active. Anywhere else shows only "refresh".
		/// </summary>
		private void _contextMenu_Opening(object sender, CancelEventArgs e)
		{
			var node
				= _equipmentTree.GetNodeAt(_equipmentTree.PointToClient(Control.MousePosition));
			if ((node != null) && (node.Level == 1))
			{
				var env = node.Tag as EquipmentEnviroment;
				var param = ControllerInfoManager.Instance.GetActiveDeviceParameter();
				bool isActive = (env != null) && (((env.Info.DeviceType == DeviceType.USB) && (env.Info.DeviceType == param.DeviceType))
					|| ((env.Info.DeviceType != DeviceType.USB) && (env.Info.DeviceType == param.DeviceType) && env.Info.IP.Equals(param.IPAddress)));

				_activeConnectionToolStripMenuItem.Enabled = (env != null) && !isActive;
				_activeConnectionToolStripMenuItem.Visible = true;
				_refreshToolStripMenuItem.Visible = false;
			}
			else
			{
				_activeConnectionToolStripMenuItem.Visible = false;
				_refreshToolStripMenuItem.Visible = true;
			}
		}

		/// <summary>
		/// A right click selects the clicked node first. The context menu item's handler works on
		/// SelectedNode, so without this it would act on whichever node was selected before.
		/// </summary>
		private void _equipmentTree_MouseClick(object sender, MouseEventArgs e)
		{
			if ((e.Button & MouseButtons.Right) == MouseButtons.Right)
			{
				var node = _equipmentTree.GetNodeAt(e.X, e.Y);
				if (node != null)
				{
					_equipmentTree.SelectedNode = node;
				}
			}
		}

		/// <summary>
		/// PerformClick does nothing while the button is disabled, so double-clicking only switches
		/// devices when RefreshButtons allowed it.
		/// </summary>
		private void _equipmentTree_MouseDoubleClick(object sender, MouseEventArgs e)
		{
			_btnActiveConnection.PerformClick();
		}

		private void _equipmentTree_AfterSelect(object sender, TreeViewEventArgs e)
		{
			RefreshButtons();
		}

		/// <summary>
		/// Recomputes the property grid, button states and device list for the selected node. The
		/// grid keeps the editable object when it is already showing one and the selection is
		/// editable, so an edit in progress is not reset. Connect needs an inactive node with
		/// system info. Initialize needs the active node with system info. Send, backup and restore
		/// need the editable node outside system error. The device list shows the version column
		/// only while it has MaxColumnNumber columns.
		/// </summary>
		private void RefreshButtons()
		{
			EquipmentEnviroment env =
				((_equipmentTree.SelectedNode == null)
				? null : _equipmentTree.SelectedNode.Tag as EquipmentEnviroment);

			bool editable = env is EquipmentEnviromentEditable;
			var param = ControllerInfoManager.Instance.GetActiveDeviceParameter();
			bool isActive = (env != null) && (((param.DeviceType == DeviceType.USB) && (env.Info.DeviceType == param.DeviceType))
				|| ((param.DeviceType != DeviceType.USB) && (env.Info.DeviceType == param.DeviceType) && env.Info.IP.Equals(param.IPAddress)));

			if (!((_property.SelectedObject is EquipmentEnviromentEditable) && editable))
			{
				_property.SelectedObject = env;
				_property.ExpandAllGridItems();
			}

			_deviceInfo.Items.Clear();

			_btnActiveConnection.Enabled = (env != null) && (!isActive) && (env.Info.System != null);
			_btnInitialize.Enabled = (env != null) && isActive && (env.Info.System != null);
			bool isOnline = (env != null) && editable && !env.Info.IsSystemError;
			_btnSendSetting.Enabled = isOnline;
			_btnBackup.Enabled = isOnline;
			_btnRestore.Enabled = isOnline;

			if ((env != null) && (env.Info.System != null))
			{
				foreach (SystemInfo info in env.Info.System.InfoList)
				{
					ListViewItem item;

					if (_deviceInfo.Columns.Count == MaxColumnNumber)
					{
						string versionString = FormatDeviceVersionString(info.Version);

						item = new ListViewItem(
							new string[]
							{
								GetDeviceName(info.ID),
								versionString,
								info.TypeName,
								info.SerialNo
							});
					}
					else
					{
						item = new ListViewItem(
							new string[]
							{
								GetDeviceName(info.ID),
								info.TypeName,
								info.SerialNo
							});
					}

					_deviceInfo.Items.Add(item);
				}
			}
		}

		/// <summary>
		/// The second Insert uses the length of the unmodified string, because versionString is
		/// reassigned only after both calls. Example: 10203 becomes "10203", then "102.03" (insert
		/// at 3), then "1.02.03" (insert at 1). A value of 123 becomes "0.01.23".
		/// </summary>
		private static string FormatDeviceVersionString(int infoVersion)
		{
			string versionString = infoVersion.ToString(VersionConvertFormat, CultureInfo.CurrentCulture);

			versionString = versionString
				.Insert(versionString.Length - 2, VersionConvertSeparator)
				.Insert(versionString.Length - 4, VersionConvertSeparator);

			return versionString;
		}

		/// <summary>
		/// Acts only on nodes with device info: USB, or Ethernet with an IP. Pending edits must be
		/// discarded with the user's consent before switching.
		/// </summary>
		private void _btnActiveConnection_Click(object sender, EventArgs e)
		{
			if (_equipmentTree.SelectedNode == null)
			{
				return;
			}

			var target = _equipmentTree.SelectedNode.Tag as EquipmentEnviroment;
			if (target == null)
			{
				return;
			}
			if (target.Info == null)
			{
				return;
			}
			if ((target.Info.DeviceType == DeviceType.USB)
				|| ((target.Info.DeviceType == DeviceType.Ether) && (target.Info.IP != null)))
			{
				bool modified = (TargetEnviroment != null) && TargetEnviroment.Modified;

				if (modified)
				{
					if (MessageForm.Show(
						this,
						LocalizeResource.QuestionMsgPurgeAndChange,
						Application.ProductName,
						MessageBoxButtons.YesNo,
						MessageBoxIcon.Question) != DialogResult.Yes)
					{
						return;
					}
				}

				RejectAndChangeDevice(target, modified);
			}
		}

		/// <summary>
		/// Rolls back edits and writes the original environment back into DeviceList before
		/// replacing the editable copy. The switch runs under a progress dialog; the
		/// ActiveDeviceChanged event that follows rebuilds the tree.
		/// </summary>
		private void RejectAndChangeDevice(EquipmentEnviroment target, bool isModified)
		{
			if (isModified)
			{
				TargetEnviroment.RejectChanges();
				SetTargetNodeEnvironment(TargetEnviroment.Info);
			}

			TargetEnviroment = new EquipmentEnviromentEditable(target.Info);


			if (target.Info.DeviceType == DeviceType.USB)
			{
				ProgressForm.ShowProgress(
					this,
					() => ControllerInfoManager.Instance.SetActiveDevice());
			}
			else
			{
				ProgressForm.ShowProgress(
					this,
					() =>
						ControllerInfoManager.Instance.SetActiveDevice(
							target.Info.IP,
							target.Info.TCPCommandPort,
							target.Info.TCPFastPort));
			}
		}

		/// <summary>
		/// Updates every DeviceList entry whose type and MAC match, so duplicates share the same
		/// environment object.
		/// </summary>
		private static void SetTargetNodeEnvironment(DeviceInfoEx target)
		{
			foreach (DeviceInfoEx item in ControllerInfoManager.Instance.DeviceList)
			{
				if ((target.DeviceType == item.DeviceType)
					&& (target.MAC == item.MAC))
				{
					item.Enviroment = target.Enviroment;
				}
			}
		}

		/// <summary>
		/// Function is overridden.
		/// </summary>
		/// <param name="msg">Windows Message</param>
		/// <param name="keyData">key</param>
		/// <returns>true if processing is completed.</returns>
		[SecurityPermission(SecurityAction.LinkDemand, Flags = SecurityPermissionFlag.UnmanagedCode)]
		protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
		{
			// While a progress dialog is open, all command keys are consumed, so F5 and Escape
			// cannot start a refresh or close the form mid-operation.
			if (ProgressForm.IsShown(this))
			{
				Logger.LogCommonComment(MethodBase.GetCurrentMethod().ToString(), "Progress is Shown!! Abort ProcessCmdKey!!");
				return true;
			}

			var keyEvent = new KeyEventArgs(keyData);

			if (keyEvent.KeyCode == Keys.F5)
			{
				_btnRefreshTree.PerformClick();
				return true;
			}
			if (keyEvent.KeyCode == Keys.Escape)
			{
				_btnClose.PerformClick();
				return true;
			}

			return base.ProcessCmdKey(ref msg, keyData);
		}

		/// <summary>
		/// Monitoring must stop before scanning; if the user declines, nothing changes. The
		/// editable copy is dropped only when it has no edits, so pending changes survive the
		/// rescan.
		/// </summary>
		private void _btnRefreshTree_Click(object sender, EventArgs e)
		{
			if (!ControllerInfoManager.Instance.MainMonitor.StopMonitoringWithConfirmAndProgress(this))
			{
				return;
			}

			_equipmentTree.PauseRedraw();
			try
			{
				UsbNode.Nodes.Clear();
				EtherNode.Nodes.Clear();
				SetControllerNotFoundMessage();

				if ((TargetEnviroment != null) && !TargetEnviroment.Modified)
				{
					TargetEnviroment = null;
				}

				_deviceInfo.Items.Clear();

				// In this mode each refresh toggles the version column: it is inserted at index 1
				// when absent and removed when present.
				if (PressButtonChecker.IsSecretMode())
				{
					if (_deviceInfo.Columns.Count == (MaxColumnNumber - 1))
					{
						var versionColumn = new ColumnHeader();
						versionColumn.Text = LocalizeResource.DefineMsgColumnsTitleVersion;

						_deviceInfo.Columns.Insert(DeviceVersionColumnIndex, versionColumn);
						_deviceInfo.AutoResizeColumns(ColumnHeaderAutoResizeStyle.None);
					}
					else if (_deviceInfo.Columns.Count == MaxColumnNumber)
					{
						_deviceInfo.Columns.RemoveAt(DeviceVersionColumnIndex);
					}
				}
			}
			finally
			{
				_equipmentTree.ResumeRedraw();
			}

			// After the synchronous rescan finishes, duplicated addresses found by it are
			// reported.
			ProgressForm.ShowProgress(
				this,
				LocalizeResource.InfoMsgRefreshControllerList,
				() => ControllerInfoManager.Instance.RefreshDeviceList());
			ShowDuplicatedIPList();
		}

		/// <summary>
		/// Sends the edited environment to the active controller. The order is: confirm the
		/// connected unit's address, stop monitoring, check the controller is not in error status,
		/// then save. A reboot is offered only when Ethernet settings changed. After a
		/// static-address reboot to a new IP or command port, the user may switch the active
		/// connection to the new address. The final steps accept the edits and rebuild the tree in
		/// every case where the save succeeded.
		/// </summary>
		private void _btnSendSetting_Click(object sender, EventArgs e)
		{
			bool needReconnect = false;

			if (TargetEnviroment == null)
			{
				return;
			}

			var configResult = ProgressForm.ShowProgress(this, () => EquipmentManager.GetSystemConfig());
			if (configResult.Item1 != ReturnCode.Success)
			{
				ShowErrorUnlessCancelled(configResult.Item1, LocalizeResource.DefineSendSettngs);
				return;
			}

			if (IsCancelledForOtherDevice(configResult, TargetEnviroment.Info.System.UniqueAddress))
			{
				return;
			}

			if (!ControllerInfoManager.Instance.MainMonitor.StopMonitoringWithConfirmAndProgress(this))
			{
				return;
			}

			var result
				= ProgressForm.ShowProgress(this, () => EquipmentManager.GetEnvironmentSettingDirect());

			if (result.Item1 != ReturnCode.Success)
			{
				ShowErrorUnlessCancelled(result.Item1, LocalizeResource.DefineSendSettngs);
				return;
			}

			if (result.Item3.ControllerStatus == ControllerStatus.ErrorStatus)
			{
				ShowErrorUnlessCancelled(ReturnCode.Command_Result_Error, LocalizeResource.DefineSendSettngs);
				return;
			}

			// Transfer device environment
			var returnCode = ProgressForm.ShowProgress(
				this,
				() => EquipmentManager.SaveEnvironmentSettings(TargetEnviroment.Info.Enviroment));
			if (returnCode != ReturnCode.Success)
			{
				ShowErrorUnlessCancelled(returnCode, LocalizeResource.DefineSendSettngs);
				return;
			}

			if (!TargetEnviroment.EtherSettingsModified)
			{
				MessageForm.Show(this,
					LocalizeResource.InfoMsgSendComplete,
					Application.ProductName,
					MessageBoxButtons.OK,
					MessageBoxIcon.Information);
			}
			else
			{
				// Ask rebooting
				if (MessageForm.Show(
					this,
					LocalizeResource.QuestionMsgReboot,
					Application.ProductName,
					MessageBoxButtons.YesNo,
					MessageBoxIcon.Question) == DialogResult.Yes)
				{
					returnCode = ExecuteReboot();

					if (returnCode != ReturnCode.Success)
					{
						ShowErrorUnlessCancelled(returnCode, LocalizeResource.DefineSendSettngs);
					}
					else
					{
						WaitUntilRebooted();

						if (TargetEnviroment.BOOTP == BootModeType.Static
							&& TargetEnviroment.Info.DeviceType == DeviceType.Ether)
						{
							// After a static-address reboot, reconnecting is offered only if the
							// new IP or command port differs from the current connection.
							if ((TargetEnviroment.Info.IP.ToString() != TargetEnviroment.Info.Enviroment.IP)
								|| (TargetEnviroment.Info.Enviroment.CommandTCPPortNo != ControllerInfoManager.Instance.TCPCommandPort))
							{
								if (MessageForm.Show(
									this,
									LocalizeResource.QuestionMsgChangeActiveDevice,
									Application.ProductName,
									MessageBoxButtons.YesNo,
									MessageBoxIcon.Question) == DialogResult.Yes)
								{
									needReconnect = true;
								}
							}
						}
					}
				}

				if (needReconnect)
				{
					// The new address and ports come from the editable copy's text properties;
					// ports are parsed with the invariant culture as unsigned 16-bit values.
					ControllerInfoManager.Instance.SetActiveDevice(
						IPAddress.Parse(TargetEnviroment.IP),
						ushort.Parse(
							TargetEnviroment.TCPCommandPort,
							NumberStyles.Integer,
							CultureInfo.InvariantCulture),
						ushort.Parse(
							TargetEnviroment.TCPFastPort,
							NumberStyles.Integer,
							CultureInfo.InvariantCulture));
					MessageForm.Show(this,
						LocalizeResource.InfoMsgNeedRefreshList,
						Application.ProductName,
						MessageBoxButtons.OK,
						MessageBoxIcon.Information);
				}
			}

			TargetEnviroment.AcceptChanges();
			SetSelectedNodeEnviroment();
			_property.SelectedObject = TargetEnviroment;
			RefresDeviceList();
		}

		/// <summary>
		/// Returns true to abort when the connected unit's unique address differs from the expected
		/// one and the user declines. If the user accepts, the unit's address is adopted before
		/// continuing.
		/// </summary>
		private bool IsCancelledForOtherDevice(Tuple<ReturnCode, SystemConfig> result, MACAddress uniqueAddress)
		{
			if (result.Item2.UniqueAddress != uniqueAddress)
			{
				if (MessageForm.Show(this,
					LocalizeResource.QuestionMsgIgnoreOtherDevice,
					Application.ProductName,
					MessageBoxButtons.YesNo,
					MessageBoxIcon.Question) != DialogResult.Yes)
				{
					return true;
				}

				SetSelectedNodeMacAddress(result.Item2.UniqueAddress);
			}
			return false;
		}

		/// <summary>
		/// Uses the selected node's environment rather than TargetEnviroment for the address check.
		/// Pending edits are discarded only when the reset succeeded and the user agrees to reboot;
		/// they are rolled back before the reboot starts.
		/// </summary>
		private void _btnInitialize_Click(object sender, EventArgs e)
		{
			var env = GetSelectedNodeEnviroment();
			if (env == null)
			{
				return;
			}

			var configResult = ProgressForm.ShowProgress(this, () => EquipmentManager.GetSystemConfig());
			if (configResult.Item1 != ReturnCode.Success)
			{
				ShowErrorUnlessCancelled(configResult.Item1, LocalizeResource.DefineInitSettings);
				return;
			}

			if (IsCancelledForOtherDevice(configResult, env.Info.System.UniqueAddress))
			{
				return;
			}

			if (!ControllerInfoManager.Instance.MainMonitor.StopMonitoringWithConfirmAndProgress(this))
			{
				return;
			}

			var result = ProgressForm.ShowProgress(this, () => EquipmentManager.GetEnvironmentSettingDirect());

			if (result.Item1 != ReturnCode.Success)
			{
				ShowErrorUnlessCancelled(result.Item1, LocalizeResource.DefineInitSettings);
				return;
			}

			if (result.Item3.ControllerStatus == ControllerStatus.ErrorStatus)
			{
				ShowErrorUnlessCancelled(ReturnCode.Command_Result_Error, LocalizeResource.DefineInitSettings);
				return;
			}

			if ((env is EquipmentEnviromentEditable)
				&& TargetEnviroment.Modified && (MessageForm.Show(
				this,
				LocalizeResource.QuestionMsgPurgeAndInit,
				Application.ProductName,
				MessageBoxButtons.YesNo,
				MessageBoxIcon.Question) != DialogResult.Yes))
			{
				return;
			}

			if (DialogResult.Yes
				!= MessageForm.Show(
				this,
				LocalizeResource.InfoMsgDoInitializeController,
				Application.ProductName,
				MessageBoxButtons.YesNo,
				MessageBoxIcon.Information))
			{
				return;
			}

			var returnCode = ProgressForm.ShowProgress(
				this,
				() => EquipmentManager.ResetConfiguration());
			if (returnCode != ReturnCode.Success)
			{
				ShowErrorUnlessCancelled(returnCode, LocalizeResource.DefineInitSettings);
				return;
			}

			if (MessageForm.Show(
				this,
				LocalizeResource.QuestionMsgInitAfterReboot,
				Application.ProductName,
				MessageBoxButtons.YesNo,
				MessageBoxIcon.Question) == DialogResult.Yes)
			{
				if (TargetEnviroment != null)
				{
					TargetEnviroment.RejectChanges();
					SetSelectedNodeEnviroment();
					_property.SelectedObject = TargetEnviroment;
				}

				returnCode = ExecuteReboot();

				if (returnCode != ReturnCode.Success)
				{
					ShowErrorUnlessCancelled(returnCode, LocalizeResource.DefineInitSettings);
				}
				else
				{
					WaitUntilRebooted();
				}
			}
			RefresDeviceList();
		}

		/// <summary>
		/// Waits a fixed 18000 ms under a progress dialog without polling the controller, then
		/// reports completion.
		/// </summary>
		private void WaitUntilRebooted()
		{
			ProgressForm.ShowProgress(
				this,
				LocalizeResource.MSG_CONTROLER_IS_REBOOTING,
				() => Thread.Sleep(18000));

			MessageForm.Show(this,
				LocalizeResource.InfoMsgRebootComplete,
				Application.ProductName,
				MessageBoxButtons.OK,
				MessageBoxIcon.Information);
		}

		/// <summary>
		/// Retries the reboot command every 100 ms for as long as the controller reports busy, with
		/// no retry limit; any other code, success or failure, is returned.
		/// </summary>
		private ReturnCode ExecuteReboot()
		{
			return ProgressForm.ShowProgress(
					this,
					() =>
					{
						ReturnCode code;
						while ((code = EquipmentManager.Reboot()) == ReturnCode.UpdateMessage_Host_Command_Busy)
						{
							Thread.Sleep(100);
						}
						return code;
					});
		}

		/// <summary>
		/// The file name is chosen before the controller dump is read, so cancelling the dialog
		/// sends no dump request. The dump's active program number, settings bytes and environment
		/// bytes are written together by BackupFileManager, which returns a success flag and a
		/// message.
		/// </summary>
		private void _btnBackup_Click(object sender, EventArgs e)
		{
			if (TargetEnviroment == null)
			{
				return;
			}

			var configResult = ProgressForm.ShowProgress(this, () => EquipmentManager.GetSystemConfig());
			if (configResult.Item1 != ReturnCode.Success)
			{
				ShowErrorUnlessCancelled(configResult.Item1, LocalizeResource.DefineBackup);
				return;
			}

			if (IsCancelledForOtherDevice(configResult, TargetEnviroment.Info.System.UniqueAddress))
			{
				return;
			}

			if (!ControllerInfoManager.Instance.MainMonitor.StopMonitoringWithConfirmAndProgress(this))
			{
				return;
			}

			var envResult = ProgressForm.ShowProgress(
				this,
				() => EquipmentManager.GetEnvironmentSettingDirect());

			// Confirm results.
			if (envResult.Item1 != ReturnCode.Success)
			{
				ShowErrorUnlessCancelled(envResult.Item1, LocalizeResource.DefineBackup);
				return;
			}

			if (envResult.Item3.ControllerStatus == ControllerStatus.ErrorStatus)
			{
				ShowErrorUnlessCancelled(ReturnCode.Command_Result_Error, LocalizeResource.DefineBackup);
				return;
			}

			try
			{
				if (_saveFileDialog.ShowSafeDialog(this) != DialogResult.OK)
				{
					return;
				}
			}
			catch (IOException exception)
			{
				MessageForm.Show(this, exception.Message, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
				return;
			}

			var ctlResult = ProgressForm.ShowProgress(
				this,
				() => EquipmentManager.GetControllerDump());

			// Confirm results.
			if (ctlResult.Item1 != ReturnCode.Success)
			{
				ShowErrorUnlessCancelled(ctlResult.Item1, LocalizeResource.DefineBackup);
				return;
			}

			if (ctlResult.Item2.ControllerStatus == ControllerStatus.ErrorStatus)
			{
				ShowErrorUnlessCancelled(ReturnCode.Command_Result_Error, LocalizeResource.DefineBackup);
				return;
			}

			var activeProgramNo = ctlResult.Item2.ActiveProgramNo;
			var settingBytes = ctlResult.Item3;
			var deviceEnviromentBytes = ctlResult.Item4;

			// Save a file.
			var file = BackupFileManager.SaveFile(
				_saveFileDialog.FileName, activeProgramNo, settingBytes, deviceEnviromentBytes);

			if (!file.Item1)
			{
				string message = string.Format(
					CultureInfo.CurrentCulture, LocalizeResource.WarningMsgActionError, LocalizeResource.DefineBackup, file.Item2);
				MessageForm.Show(
					this,
					message,
					Application.ProductName,
					MessageBoxButtons.OK,
					MessageBoxIcon.Warning);
			}
			else
			{
				MessageForm.Show(this,
					LocalizeResource.InfoMsgBackupComplete,
					Application.ProductName,
					MessageBoxButtons.OK,
					MessageBoxIcon.Information);
			}
		}

		/// <summary>
		/// Pending edits must be discarded with consent before anything is read. The system config
		/// read here is passed to LoadFile, and a null settings result means the file was rejected,
		/// with Item3 explaining why. Any file without the backup extension (checked
		/// case-insensitively) is refused before loading.
		/// </summary>
		private void _btnRestore_Click(object sender, EventArgs e)
		{
			if (TargetEnviroment == null)
			{
				return;
			}

			if (TargetEnviroment.Modified
				&& MessageForm.Show(
				this,
				LocalizeResource.QuestionMsgPurgeAndRestore,
				Application.ProductName,
				MessageBoxButtons.YesNo,
				MessageBoxIcon.Question) != DialogResult.Yes)
			{
				return;
			}

			var configResult = ProgressForm.ShowProgress(this, () => EquipmentManager.GetSystemConfig());
			if (configResult.Item1 != ReturnCode.Success)
			{
				ShowErrorUnlessCancelled(configResult.Item1, LocalizeResource.DefineRestore);
				return;
			}

			if (IsCancelledForOtherDevice(configResult, TargetEnviroment.Info.System.UniqueAddress))
			{
				return;
			}

			var config = configResult.Item2;

			if (!ControllerInfoManager.Instance.MainMonitor.StopMonitoringWithConfirmAndProgress(this))
			{
				return;
			}

			var envResult = ProgressForm.ShowProgress(
				this,
				() => EquipmentManager.GetEnvironmentSettingDirect());

			// Confirm results.
			if (envResult.Item1 != ReturnCode.Success)
			{
				ShowErrorUnlessCancelled(envResult.Item1, LocalizeResource.DefineRestore);
				return;
			}

			if (envResult.Item3.ControllerStatus == ControllerStatus.ErrorStatus)
			{
				ShowErrorUnlessCancelled(ReturnCode.Command_Result_Error, LocalizeResource.DefineRestore);
				return;
			}

			// Specify a backup file
			_openFileDialog.Filter = Resources.ControllerBackupFileFilterString;
			_openFileDialog.DefaultExt = Literals.PrivateDefineBatckupFileExtention;

			if (_openFileDialog.ShowDialog() != DialogResult.OK)
			{
				return;
			}

			// Check whether the specified file name is correct
			string extension = Path.GetExtension(_openFileDialog.FileName);
			if (!(extension != null &&
				extension.Equals(Literals.PrivateDefineBatckupFileExtention, StringComparison.OrdinalIgnoreCase)))
			{
				MessageForm.Show(
					this,
					LocalizeResource.ErrorMsgInvalidFile,
					Application.ProductName,
					MessageBoxButtons.OK,
					MessageBoxIcon.Error);
				return;
			}

			var restoreResult = BackupFileManager.LoadFile(_openFileDialog.FileName, config);

			if (restoreResult.Item1 == null)
			{
				string message = string.Format(
					CultureInfo.CurrentCulture,
					LocalizeResource.WarningMsgActionError,
					LocalizeResource.DefineRestore,
					restoreResult.Item3);
				MessageForm.Show(
					this,
					message,
					Application.ProductName,
					MessageBoxButtons.OK,
					MessageBoxIcon.Warning);
				return;
			}

			var settingBytes = restoreResult.Item1;
			var activeProgramNo = restoreResult.Item2;

			var ctlResult = ProgressForm.ShowProgress(this, () => EquipmentManager.SetControllerDump(activeProgramNo, settingBytes));

			if (ctlResult != ReturnCode.Success)
			{
				ShowErrorUnlessCancelled(ctlResult, LocalizeResource.DefineRestore);
				return;
			}

			// Ask reboot
			if (MessageForm.Show(this,
				LocalizeResource.QuestionMsgRestoreAndReboot,
				Application.ProductName,
				MessageBoxButtons.YesNo,
				MessageBoxIcon.Question) == DialogResult.Yes)
			{
				TargetEnviroment.RejectChanges();
				SetSelectedNodeEnviroment();
				_property.SelectedObject = TargetEnviroment;

				ctlResult = ExecuteReboot();

				if (ctlResult != ReturnCode.Success)
				{
					ShowErrorUnlessCancelled(ctlResult, LocalizeResource.DefineRestore);
				}
				else
				{
					WaitUntilRebooted();
				}
			}

			RefresDeviceList();
		}

		private void _btnClose_Click(object sender, EventArgs e)
		{
			Close();
		}

		/// <summary>
		/// Unsubscribes itself so the setup runs on the first Shown only. On first use the device
		/// list is loaded asynchronously, and the progress dialog waits for
		/// RefreshDeviceListCompleted. On later opens the tree is rebuilt from the list already
		/// cached.
		/// </summary>
		private void EquipmentInfoForm_Shown(object sender, EventArgs e)
		{
			Shown -= EquipmentInfoForm_Shown;

			if (!ControllerInfoManager.Instance.Initialized)
			{
				if (ControllerInfoManager.Instance.MainMonitor.StopMonitoringWithConfirmAndProgress(this))
				{
					this.SyncFromEventWithProgress(
						LocalizeResource.InfoMsgRefreshControllerList,
						() => ControllerInfoManager.Instance.RefreshDeviceListAsync(),
						s => ControllerInfoManager.Instance.RefreshDeviceListCompleted += s,
						x => ControllerInfoManager.Instance.RefreshDeviceListCompleted -= x);
				}
			}
			else
			{
				RefresDeviceList();
			}
			_equipmentTree.ExpandAll();

			ShowDuplicatedIPList();

			if (NeedBackupFocus)
			{
				BackupButtonFocus();
			}
		}


		/// <summary>
		/// Close is always cancelled and the form is hidden, so the instance and its state remain
		/// for the next open. Refreshing the grid first discards any value still being typed in it,
		/// before Modified is checked. Declining the discard prompt keeps the form open.
		/// </summary>
		private void EquipmentInfoForm_FormClosing(object sender, FormClosingEventArgs e)
		{
			e.Cancel = true;

			// To prevent from committing property value, refresh it.
			_property.Refresh();

			if ((TargetEnviroment != null) && (TargetEnviroment.Modified))
			{
				if (MessageForm.Show(
					this,
					LocalizeResource.QuestionMsgPurge,
					Application.ProductName,
					MessageBoxButtons.YesNo,
					MessageBoxIcon.Question) != DialogResult.Yes)
				{
					return;
				}

				TargetEnviroment.RejectChanges();
				SetSelectedNodeEnviroment();
				_property.SelectedObject = TargetEnviroment;
				RefresDeviceList();
			}

			Hide();
		}

		/// <summary>
		/// Designer layout. The _deviceInfo list starts with three columns, and the image list
		/// order must match the icon index constants at the top of the class.
		/// </summary>
		private void InitializeComponent()
		{
			components = new Container();
			var resources = new ComponentResourceManager(typeof(EquipmentInfoForm));
			_splitContainer = new SplitContainer();
			_equipmentTree = new TreeView();
			_contextMenu = new ContextMenuStrip(components);
			_activeConnectionToolStripMenuItem = new ToolStripMenuItem();
			_refreshToolStripMenuItem = new ToolStripMenuItem();
			_imageList = new ImageList(components);
			_dummyPanel = new Panel();
			_groupBox1 = new GroupBox();
			_deviceInfo = new FixColumnWidthListView();
			_columnHeader1 = new ColumnHeader();
			_columnHeader3 = new ColumnHeader();
			_columnHeader4 = new ColumnHeader();
			_groupBox2 = new GroupBox();
			_property = new PropertyGrid();
			_btnSendSetting = new Button();
			_btnInitialize = new Button();
			_btnRestore = new Button();
			_btnBackup = new Button();
			_btnRefreshTree = new Button();
			_btnActiveConnection = new Button();
			label1 = new Label();
			_btnClose = new Button();
			_saveFileDialog = new SaveFileDialog();
			_openFileDialog = new OpenFileDialog();
			((ISupportInitialize)_splitContainer).BeginInit();
			_splitContainer.Panel1.SuspendLayout();
			_splitContainer.Panel2.SuspendLayout();
			_splitContainer.SuspendLayout();
			_contextMenu.SuspendLayout();
			_dummyPanel.SuspendLayout();
			_groupBox1.SuspendLayout();
			_groupBox2.SuspendLayout();
			SuspendLayout();
			// 
			// _splitContainer
			// 
			resources.ApplyResources(_splitContainer, "_splitContainer");
			_splitContainer.BorderStyle = BorderStyle.Fixed3D;
			_splitContainer.FixedPanel = FixedPanel.Panel1;
			_splitContainer.Name = "_splitContainer";
			_splitContainer.Panel1.Controls.Add(_equipmentTree);
			_splitContainer.Panel2.Controls.Add(_dummyPanel);
			// 
			// _equipmentTree
			// 
			resources.ApplyResources(_equipmentTree, "_equipmentTree");
			_equipmentTree.ContextMenuStrip = _contextMenu;
			_equipmentTree.HideSelection = false;
			_equipmentTree.ImageList = _imageList;
			_equipmentTree.Name = "_equipmentTree";
			_equipmentTree.AfterSelect += _equipmentTree_AfterSelect;
			_equipmentTree.MouseClick += _equipmentTree_MouseClick;
			_equipmentTree.MouseDoubleClick += _equipmentTree_MouseDoubleClick;
			// 
			// _contextMenu
			// 
			_contextMenu.Items.AddRange(new ToolStripItem[] { _activeConnectionToolStripMenuItem, _refreshToolStripMenuItem });
			_contextMenu.Name = "_contextMenu";
			resources.ApplyResources(_contextMenu, "_contextMenu");
			_contextMenu.Opening += _contextMenu_Opening;
			// 
			// _activeConnectionToolStripMenuItem
			// 
			_activeConnectionToolStripMenuItem.Name = "_activeConnectionToolStripMenuItem";
			resources.ApplyResources(_activeConnectionToolStripMenuItem, "_activeConnectionToolStripMenuItem");
			_activeConnectionToolStripMenuItem.Click += _btnActiveConnection_Click;
			// 
			// _refreshToolStripMenuItem
			// 
			_refreshToolStripMenuItem.Name = "_refreshToolStripMenuItem";
			resources.ApplyResources(_refreshToolStripMenuItem, "_refreshToolStripMenuItem");
			_refreshToolStripMenuItem.Click += _btnRefreshTree_Click;
			// 
			// _imageList
			// 
			_imageList.ImageStream = (ImageListStreamer)resources.GetObject("_imageList.ImageStream");
			_imageList.TransparentColor = Color.Transparent;
			_imageList.Images.SetKeyName(0, "USB.png");
			_imageList.Images.SetKeyName(1, "Connection.png");
			_imageList.Images.SetKeyName(2, "Equipment.png");
			_imageList.Images.SetKeyName(3, "ActiveEquipment.png");
			_imageList.Images.SetKeyName(4, "systemError.png");
			_imageList.Images.SetKeyName(5, "ActiveSystemError.png");
			_imageList.Images.SetKeyName(6, "ActiveNotFound.png");
			_imageList.Images.SetKeyName(7, "dummy.png");
			// 
			// _dummyPanel
			// 
			_dummyPanel.Controls.Add(_groupBox1);
			_dummyPanel.Controls.Add(_groupBox2);
			_dummyPanel.Controls.Add(_btnInitialize);
			_dummyPanel.Controls.Add(_btnRestore);
			_dummyPanel.Controls.Add(_btnBackup);
			resources.ApplyResources(_dummyPanel, "_dummyPanel");
			_dummyPanel.Name = "_dummyPanel";
			// 
			// _groupBox1
			// 
			resources.ApplyResources(_groupBox1, "_groupBox1");
			_groupBox1.Controls.Add(_deviceInfo);
			_groupBox1.Name = "_groupBox1";
			_groupBox1.TabStop = false;
			// 
			// _deviceInfo
			// 
			resources.ApplyResources(_deviceInfo, "_deviceInfo");
			_deviceInfo.Columns.AddRange(new ColumnHeader[] { _columnHeader1, _columnHeader3, _columnHeader4 });
			_deviceInfo.GridLines = true;
			_deviceInfo.Name = "_deviceInfo";
			_deviceInfo.TabStop = false;
			_deviceInfo.UseCompatibleStateImageBehavior = false;
			_deviceInfo.View = System.Windows.Forms.View.Details;
			// 
			// _columnHeader1
			// 
			resources.ApplyResources(_columnHeader1, "_columnHeader1");
			// 
			// _columnHeader3
			// 
			resources.ApplyResources(_columnHeader3, "_columnHeader3");
			// 
			// _columnHeader4
			// 
			resources.ApplyResources(_columnHeader4, "_columnHeader4");
			// 
			// _groupBox2
			// 
			resources.ApplyResources(_groupBox2, "_groupBox2");
			_groupBox2.Controls.Add(_property);
			_groupBox2.Controls.Add(_btnSendSetting);
			_groupBox2.Name = "_groupBox2";
			_groupBox2.TabStop = false;
			// 
			// _property
			// 
			resources.ApplyResources(_property, "_property");
			_property.Name = "_property";
			_property.PropertySort = PropertySort.Categorized;
			_property.ToolbarVisible = false;
			// 
			// _btnSendSetting
			// 
			resources.ApplyResources(_btnSendSetting, "_btnSendSetting");
			_btnSendSetting.Name = "_btnSendSetting";
			_btnSendSetting.UseVisualStyleBackColor = true;
			_btnSendSetting.Click += _btnSendSetting_Click;
			// 
			// _btnInitialize
			// 
			resources.ApplyResources(_btnInitialize, "_btnInitialize");
			_btnInitialize.Name = "_btnInitialize";
			_btnInitialize.UseVisualStyleBackColor = true;
			_btnInitialize.Click += _btnInitialize_Click;
			// 
			// _btnRestore
			// 
			resources.ApplyResources(_btnRestore, "_btnRestore");
			_btnRestore.Name = "_btnRestore";
			_btnRestore.UseVisualStyleBackColor = true;
			_btnRestore.Click += _btnRestore_Click;
			// 
			// _btnBackup
			// 
			resources.ApplyResources(_btnBackup, "_btnBackup");
			_btnBackup.Name = "_btnBackup";
			_btnBackup.UseVisualStyleBackColor = true;
			_btnBackup.Click += _btnBackup_Click;
			// 
			// _btnRefreshTree
			// 
			resources.ApplyResources(_btnRefreshTree, "_btnRefreshTree");
			_btnRefreshTree.Name = "_btnRefreshTree";
			_btnRefreshTree.UseVisualStyleBackColor = true;
			_btnRefreshTree.Click += _btnRefreshTree_Click;
			// 
			// _btnActiveConnection
			// 
			resources.ApplyResources(_btnActiveConnection, "_btnActiveConnection");
			_btnActiveConnection.Name = "_btnActiveConnection";
			_btnActiveConnection.UseVisualStyleBackColor = true;
			_btnActiveConnection.Click += _btnActiveConnection_Click;
			// 
			// label1
			// 
			resources.ApplyResources(label1, "label1");
			label1.BorderStyle = BorderStyle.Fixed3D;
			label1.Name = "label1";
			// 
			// _btnClose
			// 
			resources.ApplyResources(_btnClose, "_btnClose");
			_btnClose.Name = "_btnClose";
			_btnClose.UseVisualStyleBackColor = true;
			_btnClose.Click += _btnClose_Click;
			// 
			// _saveFileDialog
			// 
			_saveFileDialog.DefaultExt = "bin";
			_saveFileDialog.RestoreDirectory = true;
			// 
			// _openFileDialog
			// 
			_openFileDialog.DefaultExt = "bin";
			resources.ApplyResources(_openFileDialog, "_openFileDialog");
			_openFileDialog.RestoreDirectory = true;
			// 
			// EquipmentInfoForm
			// 
			AutoScaleMode = AutoScaleMode.None;
			resources.ApplyResources(this, "$this");
			Controls.Add(_splitContainer);
			Controls.Add(label1);
			Controls.Add(_btnActiveConnection);
			Controls.Add(_btnRefreshTree);
			Controls.Add(_btnClose);
			Name = "EquipmentInfoForm";
			FormClosing += EquipmentInfoForm_FormClosing;
			Shown += EquipmentInfoForm_Shown;
			_splitContainer.Panel1.ResumeLayout(false);
			_splitContainer.Panel2.ResumeLayout(false);
			((ISupportInitialize)_splitContainer).EndInit();
			_splitContainer.ResumeLayout(false);
			_contextMenu.ResumeLayout(false);
			_dummyPanel.ResumeLayout(false);
			_groupBox1.ResumeLayout(false);
			_groupBox2.ResumeLayout(false);
			ResumeLayout(false);
		}
	}
}
