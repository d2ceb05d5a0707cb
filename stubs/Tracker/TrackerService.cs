// A stand-in for the desktop tracker application: the XML-RPC methods the client calls, each
// answered by calling the client's inbox back once the call has returned.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using CookComputing.XmlRpc;

namespace Tracker
{
  public class TrackerService : MarshalByRefObject
  {
    private readonly string _workspace;
    private readonly object _lock = new object();
    private readonly BlockingCollection<Action> _callbacks = new BlockingCollection<Action>();
    private readonly Dictionary<int, int> _connectionIds = new Dictionary<int, int>();
    private readonly Dictionary<int, HashSet<string>> _subscribed = new Dictionary<int, HashSet<string>>();
    private readonly Dictionary<int, HashSet<string>> _watched = new Dictionary<int, HashSet<string>>();
    private string _text;
    private List<Query> _queries;
    private Dictionary<string, string> _summaries;
    private int _requested;

    public TrackerService(string workspace)
    {
      _workspace = workspace;
      ReloadIfChanged();
      new Thread(() => {
        foreach (var callback in _callbacks.GetConsumingEnumerable())
          callback();
      }) { IsBackground = true }.Start();
    }

    public string Name { get; private set; }
    public string Version { get; private set; }

    public override object InitializeLifetimeService()
    {
      return null;
    }

    [XmlRpcMethod("lordatra.ping")]
    public void Ping(int listenPort, int connectionId, string name, string shortName)
    {
      lock (_lock) {
        Console.WriteLine("ping from {0} ({1}) at port {2}, connection {3}", name, shortName, listenPort, connectionId);
        int id;
        if (!_connectionIds.TryGetValue(listenPort, out id))
          _connectionIds[listenPort] = id = _connectionIds.Count + 1;
        var props = new XmlRpcStruct { { "trackerName", Name }, { "trackerVersion", Version }, { "workspace", _workspace } };
        CallBack(listenPort, inbox => inbox.Pong(props, id));
      }
    }

    [XmlRpcMethod("lordatra.subscribe")]
    public void Subscribe(int listenPort, XmlRpcStruct subscriptions)
    {
      lock (_lock) {
        var urls = subscriptions.Keys.Cast<string>().ToList();
        Console.WriteLine("subscribe at port {0}: {1}", listenPort, string.Join(" ", urls));
        Urls(_subscribed, listenPort).UnionWith(urls);
        SendArtifactInfo(listenPort, urls);
      }
    }

    [XmlRpcMethod("lordatra.unsubscribe")]
    public void Unsubscribe(int listenPort, params string[] urls)
    {
      lock (_lock) {
        Console.WriteLine("unsubscribe at port {0}: {1}", listenPort, string.Join(" ", urls));
        Urls(_subscribed, listenPort).ExceptWith(urls);
      }
    }

    /// <summary>
    /// With no window to choose in, a request for a query other than the default one gets the
    /// next query of the file.
    /// </summary>
    [XmlRpcMethod("lordatra.requestAddCollectionAction")]
    public void RequestAddCollection(int listenPort, bool defaultCollection)
    {
      lock (_lock) {
        Console.WriteLine("request for the {0} query at port {1}", defaultCollection ? "default" : "next", listenPort);
        if (_queries.Count == 0)
          return;
        var query = _queries[defaultCollection ? 0 : ++_requested % _queries.Count];
        CallBack(listenPort, inbox => inbox.AddWatchedCollection(query.Id, true, new XmlRpcStruct { { "name", query.Name } }));
      }
    }

    [XmlRpcMethod("lordatra.watchCollection")]
    public void WatchCollection(int listenPort, string id)
    {
      lock (_lock) {
        Console.WriteLine("watch query {0} at port {1}", id, listenPort);
        Urls(_watched, listenPort).Add(id);
        SendCollectionUpdate(listenPort, id);
      }
    }

    [XmlRpcMethod("lordatra.unwatchCollection")]
    public void UnwatchCollection(int listenPort, string id)
    {
      lock (_lock) {
        Console.WriteLine("unwatch query {0} at port {1}", id, listenPort);
        Urls(_watched, listenPort).Remove(id);
      }
    }

    [XmlRpcMethod("lordatra.toFront")]
    public void ToFront()
    {
      Console.WriteLine("asked to come to front");
    }

    /// <summary>
    /// Reads tracker.txt when its text has changed, then tells every client what it watches.
    /// </summary>
    public void ReloadIfChanged()
    {
      string text = File.ReadAllText(Path.Combine(_workspace, "tracker.txt"));
      lock (_lock) {
        if (text == _text)
          return;
        bool reload = _text != null;
        Parse(text);
        if (!reload)
          return;
        Console.WriteLine("tracker.txt changed");
        foreach (var subscribed in _subscribed)
          SendArtifactInfo(subscribed.Key, subscribed.Value.ToList());
        foreach (var watched in _watched)
          foreach (var id in watched.Value)
            SendCollectionUpdate(watched.Key, id);
      }
    }

    private void Parse(string text)
    {
      var lines = text.Split('\n').Select(l => l.Trim()).Where(l => l.Length > 0).ToArray();
      var header = lines[0].Split(new[] { ' ' }, 2);
      Name = header[0];
      Version = header.Length > 1 ? header[1] : "";
      _queries = new List<Query>();
      _summaries = new Dictionary<string, string>();
      foreach (var line in lines.Skip(1)) {
        if (line.StartsWith("query ")) {
          var parts = line.Split(new[] { ' ' }, 3);
          _queries.Add(new Query { Id = parts[1], Name = parts.Length > 2 ? parts[2] : parts[1] });
        } else if (_queries.Count > 0) {
          var parts = line.Split(new[] { ' ' }, 2);
          _queries[_queries.Count - 1].Urls.Add(parts[0]);
          _summaries[parts[0]] = parts.Length > 1 ? parts[1] : "";
        }
      }
      _text = text;
    }

    private void SendArtifactInfo(int listenPort, List<string> urls)
    {
      if (urls.Count == 0)
        return;
      var infos = urls.Select(url => {
        string summary;
        bool known = _summaries.TryGetValue(url, out summary);
        return new XmlRpcStruct { { "url", url }, { "status", known ? "OK" : "NO_ARTIFACT" }, { "summary", summary ?? "" } };
      }).ToArray();
      CallBack(listenPort, inbox => inbox.ArtifactInfo(infos));
    }

    private void SendCollectionUpdate(int listenPort, string id)
    {
      var query = _queries.FirstOrDefault(q => q.Id == id);
      var props = new XmlRpcStruct { { "name", query == null ? "" : query.Name } };
      var urls = query == null ? new string[0] : query.Urls.ToArray();
      CallBack(listenPort, inbox => inbox.CollectionUpdate(id, query != null, props, urls));
    }

    private static HashSet<string> Urls(Dictionary<int, HashSet<string>> byPort, int listenPort)
    {
      HashSet<string> set;
      if (!byPort.TryGetValue(listenPort, out set))
        byPort[listenPort] = set = new HashSet<string>();
      return set;
    }

    private void CallBack(int listenPort, Action<IInbox> call)
    {
      _callbacks.Add(() => {
        var inbox = XmlRpcProxyGen.Create<IInbox>();
        inbox.Url = "http://127.0.0.1:" + listenPort + "/RPC2";
        inbox.UseStringTag = true;
        try {
          call(inbox);
        } catch (Exception e) {
          Console.WriteLine("could not call the client at port {0}: {1}", listenPort, e.Message);
        }
      });
    }

    private sealed class Query
    {
      public string Id;
      public string Name;
      public readonly List<string> Urls = new List<string>();
    }
  }

  /// <summary>
  /// The client's inbox, as the tracker calls it.
  /// </summary>
  public interface IInbox : IXmlRpcProxy
  {
    [XmlRpcMethod("lordatra.pong")]
    void Pong(XmlRpcStruct props, int connectionId);

    [XmlRpcMethod("lordatra.artifactInfo")]
    void ArtifactInfo(params XmlRpcStruct[] infos);

    [XmlRpcMethod("lordatra.addWatchedCollection")]
    void AddWatchedCollection(string id, bool valid, XmlRpcStruct props);

    [XmlRpcMethod("lordatra.collectionUpdate")]
    void CollectionUpdate(string id, bool valid, XmlRpcStruct props, string[] urls);
  }
}
