namespace Evvovik.DentalPortal.ConnectCenter.InterfacesClient
{
    public interface INovaEventListener
    {
        void OnNovaApplicationStarted(INovaApplicationStartedEventArgs e);
    }

    public interface INovaApplicationStartedEventArgs
    {
        string ProductName { get; }
        string Version { get; }
        string ApplicationBaseDirectory { get; }
        string CultureInfoName { get; }
        string JsonPayload { get; }
    }
}
