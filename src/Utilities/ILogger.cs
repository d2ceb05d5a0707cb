/*
 * Defines a logging contract with a start/stop lifecycle, whose messages can be tagged with a
 * category such as error or XML-RPC.
 */
namespace Tracklink.Utilities
{
  public interface ILogger
  {
    void Start();
    void Stop();

    void Log(string message);
    void Log(string message, LogMessageType type);
  }

  public enum LogMessageType
  {
    NORMAL,
    IMPORTANT,
    ERROR,
    XMLRPC,
    STARTED,
    STOPPED
  }
}
