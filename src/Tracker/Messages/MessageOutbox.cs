using System;
using System.Collections.Generic;
using System.Text;
using System.Threading;
using JetBrains.Annotations;
using Tracklink.Utilities;
using CookComputing.XmlRpc;
using System.Windows.Threading;

namespace Tracklink.Tracker.Messages {
  /// <summary>
  /// Runs every send on the thread that calls Start(), so callers do not wait on the network. A
  /// failed call is logged and raised as SendFault.
  /// </summary>
  public class MessageOutbox : IMessageOutbox {
    private readonly UriBuilder _connectionUri = new UriBuilder("http://localhost:0/");

    private readonly ITrackerProxy _proxy = XmlRpcProxyGen.Create<ITrackerProxy>();
    private          Dispatcher    _dispatcher;
    private readonly List<Action>  _postponedMessages = new List<Action>();


    public event EventHandler SendFault;


    public int Port {
      get { return _connectionUri.Port; }

      set {
        lock(this) {
          // Ports outside 1024 to 65535 are rejected, except 0, which disables sending.
          if (!ConnectionProtocol.ValidatePort(value) && value != 0)
            throw new ArgumentException("Illegal outbox port specified: " + value);
          // An unchanged port leaves the proxy URL alone and flushes nothing.
          if (_connectionUri.Port == value)
            return;
          _connectionUri.Port = value;
          // The URL is set before the flush so held messages reach the new port.
          _proxy.Url = _connectionUri.ToString();
          OnOutboxPortSet();
          Util.log.Log("outbox port set to " + value, LogMessageType.IMPORTANT);
        }
      }
    }

    public void Start() {
      Util.log.Log("message outbox: thread " + Thread.CurrentThread.ManagedThreadId, LogMessageType.STARTED);
      _proxy.UseIntTag = true;
      _proxy.UseStringTag = false;
      _dispatcher = Dispatcher.CurrentDispatcher;
      // Blocks this thread until Stop() exits the frame, which is why Start() must run on its own
      // thread. A frame of its own, as Dispatcher.Run pushes: Mono's Run shares one frame among
      // all dispatchers of the process.
      Dispatcher.PushFrame(new DispatcherFrame());
    }

    public void Stop() {
      Util.log.Log(
        "message outbox: began shutdown thread " + _dispatcher.Thread.ManagedThreadId + ". ",
        LogMessageType.STOPPED);
      // Needs Start() to have run first, since _dispatcher is set there. ExitAllFrames, run on the
      // outbox thread, ends the frame that Start() pushed.
      DispatcherEx.BeginInvoke(_dispatcher, Dispatcher.ExitAllFrames);
    }

    public void Ping(int listenPort, int connectionId, string name, string shortName) {
      SendMessage(() => {
        _proxy.Ping(listenPort, connectionId, name, shortName);
        Util.log.Log("ping message sent to tracker", LogMessageType.XMLRPC);
      });
    }

    public void SubscribeArtifacts(int listenPort, IDictionary<string, string[]> subscriptions) {
      SendMessage(() => {
        // The dictionary is read when the message runs on the outbox thread, not when it is
        // queued.
        XmlRpcStruct subscriptionsStruct = new XmlRpcStruct();
        StringBuilder log = new StringBuilder();
        foreach (KeyValuePair<string, string[]> subscription in subscriptions) {
          subscriptionsStruct.Add(subscription.Key, subscription.Value);
          log.Append("\t" + subscription.Key + " -> " + Util.FormatEnumerable(subscription.Value) + "\n");
        }
        _proxy.SubscribeArtifacts(listenPort, subscriptionsStruct);
        Util.log.Log("sent artifact subscription to tracker : \n" + log, LogMessageType.XMLRPC);
      });
    }

    public void UnsubscribeArtifacts(int listenPort, IEnumerable<string /*URI*/> urls) {
      SendMessage(() => {
        // The sequence is enumerated on the outbox thread at send time.
        List<string> sendingUrls = new List<string>(urls);
        _proxy.UnsubscribeArtifacts(listenPort, sendingUrls.ToArray());
        Util.log.Log("sent artifact unsubscriptions with urls: " + Util.FormatEnumerable(sendingUrls),
          LogMessageType.XMLRPC);
      });
    }

    public void RequestAddCollection(int listenPort) {
      SendMessage(() => {
        _proxy.RequestAddCollection(listenPort, false);
        Util.log.Log("request for add collection message sent to tracker", LogMessageType.XMLRPC);
      });
    }

    public void RequestAddDefaultCollection(int listenPort) {
      SendMessage(() => {
        _proxy.RequestAddCollection(listenPort, true);
        Util.log.Log("request for add default collection message sent to tracker", LogMessageType.XMLRPC);
      });
    }

    public void WatchCollection(int listenPort, string collectionid) {
      SendMessage(() => {
        _proxy.WatchCollection(listenPort, collectionid);
        Util.log.Log("watch collection " + collectionid + " message sent to tracker", LogMessageType.XMLRPC);
      });
    }

    public void UnwatchCollection(int listenPort, string collectionid) {
      SendMessage(() => {
        _proxy.UnwatchCollection(listenPort, collectionid);
        Util.log.Log("unwatch collection " + collectionid + " message sent to tracker", LogMessageType.XMLRPC);
      });
    }

    public void ToFront() {
      SendMessage(() => {
        _proxy.ToFront();
        Util.log.Log("ToFront sent to tracker", LogMessageType.XMLRPC);
      });
    }

    private void SendMessage(Action sendingAction) {
      // The port check and the held list share the lock of the Port setter, so a message is
      // either sent or held for the next flush.
      lock(this) {
        if(Port != 0) {
          // Callers block in 10 ms steps until Start() has set the dispatcher.
          while (_dispatcher == null) {
            Thread.Sleep(10);
          }
          DispatcherEx.BeginInvoke(_dispatcher, () => {
            try {
              sendingAction();
            } catch(Exception ex) {
              // Any exception, such as the tracker being unreachable, becomes SendFault instead of
              // escaping into the outbox's dispatcher loop.
              Util.log.Log(ex.ToString(), LogMessageType.ERROR);
              OnSendFault();
            }
          });
        } else {
          // With port 0 the action is held as is, and OnOutboxPortSet sends it later.
          _postponedMessages.Add(sendingAction);
        }
      }
    }
    protected void OnSendFault() {
      // Handlers run on the main dispatcher, not the outbox thread.
      Util.MainDispatcher.BeginInvoke(() => {
        // see http://msdn.microsoft.com/en-us/magazine/cc163328.aspx
        // but beware that standard "if" won't work for events (feint)
        EventHandler handler = SendFault;
        if(handler != null) {
          handler(this, EventArgs.Empty);
        }
      });
    }

    private void OnOutboxPortSet() {
      // Held messages go out once: the list is emptied before they are sent, and a port of 0
      // holds them again.
      Action[] postponed = _postponedMessages.ToArray();
      _postponedMessages.Clear();
      foreach(Action action in postponed) {
        SendMessage(action);
      }
    }
  }
}
