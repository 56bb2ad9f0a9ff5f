/*
 * Client endpoint that both publishes itself as a remoting object and forwards lock, execute, set
 * and get calls to a remote AutomationServer. The constructor opens an HTTP channel on the given
 * port and marshals the object at the relative address, so the server can reach it at the URL that
 * GetAddress builds. Connect creates a proxy to the server, caches that URL, and attaches under it
 * together with the per-instance guid; every later call sends the same pair. Server events arrive
 * through OnEvent and are raised again as AutomationEvent.
 */
using System;
using System.Net;
using System.Collections.Generic;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Http;
using System.Runtime.Remoting;

namespace Automation {
	/// <summary>
	/// Remoting client ease access to the automation server.
	/// </summary> 
    public class AutomationAdapter : MarshalByRefObject, IAutomationAdapter {
		private bool isAlive;
		/// <summary>
		/// Proxy to the remote server; it is null until Connect, so any forwarding method called
		/// earlier fails with NullReferenceException.
		/// </summary>
		protected IAutomationServer server;
		private int port;
		private string relativeAddress;
        /// <summary>
        /// Generated once per instance and paired with address to form the ClientKey on the server;
        /// it stays the same across Connect and Disconnect.
        /// </summary>
        private string guid;
        private string address;
        private string host;

        /// <summary>
		/// Constructor.
		/// </summary>
        /// <param name="host">The local address to listen on and to give the server for events (null: every address, the first host IP given)</param>
        public AutomationAdapter(string relativeAddress, int port, string host = null) {
            this.relativeAddress = relativeAddress;
            this.port = port;
            this.host = host;
            Build();
            guid = System.Guid.NewGuid().ToString();
		}
        private void Build() {
            // Specify exception
            RemotingConfiguration.CustomErrorsMode = CustomErrorsModes.Off;

            // Client provider
            BinaryClientFormatterSinkProvider clientProvider = new BinaryClientFormatterSinkProvider();
            clientProvider.Next = new ResponseBufferSinkProvider();
            // Server provider 
            BinaryServerFormatterSinkProvider serverProvider = new BinaryServerFormatterSinkProvider();
            // Full type filtering lets incoming calls carry object references such as a marshalled
            // IAutomationClient, which the default Low level refuses to deserialize.
            serverProvider.TypeFilterLevel = System.Runtime.Serialization.Formatters.TypeFilterLevel.Full;

            // Properties

            System.Collections.IDictionary props = new System.Collections.Hashtable();

            props["port"] = port;
            props["name"] = ""; // unnamed, so a server and a client can share one process
            if (host != null) props["bindTo"] = host;

            // Channel with properties

            HttpChannel c = new HttpChannel(props, clientProvider, serverProvider);

            // Each instance opens its own listener here, so two instances in one process need
            // different ports.
            ChannelServices.RegisterChannel(c, false);

            // Publishes this instance at relativeAddress on the channel; together with host and
            // port this forms the URL that GetAddress reports to the server.
            RemotingServices.Marshal(this, relativeAddress);
        }
		/// <summary>
		/// Return a lease of infinite...
		/// </summary>
		public override Object InitializeLifetimeService() {
			// Returning null gives the marshalled object an unlimited lease, so the remoting lease
			// manager never disconnects it while the server may still call back.
			return null; /* infinite lease */
		}
        /// <summary>
        /// AutomationEvent
        /// </summary>
        public event AutomationEventHandler AutomationEvent;
		/// <summary>
		/// Return true if the client is alive.
		/// </summary>
		public Boolean IsAlive {
			get {
				return isAlive;
			}
		}
		/// <summary>
		/// Connect the remoting client to server
		/// </summary>
		/// <param name="serverAddress">server address without port</param>
		/// <param name="port">port</param>
		/// <param name="serverRelativeAddress">server relative address</param>
        public virtual void Connect(string serverAddress, int port, string serverRelativeAddress) {
			String address = String.Format("http://{0}:{1}/{2}", serverAddress, port, serverRelativeAddress);
			// GetObject only builds a proxy and makes no network call, so an unreachable server
			// first throws at AttachClient below.
			server = (IAutomationServer)Activator.GetObject(typeof(IAutomationServer),address);
			isAlive = true;
            // Cached so that Disconnect, Lock, Release, Execute and Set reuse exactly the key the
            // server registered, even if DNS later lists the local addresses in another order.
            this.address = GetAddress();
            server.AttachClient(this.address, guid);
		}
		/// <summary>
		/// Disconnect the remoting client
		/// </summary>
		public virtual void Disconnect() {
            server.DetachClient(address, guid);
            isAlive = false;
        }
		/// <summary>
		/// retrieve the local channel address of the client remoting object
		/// </summary>
        public string GetAddress() {
            // An explicit host wins; otherwise the first address that DNS returns for the local
            // host name is used.
            if (host != null)
                return String.Format("http://{0}:{1}/{2}", host, port, relativeAddress);
            // get first
            string name = Dns.GetHostName();
            IPAddress[] ias = Dns.GetHostAddresses(name);
            if (ias.Length == 0)
                throw new ApplicationException("No IP address found for client");
            string hostAddress = ias[0].AddressFamily == System.Net.Sockets.AddressFamily.InterNetworkV6 ? "[" + ias[0].ToString() + "]" : ias[0].ToString();
            return String.Format("http://{0}:{1}/{2}", hostAddress, port, relativeAddress);
        }
        /// <summary>
        /// Implement this method and add functionality to client.
        /// </summary>
        /// <param name="sender">the sender server</param>
        /// <param name="eventCategory">the event category</param>
        /// <param name="eventName">eventName</param>
        /// <param name="eventMessage">eventMessage</param>
        public virtual void OnEvent(IAutomationServer sender, string eventCategory, string eventName, object eventMessage) {
            if (AutomationEvent != null) {
                AutomationEvent(sender, new AutomationEventHandlerArgs(eventCategory, eventName, eventMessage));
            }
        }
        /// <summary>
        /// Lock the server.
        /// </summary>
        /// <remarks>This operation returns true if the server LP was
        /// reserved for this client to an exculsive access to server functionality.
        /// </remarks>
        /// <returns>true if locked.</returns>
        public bool Lock() {
            // Returns false when the server does not know this key or when a living client, this
            // one included, already holds the lock.
            return server.Lock(address, guid);
        }
        /// <summary>
        /// Release the server.
        /// </summary>
        public void Release() {
            server.Release(address, guid);
        }
        /// <summary>
        /// Execute a command described by command name and arguments throught
        /// agreed client.
        /// </summary>
        /// <param name="command">command name agreed by client</param>
        /// <param name="arguments">command arguments</param>
        /// <returns>true is command was successfully executed.</returns>
        /// <remarks>
        /// Execute can trow an ExecuteException.
        /// </remarks>
        public ExecuteResult Execute(string command, object[] arguments) {
            // The server answers CannotExecute without running anything unless this adapter
            // currently holds the lock.
            ExecuteResult result = server.Execute(address, guid, command, arguments);
            if (result != ExecuteResult.Success)
                String.Format("EXECUTE ERROR On COMMAND : {0}", command);
            return result;
        }
        /// <summary>
        /// Set the specified parameter to value throught client desc.
        /// </summary>
        /// <param name="parameter">parameter name agreed by client</param>
        /// <param name="value">object that describe parameter value</param>
		public void Set(string parameter, object value) {
			// Unlike Execute, the server signals a missing lock here by throwing
			// RemotingException, which reaches the caller of this method.
			server.Set(address, guid, parameter, value);
		}

        /// <summary>
        /// Get the specified parameter value.
        /// </summary>
        /// <param name="parameter">paramter name agreed by client</param>
        /// <param name="arguments">parameter arguments</param>
        /// <returns>Object that describe parameter value</returns>
        public object Get (string parameter, object[] arguments) {
			return server.Get(parameter, arguments);
		}
        /// <summary>
        /// Get the specified parameter value.
        /// </summary>
        /// <param name="parameter">paramter name agreed by client</param>
        /// <returns>Object that describe parameter value</returns>
        public object Get(string parameter) {
            return server.Get(parameter);
        }
    }
}
