/*
 * Keeps the local IWatchedCollections list in step with collection messages from the tracker.
 * Start subscribes to the inbox's events; each incoming add or update changes the list, may send a
 * reply through the outbox, and is then raised again from this class to its own subscribers. Each
 * request to the tracker carries the inbox's port.
 */
using System;
using System.Collections.Generic;
using JetBrains.Annotations;
using Tracklink.Utilities;

namespace Tracklink.Tracker {
  internal class QueryMonitor : IQueryMonitor {
    private readonly Messages.IMessageInbox _inbox;
    private readonly Messages.IMessageOutbox _outbox;
    private readonly IWatchedCollections _watchedCollections;

    private bool _started = false;

    public event EventHandler<Messages.WatchedCollectionAddEventArgs> WatchedCollectionAdd;
    public event EventHandler<Messages.CollectionUpdateEventArgs> CollectionUpdate;

    public QueryMonitor(Messages.IMessageInbox inbox, Messages.IMessageOutbox outbox, IWatchedCollections watchedCollections) {
      _inbox = inbox;
      _watchedCollections = watchedCollections;
      _outbox = outbox;
    }

    public void RequestQuery() {
      _outbox.RequestAddCollection(_inbox.Port);
      _outbox.ToFront();
    }

    public void RequestDefaultQuery()
    {
	    _outbox.RequestAddDefaultCollection(_inbox.Port);
    }

	public void RemoveQuery(string id) {
      _outbox.UnwatchCollection(_inbox.Port, id);
      _watchedCollections.Remove(id);
    }

    public HashSet<string> GetMembers(string collectionId) {
      // Returns a copy, so callers can change the set without changing the stored members.
      return new HashSet<string>(_watchedCollections[collectionId]);
    }

    public void Start() {
      // The guard stops the handlers from being attached twice, which would process every message
      // twice.
      if (_started) return;
      _inbox.Events.WatchedCollectionAdd += OnWatchedCollectionAdd;
      _inbox.Events.CollectionUpdated += OnCollectionUpdated;
      _started = true;
    }

    private void OnWatchedCollectionAdd(object sender, Messages.WatchedCollectionAddEventArgs e) {
      if (e.CollectionData.Valid) {
        // A collection already in the list is neither added nor watched again; an invalid one is
        // removed instead.
        if (! _watchedCollections.Contains(e.CollectionData.Id)) {
          _watchedCollections.Add(e.CollectionData);
          _outbox.WatchCollection(_inbox.Port, e.CollectionData.Id);
        }
      }
      else {
        _watchedCollections.Remove(e.CollectionData.Id);
      }
      // Subscribers are notified of valid and invalid collections alike, after the list has been
      // updated.
      OnWatchedCollectionAdd(e);
    }

    protected void OnWatchedCollectionAdd(Messages.WatchedCollectionAddEventArgs e) {
      if (WatchedCollectionAdd != null) {
        WatchedCollectionAdd(this, e);
      }
    }

    private void OnCollectionUpdated(object sender, Messages.CollectionUpdateEventArgs e){
      if (e.CollectionData.Valid) {
        // A true result from AddOrUpdate is logged as an update for a collection that was not in
        // the watched list.
        if (_watchedCollections.AddOrUpdate(e.CollectionData, new HashSet<string>(e.Urls))) {
          Util.log.Log("collection update not in watched collections list (" + e.CollectionData.Id + " " + e.CollectionData.Name + ")", LogMessageType.ERROR);
        }
      }
      else {
        _watchedCollections.Remove(e.CollectionData.Id);
      }
      OnCollectionUpdate(e);
    }

    protected void OnCollectionUpdate(Messages.CollectionUpdateEventArgs e) {
      if (CollectionUpdate != null)
        CollectionUpdate(this, e);
    }

    public void Stop() {
      if (!_started) return;
      _inbox.Events.WatchedCollectionAdd -= OnWatchedCollectionAdd;
      _inbox.Events.CollectionUpdated -= OnCollectionUpdated;
      _started = false;
    }
  }
}
