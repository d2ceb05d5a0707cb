using System;
using System.Linq;
using Tracklink.Application;
using Tracklink.Tracker;
using Xunit;

namespace Tracklink.Tests
{
  public class TrackersTests
  {
    [Fact]
    public void IsInstalledFollowsTheRegistryValue()
    {
      var jira = TrackerDescriptors.Descriptors.Single(d => d.Tracker is JiraClient);
      Registration.SetProgram("JiraClient", "/opt/jira/client.exe");
      Assert.True(jira.IsInstalled());
      Registration.SetProgram("JiraClient", null);
      Assert.False(jira.IsInstalled());
    }

    [Fact]
    public void IntegrationDialogOffersOnlyInstalledTrackersAndThrowsWhenNoneIs()
    {
      Registration.SetProgram("JiraClient", null);
      Registration.SetProgram("Deskzilla", null);
      Assert.Throws<Exception>(() => new IntegrationDialog(new Settings()));

      Registration.SetProgram("Deskzilla", "/opt/deskzilla/deskzilla.exe");
      var settings = new Settings();
      using (var dialog = new IntegrationDialog(settings)) {
        Assert.IsType<Deskzilla>(settings.Tracker);
        Assert.Contains("Deskzilla", dialog.Controls.Find("_integrateWithGroupBox", true).Single().Text);
      }
    }
  }
}
