/*
 * Remoting endpoint that receives server events, without the lock and command helpers of
 * AutomationAdapter. The constructor opens its own HTTP channel and publishes the instance at
 * relativeAddress. Connect builds a proxy to the server and attaches under the URL from GetAddress
 * plus a per-instance guid. The server then calls OnEvent, which raises AutomationEvent, and the
 * Server property exposes the proxy for direct calls.
 */
using System;
using System.Net;
using System.Collections.Generic;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Http;
using System.Runtime.Remoting;

namespace Automation {
    /// <summary>
    /// Handler signature for AutomationEvent on both AutomationClient and AutomationAdapter; the
    /// sender is the server that made the callback.
    /// </summary>
    public delegate void AutomationEventHandler(IAutomationServer sender, AutomationEventHandlerArgs args);


	/// <summary>
	/// Remoting client for dynamic model and plant simulation control
	/// </summary> 
	public class AutomationClient : MarshalByRefObject, IAutomationClient {
		private Boolean isAlive;
		protected IAutomationServer server;
		private int port;
		private string relativeAddress;
        private string guid;
        private string host;
        /// <summary>
        /// Null until Connect. Calls through it that need a client key cannot reuse this instance's
        /// guid, since that field is private.
        /// </summary>
        public IAutomationServer Server {
            get { return server; }
        }
		/// <summary>
		/// Constructor.
		/// </summary>
        public AutomationClient(string relativeAddress, int port, string host = null) {
            this.relativeAddress = relativeAddress;
            this.port = port;
            this.host = host;
			RemotingConfiguration.CustomErrorsMode = CustomErrorsModes.Off;
			// Client provider
			BinaryClientFormatterSinkProvider clientProvider = new BinaryClientFormatterSinkProvider();
			clientProvider.Next = new ResponseBufferSinkProvider();
			// Server provider 
			BinaryServerFormatterSinkProvider serverProvider = new BinaryServerFormatterSinkProvider();
			serverProvider.TypeFilterLevel = System.Runtime.Serialization.Formatters.TypeFilterLevel.Full;

			// Properties

			System.Collections.IDictionary props = new System.Collections.Hashtable();

			props["port"] = port;
			props["name"] = ""; // unnamed, so a server and a client can share one process
			if (host != null) props["bindTo"] = host;

			// Channel with properties

			HttpChannel c = new HttpChannel(props, clientProvider, serverProvider);

			ChannelServices.RegisterChannel(c, false);

			RemotingServices.Marshal(this, relativeAddress);

            guid = System.Guid.NewGuid().ToString();
		}
		/// <summary>
		/// Return a lease of infinite...
		/// </summary>
		public override  Object InitializeLifetimeService() {
			// A null lease never expires, so the published object stays reachable for server
			// callbacks however long it sits idle.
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
        /// <param name="serverAddress">server aggress without port</param>
        /// <param name="port">port</param>
        /// <param name="serverRelativeAddress">server relative address</param>
        public virtual void Connect(string serverAddress, int port, string serverRelativeAddress) {
			String address = String.Format("http://{0}:{1}/{2}", serverAddress, port, serverRelativeAddress);
			server = (IAutomationServer)Activator.GetObject(typeof(IAutomationServer),address);
			isAlive = true;
            // Unlike AutomationAdapter, the address is not cached. Disconnect recomputes it, so
            // GetAddress must return the same string then for the server to find and remove the
            // key.
            server.AttachClient(GetAddress(), guid);
		}
		/// <summary>
		/// Disconnect the remoting client
		/// </summary>
		public virtual void Disconnect() {
            server.DetachClient(GetAddress(), guid);
            isAlive = false;
        }
        /// <summary>
        /// Virtual so a subclass can report a different callback URL; both Connect and Disconnect
        /// go through it.
        /// </summary>
        public virtual string GetAddress() {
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
	}
}
