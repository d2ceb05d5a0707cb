/*
 * Read-only and writable views of the watched queries, where each query id maps to its query data
 * and the set of issue URLs it holds. The read-only view is what TrackerConnection hands to the
 * form.
 */
using System.Collections.Generic;
using Tracklink.Tracker.Messages;

namespace Tracklink.Tracker
{
  public interface IReadonlyWatchedCollections
  {
    HashSet<string> this[string collectionId] { get; }
    bool Contains(string collectionId);
    ArtifactsCollectionData[] Collections { get; }
    ArtifactsCollectionData GetCollectionData(string collectionId);
    bool Empty { get; }
  }

  public interface IWatchedCollections : IReadonlyWatchedCollections
  {
    bool AddOrUpdate(ArtifactsCollectionData collection, HashSet<string> urls);
    bool Add(ArtifactsCollectionData collection);
    void Remove(string collectionId);
    void Clear();
  }
}
