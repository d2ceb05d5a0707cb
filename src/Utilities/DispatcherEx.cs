using System;
using System.Windows.Threading;

namespace Tracklink.Utilities
{
  public static class DispatcherEx
  {
    /// <summary>
    /// Queues the action through BeginInvoke(DispatcherPriority, Delegate), the overload that both
    /// the .NET Framework and Mono implement.
    /// </summary>
    public static void BeginInvoke(this Dispatcher dispatcher, Action action)
    {
      dispatcher.BeginInvoke(DispatcherPriority.Normal, action);
    }
  }
}
