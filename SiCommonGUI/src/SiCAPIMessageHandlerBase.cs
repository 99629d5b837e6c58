namespace SiCommonGUI
{
    /// <summary>
    /// Routes the errors of the native product interface to the GUI.
    /// </summary>
    public class SiCAPIMessageHandlerBase
    {
        public delegate void ErrorCallback(string errorText);

        /// <summary>
        /// The handler that receives the interface's errors; null while none is set.
        /// </summary>
        public static ErrorCallback Error { get; private set; }

        public static void SetErrorCallback(ErrorCallback callback)
        {
            Error = callback;
        }
    }
}
