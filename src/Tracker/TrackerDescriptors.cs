using System.Collections.Generic;
using Microsoft.Win32;

namespace Tracklink.Tracker
{
  public static class TrackerDescriptors
  {
    /// <summary>
    /// The trackers a user can pick from.
    /// </summary>
    public static readonly IList<ITrackerDescriptor> Descriptors = new ITrackerDescriptor[] {
      new TrackerDescriptor(new Deskzilla()),
      new TrackerDescriptor(new JiraClient())
    };

    private sealed class TrackerDescriptor : ITrackerDescriptor
    {
      public TrackerDescriptor(AbstractTracker tracker)
      {
        Tracker = tracker;
      }

      public string DisplayName
      {
        get { return Tracker.DisplayName; }
      }

      public AbstractTracker Tracker { get; private set; }

      /// <summary>
      /// A tracker is installed when its program's path is registered.
      /// </summary>
      public bool IsInstalled()
      {
        return TrackerDescriptors.ProgramPath(Tracker) != null;
      }
    }

    /// <summary>
    /// The path of the tracker's program, as registered under APPLICATIONS; null when there is none.
    /// </summary>
    public static string ProgramPath(AbstractTracker tracker)
    {
      using (var key = Registry.CurrentUser.OpenSubKey(ConnectionProtocol.PREFERENCES_PATH + ConnectionProtocol.APPLICATIONS)) {
        return key == null ? null : key.GetValue(tracker.Name + ConnectionProtocol.PATH_SUFFIX) as string;
      }
    }
  }
}
