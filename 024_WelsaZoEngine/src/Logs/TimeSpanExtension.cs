using System;

namespace WelsaZo.Engine.Logs
{
    public static class TimeSpanExtension
    {
        /// <summary>
        /// Whole milliseconds of the time span.
        /// </summary>
        public static int ToMs(this TimeSpan timeSpan)
        {
            return (int)timeSpan.TotalMilliseconds;
        }
    }
}
