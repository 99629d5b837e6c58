using System.ServiceModel;

namespace Evvovik.ConnectCenter.AutoUpdate.InterfacesNova
{
    /// <summary>
    /// Named-pipe contract between a starting Nova application (client) and the Connect Center auto-update event manager (server).
    /// Start and Stop are no operations: they open and close the server side.
    /// </summary>
    [ServiceContract]
    public interface IConnectCenterNotificationController
    {
        [OperationContract(Name = "NovaApplicationStarted")]
        void NovaApplicationStarted(string productName, string version, string applicationBaseDirectory);

        [OperationContract(Name = "NovaApplicationStartedWithCulture")]
        void NovaApplicationStarted(string productName, string version, string applicationBaseDirectory, string cultureInfoName);

        [OperationContract(Name = "NovaApplicationStartedWithPayload")]
        void NovaApplicationStarted(string productName, string version, string applicationBaseDirectory, string cultureInfoName, string jsonPayload);

        void Start();

        void Stop();
    }
}
