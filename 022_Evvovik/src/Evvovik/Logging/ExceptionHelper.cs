using System;
using System.Threading;
using NLog;
using NLog.Time;

namespace Evvovik.Logging
{
    internal static class ExceptionHelper
    {
        /// <summary>
        /// Determines whether the exception must be rethrown
        /// because it may render the host in an unusable state.
        /// </summary>
        /// <param name="exception"></param>
        /// <returns>T when the exception must be rethrown</returns>
        public static bool MustBeRethrown(this Exception exception)
        {
            if (exception is StackOverflowException)
            {
                return true;
            }

            if (exception is ThreadAbortException)
            {
                return true;
            }

            if (exception is OutOfMemoryException)
            {
                return true;
            }

            if (exception is NLogConfigurationException)
            {
                return true;
            }

            return false;
        }
    }
}
