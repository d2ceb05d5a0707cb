using System;
using System.Collections.Generic;

namespace Tracklink.Tracker
{
  public interface IQueryMonitor
  {
    event EventHandler<Messages.WatchedCollectionAddEventArgs> WatchedCollectionAdd;
    event EventHandler<Messages.CollectionUpdateEventArgs> CollectionUpdate;

    /// <summary>
    /// Asks the tracker for a query of the user's choice and brings the tracker to front.
    /// </summary>
    void RequestQuery();
    void RequestDefaultQuery();
    void RemoveQuery(string id);
    HashSet<string> GetMembers(string collectionId);
    void Start();
    void Stop();
  }
}
