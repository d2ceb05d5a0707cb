/*
 * Receives XML-RPC calls from a tracker and turns each one into a .NET event. Each handler logs
 * what arrived, wraps the payload in an event-args object and passes it to Raise, which hands the
 * event to the main dispatcher instead of invoking it on the calling thread. Each handler catches
 * and logs its own exceptions, so a malformed call produces a log line and no event rather than an
 * exception leaving the method. The class derives from MarshalByRefObject because
 * XmlRpcMessageInbox publishes an instance through .NET Remoting.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using CookComputing.XmlRpc;

namespace Tracklink.Tracker.Messages {
    [JetBrains.Annotations.UsedImplicitly]
    public class MessageInboxService : MarshalByRefObject, IMessageInboxEvents {
        public event EventHandler<PongEventArgs> Pong;
        public event EventHandler<ArtifactInfoEventArgs> ArtifactInfoUpdate;
        public event EventHandler<WatchedCollectionAddEventArgs> WatchedCollectionAdd;
        public event EventHandler<CollectionUpdateEventArgs> CollectionUpdated;

        [XmlRpcMethod("lordatra.pong")]
        public void OnPong(XmlRpcStruct props, int connectionId) {
            try {
                // XmlRpcStruct is a Hashtable, so a missing key yields null and ToString throws;
                // the catch below then logs it, and no Pong is raised.
                string trackerName = props["trackerName"].ToString();
                string trackerVer = props["trackerVersion"].ToString();
                string workspace = props["workspace"].ToString();
                Utilities.Util.log.Log(
                    String.Format("pong: \n\ttracker name:\t{0}\n\ttracker version:\t{1}\n\ttracker workspace:\t{2}\n\tconnection id:\t{3}\n",
                                    trackerName, trackerVer, workspace, connectionId), Utilities.LogMessageType.XMLRPC);
                Raise(Pong, new PongEventArgs(trackerName, trackerVer, workspace, connectionId));
            }
            catch (Exception e) {
                Utilities.Util.log.Log("Error receiving Pong: " + e, Utilities.LogMessageType.ERROR);
            }
        }

        [XmlRpcMethod("lordatra.artifactInfo")]
        public void OnArtifactInfo(params object[] props) {
            try {
                var list = new List<IDictionary>();
                foreach (var item in props) {
                    var hashtable = item as XmlRpcStruct;
                    if (hashtable == null) continue;
                    list.Add(hashtable);
                    Utilities.Util.log.Log("artifact_info: \n" + Utilities.Util.FormatEnumerable(hashtable));
                }
                Raise(ArtifactInfoUpdate, new ArtifactInfoEventArgs(list.ToArray()));
            }
            catch (Exception e) {
                Utilities.Util.log.Log("Error receiving ArtifactInfo: " + e, Utilities.LogMessageType.ERROR);
            }
        }

        [XmlRpcMethod("lordatra.addWatchedCollection")]
        public void AddWatchedCollection(string collectionId, bool valid, XmlRpcStruct properties) {
            try {
                var collectionName = "";
                Utilities.Util.log.Log(
                    "received AddWatchedCollection with id " + collectionId + ". it's " + (valid ? "" : "not ") + "valid;", Utilities.LogMessageType.XMLRPC);
                if (valid)
                {
                    // A missing name key gives an empty name; the name is read only when valid, so
                    // an invalid collection always carries an empty name.
                    collectionName = (properties["name"] ?? "").ToString();
                    Utilities.Util.log.Log("name: " + collectionName);
                }
                Raise(WatchedCollectionAdd, new WatchedCollectionAddEventArgs(new ArtifactsCollectionData(collectionId, collectionName, valid)));
            }
            catch (Exception e) {
                Utilities.Util.log.Log("Error receiving AddWatchedCollection: " + e, Utilities.LogMessageType.ERROR);
            }
        }

        [XmlRpcMethod("lordatra.collectionUpdate")]
        public void CollectionUpdate(string collectionId, bool valid, XmlRpcStruct properties, string[] urls) {
            try {
                var collectionName = "";
                Utilities.Util.log.Log(
                    "received CollectionUpdate with id " + collectionId + ". it's " + (valid ? "" : "not ") + "valid;", Utilities.LogMessageType.XMLRPC);
                if (valid) {
                    collectionName = (properties["name"] ?? "").ToString();
                    Utilities.Util.log.Log("name: " + collectionName);
                    Utilities.Util.log.Log("urls:");
                    // If valid is set and urls is null, the loop throws here; the catch logs it
                    // and no event is raised.
                    foreach (var url in urls)
                        Utilities.Util.log.Log(url);
                }
                // urls is passed on unchanged, even when the collection is invalid.
                Raise(CollectionUpdated, new CollectionUpdateEventArgs(new ArtifactsCollectionData(collectionId, collectionName, valid), urls));
            }
            catch (Exception e) {
                Utilities.Util.log.Log("Error receiving CollectionUpdate: " + e, Utilities.LogMessageType.ERROR);
            }
        }

        /// <summary>
        /// The lambda captures the delegate as it stood when Raise was called, so handlers added or
        /// removed later do not affect this dispatch; the null check covers an event with no
        /// subscribers.
        /// </summary>
        protected void Raise<TEventArgs>(EventHandler<TEventArgs>handler, TEventArgs eventArgs) where TEventArgs : EventArgs {
            Utilities.DispatcherEx.BeginInvoke(Utilities.Util.MainDispatcher, () => {
                if (handler != null) {
                    handler(this, eventArgs);
                }
            });
        }
    }
}
