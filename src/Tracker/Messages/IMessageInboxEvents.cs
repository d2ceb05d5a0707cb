/*
 * Groups the events raised for incoming tracker messages: ping replies, artifact info updates, and
 * watched collection additions and updates.
 */
using System;
using Tracklink.Tracker.Messages;

namespace Tracklink.Tracker.Messages
{
  public interface IMessageInboxEvents
  {
    event EventHandler<PongEventArgs> Pong;
    event EventHandler<ArtifactInfoEventArgs> ArtifactInfoUpdate;
    event EventHandler<WatchedCollectionAddEventArgs> WatchedCollectionAdd;
    event EventHandler<CollectionUpdateEventArgs> CollectionUpdated;
  }
}
