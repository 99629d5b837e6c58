/*
 * Runs the DoWork handlers of a BackgroundWorker either once or repeatedly, with an optional pause
 * between passes, and lets callers end the repetition through cancellation or an abort flag.
 * RunWorkerAsync invokes OnDoWork on a worker thread, and the override decides how often
 * base.OnDoWork, which raises DoWork, is called. CancelAsync and Abort are only checked between
 * passes. ResetEvent is signalled whenever OnDoWork exits, so another thread can wait for the work
 * to end.
 */
using System;
using System.ComponentModel;
using System.Threading;
using FenraNo.Diagnostics;

namespace FenraNo.Helper
{
    [DesignerCategoryAttribute("Code")] // don't show it in the designer
    public class SiCAbortableWorker : BackgroundWorker
    {
        /// <summary>
        /// A loopDelay of zero or less, including the default of -1, means passes follow each other
        /// with no sleep.
        /// </summary>
        public SiCAbortableWorker(string name, int loopDelay = -1)
            : base()
        {
            Name = name;
            LoopDelay = loopDelay;
        }

        public string Name { get; private set; }

        public int LoopDelay { get; private set; }

        private Thread workerThread;
        private bool isAborted;

        /// <summary>
        /// AutoResetEvent releases one waiting thread per Set and then resets itself, so only one
        /// waiter sees each end of work.
        /// </summary>
        public AutoResetEvent ResetEvent = new AutoResetEvent(false);

        // called on 'RunWorkerAsync'
        protected override void OnDoWork(DoWorkEventArgs e)
        {
            workerThread = Thread.CurrentThread;

            try
            {
                // should we break the loop externally?
                if (WorkerSupportsCancellation)
                {
                    do
                    {
                        if (isAborted)
                        {
                            break;
                        }

                        // An OperationCanceledException from a handler only ends the current pass,
                        // and the loop goes on with the next one.
                        try
                        {
                            base.OnDoWork(e);
                        }
                        catch (OperationCanceledException ex)
                        {
                            SiCLogger.DevDebug(Name + ex.Message, "OnDoWork");
                        }

                        if (isAborted)
                        {
                            break;
                        }

                        if (LoopDelay > 0)
                            Thread.Sleep(LoopDelay); // cool down
                    }
                    while (!CancellationPending);
                }
                else
                {
                    try
                    {
                        base.OnDoWork(e);
                    }
                    catch (OperationCanceledException ex)
                    {
                        SiCLogger.DevDebug(Name + ex.Message, "OnDoWork");
                    }
                }
            }
            catch (ThreadAbortException)
            {
                // Setting Cancel makes RunWorkerCompleted report Cancelled as true.
                e.Cancel = true; // we must set Cancel property to true!
                Thread.ResetAbort(); // without it "ThreadAbortException" would be raised again
            }
            catch (SystemException ex)
            {
                if (!(ex is TypeInitializationException || ex is AppDomainUnloadedException))
                    throw;
                // e.g. "TypeInitializationException"
                // or "AppDomainUnloadedException"
                // ignored; the thread/application is dying...
                e.Cancel = true; // we must set Cancel property to true!
            }
            finally
            {
                ResetEvent.Set();
            }
        }

        /// <summary>
        /// The flag ends the loop only when WorkerSupportsCancellation is true, and it does not
        /// interrupt a handler that is already running. In single-run mode it has no effect.
        /// </summary>
        public void Abort()
        {
            isAborted = true;
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            ResetEvent.Close();
        }
    }
}
