/*
 * Entry point. It starts the log, pumps the main dispatcher from a Windows Forms timer, and asks
 * for settings in IntegrationDialog. Only on OK does it start a TrackerConnection and run
 * IssuesForm, stopping the connection when the form closes.
 */
using System;
using System.Windows.Forms;
using System.Windows.Threading;
using Tracklink.Tracker;
using Tracklink.Utilities;

namespace Tracklink
{
  internal static class Program
  {
    [STAThread]
    private static void Main()
    {
      Util.log.Start();
      // Disposing the returned timer at the end stops the pumping.
      using (PumpMainDispatcher()) {
        var settings = new Application.Settings();
        IntegrationDialog dialog = null;
        // If the dialog cannot be built, the error is shown and the program ends without
        // connecting.
        try {
          dialog = new IntegrationDialog(settings);
        } catch (Exception e) {
          MessageBox.Show(e.Message, "Cannot start Tracklink.NET", MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
        if (dialog != null && dialog.ShowDialog() == DialogResult.OK) {
          var connection = new TrackerConnection(settings);
          connection.Start();
          System.Windows.Forms.Application.Run(new IssuesForm(connection));
          connection.Stop();
        }
      }
      Util.log.Stop();
    }

    /// <summary>
    /// Makes this thread's dispatcher Util.MainDispatcher, and runs its queue from a Windows Forms
    /// timer, since Mono's Windows Forms loop does not.
    /// </summary>
    internal static Timer PumpMainDispatcher()
    {
      Util.MainDispatcher = Dispatcher.CurrentDispatcher;
      // At a 20 ms interval the queue is drained about 50 times a second.
      var timer = new Timer { Interval = 20 };
      timer.Tick += (sender, e) => {
        var frame = new DispatcherFrame();
        // The queued action ends the frame. Pushing the frame therefore runs the work queued ahead
        // of it and returns once the marker is reached.
        DispatcherEx.BeginInvoke(Util.MainDispatcher, () => frame.Continue = false);
        Dispatcher.PushFrame(frame);
      };
      timer.Start();
      return timer;
    }
  }
}
