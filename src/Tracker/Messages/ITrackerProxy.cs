/*
 * Declares the client side of the XML-RPC link to the tracker. Each method is bound by its
 * attribute to a remote method name, so a call through a proxy built from this interface sends
 * that request. Every method except ToFront passes the port the inbox connection listens on. The
 * calls return nothing, so nothing comes back to the caller through their return values.
 */
using CookComputing.XmlRpc;

namespace Tracklink.Tracker.Messages {
  /// <summary>
  /// Extending IXmlRpcProxy lets a proxy built for this interface also expose the standard proxy
  /// settings, such as its URL and timeout.
  /// </summary>
  public interface ITrackerProxy : IXmlRpcProxy
  {
    /// <summary>
    /// The attribute string is the name sent over the wire. Renaming the C# method keeps working,
    /// but changing the string changes which remote method is called.
    /// </summary>
    [XmlRpcMethod("lordatra.ping", Description = "A ping message to the tracker.")]
    void Ping([XmlRpcParameter(Description = "Port listened by the current inbox connection.")] int listenPort,
      [XmlRpcParameter(Description = "Last connection ID.")] int connectionId,
      [XmlRpcParameter(Description = "Connector name")] string name,
      [XmlRpcParameter(Description = "Connector short name.")] string shortName);

    /// <summary>
    /// The struct is sent as an XML-RPC struct, so its keys must be strings; here the keys are the
    /// artifact URLs.
    /// </summary>
    [XmlRpcMethod("lordatra.subscribe", Description = "Request for artifacts info subscription.")]
    void SubscribeArtifacts([XmlRpcParameter(Description = "Port listened by the current inbox connection.")] int listenPort,
      [XmlRpcParameter(Description = "Subscriptions dictionary - maps urls to artifacts load options.")]
      XmlRpcStruct subscriptionDetails);

    /// <summary>
    /// Because the parameter is declared with params, callers can list the URLs directly or pass
    /// them as one array.
    /// </summary>
    [XmlRpcMethod("lordatra.unsubscribe", Description = "Unsubsribes a bunch of artifacts URLs from receiving updates.")]
    void UnsubscribeArtifacts(
      [XmlRpcParameter(Description = "Port listened by the current inbox connection.")]
      int listenPort,
      [XmlRpcParameter(Description = "Array of URLs to unsubscribe")] params string[] unsubscribeUrls);

    [XmlRpcMethod("lordatra.requestAddCollectionAction", Description = "Requests the tracker for the collection to be monitored.")]
    void RequestAddCollection([XmlRpcParameter(Description = "Port listened by the current inbox connection.")] int listenPort,
      [XmlRpcParameter (Description="Specifies whether default collection should be requested")]bool defaultCollection);

    /// <summary>
    /// Pair this call with UnwatchCollection, using the same port and collection id, to stop the
    /// updates it asks for.
    /// </summary>
    [XmlRpcMethod("lordatra.watchCollection", Description = "Requests the tracker to send all artifacts from the specified collection and subscribes for collection update.")]
    void WatchCollection([XmlRpcParameter(Description = "Port listened by the current inbox connection.")] int listenPort,
      [XmlRpcParameter(Description = "unique ID of the collection to watch")]string id);

    [XmlRpcMethod("lordatra.unwatchCollection", Description = "Unsubscribes from receiving updates for the specified collection.")]
    void UnwatchCollection([XmlRpcParameter(Description = "Port listened by the current inbox connection.")] int listenPort,
      [XmlRpcParameter(Description = "unique ID of the collection to unwatch")]string id);

    /// <summary>
    /// This is the only call that takes no listen port, because it concerns the tracker's window
    /// rather than the inbox connection.
    /// </summary>
    [XmlRpcMethod("lordatra.toFront", Description = "Brings tracker application window to front.")]
    void ToFront();
  }
}
