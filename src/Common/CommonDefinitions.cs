using System.Diagnostics;
using System.Drawing;

namespace Keyence.LJNavigator.Common
{
    /// <summary>
    /// Images and icons shared by the windows.
    /// </summary>
    public static class CommonResource
    {
        /// <summary>Gets the icon of the controller information window.</summary>
        public static Icon EquipmentInfoIcon
        {
            get { return new Icon(typeof(CommonResource).Assembly.GetManifestResourceStream("Keyence.LJNavigator.Common.EquipmentInfoIcon.ico")); }
        }
    }

    /// <summary>
    /// Fixed texts.
    /// </summary>
    public static class Literals
    {
        /// <summary>The extension of backup files, with its dot.</summary>
        public const string PrivateDefineBatckupFileExtention = ".ctlbak";

        /// <summary>Asks whether to overwrite the file {0}.</summary>
        public const string WarningMsgFileExists = "{0} already exists.\nDo you want to replace it?";

        /// <summary>The caption of the save confirmation.</summary>
        public const string DefineFileSaveCaption = "Save As";
    }

    /// <summary>
    /// Writes the program's log.
    /// </summary>
    public static class Logger
    {
        /// <summary>Logs a comment about a method.</summary>
        /// <param name="method">The method.</param>
        /// <param name="comment">The comment.</param>
        public static void LogCommonComment(string method, string comment)
        {
            Trace.WriteLine(method + ": " + comment);
        }
    }
}
