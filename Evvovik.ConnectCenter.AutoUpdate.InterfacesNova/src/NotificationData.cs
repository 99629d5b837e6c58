namespace Evvovik.ConnectCenter.AutoUpdate.InterfacesNova
{
    /// <summary>
    /// Payload of a notification, sent as JSON, e.g. {"Data":true}.
    /// </summary>
    public class NotificationData<T>
    {
        public NotificationData(T data)
        {
            Data = data;
        }

        public T Data { get; }
    }
}
