namespace Tracklink.Tracker.Messages
{
  /// <summary>
  /// A tracker query as the tracker describes it: its id, its name, and whether it is valid.
  /// </summary>
  public class ArtifactsCollectionData
  {
    public ArtifactsCollectionData(string id, string name, bool valid)
    {
      Id = id;
      Name = name;
      Valid = valid;
    }

    public string Id { get; private set; }
    public string Name { get; private set; }
    public bool Valid { get; private set; }
  }
}
