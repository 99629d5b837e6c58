/*
 * Bit flags; Time | Stopwatch | PerformanceCounter combine to 7, and None is 0.
 */
using System;

namespace FenraNo.Diagnostics {
    [Flags]
    public enum EPerformanceOptions {
        None = 0,
        Time = 1,
        Stopwatch = 2,
        PerformanceCounter = 4
    }
}
