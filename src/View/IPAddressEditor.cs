using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Globalization;
using System.Net;
using System.Security.Permissions;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using Keyence.LJNavigator.Equipments.Properties;
using Keyence.LJNavigator.Common;
using Keyence.LJNavigator.Model;

namespace Keyence.LJNavigator.View 
{
    /// <summary>
    /// IPAddressTypeEditor
    /// </summary>
    [PermissionSet(SecurityAction.Demand, Name = "FullTrust")]
    public class IPAddressEditor : UITypeEditor
    {
        /// <summary>
        /// エディタの表示形式を示す列挙値を返します。
        /// </summary>
        /// <param name="context">Defines the context of the editor.</param>
        /// <returns>Value</returns>
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.DropDown;
        }

        /// <summary>
        /// プロパティの値をテキストで返します。
        /// </summary>
        /// <param name="context">Value</param>
        /// <param name="provider">Value</param>
        /// <param name="value">Value</param>
        /// <returns>Value</returns>
        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            var wfes = (IWindowsFormsEditorService)provider.GetService(typeof(IWindowsFormsEditorService));

            // Without the editor service no drop-down can be shown, so the value is returned
            // unchanged.
            if (wfes == null)
            {
                return value;
            }

            using (var ipAddressControl = new IPAddressControl())
            {
                // The branches depend on the property names "SubnetMask", "IP" and "Gateway" that
                // EquipmentEnviromentEditable defines; renaming those properties silently changes
                // the ranges and the checks.
                if (context.PropertyDescriptor.Name == EquipmentEnviromentEditable.Property_SubnetMask)
                {
                    // For a subnet mask only the first field is limited, to 128–255.
                    ipAddressControl.SetIPRange(IPFieldType.First, 128, 255);
                }
                else if (context.PropertyDescriptor.Name == EquipmentEnviromentEditable.Property_IP)
                {
                    // For the IP property both the first field (0–223) and the last field (0–254)
                    // are limited.
                    ipAddressControl.SetIPRange(IPFieldType.First, 0, 223);
                    ipAddressControl.SetIPRange(IPFieldType.Last, 0, 254);
                }
                else
                {
                    ipAddressControl.SetIPRange(IPFieldType.First, 0, 223);
                }

                // The control is cleared before the current text is loaded; value must be a string
                // or null for the cast to succeed.
                ipAddressControl.Clear();
                ipAddressControl.Text = (string)value;

                // Blocks until the drop-down closes; the checks below read what was entered.
                wfes.DropDownControl(ipAddressControl);



                //IPアドレスならAny（0.0.0.0）は入力できなく
                if (context.PropertyDescriptor.Name == EquipmentEnviromentEditable.Property_IP)
                {
                    if (IPAddress.Any.Equals(ipAddressControl.IPAddress))
                    {
                        var message = string.Format(CultureInfo.CurrentCulture, LocalizeResource.WarningMsgRangeError, ipAddressControl.IPAddress.ToString(), EquipmentEnviromentEditable.IPLimitLower, EquipmentEnviromentEditable.IPLimitHigher);
                        MessageForm.Show(message, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    }
                    else
                    {
                        return ipAddressControl.Text;
                    }
                }
                //Gatewayなら
                else if (context.PropertyDescriptor.Name == EquipmentEnviromentEditable.Property_Gateway)
                {
                    return ipAddressControl.Text;
                }


                //サブネットマスクのチェック
                if (context.PropertyDescriptor.Name == EquipmentEnviromentEditable.Property_SubnetMask)
                {
                    if (ipAddressControl.IPAddress.IsValidSubnet())
                    {
                        return ipAddressControl.Text;
                    }
                    else
                    {
                        MessageForm.Show(LocalizeResource.WarningMsgInvalidSubnet, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    }
                }
            }

            // Reached when an entry is rejected or the property is neither IP, Gateway nor
            // SubnetMask; the edit is discarded and the original value is returned.
            return value;
        }
    }


}
