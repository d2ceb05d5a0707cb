/*
 * Runs IssuesForm against a StandInTracker process whose tracker.txt holds a version line and two
 * queries with their issues. The constructor starts that process, builds the connection and form
 * on an STA thread that pumps the main dispatcher, and returns once the form is shown. Dispose
 * closes the form on that thread, waits for the thread to stop the connection and end, and removes
 * the workspace. The helpers read and press controls only through Invoke, and the tests poll for
 * the expected rows rather than reading them once.
 */
using System;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Tracklink.Application;
using Tracklink.Tracker;
using Xunit;

namespace Tracklink.Tests
{
  public class WindowTests : IDisposable
  {
    private const string One = "http://jira.local/browse/ABC-1", Two = "http://jira.local/browse/ABC-2";
    /// <summary>
    /// After the version line, each query line gives a key and the title the combo box shows,
    /// followed by its issues as URL and summary; q1 holds One and Two, and q2 holds only ABC-3.
    /// </summary>
    private readonly StandInTracker _tracker = new StandInTracker("JiraClient",
      "JiraClient 3.1\nquery q1 Open issues\n" + One + " Fix login\n" + Two + " Crash on start\nquery q2 Recent\nhttp://jira.local/browse/ABC-3 Slow search\n");
    private readonly Thread _uiThread;
    private IssuesForm _form;
    private TrackerConnection _connection;

    /// <summary>
    /// Builds the window on a thread of its own as Main does, after the dialog.
    /// </summary>
    public WindowTests()
    {
      _tracker.Start();
      var shown = new ManualResetEventSlim();
      _uiThread = new Thread(() => {
        // The main dispatcher is pumped on this same thread for the form's lifetime, and the
        // connection is stopped after Run returns, before the pump is disposed.
        using (Program.PumpMainDispatcher()) {
          _connection = new TrackerConnection(new Settings { Tracker = new JiraClient() });
          _connection.Start();
          _form = new IssuesForm(_connection);
          _form.Shown += (sender, e) => shown.Set();
          System.Windows.Forms.Application.Run(_form);
          _connection.Stop();
        }
      });
      // Windows Forms needs the window's thread to be a single-threaded apartment.
      _uiThread.SetApartmentState(ApartmentState.STA);
      _uiThread.Start();
      Assert.True(shown.Wait(20000), "the window is shown");
    }

    public void Dispose()
    {
      // Close has to run on the UI thread; once Run returns, the thread stops the connection and
      // exits.
      _form.Invoke(new Action(_form.Close));
      Assert.True(_uiThread.Join(10000), "the window closes");
      _tracker.Dispose();
    }

    private T OnWindow<T>(Func<T> function)
    {
      // Invoke runs the function on the UI thread and returns its result as an object, hence the
      // cast.
      return (T)_form.Invoke(function);
    }

    private T Control<T>(string name) where T : Control
    {
      return (T)_form.Controls.Find(name, true).Single();
    }

    private void Click(string button)
    {
      OnWindow(() => { Control<Button>(button).PerformClick(); return 0; });
    }

    private string[] Rows()
    {
      // Each row is rendered as its key and summary, for example "ABC-1 Fix login", and the rows
      // are sorted so comparisons don't depend on list order.
      return OnWindow(() => Control<ListView>("_issuesListView").Items.Cast<ListViewItem>()
        .Select(row => row.SubItems[0].Text + " " + row.SubItems[1].Text).OrderBy(row => row).ToArray());
    }

    private string[] Queries()
    {
      return OnWindow(() => {
        var queries = Control<ComboBox>("_queriesComboBox");
        // Lists each item's display text and then the combo box's current text, so an empty
        // selection shows as "selected: ".
        return queries.Items.Cast<object>().Select(queries.GetItemText).Concat(new[] { "selected: " + queries.Text }).ToArray();
      });
    }

    private void WaitForRows(params string[] rows)
    {
      Wait.Until(() => Rows().SequenceEqual(rows), "the list shows " + string.Join(", ", rows));
    }

    [Fact]
    public void StatusShowsTheConnectedTracker()
    {
      Wait.Until(() => OnWindow(() => Control<Label>("_statusLabel").Text) == "Connected: JiraClient 3.1, " + _tracker.Workspace,
        "the status shows the tracker");
    }

    [Fact]
    public void AddDefaultQueryListsItsIssues()
    {
      Click("_addDefaultQueryButton");
      WaitForRows("ABC-1 Fix login", "ABC-2 Crash on start");
      Assert.Equal(new[] { "Open issues", "selected: Open issues" }, Queries());
    }

    [Fact]
    public void AddQueryAddsTheNextQuery()
    {
      Click("_addDefaultQueryButton");
      WaitForRows("ABC-1 Fix login", "ABC-2 Crash on start");
      Click("_addQueryButton");
      WaitForRows("ABC-3 Slow search");
      // The query added next is the second one in tracker.txt, and it becomes the selected one.
      Assert.Equal(new[] { "Open issues", "Recent", "selected: Recent" }, Queries());
    }

    [Fact]
    public void RemoveQueryEmptiesTheListAndDetachesItsRows()
    {
      Click("_addDefaultQueryButton");
      WaitForRows("ABC-1 Fix login", "ABC-2 Crash on start");
      var row = OnWindow(() => Control<ListView>("_issuesListView").Items[0]);
      // Looks up the connection's artifact behind the first row through the key held in the row's
      // Tag.
      var artifact = (ArtifactInfo)OnWindow(() => _connection.GetArtifact((string)row.Tag));

      Click("_removeQueryButton");
      // The rows are read once, without waiting, so removal must have cleared the list before
      // Click returned.
      Assert.Empty(Rows());
      Assert.Equal(new[] { "selected: " }, Queries());
      OnWindow(() => {
        // Changed fields applied to the artifact after removal must not reach the removed row's
        // summary cell.
        artifact.Apply(new System.Collections.Hashtable { { "status", "OK" }, { "summary", "Changed" } });
        return 0;
      });
      Assert.NotEqual("Changed", OnWindow(() => row.SubItems[1].Text));
    }
  }
}
