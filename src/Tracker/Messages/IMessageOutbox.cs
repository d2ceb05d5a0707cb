using System.Collections.Generic;
using JetBrains.Annotations;

namespace Tracklink.Tracker.Messages {
  [PublicAPI]
  public interface IMessageOutbox {
    /**
     * 0 value for port is special "disabled port"
     */
    int Port { get; set; }

    /**
     * Event is posted to the main thread.
     */
    event System.EventHandler SendFault;

    /**
     * In this example, Start() is supposed to be called
     * from a separate thread. Otherwise the thread is deadlocked.
     */
    void Start();

    void Stop();

    /// <summary>
    /// Each message is queued; while Port is 0 it is held back and goes out once a non-zero port is
    /// set.
    /// listenPort is the port of the current inbox connection; the tracker sends its replies there.
    /// </summary>
    void Ping(int listenPort, int connectionId, string name, string shortName);

    /// <summary>
    /// Keys are artifact URLs and values their load options.
    /// </summary>
    void SubscribeArtifacts(int listenPort, IDictionary<string/*URI*/, string[]/*watch in these collections*/> subscriptions);

    void UnsubscribeArtifacts(int listenPort, IEnumerable<string /*URI*/> urls);

    void RequestAddCollection(int listenPort);

    void RequestAddDefaultCollection(int listenPort);

    void WatchCollection(int listenPort, string collectionid);

    void UnwatchCollection(int listenPort, string collectionid);

    void ToFront();
  }
}
