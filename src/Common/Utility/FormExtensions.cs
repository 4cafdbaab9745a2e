using System;
using System.IO;
using System.Threading;
using System.Windows.Forms;

namespace Keyence.LJNavigator.Common.Utility
{
    /// <summary>
    /// Extension methods for controls, forms and dialogs.
    /// </summary>
    public static class FormExtensions
    {
        /// <summary>Stops laying out and drawing the control until <see cref="ResumeRedraw"/>.</summary>
        /// <param name="control">The control.</param>
        public static void PauseRedraw(this Control control)
        {
            control.SuspendLayout();
        }

        /// <summary>Lays out and draws the control again.</summary>
        /// <param name="control">The control.</param>
        public static void ResumeRedraw(this Control control)
        {
            control.ResumeLayout();
            control.Invalidate(true);
        }

        /// <summary>Shows the dialog, starting in no folder when its initial folder is gone.</summary>
        /// <param name="dialog">The dialog.</param>
        /// <param name="owner">The owner window.</param>
        /// <returns>The result of the dialog.</returns>
        public static DialogResult ShowSafeDialog(this SaveFileDialog dialog, IWin32Window owner)
        {
            if (!string.IsNullOrEmpty(dialog.InitialDirectory) && !Directory.Exists(dialog.InitialDirectory))
            {
                dialog.InitialDirectory = string.Empty;
            }
            return dialog.ShowDialog(owner);
        }

        /// <summary>Starts work that ends with an event and shows a progress window until the event is raised.</summary>
        /// <param name="form">The owner window.</param>
        /// <param name="message">The progress message.</param>
        /// <param name="start">Starts the work.</param>
        /// <param name="subscribe">Attaches a handler to the event.</param>
        /// <param name="unsubscribe">Detaches the handler.</param>
        public static void SyncFromEventWithProgress(this Form form, string message, Action start, Action<EventHandler> subscribe, Action<EventHandler> unsubscribe)
        {
            using (var raised = new ManualResetEvent(false))
            {
                EventHandler handler = (sender, e) => raised.Set();
                subscribe(handler);
                try
                {
                    ProgressForm.ShowProgress(form, message, () =>
                    {
                        start();
                        raised.WaitOne();
                    });
                }
                finally
                {
                    unsubscribe(handler);
                }
            }
        }
    }

    /// <summary>
    /// Reads the keys held down.
    /// </summary>
    public static class PressButtonChecker
    {
        /// <summary>Gets whether Ctrl and Shift are both held down.</summary>
        /// <returns>true when both are held.</returns>
        public static bool IsSecretMode()
        {
            return (Control.ModifierKeys & (Keys.Control | Keys.Shift)) == (Keys.Control | Keys.Shift);
        }
    }
}
