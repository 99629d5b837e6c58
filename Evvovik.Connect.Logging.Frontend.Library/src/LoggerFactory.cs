using System;
using System.Diagnostics;
using System.Linq;
using Evvovik.Connect.Logging.Interfaces;

namespace Evvovik.Connect.Logging.Frontend.Library
{
    public static class LoggerFactory
    {
        public static IClassLogger GetClassLogger(Type type)
        {
            return new ClassLogger(type.FullName);
        }

        /// <summary>
        /// Writes each line, prefixed with the class name, to System.Diagnostics.Trace.
        /// </summary>
        private class ClassLogger : IClassLogger, ILog
        {
            private readonly string className;

            public ClassLogger(string className)
            {
                this.className = className;
            }

            public ILog Log => this;

            public void Debug(string message)
            {
                Trace.WriteLine(className + ": " + message);
            }

            public void EnterCall(string methodName, params object[] namesAndValues)
            {
                var pairs = Enumerable.Range(0, namesAndValues.Length / 2).Select(i => namesAndValues[2 * i] + "=" + namesAndValues[2 * i + 1]);
                Debug("Enter " + methodName + "(" + string.Join(", ", pairs) + ")");
            }

            public void LeaveCall(string methodName)
            {
                Debug("Leave " + methodName);
            }
        }
    }
}
