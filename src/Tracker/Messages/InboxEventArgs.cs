/*
 * Arguments for the events the message inbox raises on tracker replies: a pong with the tracker's
 * name, version, workspace and connection id; artifact details; a newly watched query; and a
 * query's updated membership. Each is fixed after construction, and arrays are kept as given, not
 * copied.
 */
using System;
using System.Collections;

namespace Tracklink.Tracker.Messages
{
  public class PongEventArgs : EventArgs
  {
    public PongEventArgs(string trackerName, string trackerVersion, string workspace, int connectionId)
    {
      TrackerName = trackerName;
      TrackerVersion = trackerVersion;
      Workspace = workspace;
      ConnectionId = connectionId;
    }

    public string TrackerName { get; private set; }
    public string TrackerVersion { get; private set; }
    public string Workspace { get; private set; }
    /// <summary>
    /// TrackerConnection keeps this id and sends it with every later ping.
    /// </summary>
    public int ConnectionId { get; private set; }
  }

  public class ArtifactInfoEventArgs : EventArgs
  {
    /// <summary>
    /// One dictionary per artifact, with the keys url, status and summary.
    /// </summary>
    public ArtifactInfoEventArgs(IDictionary[] artifacts)
    {
      Artifacts = artifacts;
    }

    public IDictionary[] Artifacts { get; private set; }
  }

  public class WatchedCollectionAddEventArgs : EventArgs
  {
    public WatchedCollectionAddEventArgs(ArtifactsCollectionData collectionData)
    {
      CollectionData = collectionData;
    }

    public ArtifactsCollectionData CollectionData { get; private set; }
  }

  public class CollectionUpdateEventArgs : EventArgs
  {
    public CollectionUpdateEventArgs(ArtifactsCollectionData collectionData, string[] urls)
    {
      CollectionData = collectionData;
      Urls = urls;
    }

    public ArtifactsCollectionData CollectionData { get; private set; }
    /// <summary>
    /// The query's member URLs as the tracker reported them.
    /// </summary>
    public string[] Urls { get; private set; }
  }
}
