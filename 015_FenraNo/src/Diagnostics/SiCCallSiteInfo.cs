namespace FenraNo.Diagnostics
{
    using System.Runtime.CompilerServices;

    /// <summary>
    /// Where a log message comes from: member, file and line of the caller.
    /// </summary>
    public class SiCCallSiteInfo
    {
        public SiCCallSiteInfo([CallerMemberName] string callerMemberName = null, [CallerFilePath] string callerFilePath = null, [CallerLineNumber] int callerLineNumber = 0)
        {
            CallerMemberName = callerMemberName;
            CallerFilePath = callerFilePath;
            CallerLineNumber = callerLineNumber;
        }

        public string CallerMemberName { get; }

        public string CallerFilePath { get; }

        public int CallerLineNumber { get; }
    }
}
