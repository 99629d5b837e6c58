/*
 * Holds a log message with its reason and category as event data, plus enums classifying log
 * output; values are set once at construction and read back through getter-only properties.
 */
using System;

namespace FenraNo.Diagnostics
{
    public class LogEntryAvailableEventArgs : System.EventArgs
    {
        private string msg;
        private SiEDebugReason reason;
        private SiELogCategory category;
        private SiELogComponent component;

        /// <summary>
        /// Arguments are stored as given without checks, so a null message comes back as null from
        /// LogMessage.
        /// </summary>
        public LogEntryAvailableEventArgs(SiEDebugReason re,SiELogCategory cat , string s)
        {
            msg = s;
            reason = re;
            category = cat;
        }

        public string LogMessage
        {
            get
            {
                return msg;
            }
        }
        public SiEDebugReason Reason
        {
            get
            {
                return reason;
            }
        }
    }

    /// <summary>
    /// Unknown is zero, the value an unassigned field of this type holds by default.
    /// </summary>
    public enum SiELogComponent
    {
        Unknown = 0,
        Admin = 1,
        Aquire = 2,
        Model = 3,
        Design = 4,
        Mill = 5,
    }


    public enum SiELogCategory
    {
        Generic = 0,
        MessageCoreToGUI = 1,
        MessageGUIToCore = 2,
        PropertyChanged = 3,
    }
}
