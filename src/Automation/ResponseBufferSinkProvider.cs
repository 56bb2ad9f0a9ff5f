using System.Collections;
using System.IO;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Messaging;

namespace Automation {
    /// <summary>
    /// Client sink between the formatter and the HTTP transport: reads each response into memory and closes the
    /// response stream. Mono's binary formatter sink never closes it, so every call would keep its HTTP connection
    /// and the third call to a server would wait for a free connection for ever.
    /// </summary>
    public class ResponseBufferSinkProvider : IClientChannelSinkProvider {
        public IClientChannelSinkProvider Next { get; set; }

        public IClientChannelSink CreateSink(IChannelSender channel, string url, object remoteChannelData) {
            return new ResponseBufferSink(Next.CreateSink(channel, url, remoteChannelData));
        }

        private class ResponseBufferSink : IClientChannelSink {
            private IClientChannelSink next;

            public ResponseBufferSink(IClientChannelSink next) {
                this.next = next;
            }

            public IClientChannelSink NextChannelSink {
                get { return next; }
            }

            public IDictionary Properties {
                get { return next.Properties; }
            }

            public void ProcessMessage(IMessage msg, ITransportHeaders requestHeaders, Stream requestStream, out ITransportHeaders responseHeaders, out Stream responseStream) {
                Stream response;
                next.ProcessMessage(msg, requestHeaders, requestStream, out responseHeaders, out response);
                MemoryStream buffer = new MemoryStream();
                response.CopyTo(buffer);
                response.Close();
                buffer.Position = 0;
                responseStream = buffer;
            }

            public void AsyncProcessRequest(IClientChannelSinkStack sinkStack, IMessage msg, ITransportHeaders headers, Stream stream) {
                next.AsyncProcessRequest(sinkStack, msg, headers, stream);
            }

            public void AsyncProcessResponse(IClientResponseChannelSinkStack sinkStack, object state, ITransportHeaders headers, Stream stream) {
                sinkStack.AsyncProcessResponse(headers, stream);
            }

            public Stream GetRequestStream(IMessage msg, ITransportHeaders headers) {
                return next.GetRequestStream(msg, headers);
            }
        }
    }
}
