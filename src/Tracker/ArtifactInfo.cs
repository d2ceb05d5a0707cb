using System;
using System.Collections;
using System.Text.RegularExpressions;
using Tracklink.Utilities;

namespace Tracklink.Tracker
{
  /// <summary>
  /// An issue of the tracker, known by its URL; PLACEHOLDER until the tracker answers.
  /// </summary>
  public class ArtifactInfo : IArtifactInfo
  {
    public ArtifactInfo(string url, AbstractTracker tracker)
    {
      Url = url;
      Id = Regex.Match(url, tracker.ArtifactIdFromUrlExtractorRegex).Groups[1].Value;
      Status = ArtifactStatus.PLACEHOLDER;
    }

    public string Url { get; private set; }
    public string Id { get; private set; }
    public string Summary { get; private set; }
    public ArtifactStatus Status { get; private set; }

    public event EventHandler Update;

    /// <summary>
    /// Takes the tracker's message for this artifact: its status, by ArtifactStatus name, and its
    /// summary. Update is raised when either changes.
    /// </summary>
    public void Apply(IDictionary info)
    {
      ArtifactStatus status;
      if (!Enum.TryParse("" + info["status"], out status)) {
        Util.log.Log("unknown status " + info["status"] + " for " + Url, LogMessageType.ERROR);
        return;
      }
      var summary = info["summary"] as string;
      if (status == Status && summary == Summary)
        return;
      Status = status;
      Summary = summary;
      if (Update != null)
        Update(this, EventArgs.Empty);
    }
  }
}
