/*
 * Holds a fixed snapshot of a tracker connection: a State plus the tracker's name, version,
 * workspace directory and connection id, all set once by the constructors. Equality and hashing
 * use every field, and compare the workspace by its FullName path, so two snapshots with separate
 * DirectoryInfo objects for the same path are equal.
 */
using System.IO;

namespace Tracklink.Tracker
{
  public class ConnectionStatus {
    public enum State { NOT_CONNECTED, CONNECTED, FAILED, CLOSED };

    public State Status { get; private set; }
    public string TrackerName { get; private set; }
    public string TrackerVer { get; private set; }
    public DirectoryInfo WorkspaceDir { get; private set; }
    public int ConnectionId { get; private set; }

    /// <summary>
    /// Leaves the name, version and workspace null and the id 0, for states that carry no tracker
    /// details.
    /// </summary>
    public ConnectionStatus(State status)
      : this(status, null, null, null, 0) {
    }

    public ConnectionStatus(State state, string trackerName, string trackerVer, DirectoryInfo workspaceDir, int connectionId) {
      Status = state;
      TrackerName = trackerName;
      TrackerVer = trackerVer;
      WorkspaceDir = workspaceDir;
      ConnectionId = connectionId;
    }

    public bool Connected {
      get {
        return Status == State.CONNECTED;
      }
    }

    public override bool Equals(object obj) {
      if (obj == null || GetType() != obj.GetType()) {
        return false;
      }
      var status = (ConnectionStatus)obj;
      if (Status != status.Status) return false;
      if (TrackerName != null ? !TrackerName.Equals(status.TrackerName) : status.TrackerName != null) return false;
      if (TrackerVer != null ? !TrackerVer.Equals(status.TrackerVer) : status.TrackerVer != null) return false;
      // Directories are compared by FullName rather than by reference; a null on exactly one side
      // makes the snapshots unequal.
      if (WorkspaceDir != null ? status.WorkspaceDir == null || !WorkspaceDir.FullName.Equals(status.WorkspaceDir.FullName) : status.WorkspaceDir != null) return false;
      if (ConnectionId != status.ConnectionId) return false;
      return true;
    }

    public override int GetHashCode() {
      int result = Status.GetHashCode();
      // Because of the +=, each step sets result to 30*result plus the field hash; for example, a
      // status hash of 1 becomes 30 plus the name hash.
      result += 29 * result + (TrackerName != null ? TrackerName.GetHashCode() : 0);
      result += 29 * result + (TrackerVer != null ? TrackerVer.GetHashCode() : 0);
      result += 29 * result + (WorkspaceDir != null ? WorkspaceDir.FullName.GetHashCode() : 0);
      result += 29 * result + ConnectionId.GetHashCode();
      return result;
    }

	public override string ToString()
	{
		// Any value outside the four named states returns the empty string.
		switch(Status)
		{
		case State.CLOSED:
			return "Connection closed by API";
		case State.CONNECTED:
			return "Connected";
		case State.FAILED:
			return "Connection failed";
		case State.NOT_CONNECTED:
			return "Not connected";
		default:
			return "";
		}
	}
  }
}
