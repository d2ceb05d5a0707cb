/*
 * Constants for finding and reaching the tracker: Java preferences key parts, lock-file naming, a
 * regex for its API port, ping and reconnect timings, and a port range check.
 */
using System;
using JetBrains.Annotations;

namespace Tracklink.Tracker {
  [PublicAPI]
  class ConnectionProtocol {
    public const string PREFERENCES_PATH = @"Software\JavaSoft\Prefs\com\lordatra\";
    public const string APPLICATIONS = "applications";
    public const string DEBUG_SUFFIX = ".debug";
    public const string PATH_SUFFIX = ".path";
    public const string INSTANCES = "instances";
    public const string LOCK_FILE = ".lock";
    /// <summary>
    /// Group 1 captures the digits after "api::", so "x api::8080 y" yields 8080.
    /// </summary>
    public const string PORT_PATTERN = ".*api\\:\\:(\\d+).*";
    public const int LOCK_FILE_LEN = 900;
    /// <summary>
    /// Evaluated once when the type initializes, so every use shows the same time.
    /// </summary>
    public static readonly string DEFAULT_CONNECTOR_NAME = "External Client started at" + DateTime.Now;
    public const string DEFAULT_CONNECTOR_SHORT_NAME = "External Client";
    /// <summary>
    /// Accepts 1024 through 65535, so 80 and 0 both return false.
    /// </summary>
    public static bool ValidatePort(int port) {
      return port >= 1024 && port < 65536;
    }
    public const int PING_PERIOD = 3000;
    public const int PING_INITIAL_DELAY = 500;

    public const int RECONNECT_TIMER_PERIOD = 3000;
    public const int RECONNECT_TIMER_DELAY = 100;
  }
}
