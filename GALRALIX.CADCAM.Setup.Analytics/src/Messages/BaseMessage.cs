using System;

namespace GALRALIX.CADCAM.Setup.Analytics.Messages
{
    /// <summary>
    /// One analytics record of a setup session: the phase and stage that wrote it, and its data.
    /// A new message is stamped with the current time.
    /// </summary>
    public class BaseMessage
    {
        public BaseMessage(Guid sessionID, string phase, string stage, string shortProductName, object data)
        {
            SessionID = sessionID;
            Phase = phase;
            Stage = stage;
            ShortProductName = shortProductName;
            Data = data;
            UtcTimestamp = DateTime.UtcNow;
        }

        public Guid SessionID { get; }
        public string Phase { get; }
        public string Stage { get; }
        public string ShortProductName { get; }
        public object Data { get; }
        public Type DataType => Data == null ? typeof(object) : Data.GetType();
        public DateTime UtcTimestamp { get; internal set; }
    }
}
