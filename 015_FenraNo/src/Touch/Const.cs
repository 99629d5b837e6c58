namespace FenraNo.Touch
{
    /// <summary>
    ///     A utility class for containing windows messages
    /// </summary>
    public static class Const
    {
        #region

        /// <summary>
        ///     Indicates that the user triggered a touch event on the window
        /// </summary>
        public const int WM_TOUCH = 0x0240;

        #endregion
    }
}
