namespace Evvovik.Connect.Logging.Interfaces
{
    /// <summary>
    /// Logger of one class: call tracing plus the plain log.
    /// </summary>
    public interface IClassLogger
    {
        ILog Log { get; }

        void EnterCall(string methodName, params object[] namesAndValues);

        void LeaveCall(string methodName);
    }

    public interface ILog
    {
        void Debug(string message);
    }
}
