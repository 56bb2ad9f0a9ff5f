using System;
using System.Collections.Generic;
using System.Threading;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Http;
using System.Net;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Lifetime;
using System.Runtime.Serialization.Formatters;


namespace Automation {

    [Serializable]
    public struct ClientKey {
        public string Address;
        public string GUID;
        public bool Match(ClientKey ck) {
            return Address == ck.Address && GUID == ck.GUID;
        }
    }

    public class ConnectionEventArgs : EventArgs {
        private ClientKey clientKey;
        public ClientKey ClientKey {
            get { return clientKey; }
        }
        public ConnectionEventArgs(ClientKey key) : base() {
            clientKey = key;
        }
    }

    public delegate void ConnectionEventHandler(object sender, ConnectionEventArgs args);

    /// <summary>
    /// Execute exception.
    /// it's sent from the server that execute the client code that a client upcall.
    /// The command could be anything.
    /// </summary>
    [Serializable]
    public class ExecuteException : ApplicationException, System.Runtime.Serialization.ISerializable {
        string cause;
        /// <summary>
        /// The root cause of the command execution's exception
        /// </summary>
        public string Cause {
            get { return cause; }
        }
        /// <summary>
        /// Constructor.
        /// </summary>
        public ExecuteException() : this(String.Empty) { }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="cause">The root cause of the command execution's exception</param>
        public ExecuteException(string cause) {
            this.cause = cause;
        }

        /// <summary>
        /// Constructor used for passing exception through remoting. 
        /// </summary>
        /// <param name="info">Provide to this libary class with Serialisation Information</param>
        /// <param name="context">Provide to this library class with Streaming Context</param>
        protected ExecuteException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context) {
            this.cause = (string)info.GetValue("cause", typeof(string));
        }

        /// <summary>
        /// Serialisation helper, used for customisation of passing of the exception through remoting. 
        /// </summary>
        /// <param name="info">Serialisation Information</param>
        /// <param name="context">Streaming Context</param>
        public override void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) {
            info.AddValue("cause", cause);
            base.GetObjectData(info, context);
        }
    }
    /// <summary>
    /// Demethod cannot lock exception.
    /// </summary>
    [Serializable]
    public class CannotLockException : ApplicationException, System.Runtime.Serialization.ISerializable {
        string cause;
        /// <summary>
        /// The root cause of the command execution's exception
        /// </summary>
        public string Cause {
            get { return cause; }
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        public CannotLockException() : this(String.Empty) { }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="cause">The root cause of the command execution's exception</param>
        public CannotLockException(string cause) {
            this.cause = cause;
        }

        /// <summary>
        /// Constructor used for passing exception through remoting. 
        /// </summary>
        /// <param name="info">Provide to this libary class with Serialisation Information</param>
        /// <param name="context">Provide to this library class with Streaming Context</param>
        protected CannotLockException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context) {
            this.cause = (string)info.GetValue("cause", typeof(string));
        }

        /// <summary>
        /// Serialisation helper, used for customisation of passing of the exception through remoting. 
        /// </summary>
        /// <param name="info">Serialisation Information</param>
        /// <param name="context">Streaming Context</param>
        public override void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) {
            info.AddValue("cause", cause);
            base.GetObjectData(info, context);
        }
    }
	/// <summary>
	/// Remoting server :
    ///    - a client can ask to the server to call a particular code (server side)
	///    - a client can ask to the server to get a sending call back so as to initiate
	///    a command pattern on client side
	/// </summary>
	public class AutomationServer : MarshalByRefObject, IAutomationServer {
		private WaitCallback dispatchCallback;
		private Dictionary<ClientKey, IAutomationClient> clients = new Dictionary<ClientKey, IAutomationClient>();
        IAutomationClient lockingClient;
        ClientKey? lockingClientKey = null;
		string relativeAddress;
		int port;
		EqualityComparer<IAutomationClient> clientComparer = EqualityComparer<IAutomationClient>.Default;
        public event ConnectionEventHandler ClientAttached;
        public event ConnectionEventHandler ClientDetached;
        public event ConnectionEventHandler ClientLock;
        public event ConnectionEventHandler ClientRelease;
        public event ConnectionEventHandler ClientLost;

        public Dictionary<ClientKey, IAutomationClient> Clients {
            get { return clients; }
        }
		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="relativeaddress">The channel relative address</param>
		/// <param name="port">The channel port</param>
		/// <param name="host">The local address to listen on (null: every address)</param>
		public AutomationServer(string relativeaddress, int port, string host = null) {
			dispatchCallback = new WaitCallback(DispatchEventCallback);
			relativeAddress = relativeaddress;
			this.port = port;
			// Specify exception
			RemotingConfiguration.CustomErrorsMode = CustomErrorsModes.Off;

			// Client provider
			BinaryClientFormatterSinkProvider clientProvider = new BinaryClientFormatterSinkProvider();
			clientProvider.Next = new ResponseBufferSinkProvider();
			// Server provider 
			BinaryServerFormatterSinkProvider serverProvider = new BinaryServerFormatterSinkProvider();
			serverProvider.TypeFilterLevel = TypeFilterLevel.Low;

			// Properties

			System.Collections.IDictionary props = new System.Collections.Hashtable();
			props["port"] = port;
			props["name"] = ""; // unnamed, so a server and a client can share one process
			if (host != null) props["bindTo"] = host;

			// Channel with properties

			HttpChannel c = new HttpChannel(props, clientProvider, serverProvider);

			ChannelServices.RegisterChannel(c, false);

			RemotingServices.Marshal(this, relativeAddress);

		}
		public override object InitializeLifetimeService() {
			return null; /* infinite lease */
		}
        /// <summary>
        /// Dispatch an event to all clients.
        /// A message object could be passed with the eventName.
        /// </summary>
        /// <param name="eventCategory">the event's category</param>
        /// <param name="eventName">the event's name to throw.</param>
        protected void DispatchEvent(string eventCategory, string eventName) {
            DispatchEvent(eventCategory, eventName, null);
        }

        /// <summary>
        /// Dispatch an event to all clients.
        /// A message object could be passed with the eventName.
        /// </summary>
        /// <param name="eventName">the event's name to throw.</param>
        protected void DispatchEvent(string eventName) {
            DispatchEvent(null, eventName, null);
        }

        /// <summary>
        /// Dispatch an event to all clients.
        /// A message object could be passed with the eventName.
        /// </summary>
        /// <param name="eventName">the event's name to throw.</param>
        /// <param name="eventMessage">An object message to pass with the eventName.</param>
        /// <param name="eventCategory">the event's category</param>
        protected void DispatchEvent(string eventCategory, string eventName, object eventMessage) {
            lock (clients) {
                foreach (KeyValuePair<ClientKey, IAutomationClient> kv in clients) {
                    try {
                        EventData data = new EventData();
                        data.ClientKey = kv.Key;
                        data.Client = kv.Value;
                        data.Category = eventCategory;
                        data.Name = eventName;
                        data.Message = eventMessage;
                        ThreadPool.QueueUserWorkItem(dispatchCallback, data);
                    } catch (Exception) {
                    }
                }
            }
        }

        protected void DispatchEventCallback(object data) {
            EventData evtData = (EventData)data;
            try {
                evtData.Client.OnEvent(this, evtData.Category, evtData.Name, evtData.Message);
            } catch (Exception ex) {
                if (ex is System.Net.WebException || ex is System.Runtime.Remoting.RemotingException) /* Client is dead */ {
                    ClientKey ck;
                    // shall we release ?
                    if (lockingClientKey != null) {
                        ck = (ClientKey)lockingClientKey;
                        if (ck.Match(evtData.ClientKey)) {
                            lockingClientKey = null;
                            if (ClientRelease != null) {
                                ClientRelease(this, new ConnectionEventArgs(evtData.ClientKey));
                            }
                        }
                    }
                    lock (clients) {
                        if (clients.ContainsKey(evtData.ClientKey)) {
                            clients.Remove(evtData.ClientKey);
                        }
                    }
                    if (ClientLost != null) {
                        ClientLost(this, new ConnectionEventArgs(evtData.ClientKey));
                    }
                }
            }
        }

        struct EventData {
            public ClientKey ClientKey;
            public IAutomationClient Client;
            public string Category;
            public string Name;
            public object Message;
        }


        /// <summary>
        /// Attach a client to this server
        /// </summary>
        /// <param name="address">The client address (used as ClientKey)</param>
        /// <param name="guid">the client guid</param>
        public void AttachClient(string address, string guid) {
            ClientKey ck;
            IAutomationClient client;
            lock (clients) {
                ck = new ClientKey();
                ck.Address = address;
                ck.GUID = guid;
                if (clients.ContainsKey(ck))
                    return; /* already attached */
                client = (IAutomationClient)Activator.GetObject(typeof(IAutomationClient), address);
                clients.Add(ck, client);
                if (ClientAttached != null) ClientAttached(this, new ConnectionEventArgs(ck));
            }
        }
        /// <summary>
        /// Detach a client from this server
        /// </summary>
        /// <param name="address">The client address (used as ClientKey)</param>
        /// <param name="guid">the client guid</param>
        public void DetachClient(string address, string guid) {
            lock (clients) {
                ClientKey ck = new ClientKey();
                ck.Address = address;
                ck.GUID = guid;
                if (clients.ContainsKey(ck)) {
                    clients.Remove(ck);
                    if (ClientDetached != null) ClientDetached(this, new ConnectionEventArgs(ck));
                }
            }
        }
        /// <summary>
        /// Attach a client to this server
        /// </summary>
        /// <param name="name">The client name (used as ClientKey)</param>
        /// <param name="guid">the client guid</param>
        /// <param name="client">An object that carry status information about client.</param>
        public void AttachClient(string name, string guid, IAutomationClient client) {
            lock (clients) {
                ClientKey ck = new ClientKey();
                ck.Address = name;
                ck.GUID = guid;
                if (clients.ContainsKey(ck))
                    return; /* already attached */
                clients.Add(ck, client);
                if (ClientAttached != null) ClientAttached(this, new ConnectionEventArgs(ck));
            }
        }
        public bool HasLock {
            get { return CheckLockingClient(); }
        }
        private bool CheckLockingClient() {
            if (lockingClientKey != null) {
                try {
                    if (lockingClient.IsAlive) {
                        return true;
                    } else {
                        return false;
                    }
                } catch (Exception ex) {
                    if (ex is System.Net.WebException || ex is System.Runtime.Remoting.RemotingException) /* Client is dead */ {
                        ClientKey ck = (ClientKey)lockingClientKey;
                        lockingClientKey = null;
                        // remove client
                        lock (clients) {
                            if (clients.ContainsKey(ck)) {
                                clients.Remove(ck);
                			}
            			}
                        if (ClientLost != null) ClientLost(this, new ConnectionEventArgs(ck));
                        if (ClientRelease != null) ClientRelease(this, new ConnectionEventArgs(ck));
                    }
                    return false;
                }
            } else {
                return false;
            }
        }
        /// <summary>
        /// Lock the server for this client. Only client that had the lock
        /// can call methods that implies parts of the dynamic model.
        /// 
        /// </summary>
        /// <param name="address">The client address (used as ClientKey)</param>
        /// <param name="guid">the client guid</param>
        /// <returns>True if the lock was obtain, false otherwise.</returns>
		public bool Lock(string address, string guid) {
			// skip against not authorized clients
			ClientKey ck = new ClientKey();
		 	ck.Address = address;
			ck.GUID = guid;
			lock (clients) {
			if (! clients.ContainsKey(ck))
				return false;
            // ensure that locking client is alive before
            if (CheckLockingClient()) {
                return false;
            } else {
                // done
                if (lockingClientKey == null) {
                    lockingClientKey = ck;
                    lockingClient = clients[ck];
                    if (ClientLock != null) ClientLock(this, new ConnectionEventArgs((ClientKey)lockingClientKey));
                    return true;
                } else {
                    return false;
                }
            }
			}
		}
        private ClientKey? GetClientKey(IAutomationClient value) {
            EqualityComparer<IAutomationClient> clientComparer = EqualityComparer<IAutomationClient>.Default;
            foreach (KeyValuePair<ClientKey, IAutomationClient> kv in clients) {
                if (clientComparer.Equals(kv.Value, value)) {
                    return kv.Key;
                }
            }
            return null;
        }
        /// <summary>
        /// Release the server for this client.
        /// </summary>
        /// <param name="address">The client address (used as ClientKey)</param>
        /// <param name="guid">the client guid</param>
        public void Release(string address, string guid) {
            ClientKey ck = new ClientKey();
            ck.Address = address;
            ck.GUID = guid;
            if (lockingClientKey != null) {
                ClientKey tck = (ClientKey)lockingClientKey;
                if (ck.Match(tck)) {
                    lockingClient = null;
                    lockingClientKey = null;
                    if (ClientRelease != null) ClientRelease(this, new ConnectionEventArgs(ck));
                }
            }
        }
        /// <summary>
        /// Execute a command described by command name and arguments throught
        /// agreed client.
        /// </summary>
        /// <param name="address">address of the client</param>
        /// <param name="guid">guid of the client</param>
        /// <param name="command">command name agreed by client</param>
        /// <param name="arguments">command arguments</param>
        /// <returns>true is command was successfully executed.</returns>
        /// <remarks>
        /// Execute can trow an ExecuteException.
        /// </remarks>
		public virtual ExecuteResult Execute(string address, string guid, string command, object[] arguments) {
            if (address == null || guid == null || lockingClientKey == null || ((ClientKey)lockingClientKey).Address != address || ((ClientKey)lockingClientKey).GUID != guid) {
                return ExecuteResult.CannotExecute;
            } else {
                return Execute(command, arguments);
            }
		}
        /// <summary>
        /// Execute a command described by command name and arguments
        /// </summary>
        /// <param name="command"></param>
        /// <param name="arguments"></param>
        /// <returns></returns>
        /// <remarks>this method needs to be reimplemented to have effect</remarks>
        protected virtual ExecuteResult Execute(string command, object[] arguments) {
            return ExecuteResult.Success;
        }

        /// <summary>
        /// Set the specified parameter to value throught client desc.
        /// </summary>
        /// <param name="address">address of the client</param>
        /// <param name="guid">guid of the client</param>
        /// <param name="parameter">parameter name agreed by client</param>
        /// <param name="value">object that describe parameter value</param>
		public virtual void Set(string address, string guid, string parameter, object value) {
            if (address == null || guid == null || lockingClientKey == null || ((ClientKey)lockingClientKey).Address != address || ((ClientKey)lockingClientKey).GUID != guid) {
                throw new RemotingException();
            } else {
                Set(parameter, value);
            }
		}
        /// <summary>
        /// Set the specified parameter to value throught client desc.
        /// </summary>
        /// <param name="parameter">parameter name agreed by client</param>
        /// <param name="value">object that describe parameter value</param>
        /// <remarks>this method needs to be reimplemented to have effect</remarks>
        protected virtual void Set(string parameter, object value) {
		}
        /// <summary>
        /// Get the specified parameter value.
        /// </summary>
        /// <param name="parameter">paramter name agreed by client</param>
        /// <returns>Object that describe parameter value</returns>
		public virtual object Get(string parameter) {
				return null;
		}


        /// <summary>
        /// Get the specified parameter value.
        /// </summary>
        /// <param name="parameter">paramter name agreed by client</param>
        /// <param name="arguments">parameter arguments</param>
        /// <returns>Object that describe parameter value</returns>
        /// <remarks>this method needs to be reimplemented to have effect</remarks>
        public virtual object Get(string parameter, object[] arguments) {
            return null;
        }
	}
}
