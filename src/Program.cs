using System;
using System.Windows.Forms;
using Keyence.LJNavigator.View;

namespace Keyence.LJNavigator
{
    /// <summary>
    /// The program's start.
    /// </summary>
    internal static class Program
    {
        /// <summary>Shows the controller information window until it is closed.</summary>
        [STAThread]
        private static void Main()
        {
            Application.EnableVisualStyles();
            using (var form = new EquipmentInfoForm())
            {
                form.ShowDialog();
            }
        }
    }
}
