/*
 * Runs a loopback-only HTTP server that receives XML-RPC calls and forwards them to a
 * MessageInboxService, whose events are exposed through Events. Start binds a channel and moves to
 * the next port while the current one is taken, then publishes the service under the URI RPC2;
 * Stop undoes both steps. The port starts at 23932; outside Start, only ChangePort moves it, and
 * only while the inbox is stopped.
 */
using System;
using System.Collections;
using CookComputing.XmlRpc;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels.Http;
using System.Net.Sockets;

namespace Tracklink.Tracker.Messages {
    public class XmlRpcMessageInbox : IMessageInbox {

        private int _port;
        private HttpServerChannel _channel;
        private ObjRef _obj;

        public int Port {
            get { return _port; }
            // Out-of-range values wrap within 1024 to 65535: 65536 becomes 1024, and anything
            // below 1024 becomes 65535.
            private set {
                _port = value;
                if (_port > 65535)
                    _port = 1024;
                else if (_port < 1024)
                    _port = 65535;
                Utilities.Util.log.Log("inbox port set to " + _port);
            }
        }

        private bool _started = false;
        private readonly MessageInboxService _service = new MessageInboxService();
        public XmlRpcMessageInbox() {
            Port = 23932;
        }

        public IMessageInboxEvents Events {
            get { return _service; }
        }

        public void Start() {
            if (_started) return;
            // Channel properties are rebuilt on each attempt, so a retry after a busy port (a
            // SocketException, or under Mono an HttpListenerException) binds the newly incremented
            // port. The loop ends only when some port binds.
            IncreasePortUntilSucceed(() => _channel = new HttpServerChannel(CreateChannelProperties(), new XmlRpcServerFormatterSinkProvider()));
            _obj = RemotingServices.Marshal(_service, "RPC2");
            _started = true;
            Utilities.Util.log.Log("inbox started on port " + Port, Utilities.LogMessageType.IMPORTANT);
        }

        public void Stop() {
            if (!_started) return;
            // This only stops listening; the next Start builds a new channel on the current Port.
            _channel.StopListening(null);
            RemotingServices.Disconnect(_service);
            _started = false;
            Utilities.Util.log.Log("inbox stopped");
        }

        public void ChangePort() {
            if (Port == 0) return;
            if (_started)
            {
                throw new ApplicationException("Cannot change port on a running inbox service. To change the listened port, stop the service and try again.");
            }
            else {
                // Moves to the next port for the next Start; the setter wraps 65536 back to 1024.
                Port += 1;
            }
        }

        private IDictionary CreateChannelProperties()
        {
            IDictionary properties = new Hashtable();
            properties["name"] = "TracklinkInboxChannel";
            properties["port"] = Port;
            properties["bindTo"] = "127.0.0.1";
            return properties;
        }

        private void IncreasePortUntilSucceed(Action action)
        {
            bool success = false;
            while (!success)
            {
                try {
                    action();
                    success = true;
                }
                catch (Exception e) when (e is SocketException || e is System.Net.HttpListenerException) {
                    Port += 1;
                    if (Port > 65535) {
                        // those who use ports above this will not be included in cycle
                        Port = 1024;
                    }
                }
            }
        }
    }
}
