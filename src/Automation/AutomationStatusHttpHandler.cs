/*
 * Serves a status snapshot as XML over HTTP. The constructor builds one listener prefix from host,
 * path and port. Start opens the listener and asks for one request at a time with ProcessRequest
 * as the callback. Each request gets no-cache headers and a single status element whose attributes
 * come from GetStatus, and then ProcessRequest asks for the next request. Stop aborts the
 * listener, which ends that loop.
 */
using System.Collections.Generic;
using System.Net;
using System.Text;
using System.Xml;
using System;
using System.IO;

namespace Automation {

    public class AutomationStatusHttpHandler {
        string localAddress;
        HttpListener listener;
        AsyncCallback callback;
        MemoryStream memory;

        public static bool IsSupported {
            get { return HttpListener.IsSupported; }
        }

        /// <param name="host">The address to answer on (null: the first host IP)</param>
        public AutomationStatusHttpHandler(string relativeAddress, string host = null, int port = 80) {
            if (relativeAddress == null) {
                throw new ArgumentNullException();
            }
            localAddress = host;
            if (host == null)
                UseFirstHostAddress();

            listener = new HttpListener();
            listener.Prefixes.Add(String.Format("http://{0}:{2}/{1}/",localAddress, relativeAddress, port));
            memory = new MemoryStream();
        }

        private void UseFirstHostAddress() {
            // get first
            string name = Dns.GetHostName();
            IPAddress[] ias = Dns.GetHostAddresses(name);
            if (ias.Length == 0)
                throw new ApplicationException("No IP address found for client");
            // IPv6 addresses are bracketed, e.g. "[fe80::1]", so their colons are not read as the
            // port separator in the prefix.
            localAddress = ias[0].AddressFamily == System.Net.Sockets.AddressFamily.InterNetworkV6 ? "[" + ias[0].ToString() + "]" : ias[0].ToString();
        }
        /// <summary>
        /// Start the http handler
        /// </summary>
        public void Start() {
            listener.Start();
            callback = new AsyncCallback(ProcessRequest);
            // BeginGetContext accepts one request; ProcessRequest must re-arm it for the next.
            listener.BeginGetContext(callback, null);
        }

        public void Stop() {
            listener.Abort();
        }
        public virtual Dictionary<string, string> GetStatus() {
            return null;
        }

        private void GetXmlStatus(Stream stream) {
            Dictionary<string, string> status = GetStatus();
            using (XmlWriter writer = XmlWriter.Create(stream)) {
                writer.WriteStartElement("status");
                foreach (KeyValuePair<string, string> kv in status) {
                    // Each status entry becomes an attribute of the one element, so keys must be
                    // valid, distinct XML names.
                    writer.WriteAttributeString(kv.Key, kv.Value);
                }
                writer.WriteEndElement();
                writer.Flush();
            }
        }


        private void ProcessRequest(IAsyncResult ar) {
            try {
                HttpListenerContext context = listener.EndGetContext(ar);
                HttpListenerResponse response = context.Response;
                response.ContentType = "text/xml";
                Stream stream = response.OutputStream;
                // never cache 
                response.Headers.Set(HttpResponseHeader.CacheControl, "no-cache");
                // An Expires time 24 hours in the past marks the response as already stale.
                response.Headers.Set(HttpResponseHeader.Expires, DateTime.Now.AddHours(-24).ToString());
                response.Headers.Set(HttpResponseHeader.Pragma, "no-cache");
                response.AddHeader("Cache-Control", "no-store");
                response.ContentEncoding = Encoding.UTF8;
                GetXmlStatus(stream);


                stream.Close();

            } catch {
            }
            try {
                // Re-armed in its own try so a failed request does not stop the loop; after Stop
                // this call throws and is swallowed.
                listener.BeginGetContext(callback, null);
            } catch {
            }
        }
    }
}
