/*
 * Wraps the static SiCLogger in a lazily created singleton, so that portal code can log through
 * instance methods. The plain level methods add text for an optional exception and pass on the
 * caller's member, file and line. The compiler fills in those caller values at each call site. The
 * Format variants build the text with string.Format and do not forward the caller values.
 * EnterCall and LeaveCall write Trace entries under one fixed logger name. EnterCall also sets up
 * the global logger information the first time it finds no product logger name.
 */
using FenraNo.Diagnostics;
using System;
using System.Runtime.CompilerServices;
using System.Text;

namespace SiCommonPortalController
{
	/// <summary>
	/// Base this interface on log4net to have log4net API compatibility
	/// </summary>
	internal class SiCPortalLogger
	{
		#region static
		/// <summary>
		/// Created on first access through Instance or InitInstance and never reset, so every later
		/// access returns the same object.
		/// </summary>
		private static SiCPortalLogger instance;
		public static SiCPortalLogger Instance
		{
			get
			{
				InitInstance();
				return instance;
			}
		}

		public static void InitInstance()
		{
			if (instance == null)
			{
				instance = new SiCPortalLogger();

			}
		}
		#endregion

		public void EnterCall(string methodName, params object[] args)
		{
	        // Global setup runs only while no product logger name is set, and it keeps the current
	        // development logging flag. LeaveCall has no such check, so a LeaveCall made before
	        // any EnterCall logs without this setup.
	        if (string.IsNullOrEmpty(SiCLogger.ProductLoggerName))
	        {
                SiCLogger.SetGlobalInformation(SiCLogger.IsDevelopmentLoggingEnabled, "CEREC");
	        }

			// Example: EnterCall("Open", 3, "a") writes "EnterCall: Open with Params 3|a". A null
			// or empty args array drops the "with Params" part, and a null element shows as an
			// empty slot between separators.
			if (args != null && args.Length > 0)
			{
				SiCLogger.LogWithLoggerName(
					SiELogLevel.Trace,
					"ManagedLogs.SiCPortalLogger.PortalClient",
					string.Format("EnterCall: {0} with Params {1}",
						methodName,
						string.Join("|", args)));
			}
			else
			{
				SiCLogger.LogWithLoggerName(
					SiELogLevel.Trace,
					"ManagedLogs.SiCPortalLogger.PortalClient",
					string.Format("EnterCall: {0}",
						methodName));
			}
		}

		public void LeaveCall(string methodName, params object[] args)
		{
			if (args != null && args.Length > 0)
			{
				SiCLogger.LogWithLoggerName(
					SiELogLevel.Trace,
					"ManagedLogs.SiCPortalLogger.PortalClient",
					string.Format("LeaveCall: {0} with Params {1}",
						methodName,
						string.Join("|", args)));
			}
			else
			{
				SiCLogger.LogWithLoggerName(
					SiELogLevel.Trace,
					"ManagedLogs.SiCPortalLogger.PortalClient",
					string.Format("LeaveCall: {0}",
						methodName));
			}
		}

		/// <summary>
		/// Convert.ToString turns a null logMessage into an empty string. The exception text is
		/// appended after the message, and the caller attributes should be left for the compiler to
		/// fill.
		/// </summary>
		public void Debug(object logMessage, System.Exception ex = null, [CallerMemberName] string callerMember = null, [CallerFilePath]string callerFile = null, [CallerLineNumber]int callerLine = -1)
		{
			SiCLogger.Debug(
				Convert.ToString(logMessage) + visualizeException(ex),
				callerMember,
				callerFile,
				callerLine);
		}

		public void Info(object logMessage, System.Exception ex = null, [CallerMemberName] string callerMember = null, [CallerFilePath]string callerFile = null, [CallerLineNumber]int callerLine = -1)
		{
			SiCLogger.Info(
				Convert.ToString(logMessage) + visualizeException(ex),
				callerMember,
				callerFile,
				callerLine);
		}

		public void Warn(object logMessage, System.Exception ex = null, [CallerMemberName] string callerMember = null, [CallerFilePath]string callerFile = null, [CallerLineNumber]int callerLine = -1)
		{
			SiCLogger.Warning(
				Convert.ToString(logMessage) + visualizeException(ex),
				callerMember,
				callerFile,
				callerLine);
		}

		public void Error(object logMessage, System.Exception ex = null, [CallerMemberName] string callerMember = null, [CallerFilePath]string callerFile = null, [CallerLineNumber]int callerLine = -1)
		{
			SiCLogger.Error(
				Convert.ToString(logMessage) + visualizeException(ex),
				callerMember,
				callerFile,
				callerLine);
		}

		public void Fatal(object logMessage, System.Exception ex = null, [CallerMemberName] string callerMember = null, [CallerFilePath]string callerFile = null, [CallerLineNumber]int callerLine = -1)
		{
			SiCLogger.Fatal(
				Convert.ToString(logMessage) + visualizeException(ex),
				callerMember,
				callerFile,
				callerLine);
		}
		#region FormatString
		public void DebugFormat(object logMessage, object[] args, System.Exception ex = null, [CallerMemberName] string callerMember = null,  [CallerFilePath] string callerFile = null, [CallerLineNumber] int callerLine = -1)
		{
			// A null args array becomes an empty array so that string.Format receives a valid
			// array. A message that still contains a placeholder such as {0} then throws
			// FormatException.
			if (args == null)
			{
				args = new object[0];
			}
			// Convert.ToString lets a null logMessage become an empty format string. The other
			// Format methods call logMessage.ToString() and throw NullReferenceException on null.
			SiCLogger.Debug(
				string.Format(Convert.ToString(logMessage), args) + visualizeException(ex));
		}

		public void InfoFormat(object logMessage, object[] args, System.Exception ex = null, [CallerMemberName] string callerMember = null, [CallerFilePath] string callerFile = null, [CallerLineNumber] int callerLine = -1)
		{
			if (args == null)
			{
				args = new object[0];
			}
			SiCLogger.Info(string.Format(logMessage.ToString(), args) + visualizeException(ex));
		}

		public void WarnFormat(object logMessage, object[] args, System.Exception ex = null, [CallerMemberName] string callerMember = null, [CallerFilePath] string callerFile = null, [CallerLineNumber] int callerLine = -1)
		{
			if (args == null)
			{
				args = new object[0];
			}
			SiCLogger.Warning(string.Format(logMessage.ToString(), args) + visualizeException(ex));
		}

		public void ErrorFormat(object logMessage, object[] args, System.Exception ex = null, [CallerMemberName] string callerMember = null, [CallerFilePath] string callerFile = null, [CallerLineNumber] int callerLine = -1)
		{
			if (args == null)
			{
				args = new object[0];
			}
			SiCLogger.Error(string.Format(logMessage.ToString(), args) + visualizeException(ex));
		}

		public void FatalFormat(object logMessage, object[] args, System.Exception ex = null, [CallerMemberName] string callerMember = null, [CallerFilePath] string callerFile = null, [CallerLineNumber] int callerLine = -1)
		{
			if (args == null)
			{
				args = new object[0];
			}
			SiCLogger.Fatal(string.Format(logMessage.ToString(), args) + visualizeException(ex));
		}
		#endregion

		/// <summary>
		/// Returns an empty string when ex is null, so every caller can append the result without
		/// checking. Otherwise it returns a newline, the message, another newline and the stack
		/// trace. The stack trace may be null for an exception that was never thrown, and then
		/// nothing is appended for it.
		/// </summary>
		private string visualizeException(Exception ex)
		{
			StringBuilder message = new StringBuilder();

			if (ex != null)
			{
				message.Append(Environment.NewLine);
				message.Append(ex.Message);
				message.Append(Environment.NewLine);
				message.Append(ex.StackTrace);
			}

			return message.ToString();
		}
	}
}
