using System;

namespace Tracklink.Tracker
{
  public interface IArtifactInfo
  {
    string Url { get; }
    string Id { get; }
    string Summary { get; }
    ArtifactStatus Status { get; }

    /// <summary>
    /// Raised when the tracker's answer changes the artifact.
    /// </summary>
    event EventHandler Update;
  }
}
