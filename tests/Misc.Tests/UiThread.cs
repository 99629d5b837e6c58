using System;
using System.Threading;
using System.Windows.Forms;

namespace Misc.Tests
{
    /// <summary>
    /// Runs a form with the control that make builds on a thread of its own, as the native host's UI
    /// thread would.
    /// </summary>
    sealed class UiThread : IDisposable
    {
        public Form Form;
        public Control Control;
        public int ThreadId;
        readonly Thread thread;

        public UiThread(Func<Control> make)
        {
            var shown = new ManualResetEventSlim();
            thread = new Thread(() =>
            {
                ThreadId = Thread.CurrentThread.ManagedThreadId;
                Control = make();
                Form = new Form();
                Form.Controls.Add(Control);
                Form.Shown += (s, e) => shown.Set();
                Application.Run(Form);
            });
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            if (!shown.Wait(TimeSpan.FromSeconds(30)))
                throw new TimeoutException("the form did not show");
        }

        public void Dispose()
        {
            Form.Invoke((Action)Form.Close);
            thread.Join();
        }
    }
}
