using System.Windows.Forms;
using Keyence.LJNavigator.Common;
using Keyence.LJNavigator.Communication;
using Keyence.LJNavigator.Equipments.Properties;

namespace Keyence.LJNavigator.IOService.Utility
{
    /// <summary>
    /// Messages for the results of controller calls.
    /// </summary>
    public static class ErrorUtility
    {
        /// <summary>Gets the message for a result.</summary>
        /// <param name="code">The result.</param>
        /// <returns>The localized message.</returns>
        public static string GetMessage(ReturnCode code)
        {
            switch (code)
            {
                case ReturnCode.Success:
                    return LocalizeResource.ErrorMsgSuccess;
                case ReturnCode.Cancel:
                    return LocalizeResource.ErrorMsgCancel;
                case ReturnCode.Command_Result_Error:
                    return LocalizeResource.ErrorMsgCommandResultError;
                case ReturnCode.UpdateMessage_Host_Command_Busy:
                    return LocalizeResource.ErrorMsgCommandBusy;
                case ReturnCode.Device_Not_Found:
                    return LocalizeResource.ErrorMsgDeviceNotFound;
                default:
                    return code.ToString();
            }
        }

        /// <summary>Shows a message about the controller system.</summary>
        /// <param name="owner">The owner window.</param>
        /// <param name="isError">true for an error, false for a warning.</param>
        /// <param name="message">The message.</param>
        public static void ShowSystemErrorMessage(IWin32Window owner, bool isError, string message)
        {
            MessageForm.Show(owner, message, Application.ProductName, MessageBoxButtons.OK, isError ? MessageBoxIcon.Error : MessageBoxIcon.Warning);
        }
    }
}
