/*
 * Tests of the XML-RPC message layer in both directions and of the QueryMonitor that sits on it.
 * Outgoing calls from a MessageOutbox reach a RecordingXmlRpcListener, whose Calls give each call
 * as its method name and its arguments as text, with typed ones keeping their tags. Incoming
 * tracker calls are posted as hand-built methodCall bodies to the XmlRpcMessageInbox's port and
 * observed through its events. Lists and counters filled by event handlers are read through
 * _main.Call; the SendFault counter is the exception, and it uses Interlocked instead.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading;
using Tracklink.Tracker;
using Tracklink.Tracker.Messages;
using Xunit;

namespace Tracklink.Tests
{
  public class MessagingTests : IDisposable
  {
    private readonly MainDispatcherThread _main = new MainDispatcherThread();
    private readonly RecordingXmlRpcListener _tracker = new RecordingXmlRpcListener();
    private readonly MessageOutbox _outbox = new MessageOutbox();
    private readonly Thread _outboxThread;
    private readonly XmlRpcMessageInbox _inbox = new XmlRpcMessageInbox();

    public MessagingTests()
    {
      // Start is the thread's body and runs until Stop, which Dispose checks by joining.
      // IsBackground keeps a loop that never ends from holding the test process open.
      _outboxThread = new Thread(_outbox.Start) { IsBackground = true };
      _outboxThread.Start();
    }

    public void Dispose()
    {
      _inbox.Stop();
      // Port 0 is accepted, unlike 80 or 65536 in the fault test, and it is also how the hold test
      // clears the port between listeners.
      _outbox.Port = 0;
      _outbox.Stop();
      Assert.True(_outboxThread.Join(5000), "Stop did not end the outbox thread");
      _tracker.Dispose();
      _main.Dispose();
    }

    private static void Call(int port, string method, params string[] values)
    {
      // Each value is pasted between value tags as given, with no escaping. Plain text arrives as
      // an XML-RPC string, and typed values must bring their own tags, as in "<int>2</int>".
      var body = "<?xml version=\"1.0\"?><methodCall><methodName>" + method + "</methodName><params>"
                 + string.Concat(values.Select(v => "<param><value>" + v + "</value></param>")) + "</params></methodCall>";
      using (var client = new WebClient { Proxy = null }) {
        client.Headers[HttpRequestHeader.ContentType] = "text/xml";
        var answer = client.UploadString("http://127.0.0.1:" + port + "/RPC2", body);
        // Only the response text is checked, so any methodResponse that holds a fault fails the
        // call here.
        Assert.DoesNotContain("fault", answer);
      }
    }

    private static string Struct(params string[] nameValues)
    {
      var members = new List<string>();
      // Reads nameValues in pairs, so Struct("name", "Open") gives
      // <struct><member><name>name</name><value>Open</value></member></struct>. An odd count
      // indexes past the end and throws, and no arguments give an empty struct.
      for (int i = 0; i < nameValues.Length; i += 2)
        members.Add("<member><name>" + nameValues[i] + "</name><value>" + nameValues[i + 1] + "</value></member>");
      return "<struct>" + string.Concat(members) + "</struct>";
    }

    private void WaitForCalls(int count)
    {
      // This waits for at least count calls, so a surplus call only shows in the exact comparisons
      // that follow.
      Wait.Until(() => _tracker.Calls.Length >= count, count + " calls reach the tracker");
    }

    [Fact]
    public void OutboxSendsEachCallUnderItsTrackerName()
    {
      _outbox.Port = _tracker.Port;
      _outbox.Ping(4000, 7, "Client", "C");
      // One URL is mapped to the queries that hold it. The expected call below shows it sent as a
      // struct member whose value is an array of query ids.
      _outbox.SubscribeArtifacts(4000, new Dictionary<string, string[]> { { "http://x/1", new[] { "q1" } } });
      // The URLs go out as separate parameters after the port, not as one array.
      _outbox.UnsubscribeArtifacts(4000, new[] { "http://x/1", "http://x/2" });
      // This request and the default one below differ only in the boolean: 0 for
      // RequestAddCollection and 1 for RequestAddDefaultCollection.
      _outbox.RequestAddCollection(4000);
      _outbox.RequestAddDefaultCollection(4000);
      _outbox.WatchCollection(4000, "q1");
      _outbox.UnwatchCollection(4000, "q1");
      _outbox.ToFront();
      WaitForCalls(8);
      Assert.Equal(new[] {
        "lordatra.ping(<int>4000</int>, <int>7</int>, Client, C)",
        "lordatra.subscribe(<int>4000</int>, <struct><member><name>http://x/1</name><value><array><data><value>q1</value></data></array></value></member></struct>)",
        "lordatra.unsubscribe(<int>4000</int>, http://x/1, http://x/2)",
        "lordatra.requestAddCollectionAction(<int>4000</int>, <boolean>0</boolean>)",
        "lordatra.requestAddCollectionAction(<int>4000</int>, <boolean>1</boolean>)",
        "lordatra.watchCollection(<int>4000</int>, q1)",
        "lordatra.unwatchCollection(<int>4000</int>, q1)",
        "lordatra.toFront()"
      }, _tracker.Calls);
    }

    [Fact]
    public void OutboxHoldsCallsUntilAPortIsSetAndSendsThemOnce()
    {
      _outbox.ToFront();
      // With no port set, the call is held rather than dropped: nothing arrives within 200 ms, and
      // the call is sent once a port is given.
      Thread.Sleep(200);
      Assert.Empty(_tracker.Calls);
      _outbox.Port = _tracker.Port;
      WaitForCalls(1);
      using (var second = new RecordingXmlRpcListener()) {
        // After the port is cleared and set again, only later calls must go to the new listener.
        // The last check on _tracker shows that toFront was not sent a second time.
        _outbox.Port = 0;
        _outbox.Port = second.Port;
        _outbox.WatchCollection(4000, "q2");
        Wait.Until(() => second.Calls.Length >= 1, "the second tracker is called");
        Assert.Equal(new[] { "lordatra.watchCollection(<int>4000</int>, q2)" }, second.Calls);
      }
      Assert.Equal(new[] { "lordatra.toFront()" }, _tracker.Calls);
    }

    [Fact]
    public void OutboxRaisesSendFaultWhenNobodyListensAndRefusesIllegalPorts()
    {
      int faults = 0;
      _outbox.SendFault += (sender, e) => Interlocked.Increment(ref faults);
      // Nothing is expected to listen on this port, so sending toFront fails and SendFault must be
      // counted once.
      _outbox.Port = Wait.FreePort();
      _outbox.ToFront();
      Wait.Until(() => faults == 1, "SendFault is raised");
      // A port is checked as soon as it is set, so 80 and 65536 both throw ArgumentException at
      // once.
      Assert.Throws<ArgumentException>(() => _outbox.Port = 80);
      Assert.Throws<ArgumentException>(() => _outbox.Port = 65536);
    }

    [Fact]
    public void InboxRaisesAnEventForEachTrackerCall()
    {
      var events = new List<EventArgs>();
      _inbox.Events.Pong += (sender, e) => events.Add(e);
      _inbox.Events.ArtifactInfoUpdate += (sender, e) => events.Add(e);
      _inbox.Events.WatchedCollectionAdd += (sender, e) => events.Add(e);
      _inbox.Events.CollectionUpdated += (sender, e) => events.Add(e);
      _inbox.Start();

      // This pong carries no workspace. Because five calls must give exactly four events and the
      // pong asserted below has /ws, only the second pong is expected to raise an event.
      Call(_inbox.Port, "lordatra.pong", Struct("trackerName", "JiraClient", "trackerVersion", "3.1"), "<int>2</int>");
      Call(_inbox.Port, "lordatra.pong", Struct("trackerName", "JiraClient", "trackerVersion", "3.1", "workspace", "/ws"), "<int>2</int>");
      // Two structs are sent as two parameters, and the event gathers them into Artifacts in
      // order.
      Call(_inbox.Port, "lordatra.artifactInfo", Struct("url", "http://x/1", "status", "OK"), Struct("url", "http://x/2", "status", "NO_ARTIFACT"));
      Call(_inbox.Port, "lordatra.addWatchedCollection", "q1", "<boolean>1</boolean>", Struct("name", "Open"));
      // The id is sent here as <string>q1</string> but as plain text in the add above; both forms
      // are strings in XML-RPC.
      Call(_inbox.Port, "lordatra.collectionUpdate", "<string>q1</string>", "<boolean>1</boolean>", Struct("name", "Open"),
        "<array><data><value>http://x/1</value><value>http://x/2</value></data></array>");
      Wait.Until(() => _main.Call(() => events.Count) >= 4, "four events are raised");

      var all = _main.Call(() => events.ToArray());
      // The count is checked again after the wait, so a fifth event raised by then fails the test.
      Assert.Equal(4, all.Length);
      var pong = Assert.IsType<PongEventArgs>(all[0]);
      Assert.Equal(new object[] { "JiraClient", "3.1", "/ws", 2 }, new object[] { pong.TrackerName, pong.TrackerVersion, pong.Workspace, pong.ConnectionId });
      var info = Assert.IsType<ArtifactInfoEventArgs>(all[1]);
      Assert.Equal(new[] { "http://x/1", "http://x/2" }, info.Artifacts.Select(a => a["url"]));
      Assert.Equal("NO_ARTIFACT", info.Artifacts[1]["status"]);
      var add = Assert.IsType<WatchedCollectionAddEventArgs>(all[2]);
      Assert.Equal(new object[] { "q1", "Open", true }, new object[] { add.CollectionData.Id, add.CollectionData.Name, add.CollectionData.Valid });
      var update = Assert.IsType<CollectionUpdateEventArgs>(all[3]);
      Assert.Equal("Open", update.CollectionData.Name);
      Assert.Equal(new[] { "http://x/1", "http://x/2" }, update.Urls);
    }

    [Fact]
    public void InboxListensOnTheNextPortWhenItsPortIsTaken()
    {
      // Under Mono, a port that an HttpListener holds makes HttpServerChannel throw
      // HttpListenerException.
      var taken = new HttpListener();
      // This holds the inbox's current port before Start, so the inbox has to move to another
      // port.
      taken.Prefixes.Add("http://127.0.0.1:" + _inbox.Port + "/");
      taken.Start();
      try {
        int first = _inbox.Port;
        _inbox.Start();
        Assert.NotEqual(first, _inbox.Port);
        int pongs = 0;
        _inbox.Events.Pong += (sender, e) => pongs++;
        // <i4> is XML-RPC's other int tag, and it must be read the same as <int>.
        Call(_inbox.Port, "lordatra.pong", Struct("trackerName", "Deskzilla", "trackerVersion", "1", "workspace", "/ws"), "<i4>1</i4>");
        Wait.Until(() => _main.Call(() => pongs) == 1, "the pong arrives at the next port");
      } finally {
        taken.Stop();
      }
    }

    private QueryMonitor StartQueryMonitor(WatchedCollections collections)
    {
      // The inbox is started and the outbox is aimed at the recorder before the monitor starts.
      // The expected calls below then carry the inbox's bound port as the listen port.
      _inbox.Start();
      _outbox.Port = _tracker.Port;
      var monitor = new QueryMonitor(_inbox, _outbox, collections);
      monitor.Start();
      return monitor;
    }

    [Fact]
    public void QueryMonitorRequestsQueries()
    {
      var monitor = StartQueryMonitor(new WatchedCollections());
      monitor.RequestQuery();
      monitor.RequestDefaultQuery();
      WaitForCalls(3);
      // RequestQuery sends the non-default request followed by toFront, while RequestDefaultQuery
      // sends the default request alone.
      Assert.Equal(new[] {
        "lordatra.requestAddCollectionAction(<int>" + _inbox.Port + "</int>, <boolean>0</boolean>)",
        "lordatra.toFront()",
        "lordatra.requestAddCollectionAction(<int>" + _inbox.Port + "</int>, <boolean>1</boolean>)"
      }, _tracker.Calls);
    }

    [Fact]
    public void QueryMonitorWatchesAddedQueriesAndStoresTheirMembers()
    {
      var collections = new WatchedCollections();
      var monitor = StartQueryMonitor(collections);
      int updates = 0;
      monitor.CollectionUpdate += (sender, e) => updates++;
      Call(_inbox.Port, "lordatra.addWatchedCollection", "q1", "<boolean>1</boolean>", Struct("name", "Open"));
      // The same add arrives twice. The monitor must keep one query named Open and, as the calls
      // checked at the end show, send watchCollection only once.
      Call(_inbox.Port, "lordatra.addWatchedCollection", "q1", "<boolean>1</boolean>", Struct("name", "Open"));
      Call(_inbox.Port, "lordatra.collectionUpdate", "q1", "<boolean>1</boolean>", Struct("name", "Open"),
        "<array><data><value>http://x/1</value><value>http://x/2</value><value>http://x/1</value></data></array>");
      Wait.Until(() => _main.Call(() => updates) == 1, "the update is forwarded");

      _main.Call(() => {
        Assert.Equal(new[] { "Open" }, collections.Collections.Select(c => c.Name));
        Assert.Equal(new HashSet<string> { "http://x/1", "http://x/2" }, monitor.GetMembers("q1"));
        // Removing the query drops it from the collections at once and sends unwatchCollection,
        // which is the second call awaited below.
        monitor.RemoveQuery("q1");
        Assert.False(collections.Contains("q1"));
        return 0;
      });
      WaitForCalls(2);
      Assert.Equal(new[] {
        "lordatra.watchCollection(<int>" + _inbox.Port + "</int>, q1)",
        "lordatra.unwatchCollection(<int>" + _inbox.Port + "</int>, q1)"
      }, _tracker.Calls);
    }

    [Fact]
    public void QueryMonitorDropsAQueryTheTrackerReportsInvalid()
    {
      var collections = new WatchedCollections();
      var monitor = StartQueryMonitor(collections);
      int adds = 0;
      monitor.WatchedCollectionAdd += (sender, e) => adds++;
      Call(_inbox.Port, "lordatra.addWatchedCollection", "q1", "<boolean>1</boolean>", Struct("name", "Open"));
      // The same id is now reported invalid, with an empty struct. Both adds reach the handler,
      // yet the collections must end up empty.
      Call(_inbox.Port, "lordatra.addWatchedCollection", "q1", "<boolean>0</boolean>", Struct());
      Wait.Until(() => _main.Call(() => adds) == 2, "both adds are forwarded");
      Assert.True(_main.Call(() => collections.Empty));
    }
  }
}
