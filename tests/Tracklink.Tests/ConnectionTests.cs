/*
 * End-to-end tests that run a TrackerConnection against a StandInTracker. They check the
 * connection's status, the issues it reports and the members of its queries, first as the
 * tracker's text is rewritten and then as an auto-started tracker stops. Every touch of the
 * connection goes through _main.Call, its creation included, so the connection is built, started,
 * read and stopped on the one MainDispatcherThread. Dispose stops the connection there before it
 * disposes that thread.
 */
using System;
using Tracklink.Application;
using Tracklink.Tracker;
using Xunit;

namespace Tracklink.Tests
{
  public class ConnectionTests : IDisposable
  {
    private readonly MainDispatcherThread _main = new MainDispatcherThread();
    private TrackerConnection _connection;

    public void Dispose()
    {
      // This is still null when a test failed before Connect ran, and then there is no connection
      // to stop.
      if (_connection != null)
        _main.Call(() => { _connection.Stop(); return 0; });
      _main.Dispose();
    }

    private void Connect(Settings settings)
    {
      _connection = _main.Call(() => new TrackerConnection(settings));
      _main.Call(() => { _connection.Start(); return 0; });
    }

    private void WaitFor(Func<bool> condition, string what)
    {
      // The condition also runs inside _main.Call, and it is polled until it is true or the 30000
      // limit passes.
      Wait.Until(() => _main.Call(condition), what, 30000);
    }

    [Fact]
    public void ConnectsAndFollowsTheIssuesOfAQuery()
    {
      const string one = "http://jira.local/browse/ABC-1", two = "http://jira.local/browse/ABC-2", three = "http://jira.local/browse/ABC-3";
      using (var tracker = new StandInTracker("JiraClient", "JiraClient 3.1\nquery q1 Open issues\n" + one + " Fix login\n" + two + " Crash on start\nquery q2 Recent\n" + three + " Slow search\n")) {
        tracker.Start();
        Connect(new Settings { Tracker = new JiraClient() });
        WaitFor(() => _connection.Status.Value.Connected, "connected");
        var status = _main.Call(() => _connection.Status.Value);
        Assert.Equal(new object[] { "JiraClient", "3.1", tracker.Workspace }, new object[] { status.TrackerName, status.TrackerVer, status.WorkspaceDir.FullName });

        _main.Call(() => { _connection.QueryMonitor.RequestDefaultQuery(); return 0; });
        WaitFor(() => _connection.GetArtifact(two).Status == ArtifactStatus.OK, "the default query's issues arrive");
        var first = _main.Call(() => _connection.GetArtifact(one));
        Assert.Equal(new object[] { "ABC-1", "Fix login", ArtifactStatus.OK }, new object[] { first.Id, first.Summary, first.Status });

        // Compared with the first text, ABC-1's summary changes, ABC-2 leaves q1, ABC-3 joins q1
        // and query q2 is gone.
        tracker.Write("JiraClient 3.1\nquery q1 Open issues\n" + one + " Fix the login page\n" + three + " Slow search\n");
        WaitFor(() => _connection.QueryMonitor.GetMembers("q1").SetEquals(new[] { one, three }), "the query's members follow the edit");
        WaitFor(() => _connection.GetArtifact(three).Status == ArtifactStatus.OK, "the new member arrives");
        _main.Call(() => {
          // first was fetched before the edit, so its new summary shows that the same artifact
          // object is updated in place rather than replaced.
          Assert.Equal("Fix the login page", first.Summary);
          Assert.Equal(ArtifactStatus.NO_ARTIFACT, _connection.GetArtifact(two).Status);
          return 0;
        });
      }
    }

    [Fact]
    public void StartsTheRegisteredTrackerAndFailsWhenItStops()
    {
      const string url = "http://bugs.local/show_bug.cgi?id=42";
      using (var tracker = new StandInTracker("Deskzilla", "Deskzilla 2.0\nquery 7 My bugs\n" + url + " Crash\n")) {
        // The tracker is never started by the test, so only AutoStartTracker can bring it up
        // before the wait below.
        Connect(new Settings { Tracker = new Deskzilla(), AutoStartTracker = true });
        WaitFor(() => _connection.Status.Value.Connected, "the started tracker answers");
        _main.Call(() => { _connection.QueryMonitor.RequestDefaultQuery(); return 0; });
        WaitFor(() => _connection.GetArtifact(url).Status == ArtifactStatus.OK, "the issue arrives");
        Assert.Equal("42", _main.Call(() => _connection.GetArtifact(url).Id));

        tracker.Stop();
        WaitFor(() => _connection.Status.Value.Status == ConnectionStatus.State.FAILED, "the connection fails");
      }
    }
  }
}
