/*
 * A tracker the user can pick, with its display name and installation check.
 */
namespace Tracklink.Tracker
{
  public interface ITrackerDescriptor
  {
    string DisplayName { get; }
    AbstractTracker Tracker { get; }
    bool IsInstalled();
  }
}
