/*
 * A plain property bag pairing three string labels with an untyped data payload.
 */
using System;

namespace WelsaZo.Base.Capsel
{
    public sealed class AnalyticsEntry
    {
        public String logtype { get; set; }
        public String actiontype { get; set; }
        public String subtype { get; set; }
        public object data { get; set; }
    }
}
