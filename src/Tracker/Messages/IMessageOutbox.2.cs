using System;
using System.Collections.Generic;

namespace Tracklink.Tracker.Messages
{
  public interface IMessageOutbox
  {
    int Port { set; get; }

    event EventHandler SendFault;

    void Start();
    void Stop();

    /// <summary>
    /// listenPort is the port of the current inbox connection; the tracker sends its replies there.
    /// </summary>
    void Ping(int listenPort, int connectionId, string name, string shortName);
    /// <summary>
    /// Keys are artifact URLs and values their load options.
    /// </summary>
    void SubscribeArtifacts(int listenPort, IDictionary<string, string[]> subscriptions);
    void UnsubscribeArtifacts(int listenPort, IEnumerable<string> urls);
    void RequestAddCollection(int listenPort);
    void RequestAddDefaultCollection(int listenPort);
    void WatchCollection(int listenPort, string id);
    void UnwatchCollection(int listenPort, string id);
    void ToFront();
  }
}
