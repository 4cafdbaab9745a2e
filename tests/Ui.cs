using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Windows.Forms;
using Keyence.LJNavigator.Communication;
using Keyence.LJNavigator.IOService.ControllerIO;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Keyence.LJNavigator.Tests
{
    /// <summary>
    /// Runs test code on one UI thread with a message loop, where the program's windows and the
    /// controller manager live, and answers the message boxes the code shows.
    /// </summary>
    internal static class Ui
    {
        private static readonly Control _marshal;

        static Ui()
        {
            Control marshal = null;
            using (var ready = new ManualResetEvent(false))
            {
                var thread = new Thread(() =>
                {
                    marshal = new Control();
                    marshal.CreateControl();
                    SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
                    ControllerInfoManager.Instance.ToString();
                    ready.Set();
                    Application.Run();
                }) { IsBackground = true };
                thread.SetApartmentState(ApartmentState.STA);
                thread.Start();
                ready.WaitOne();
            }
            _marshal = marshal;
        }

        /// <summary>Runs the code on the UI thread with the controllers of stubs/controllers.xml, freshly loaded, and no active controller.</summary>
        public static void Run(Action action)
        {
            Exception error = null;
            _marshal.Invoke((Action)(() =>
            {
                try
                {
                    ControllerStandIn.Load(System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "controllers.xml"));
                    ControllerInfoManager.Instance.RefreshDeviceList();
                    ControllerInfoManager.Instance.SetActiveDevice();
                    action();
                }
                catch (Exception exception)
                {
                    error = exception;
                }
            }));
            if (error != null)
            {
                ExceptionDispatchInfo.Capture(error).Throw();
            }
        }

        /// <summary>Processes window messages until the condition holds.</summary>
        public static void PumpUntil(Func<bool> condition)
        {
            var end = DateTime.Now.AddSeconds(15);
            while (!condition())
            {
                Assert.True(DateTime.Now < end, "timed out");
                Application.DoEvents();
                Thread.Sleep(10);
            }
        }

        /// <summary>Makes the controller at the address active, as the form does.</summary>
        public static void Activate(string address)
        {
            var info = ControllerInfoManager.Instance.DeviceList.First(item => item.IP.ToString() == address);
            ControllerInfoManager.Instance.SetActiveDevice(info.IP, info.TCPCommandPort, info.TCPFastPort);
        }

        /// <summary>Finds a named control of a form.</summary>
        public static T Find<T>(Form form, string name) where T : Control
        {
            return (T)form.Controls.Find(name, true).Single();
        }
    }

    /// <summary>
    /// Answers each message box that opens with the next of the given button texts ("OK" when
    /// none is left) and records its text.
    /// </summary>
    internal sealed class MessageBoxAnswerer : IDisposable
    {
        private readonly System.Windows.Forms.Timer _timer = new System.Windows.Forms.Timer { Interval = 50 };
        private readonly Queue<string> _answers;

        public MessageBoxAnswerer(params string[] answers)
        {
            _answers = new Queue<string>(answers);
            _timer.Tick += (sender, e) =>
            {
                foreach (var box in Application.OpenForms.Cast<Form>().Where(form => form.GetType().Name == "MessageBoxForm" && form.Visible).ToList())
                {
                    // The buttons are added to the box once it has laid itself out.
                    var answer = _answers.Count > 0 ? _answers.Peek() : "OK";
                    var button = box.Controls.OfType<Button>().SingleOrDefault(candidate => candidate.Text == answer);
                    if (button != null)
                    {
                        this.Texts.Add((string)box.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(box));
                        if (_answers.Count > 0)
                        {
                            _answers.Dequeue();
                        }
                        button.PerformClick();
                    }
                }
            };
            _timer.Start();
        }

        /// <summary>Gets the texts of the message boxes answered so far.</summary>
        public List<string> Texts { get; } = new List<string>();

        public void Dispose()
        {
            _timer.Dispose();
        }
    }
}
