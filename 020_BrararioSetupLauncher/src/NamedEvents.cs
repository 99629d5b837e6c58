/*
 * Helpers for named EventWaitHandles, which let separate processes share a signal by name.
 */
using System.Threading;

namespace Brarario.Setup.Launcher
{
    public static class NamedEvents
    {
        /// <summary>
        /// Opens the event if it already exists, in which case initialState and mode are ignored;
        /// otherwise it creates the event with them.
        /// </summary>
        public static EventWaitHandle OpenOrCreate(string name, bool initialState, EventResetMode mode)
        {
            EventWaitHandle wh = null;

            try
            {
                wh = EventWaitHandle.OpenExisting(name);
            }
            catch (WaitHandleCannotBeOpenedException)
            {
                wh = new EventWaitHandle(initialState, mode, name);
            }

            return wh;
        }

        /// <summary>
        /// Polls every 50 ms until the event exists and returns null on timeout. With a timeout of
        /// 1000, attempts happen at 0, 50 … 1000 ms, 21 in all; a negative timeout returns null
        /// without trying.
        /// </summary>
        public static EventWaitHandle OpenOrWait(string name, int timeout)
        {
            EventWaitHandle wh = null;
            int time = 0;

            while (wh == null && time <= timeout)
            {
                try
                {
                    wh = EventWaitHandle.OpenExisting(name);
                }
                catch (WaitHandleCannotBeOpenedException)
                {
                    time += 50;
                    Thread.Sleep(50);
                }
            }

            return wh;
        }
    }
}
