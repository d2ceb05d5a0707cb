namespace Tracklink.Tracker.Messages
{
  public interface IMessageInbox
  {
    /// <summary>
    /// The port the inbox listens on; outgoing calls pass it so the tracker knows where to reply.
    /// </summary>
    int Port { get; }

    IMessageInboxEvents Events { get; }

    void Start();
    void Stop();
    void ChangePort();
  }
}
