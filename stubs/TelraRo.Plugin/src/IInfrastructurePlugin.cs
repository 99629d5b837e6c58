// Stand-in for the TelraRo plug-in host's contract (the host is not in this repository):
// the members the host uses on an infrastructure plug-in such as AutoUpdatePlugin.
namespace TelraRo.Plugin
{
    public interface IInfrastructurePlugin
    {
        void Start();

        void Stop();

        bool IsStarted { get; }

        string BaseAddress { get; set; }
    }
}
