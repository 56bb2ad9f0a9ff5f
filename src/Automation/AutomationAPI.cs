/*
 * Defines the contract between an automation server and its remote clients over .NET Remoting. A
 * client attaches under a key made of its own callback address and a guid. It may then take an
 * exclusive lock on the server, and only while holding it may it Execute commands or Set
 * parameters; Get carries no client key at all. The server calls back into each attached client
 * through IAutomationClient.OnEvent and checks the lock holder through IsAlive. IAutomationAdapter
 * wraps the server calls so that a client need not pass its own address and guid each time.
 */
using System;
namespace Automation {
    /// <summary>
    /// Outcome of a command sent through IAutomationServer.Execute, returned across the remoting
    /// boundary as a value rather than thrown.
    /// </summary>
    public enum ExecuteResult {
        /// <summary>
        /// AutomationServer's own code returns only two of these. It returns CannotExecute when the
        /// caller does not hold the lock or passes a null address or guid, and Success from its
        /// default protected Execute; the other values are never returned by that code.
        /// </summary>
        Success, CannotExecute, Error, ArgumentMissing, InvalidCommand
    }


    /// <summary>
    /// Remoting server :
    ///    - a client can ask to the server to call a particular code (server side)
    ///    - a client can ask to the server to get a sending call back so as to initiate
    ///    a command pattern on client side
    /// </summary>
    public interface IAutomationServer {
        /// <summary>
        /// Attach a client to this server with local client
        /// </summary>
        /// <param name="name">The client name (used as ClientKey)</param>
        /// <param name="guid">the client guid</param>
        /// <param name="client">An object that carry status information about client.</param>
        void AttachClient(string name, string guid, IAutomationClient client);
        /// <summary>
        /// Attach a client to this server.
        /// </summary>
        /// <param name="address">The client address (used as ClientKey)</param>
        /// <param name="guid">the client guid</param>
        void AttachClient(string address, string guid);
        /// <summary>
        /// Detach a client from this server
        /// </summary>
        /// <param name="address">The client address (used as ClientKey)</param>
        /// <param name="guid">the client guid</param>
        void DetachClient(string address, string guid);
        /// <summary>
        /// Test if the server is locked.
        /// </summary>
        bool HasLock {
            // In AutomationServer this is true only when a lock key is set and the holder answers
            // true to IsAlive. Reading it can also drop a holder whose remote call fails, which
            // raises ClientLost and ClientRelease.
            get;
        }
        /// <summary>
        /// Lock the server for this client. Only client that had the lock
        /// can call methods that implies parts of the dynamic model.
        /// 
        /// </summary>
        /// <param name="address">The client address (used as ClientKey)</param>
        /// <param name="guid">the client guid</param>
        /// <returns>True if the lock was obtain, false otherwise.</returns>
        bool Lock(string address, string guid);
        /// <summary>
        /// Release the server for this client.
        /// </summary>
        /// <param name="address">The client address (used as ClientKey)</param>
        /// <param name="guid">the client guid</param>
        void Release(string address, string guid);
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
        ExecuteResult Execute(string address, string guid, string command, object[] arguments);

        /// <summary>
        /// Set the specified parameter to value throught client desc.
        /// </summary>
        /// <param name="address">address of the client</param>
        /// <param name="guid">guid of the client</param>
        /// <param name="parameter">parameter name agreed by client</param>
        /// <param name="value">object that describe parameter value</param>
        void Set(string address, string guid, string parameter, object value);
        /// <summary>
        /// Get the specified parameter value.
        /// </summary>
        /// <param name="parameter">paramter name agreed by client</param>
        /// <returns>Object that describe parameter value</returns>
        object Get(string parameter);
        /// <summary>
        /// Get the specified parameter value.
        /// </summary>
        /// <param name="parameter">paramter name agreed by client</param>
        /// <param name="arguments">parameter arguments</param>
        /// <returns>Object that describe parameter value</returns>
        object Get (string parameter, object[] arguments);

    }
    /// <summary>
    /// Callback side of the protocol: the server builds a remoting proxy to this interface from the
    /// URL a client sends in AttachClient. It then calls OnEvent on pool threads and IsAlive when
    /// it checks the lock holder, so a client that has gone away shows up as a WebException or
    /// RemotingException, not as a return value.
    /// </summary>
    public interface IAutomationClient {
        /// <summary>
        /// Connect the remoting client to server
        /// </summary>
        /// <param name="serverAddress">server aggress without port</param>
        /// <param name="port">port</param>
        /// <param name="serverRelativeAddress">server relative address</param>
        void Connect(string serverAddress, int port, string serverRelativeAddress);
        /// <summary>
        /// Disconnect from the server.
        /// </summary>
        void Disconnect();
        /// <summary>
        /// The local client adress
        /// </summary>
        /// <returns></returns>
        string GetAddress();
        /// <summary>
        /// The shown implementations set this true in Connect and false in Disconnect. When it is
        /// false, HasLock reports false, but the server keeps the lock key until Release, so Lock
        /// still refuses other clients.
        /// </summary>
        bool IsAlive {
            get;
        }
        /// <summary>
        /// Implement this method to get events from server
        /// </summary>
        /// <param name="sender">the sender server</param>
        /// <param name="eventCategory">the event category</param>
        /// <param name="eventName">eventName</param>
        /// <param name="eventMessage">eventMessage</param>
        void OnEvent(IAutomationServer sender, string eventCategory, string eventName, object eventMessage);
    }
    /// <summary>
    /// Client-side helper contract: each call maps to the IAutomationServer member of the same
    /// name, with the implementer supplying the address and guid it attached with, so Connect must
    /// come before any of these calls.
    /// </summary>
    public interface IAutomationAdapter : IAutomationClient {
        /// <summary>
        /// Lock the server.
        /// </summary>
        /// <remarks>This operation returns true if the server LP was
        /// reserved for this client to an exculsive access to server functionality.
        /// </remarks>
        /// <returns>true if locked.</returns>
        bool Lock();
        /// <summary>
        /// Release the server.
        /// </summary>
        void Release();
        /// <summary>
        /// Execute a command described by command name and arguments throught
        /// agreed client.
        /// </summary>
        /// <param name="command">command name agreed by client</param>
        /// <param name="arguments">command arguments</param>
        /// <returns></returns>
        /// <remarks>
        /// Execute can trow an ExecuteException.
        /// </remarks>
        ExecuteResult Execute(string command, object[] arguments);
        /// <summary>
        /// Set the specified parameter to value throught client desc.
        /// </summary>
        /// <param name="parameter">parameter name agreed by client</param>
        /// <param name="value">object that describe parameter value</param>
        void Set(string parameter, object value);
        /// <summary>
        /// Get the specified parameter value.
        /// </summary>
        /// <param name="parameter">paramter name agreed by client</param>
        /// <returns>Object that describe parameter value</returns>
        object Get(string parameter);
        /// <summary>
        /// Get the specified parameter value.
        /// </summary>
        /// <param name="parameter">paramter name agreed by client</param>
        /// <param name="arguments">parameter arguments</param>
        /// <returns>Object that describe parameter value</returns>
        object Get(string parameter, object[] arguments);

    }
}
