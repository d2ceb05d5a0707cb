/*
 * Helpers shared by the tests, which run one at a time (as the attribute below sets) because they
 * all write the same current-user registry keys and Util.MainDispatcher. MainDispatcherThread
 * publishes a dispatcher from a background thread that pumps it, and marshals calls onto it. Wait
 * polls a condition and picks an unused port. RecordingXmlRpcListener serves XML-RPC on such a
 * port and keeps a text record of each call. Registration writes tracker entries, and
 * StandInTracker combines it with a temporary workspace and a Tracker.exe process started under
 * mono and ended with pkill.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Windows.Threading;
using System.Xml;
using Tracklink.Utilities;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tracklink.Tests
{
  /// <summary>
  /// Runs Util.MainDispatcher on a thread of its own, as the program's UI thread does.
  /// </summary>
  internal sealed class MainDispatcherThread : IDisposable
  {
    private readonly Dispatcher _dispatcher;

    public MainDispatcherThread()
    {
      // The constructor blocks on this event until the new thread has set Util.MainDispatcher, so
      // _dispatcher never reads an earlier value.
      var ready = new ManualResetEventSlim();
      var thread = new Thread(() => {
        Util.MainDispatcher = Dispatcher.CurrentDispatcher;
        ready.Set();
        // The pushed frame only ends when Dispose asks the dispatcher to exit all frames, so the
        // thread keeps running queued work until then.
        Dispatcher.PushFrame(new DispatcherFrame());
      }) { IsBackground = true };
      thread.Start();
      ready.Wait();
      _dispatcher = Util.MainDispatcher;
    }

    /// <summary>
    /// Runs the function on the dispatcher's thread and gives its result.
    /// </summary>
    public T Call<T>(Func<T> function)
    {
      T result = default(T);
      Exception failure = null;
      var done = new ManualResetEventSlim();
      // The function runs on the dispatcher thread; its result or exception comes back through
      // these locals, and the event marks completion.
      DispatcherEx.BeginInvoke(_dispatcher, () => {
        try {
          result = function();
        } catch (Exception e) {
          failure = e;
        }
        done.Set();
      });
      // Waits at most ten seconds, so a stuck dispatcher fails the test instead of hanging it.
      Assert.True(done.Wait(10000), "the main dispatcher did not answer");
      // An exception thrown by the function is rethrown here, on the caller's thread.
      if (failure != null)
        throw failure;
      return result;
    }

    public void Dispose()
    {
      // Queued like any other call, so work already queued runs first; then the pushed frame ends
      // and the background thread finishes.
      DispatcherEx.BeginInvoke(_dispatcher, Dispatcher.ExitAllFrames);
    }
  }

  internal static class Wait
  {
    /// <summary>
    /// Polls every 20 ms and fails the test with the given description once the deadline passes
    /// while the condition is still false; the default 15000 ms allows roughly 750 polls.
    /// </summary>
    public static void Until(Func<bool> condition, string what, int milliseconds = 15000)
    {
      var end = DateTime.Now.AddMilliseconds(milliseconds);
      while (!condition()) {
        Assert.True(DateTime.Now < end, "timed out waiting until " + what);
        Thread.Sleep(20);
      }
    }

    public static int FreePort()
    {
      // Port 0 lets the system choose an unused loopback port; the listener is stopped at once and
      // only the number is kept.
      var listener = new TcpListener(IPAddress.Loopback, 0);
      listener.Start();
      int port = ((IPEndPoint)listener.LocalEndpoint).Port;
      listener.Stop();
      return port;
    }
  }

  /// <summary>
  /// A loopback XML-RPC listener that records each call as its method name and the XML of its
  /// parameters' values, and answers with an empty response.
  /// </summary>
  internal sealed class RecordingXmlRpcListener : IDisposable
  {
    private readonly HttpListener _listener = new HttpListener();
    private readonly List<string> _calls = new List<string>();

    public RecordingXmlRpcListener()
    {
      Port = Wait.FreePort();
      // The * host in the prefix accepts requests for any host name on this port.
      _listener.Prefixes.Add("http://*:" + Port + "/");
      _listener.Start();
      new Thread(Serve) { IsBackground = true }.Start();
    }

    public int Port { get; private set; }

    public string[] Calls
    {
      // Returns a copy taken under the lock, because Serve appends from its own thread.
      get { lock (_calls) return _calls.ToArray(); }
    }

    private void Serve()
    {
      // Loops until Dispose closes the listener, at which point GetContext throws and the serving
      // thread returns.
      while (_listener.IsListening) {
        HttpListenerContext context;
        try {
          context = _listener.GetContext();
        } catch (Exception) {
          return;
        }
        var doc = new XmlDocument();
        doc.Load(context.Request.InputStream);
        // Each value element's inner XML is kept verbatim; for example, a call foo with one string
        // parameter a is recorded as foo(<string>a</string>).
        var values = doc.SelectNodes("/methodCall/params/param/value").Cast<XmlElement>().Select(v => v.InnerXml);
        lock (_calls) _calls.Add(doc.SelectSingleNode("/methodCall/methodName").InnerText + "(" + string.Join(", ", values) + ")");
        // Every call gets the same methodResponse with an empty params element.
        var answer = Encoding.UTF8.GetBytes("<?xml version=\"1.0\"?><methodResponse><params/></methodResponse>");
        context.Response.ContentType = "text/xml";
        context.Response.OutputStream.Write(answer, 0, answer.Length);
        context.Response.Close();
      }
    }

    public void Dispose()
    {
      _listener.Close();
    }
  }
}

namespace Tracklink.Tests
{
  using Microsoft.Win32;
  using Tracklink.Tracker;

  /// <summary>
  /// Sets or clears a tracker's registration, laid out as ConnectionProtocol says.
  /// </summary>
  internal static class Registration
  {
    public static void Set(string subKey, string name, string value)
    {
      // CreateSubKey opens the key or creates it if absent, so Set works even when nothing has
      // registered the tracker yet.
      using (var key = Registry.CurrentUser.CreateSubKey(ConnectionProtocol.PREFERENCES_PATH + subKey)) {
        // A null value removes the entry; the false argument keeps a missing value from throwing.
        if (value == null)
          key.DeleteValue(name, false);
        else
          key.SetValue(name, value);
      }
    }

    public static void SetProgram(string trackerName, string path)
    {
      // The program path goes under the applications key, in a value named after the tracker plus
      // PATH_SUFFIX.
      Set(ConnectionProtocol.APPLICATIONS, trackerName + ConnectionProtocol.PATH_SUFFIX, path);
    }
  }
}

namespace Tracklink.Tests
{
  using System;
  using System.Diagnostics;
  using System.IO;
  using Tracklink.Tracker;

  /// <summary>
  /// The tracker stand-in on a temporary workspace, registered as the tracker registers itself.
  /// </summary>
  internal sealed class StandInTracker : IDisposable
  {
    public StandInTracker(string name, string trackerText)
    {
      // A GUID-named directory keeps each test's workspace apart and makes its path unique within
      // process command lines.
      Workspace = Path.Combine(Path.GetTempPath(), "tracklink-" + Guid.NewGuid().ToString("N"));
      Directory.CreateDirectory(Workspace);
      Write(trackerText);
      Registration.SetProgram(name, Program);
      // The instance entry maps the tracker name to this workspace.
      Registration.Set(ConnectionProtocol.INSTANCES, name, Workspace);
    }

    public string Workspace { get; private set; }

    public static string Program
    {
      get { return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Tracker.exe"); }
    }

    public void Write(string trackerText)
    {
      File.WriteAllText(Path.Combine(Workspace, "tracker.txt"), trackerText);
    }

    public void Start()
    {
      // Runs Tracker.exe from the test output folder under mono, with the workspace as its only
      // argument.
      Process.Start(new ProcessStartInfo("mono", "\"" + Program + "\" \"" + Workspace + "\"") { UseShellExecute = false });
    }

    /// <summary>
    /// Stops the stand-in of this workspace, whoever started it.
    /// </summary>
    public void Stop()
    {
      // pkill -f matches the whole command line, so it ends any process that was given this
      // workspace path; WaitForExit makes the stop finish before returning.
      Process.Start(new ProcessStartInfo("pkill", "-f " + Workspace) { UseShellExecute = false }).WaitForExit();
    }

    public void Dispose()
    {
      Stop();
      // The workspace is deleted recursively only after the process has been stopped.
      Directory.Delete(Workspace, true);
    }
  }
}
