/*
 * Holds the choices made in IntegrationDialog: the tracker, whether to start it automatically, and
 * a workspace folder that must exist when set by hand.
 */
using System;
using System.IO;
using JetBrains.Annotations;
using Tracklink.Tracker;

namespace Tracklink.Application
{
  /// <summary>
  /// What the user chose in IntegrationDialog.
  /// </summary>
  public class Settings
  {
    private string _trackerWorkspace;

    public Settings()
    {
      // Automatic workspace selection is on by default, so TrackerWorkspace may stay null.
      AutoWorkspaceSelect = true;
    }

    [CanBeNull]
    public AbstractTracker Tracker { get; set; }

    public bool AutoStartTracker { get; set; }

    public bool AutoWorkspaceSelect { get; set; }

    /// <summary>
    /// Only an existing folder is taken.
    /// </summary>
    public string TrackerWorkspace
    {
      get { return _trackerWorkspace; }
      set
      {
        // A null, empty or missing path throws before assignment, so the field keeps its last
        // accepted value or null.
        if (string.IsNullOrEmpty(value) || !Directory.Exists(value))
          throw new ArgumentException("The tracker workspace \"" + value + "\" is not an existing folder.");
        _trackerWorkspace = value;
      }
    }
  }
}
