// A stand-in for the desktop tracker application, which cannot be had here. It serves the XML-RPC
// calls the client makes from the queries and issues of <workspace>/tracker.txt, and registers
// itself the way the client looks for it. See the README.
using System;
using System.Collections;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels.Http;
using System.Threading;
using CookComputing.XmlRpc;
using Microsoft.Win32;

namespace Tracker
{
  internal static class Program
  {
    private const string PreferencesPath = @"Software\JavaSoft\Prefs\com\lordatra\";

    private static int Main(string[] args)
    {
      if (args.Length != 1) {
        Console.Error.WriteLine("usage: mono Tracker.exe <workspace>");
        return 2;
      }
      string workspace = Path.GetFullPath(args[0]);
      var service = new TrackerService(workspace);

      var listener = new TcpListener(IPAddress.Loopback, 0);
      listener.Start();
      int port = ((IPEndPoint)listener.LocalEndpoint).Port;
      listener.Stop();
      // Bound to every interface: under Mono, HttpServerChannel answers only requests whose Host
      // header names the address it is bound to, and the client posts to localhost.
      var properties = new Hashtable { { "name", "TrackerStandIn" }, { "port", port } };
      new HttpServerChannel(properties, new XmlRpcServerFormatterSinkProvider());
      RemotingServices.Marshal(service, "RPC2");

      File.WriteAllText(Path.Combine(workspace, ".lock"), "api::" + port);
      Register("applications", service.Name + ".path", Assembly.GetEntryAssembly().Location);
      Register("instances", service.Name, workspace);
      Console.WriteLine("{0} {1} stand-in for {2}, listening on port {3}", service.Name, service.Version, workspace, port);

      while (true) {
        Thread.Sleep(500);
        service.ReloadIfChanged();
      }
    }

    private static void Register(string subKey, string name, string value)
    {
      using (var key = Registry.CurrentUser.CreateSubKey(PreferencesPath + subKey)) {
        key.SetValue(name, value);
        key.Flush();
      }
    }
  }
}
