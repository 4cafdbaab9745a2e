using System.Windows.Forms;

namespace Keyence.LJNavigator.Common
{
    /// <summary>
    /// Message boxes of the program.
    /// </summary>
    public static class MessageForm
    {
        /// <summary>Shows a message box over the active window.</summary>
        public static DialogResult Show(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon)
        {
            return MessageBox.Show(text, caption, buttons, icon);
        }

        /// <summary>Shows a message box over a window.</summary>
        public static DialogResult Show(IWin32Window owner, string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon)
        {
            return MessageBox.Show(owner, text, caption, buttons, icon);
        }

        /// <summary>Shows a message box over a window with a default button.</summary>
        public static DialogResult Show(IWin32Window owner, string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon, MessageBoxDefaultButton defaultButton)
        {
            return MessageBox.Show(owner, text, caption, buttons, icon, defaultButton);
        }

        /// <summary>Shows a message box with a default button, over the active window when the owner is not shown in front.</summary>
        /// <param name="owner">The owner window, used unless <paramref name="overActiveWindow"/> is true.</param>
        /// <param name="text">The message.</param>
        /// <param name="caption">The caption.</param>
        /// <param name="buttons">The buttons.</param>
        /// <param name="icon">The icon.</param>
        /// <param name="defaultButton">The default button.</param>
        /// <param name="overActiveWindow">true to show the box over the active window, such as a file dialog of the owner.</param>
        public static DialogResult Show(IWin32Window owner, string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon, MessageBoxDefaultButton defaultButton, bool overActiveWindow)
        {
            return overActiveWindow
                ? MessageBox.Show(text, caption, buttons, icon, defaultButton)
                : MessageBox.Show(owner, text, caption, buttons, icon, defaultButton);
        }
    }
}
