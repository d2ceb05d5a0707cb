/*
 * Checks how trackers are detected from registry entries and how IntegrationDialog uses them. The
 * tests cover which trackers it offers, which one it preselects, what it writes into Settings on
 * OK or Cancel, and that a workspace given in Settings survives the dialog. Each test first sets
 * or clears the program entries it relies on, because registry state carries over from one test to
 * the next.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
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
      // Takes the one descriptor whose tracker is a JiraClient; Single fails the test if there is
      // none or more than one.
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
      // With neither program registered, the constructor itself throws.
      Assert.Throws<Exception>(() => new IntegrationDialog(new Settings()));

      Registration.SetProgram("Deskzilla", "/opt/deskzilla/deskzilla.exe");
      var settings = new Settings();
      using (var dialog = new IntegrationDialog(settings)) {
        // With only Deskzilla registered, the constructor already stores it in settings and names
        // it in the group box.
        Assert.IsType<Deskzilla>(settings.Tracker);
        Assert.Contains("Deskzilla", dialog.Controls.Find("_integrateWithGroupBox", true).Single().Text);
      }
    }

    private static IEnumerable<Control> Descendants(Control control)
    {
      // Flattens the control tree depth first, each child followed by its own descendants, so that
      // controls nested in containers can be found by their text.
      return control.Controls.Cast<Control>().SelectMany(child => new[] { child }.Concat(Descendants(child)));
    }

    [Theory]
    [InlineData("OK", DialogResult.OK, typeof(JiraClient))]
    [InlineData("Cancel", DialogResult.Cancel, null)]
    public void IntegrationDialogGivesTheChosenTrackerOnOkOnly(string button, DialogResult result, Type tracker)
    {
      Registration.SetProgram("JiraClient", "/opt/jira/client.exe");
      Registration.SetProgram("Deskzilla", "/opt/deskzilla/deskzilla.exe");
      var settings = new Settings();
      using (var dialog = new IntegrationDialog(settings)) {
        dialog.Show();
        // With both trackers registered, settings holds no tracker until a button is clicked.
        Assert.Null(settings.Tracker);
        Descendants(dialog).OfType<RadioButton>().Single(radio => radio.Text == "JIRA Client").Checked = true;
        Descendants(dialog).OfType<Button>().Single(b => b.Text == button).PerformClick();
        Assert.Equal(result, dialog.DialogResult);
        // OK stores the chosen JiraClient, while Cancel leaves the tracker null.
        Assert.Equal(tracker, settings.Tracker == null ? null : settings.Tracker.GetType());
      }
    }

    [Fact]
    public void IntegrationDialogShowsAndKeepsASpecifiedWorkspace()
    {
      Registration.SetProgram("JiraClient", "/opt/jira/client.exe");
      Registration.SetProgram("Deskzilla", null);
      var workspace = System.IO.Path.GetTempPath();
      var settings = new Settings { AutoWorkspaceSelect = false, TrackerWorkspace = workspace };
      using (var dialog = new IntegrationDialog(settings)) {
        dialog.Show();
        // Lets queued window messages run before the controls are checked.
        System.Windows.Forms.Application.DoEvents();
        // AutoWorkspaceSelect set to false is expected to show as the Specify option checked, with
        // the workspace in its text box.
        Assert.True(Descendants(dialog).OfType<RadioButton>().Single(radio => radio.Text == "S&pecify:").Checked);
        Assert.Equal(workspace, dialog.Controls.Find("_specifyWorkspaceTextBox", true).Single().Text);
        Descendants(dialog).OfType<Button>().Single(b => b.Text == "OK").PerformClick();
        Assert.Equal(DialogResult.OK, dialog.DialogResult);
        Assert.Equal(workspace, settings.TrackerWorkspace);
        Assert.False(settings.AutoWorkspaceSelect);
      }
    }
  }
}
