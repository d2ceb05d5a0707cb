using System;

namespace Tracklink.Utilities
{
  /// <summary>
  /// Writes each message with its type to standard output, from Start until Stop.
  /// </summary>
  public class ConsoleLogger : ILogger
  {
    private volatile bool _started;

    public void Start()
    {
      _started = true;
      Log("log started", LogMessageType.STARTED);
    }

    public void Stop()
    {
      Log("log stopped", LogMessageType.STOPPED);
      _started = false;
    }

    public void Log(string message)
    {
      Log(message, LogMessageType.NORMAL);
    }

    public void Log(string message, LogMessageType type)
    {
      if (_started)
        Console.WriteLine("{0:HH:mm:ss.fff} [{1}] {2}", DateTime.Now, type, message);
    }
  }
}
