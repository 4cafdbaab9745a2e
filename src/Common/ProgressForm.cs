using System;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Windows.Forms;
using Keyence.LJNavigator.Equipments.Properties;

namespace Keyence.LJNavigator.Common
{
    /// <summary>
    /// A modal window shown while work runs on a worker thread.
    /// </summary>
    public class ProgressForm : Form
    {
        private static readonly List<IWin32Window> _owners = new List<IWin32Window>();

        private readonly Action _work;
        private Exception _exception;

        private ProgressForm(string message, Action work)
        {
            _work = work;
            this.Text = Application.ProductName;
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.ControlBox = false;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.ClientSize = new Size(360, 90);
            this.Controls.Add(new Label { Dock = DockStyle.Fill, TextAlign = ContentAlignment.MiddleCenter, Text = message ?? LocalizeResource.InfoMsgPleaseWait });
        }

        /// <summary>Runs a function while the window is shown and returns its result.</summary>
        /// <param name="owner">The owner window.</param>
        /// <param name="func">The work.</param>
        /// <returns>The result of the work.</returns>
        public static T ShowProgress<T>(IWin32Window owner, Func<T> func)
        {
            var result = default(T);
            ShowProgress(owner, null, () => result = func());
            return result;
        }

        /// <summary>Runs an action while the window is shown.</summary>
        /// <param name="owner">The owner window.</param>
        /// <param name="action">The work.</param>
        public static void ShowProgress(IWin32Window owner, Action action)
        {
            ShowProgress(owner, null, action);
        }

        /// <summary>Runs an action while the window is shown with a message.</summary>
        /// <param name="owner">The owner window.</param>
        /// <param name="message">The message.</param>
        /// <param name="action">The work.</param>
        public static void ShowProgress(IWin32Window owner, string message, Action action)
        {
            Exception exception;
            _owners.Add(owner);
            try
            {
                using (var form = new ProgressForm(message, action))
                {
                    form.ShowDialog(owner);
                    exception = form._exception;
                }
            }
            finally
            {
                _owners.Remove(owner);
            }
            if (exception != null)
            {
                ExceptionDispatchInfo.Capture(exception).Throw();
            }
        }

        /// <summary>Gets whether a progress window is shown for an owner.</summary>
        /// <param name="owner">The owner window.</param>
        /// <returns>true while a progress window is shown.</returns>
        public static bool IsShown(IWin32Window owner)
        {
            return _owners.Contains(owner);
        }

        /// <summary>Starts the work once the window is shown and ends the window when the work ends.</summary>
        /// <param name="e">The event data.</param>
        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            ThreadPool.QueueUserWorkItem(state =>
            {
                try
                {
                    _work();
                }
                catch (Exception exception)
                {
                    _exception = exception;
                }
                // Setting the result ends the modal loop; under Mono a Close that comes right
                // after the window was shown can be lost.
                this.BeginInvoke((Action)(() => this.DialogResult = DialogResult.OK));
            });
        }
    }
}
