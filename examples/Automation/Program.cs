// Example: an automation server holding a few values, a client that attaches, locks, executes, sets, gets, receives
// the server's events and releases, and the server's status page; all on 127.0.0.1.
// Usage: mono Pelmemex.VelnoRia.AutomationExample.exe [port]   (the server port; the client takes port + 1 and the
// status page port + 2; without a port, free ports are picked)
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Automation;

namespace Pelmemex.VelnoRia.Examples
{
    // Holds named values: Set and Get write and read them, the command "Add" (name, amount) adds to one, and each
    // change goes to the clients as an event of the category "Values".
    public class ValueServer : AutomationServer
    {
        private Dictionary<string, object> values = new Dictionary<string, object>();

        public ValueServer(string relativeAddress, int port, string host) : base(relativeAddress, port, host)
        {
        }

        protected override ExecuteResult Execute(string command, object[] arguments)
        {
            if (command != "Add")
                return ExecuteResult.InvalidCommand;
            if (arguments == null || arguments.Length < 2)
                return ExecuteResult.ArgumentMissing;
            string name = (string)arguments[0];
            object sum;
            lock (values)
            {
                sum = Convert.ToDouble(Get(name) ?? 0.0) + Convert.ToDouble(arguments[1]);
                values[name] = sum;
            }
            DispatchEvent("Values", name, sum);
            return ExecuteResult.Success;
        }

        protected override void Set(string parameter, object value)
        {
            lock (values)
                values[parameter] = value;
            DispatchEvent("Values", parameter, value);
        }

        public override object Get(string parameter)
        {
            object value;
            lock (values)
                return values.TryGetValue(parameter, out value) ? value : null;
        }
    }

    // The status page: clients attached, whether a client holds the lock.
    public class ValueStatusPage : AutomationStatusHttpHandler
    {
        private ValueServer server;

        public ValueStatusPage(string relativeAddress, string host, int port, ValueServer server) : base(relativeAddress, host, port)
        {
            this.server = server;
        }

        public override Dictionary<string, string> GetStatus()
        {
            Dictionary<string, string> status = new Dictionary<string, string>();
            status["clients"] = server.Clients.Count.ToString();
            status["locked"] = server.HasLock.ToString();
            return status;
        }
    }

    public static class Program
    {
        private const string Host = "127.0.0.1";

        private static int FreePort()
        {
            TcpListener l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return port;
        }

        public static int Main(string[] args)
        {
            int serverPort = args.Length > 0 ? int.Parse(args[0]) : FreePort();
            int clientPort = args.Length > 0 ? serverPort + 1 : FreePort();
            int statusPort = args.Length > 0 ? serverPort + 2 : FreePort();

            ValueServer server = new ValueServer("VelnoRiaAutomation", serverPort, Host);
            ValueStatusPage page = new ValueStatusPage("VelnoRiaStatus", Host, statusPort, server);
            page.Start();

            AutomationAdapter client = new AutomationAdapter("VelnoRiaClient", clientPort, Host);
            CountdownEvent events = new CountdownEvent(2);
            client.AutomationEvent += delegate(IAutomationServer sender, AutomationEventHandlerArgs e)
            {
                Console.WriteLine("Event {0}/{1}: {2}", e.Category, e.Name, e.Message);
                events.Signal();
            };
            client.Connect(Host, serverPort, "VelnoRiaAutomation");
            Console.WriteLine("Attached clients: {0}", server.Clients.Count);
            Console.WriteLine("Lock: {0}", client.Lock());
            client.Set("ExposureTime", 0.5);
            Console.WriteLine("Execute Add 0.25: {0}", client.Execute("Add", new object[] { "ExposureTime", 0.25 }));
            Console.WriteLine("Get ExposureTime: {0}", client.Get("ExposureTime"));
            bool received = events.Wait(10000);

            string status = new WebClient().DownloadString(String.Format("http://{0}:{1}/VelnoRiaStatus/", Host, statusPort));
            Console.WriteLine("Status page: {0}", status);

            client.Release();
            Console.WriteLine("Released; locked: {0}", server.HasLock);
            client.Disconnect();
            page.Stop();
            return received ? 0 : 1;
        }
    }
}
