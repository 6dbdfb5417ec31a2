// Stand-in for the maker's CIMAccessor library (Welbetor.IA.iPCS.ChronusENG.CIMAccessor.Utility), which cannot be had:
// the WCF headers that the accessor and the agent services exchange.
namespace Welbetor.IA.iPCS.ChronusENG.CIMAccessor.Utility
{
    using System;
    using System.Collections.Generic;
    using System.ServiceModel;
    using System.ServiceModel.Channels;

    /// <summary>
    /// Holds the WCF headers of a request: those to send, and those received by method name.
    /// </summary>
    public class WCFInfoHolder
    {
        /// <summary>
        /// Header name of the PC name.
        /// </summary>
        public const string WCFHeader_PC_Name = "PCName";

        /// <summary>
        /// Header name of the request id.
        /// </summary>
        public const string WCFHeader_Request_Id = "RequestId";

        /// <summary>
        /// Initializes a new instance of the <see cref="WCFInfoHolder"/> class.
        /// </summary>
        public WCFInfoHolder()
        {
            this.InputWCFHeader = new Dictionary<string, string>();
            this.OutputWCFHeader = new Dictionary<string, IDictionary<string, string>>();
        }

        /// <summary>
        /// Gets or sets the headers to send.
        /// </summary>
        public IDictionary<string, string> InputWCFHeader { get; set; }

        /// <summary>
        /// Gets the headers received, by method name.
        /// </summary>
        public IDictionary<string, IDictionary<string, string>> OutputWCFHeader { get; private set; }

        /// <summary>
        /// Adds a header to send.
        /// </summary>
        /// <param name="name">Header name.</param>
        /// <param name="value">Header value.</param>
        public void AddHeaderArgs(string name, string value)
        {
            this.InputWCFHeader[name] = value;
        }
    }

    /// <summary>
    /// Reads and writes the WCF headers of the current operation context.
    /// </summary>
    public interface IWCFHeaderRW : IDisposable
    {
        /// <summary>
        /// Gets or sets the holder of the headers.
        /// </summary>
        WCFInfoHolder WCFHeaderInfo { get; set; }

        /// <summary>
        /// Adds the holder's headers to send to the outgoing message.
        /// </summary>
        /// <param name="methodName">Method name.</param>
        void WriteHeaderByWCFHolder(string methodName);

        /// <summary>
        /// Stores the incoming message's headers in the holder under the method name.
        /// </summary>
        /// <param name="methodName">Method name.</param>
        /// <param name="createRequestId">Whether to add a new request id where none came.</param>
        void ReadHeaderToWCFHolder(string methodName, bool createRequestId);
    }

    /// <summary>
    /// Creates header readers and writers for a client channel.
    /// </summary>
    public interface IWCFHeaderRWCreator
    {
        /// <summary>
        /// Creates the WCF header RW.
        /// </summary>
        /// <param name="holder">Holder.</param>
        /// <returns>An instance of IWCFHeaderRW object.</returns>
        IWCFHeaderRW CreateWCFHeaderRW(WCFInfoHolder holder = null);
    }

    /// <summary>
    /// WCF header reader and writer: on a client (channel given) it opens an operation context scope until disposed;
    /// on a service it works on the current operation context. Without an operation context it only keeps the holder.
    /// </summary>
    public class WCFHeaderRW : IWCFHeaderRW
    {
        private const string HeaderNamespace = "http://welbetor.example/CIMAgent/Header";

        private OperationContextScope scope;

        /// <summary>
        /// Initializes a new instance of the <see cref="WCFHeaderRW"/> class.
        /// </summary>
        /// <param name="channel">Client channel, or null on a service.</param>
        /// <param name="holder">Holder.</param>
        public WCFHeaderRW(IContextChannel channel, WCFInfoHolder holder = null)
        {
            if (channel != null)
            {
                this.scope = new OperationContextScope(channel);
            }

            this.WCFHeaderInfo = holder ?? new WCFInfoHolder();
        }

        /// <see cref="IWCFHeaderRW.WCFHeaderInfo"/>
        public WCFInfoHolder WCFHeaderInfo { get; set; }

        /// <see cref="IWCFHeaderRW.WriteHeaderByWCFHolder"/>
        public void WriteHeaderByWCFHolder(string methodName)
        {
            var context = OperationContext.Current;
            if (context == null)
            {
                return;
            }

            foreach (var header in this.WCFHeaderInfo.InputWCFHeader)
            {
                context.OutgoingMessageHeaders.Add(MessageHeader.CreateHeader(header.Key, HeaderNamespace, header.Value));
            }
        }

        /// <see cref="IWCFHeaderRW.ReadHeaderToWCFHolder"/>
        public void ReadHeaderToWCFHolder(string methodName, bool createRequestId)
        {
            var received = new Dictionary<string, string>();
            var context = OperationContext.Current;

            // Mono leaves the incoming headers of a client's reply null.
            if (context != null && context.IncomingMessageHeaders != null)
            {
                var headers = context.IncomingMessageHeaders;
                for (int i = 0; i < headers.Count; i++)
                {
                    if (headers[i].Namespace == HeaderNamespace)
                    {
                        received[headers[i].Name] = headers.GetHeader<string>(i);
                    }
                }
            }

            if (createRequestId && !received.ContainsKey(WCFInfoHolder.WCFHeader_Request_Id))
            {
                received[WCFInfoHolder.WCFHeader_Request_Id] = Guid.NewGuid().ToString().ToUpperInvariant();
            }

            this.WCFHeaderInfo.OutputWCFHeader[methodName] = received;
        }

        /// <summary>
        /// Ends the client's operation context scope.
        /// </summary>
        public void Dispose()
        {
            if (this.scope != null)
            {
                this.scope.Dispose();
                this.scope = null;
            }
        }
    }
}
