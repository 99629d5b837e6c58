namespace FenraNo.Diagnostics
{
    using System.Diagnostics;
    using System.Runtime.CompilerServices;

    /// <summary>
    /// Short access to the call site for SiCDebugHelper.
    /// </summary>
    public static class SiC
    {
        /// <summary>
        /// The call site of the code reading this property.
        /// </summary>
        public static SiCCallSiteInfo Here
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                var frame = new StackFrame(1, true);
                return new SiCCallSiteInfo(frame.GetMethod()?.Name, frame.GetFileName(), frame.GetFileLineNumber());
            }
        }
    }
}
