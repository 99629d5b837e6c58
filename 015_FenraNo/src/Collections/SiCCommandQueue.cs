/*
 * A first-in, first-out queue that hands each command synchronously to ProcessCommand subscribers
 * on the thread that calls Enqueue. The isInProcess flag turns a nested Enqueue, for example one
 * made from inside a handler, into a plain append. The outer loop then delivers that command after
 * the current handler returns. If handler A enqueues B, B runs after A finishes, not in the middle
 * of it.
 */
namespace FenraNo.Collections
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Provides a queue of commands. Its used to put commands on a queue and process them later using the <see cref="ProcessCommand"/>-Event.
    /// </summary>
    /// <typeparam name="T">Type of the commands.</typeparam>
    public class SiCCommandQueue<T>
    {
        #region Fields

        private Queue<T> queue = new Queue<T>();
        private bool isInProcess;

        #endregion Fields

        #region Methods

        /// <summary>
        /// Method Enqueue
        /// </summary>
        /// <param name="command">The command to enqueue.</param>
        public void Enqueue(T command)
        {
            queue.Enqueue(command);

            OnEnqueue();
        }

        #endregion Methods

        #region EventHandlers

        /// <summary>
        /// Method OnEnqueue
        /// </summary>
        private void OnEnqueue()
        {
            // Reentrancy guard: while the loop is running, a new command has already been queued
            // above and will be picked up by that loop.
            if (isInProcess)
            {
                return;
            }

            isInProcess = true;

            try
            {
                while (queue.Count > 0)
                {
                    OnProcessCommandInternal(queue.Dequeue());
                }
            }
            finally
            {
                // Runs even if a handler throws, so later Enqueue calls can still process.
                // Commands left in the queue wait for the next Enqueue.
                isInProcess = false;
            }
        }

        #endregion EventHandlers

        #region Events

        /// <summary>
        /// Event ProcessCommand
        /// </summary>
        public event EventHandler<SiCHandledEventArgs<T>> ProcessCommand;

        /// <summary>
        /// Method OnProcessCommandInternal
        /// </summary>
        /// <param name="command">The command to process.</param>
        private void OnProcessCommandInternal(T command)
        {
            OnProcessCommand(new SiCHandledEventArgs<T>(command));
        }

        /// <summary>
        /// Method OnProcessCommand
        /// </summary>
        /// <param name="args">The event arguments holding the command.</param>
        protected virtual void OnProcessCommand(SiCHandledEventArgs<T> args)
        {
            // A local copy of the delegate avoids a null call if the last subscriber detaches
            // between the check and the invocation.
            EventHandler<SiCHandledEventArgs<T>> invokingEvent = ProcessCommand;
            // With no subscribers, each dequeued command is simply dropped.
            if (invokingEvent != null)
            {
                invokingEvent(this, args);
            }
        }

        #endregion Events
    }
}
