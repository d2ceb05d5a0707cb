/*
 * Keeps the link with the tracker chosen in Settings. A timer queues Ping on the main dispatcher.
 * Ping finds the tracker's port in the workspace lock file, starting the tracker when allowed, and
 * then pings it. A pong marks the status connected. A send fault marks it failed and resets the
 * port so the next ping searches again. Start must come first, and Stop undoes it, joining the
 * outbox thread. Query monitor events drive OnQueriesChanged, which diffs the URLs all watched
 * queries hold against those subscribed. Artifact replies update the shared ArtifactInfo objects
 * that GetArtifact hands out.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using Microsoft.Win32;
using Tracklink.Tracker.Messages;
using Tracklink.Utilities;

namespace Tracklink.Tracker
{
  /// <summary>
  /// Connects the program with the tracker chosen in the settings: finds the tracker's API port,
  /// pings it, starts it when asked, and follows the issues of the watched queries. Everything but
  /// Start and Stop runs on Util.MainDispatcher.
  /// </summary>
  public class TrackerConnection
  {
    private readonly Application.Settings _settings;
    private readonly XmlRpcMessageInbox _inbox = new XmlRpcMessageInbox();
    private readonly MessageOutbox _outbox = new MessageOutbox();
    private readonly WatchedCollections _watchedCollections = new WatchedCollections();
    private readonly QueryMonitor _queryMonitor;
    /// <summary>
    /// IgnoreSame keeps a repeated equal status from raising Changed, as ConnectionStatus's Equals
    /// decides.
    /// </summary>
    private readonly ValueModel<ConnectionStatus> _status =
      new ValueModel<ConnectionStatus>(new ConnectionStatus(ConnectionStatus.State.NOT_CONNECTED)) { IgnoreSame = true };
    /// <summary>
    /// Entries are never removed, so a URL gets the same object after its query leaves and returns.
    /// </summary>
    private readonly Dictionary<string, ArtifactInfo> _artifacts = new Dictionary<string, ArtifactInfo>();
    /// <summary>
    /// The URLs the tracker was last asked to send updates for; it is replaced whole in
    /// OnQueriesChanged.
    /// </summary>
    private HashSet<string> _subscribed = new HashSet<string>();
    private Thread _outboxThread;
    private Timer _pingTimer;
    /// <summary>
    /// 0 until the first pong.
    /// </summary>
    private int _connectionId;
    /// <summary>
    /// Once set, StartTracker does nothing more for this connection, even after later faults.
    /// </summary>
    private bool _trackerStarted;

    public TrackerConnection(Application.Settings settings)
    {
      _settings = settings;
      _queryMonitor = new QueryMonitor(_inbox, _outbox, _watchedCollections);
    }

    public IValueModel<ConnectionStatus> Status
    {
      get { return _status; }
    }

    public IQueryMonitor QueryMonitor
    {
      get { return _queryMonitor; }
    }

    public IReadonlyWatchedCollections WatchedCollections
    {
      get { return _watchedCollections; }
    }

    public void Start()
    {
      // Handlers are attached before the inbox and outbox start, so no early reply or fault is
      // missed.
      _inbox.Events.Pong += OnPong;
      _inbox.Events.ArtifactInfoUpdate += OnArtifactInfoUpdate;
      _outbox.SendFault += OnSendFault;
      _queryMonitor.WatchedCollectionAdd += OnQueriesChanged;
      _queryMonitor.CollectionUpdate += OnQueriesChanged;
      _inbox.Start();
      // As a background thread, the outbox cannot keep the process alive on its own; Stop still
      // joins it.
      _outboxThread = new Thread(_outbox.Start) { IsBackground = true, Name = "outbox" };
      _outboxThread.Start();
      _queryMonitor.Start();
      // The timer fires on a pool thread, so Ping is queued to run on the main dispatcher like the
      // other handlers.
      _pingTimer = new Timer(state => DispatcherEx.BeginInvoke(Util.MainDispatcher, Ping), null,
        ConnectionProtocol.PING_INITIAL_DELAY, ConnectionProtocol.PING_PERIOD);
    }

    public void Stop()
    {
      // The timer is disposed first so that no new ping is queued while the rest shuts down.
      _pingTimer.Dispose();
      _queryMonitor.Stop();
      _outbox.Stop();
      _outboxThread.Join();
      _inbox.Stop();
      _inbox.Events.Pong -= OnPong;
      _inbox.Events.ArtifactInfoUpdate -= OnArtifactInfoUpdate;
      _outbox.SendFault -= OnSendFault;
    }

    /// <summary>
    /// One ArtifactInfo per URL, kept up to date while a watched query holds the URL.
    /// </summary>
    public IArtifactInfo GetArtifact(string url)
    {
      ArtifactInfo artifact;
      if (!_artifacts.TryGetValue(url, out artifact))
        _artifacts[url] = artifact = new ArtifactInfo(url, _settings.Tracker);
      return artifact;
    }

    public void RemoveQuery(string id)
    {
      _queryMonitor.RemoveQuery(id);
      // Recomputes subscriptions at once so that URLs only this query held are unsubscribed.
      OnQueriesChanged(this, EventArgs.Empty);
    }

    private void Ping()
    {
      // While no port is known, look for one instead.
      if (_outbox.Port == 0)
        FindPort();
      // Checked again because FindPort may just have set the port. While it is still 0, no ping
      // goes out this round.
      if (_outbox.Port != 0)
        _outbox.Ping(_inbox.Port, _connectionId, ConnectionProtocol.DEFAULT_CONNECTOR_NAME, ConnectionProtocol.DEFAULT_CONNECTOR_SHORT_NAME);
    }

    private void FindPort()
    {
      string workspace = Workspace();
      // No workspace, or no valid port in its lock file, gives 0.
      int port = workspace == null ? 0 : ReadPort(Path.Combine(workspace, ConnectionProtocol.LOCK_FILE));
      if (port != 0)
        _outbox.Port = port;
      else
        StartTracker(workspace);
    }

    private string Workspace()
    {
      // A workspace chosen by hand is returned as set, which is null if it never was set.
      if (!_settings.AutoWorkspaceSelect)
        return _settings.TrackerWorkspace;
      // Otherwise the workspace is read from the current user's registry under the tracker's Name.
      // A missing key or a non-string value gives null.
      using (var key = Registry.CurrentUser.OpenSubKey(ConnectionProtocol.PREFERENCES_PATH + ConnectionProtocol.INSTANCES)) {
        return key == null ? null : key.GetValue(_settings.Tracker.Name) as string;
      }
    }

    /// <summary>
    /// The port that PORT_PATTERN finds in the first LOCK_FILE_LEN characters of the lock file; 0
    /// when there is none.
    /// </summary>
    private static int ReadPort(string lockFile)
    {
      if (!File.Exists(lockFile))
        return 0;
      var text = new char[ConnectionProtocol.LOCK_FILE_LEN];
      int length;
      using (var reader = new StreamReader(lockFile)) {
        // ReadBlock returns the number of characters read, so a shorter file yields its whole
        // text.
        length = reader.ReadBlock(text, 0, text.Length);
      }
      var match = Regex.Match(new string(text, 0, length), ConnectionProtocol.PORT_PATTERN);
      int port;
      // A non-numeric group or a port that ValidatePort rejects counts as no port.
      return match.Success && int.TryParse(match.Groups[1].Value, out port) && ConnectionProtocol.ValidatePort(port) ? port : 0;
    }

    /// <summary>
    /// Starts the registered tracker program once, when the settings ask for it.
    /// </summary>
    private void StartTracker(string workspace)
    {
      if (!_settings.AutoStartTracker || _trackerStarted)
        return;
      string program = TrackerDescriptors.ProgramPath(_settings.Tracker);
      if (program == null)
        return;
      // The flag is set before Process.Start, so a failed start is not retried.
      _trackerStarted = true;
      Util.log.Log("starting the tracker: " + program, LogMessageType.IMPORTANT);
      try {
        // The workspace is quoted so that a path with spaces stays one argument.
        Process.Start(program, workspace == null ? "" : "\"" + workspace + "\"");
      } catch (Exception e) {
        Util.log.Log("could not start the tracker: " + e, LogMessageType.ERROR);
      }
    }

    private void OnPong(object sender, PongEventArgs e)
    {
      _connectionId = e.ConnectionId;
      _status.Value = new ConnectionStatus(ConnectionStatus.State.CONNECTED, e.TrackerName, e.TrackerVersion,
        new DirectoryInfo(e.Workspace), e.ConnectionId);
    }

    private void OnSendFault(object sender, EventArgs e)
    {
      _status.Value = new ConnectionStatus(ConnectionStatus.State.FAILED);
      // Port 0 makes the next Ping call FindPort again.
      _outbox.Port = 0;
      StartTracker(Workspace());
    }

    private void OnArtifactInfoUpdate(object sender, ArtifactInfoEventArgs e)
    {
      foreach (var info in e.Artifacts) {
        ArtifactInfo artifact;
        // Replies for URLs that never went through GetArtifact are ignored.
        if (_artifacts.TryGetValue("" + info["url"], out artifact))
          artifact.Apply(info);
      }
    }

    /// <summary>
    /// Subscribes the URLs that the watched queries newly hold, and unsubscribes those that no
    /// watched query holds any more.
    /// </summary>
    private void OnQueriesChanged(object sender, EventArgs e)
    {
      // Maps each watched query id to its URL set.
      var queries = _watchedCollections.Collections.Select(c => c.Id).ToDictionary(id => id, id => _watchedCollections[id]);
      var held = new HashSet<string>(queries.Values.SelectMany(urls => urls));
      // Example: with subscribed {a, b} and held {b, c}, added is [c], gone is [a], and {b, c}
      // becomes the subscribed set.
      var added = held.Except(_subscribed).ToList();
      var gone = _subscribed.Except(held).ToList();
      _subscribed = held;
      if (added.Count > 0) {
        // The ArtifactInfo objects are created before subscribing so that replies for the new URLs
        // find them.
        added.ForEach(url => GetArtifact(url));
        // Each added URL is sent with the ids of every watched query that holds it.
        _outbox.SubscribeArtifacts(_inbox.Port, added.ToDictionary(url => url,
          url => queries.Where(query => query.Value.Contains(url)).Select(query => query.Key).ToArray()));
      }
      if (gone.Count > 0)
        _outbox.UnsubscribeArtifacts(_inbox.Port, gone);
    }
  }
}
