namespace Welbetor.IA.iPCS.ChronusENG.CIMAgent.Core.VP.AccessorService.Accessor
{
    using System.Collections.Generic;
    using System.ServiceModel;
    using Welbetor.IA.iPCS.ChronusENG.CIMAccessor;
    using Welbetor.IA.iPCS.ChronusENG.CIMAccessor.Utility;
    using Welbetor.IA.iPCS.ChronusENG.CIMAgent.Core.VP.AgentService;

    /// <summary>
    /// This class is CIMAgentService client accessor.
    /// </summary>
    public class CIMAgentServiceProxyVP : ClientBase<ICIMAgentServiceVP>, ICIMAgentServiceVP, IWCFHeaderRWCreator
    {
        /// <summary>
        /// Initializes a new instance of the CIMAgentServiceProxyVP class.
        /// </summary>
        /// <param name="binding">Request channel.</param>
        /// <param name="remoteAddress">Remote address.</param>
        public CIMAgentServiceProxyVP(System.ServiceModel.Channels.Binding binding, EndpointAddress remoteAddress)
            : base(binding, remoteAddress)
        {
        }

        /// <summary>
        /// Get HIS revision information.
        /// </summary>
        /// <param name="xml">HIS revision information.</param>
        /// <param name="attachments">Attachments.</param>
        /// <returns>
        /// Agent result.
        /// </returns>
        public AgentResult GetHISInfo(out string xml, out IDictionary<string, string> attachments)
        {
            // Channel opens the connection on first use. Communication failures surface as
            // exceptions, not as an AgentResult. A faulted ClientBase cannot be reused, so a new
            // proxy must come from the factory.
            return this.Channel.GetHISInfo(out xml, out attachments);
        }

        /// <summary>
        /// Get FCS revision information.
        /// </summary>
        /// <param name="arguments">Arguments.</param>
        /// <param name="xml">FCS revision information.</param>
        /// <param name="attachments">Attachments.</param>
        /// <returns>
        /// Agent result.
        /// </returns>
        public AgentResult GetFCSInfo(string arguments, out string xml, out IDictionary<string, string> attachments)
        {
            // Arguments are sent to the service unchanged. Neither null nor format is checked on
            // this side.
            return this.Channel.GetFCSInfo(arguments, out xml, out attachments);
        }

        /// <summary>
        /// Get BCV revision information.
        /// </summary>
        /// <param name="arguments">Arguments.</param>
        /// <param name="xml">BCVrevision information.</param>
        /// <param name="attachments">Attachments.</param>
        /// <returns>
        /// Agent result.
        /// </returns>
        public AgentResult GetBCVInfo(string arguments, out string xml, out IDictionary<string, string> attachments)
        {
            // Like the other operations, this forwards to the channel with no retry or timeout
            // handling of its own. The binding's SendTimeout governs how long the call may block.
            return this.Channel.GetBCVInfo(arguments, out xml, out attachments);
        }

        /// <summary>
        /// Get APCS revision information (VP depended)
        /// </summary>
        /// <param name="arguments">Arguments.</param>
        /// <param name="xml">APCS revision information.</param>
        /// <param name="attachments">Attachments.</param>
        /// <returns>
        /// Agent result.
        /// </returns>
        public AgentResult GetAPCSInfo(string arguments, out string xml, out IDictionary<string, string> attachments)
        {
            // The out values are only valid when the call returns normally. If it throws, nothing
            // from the service is assigned.
            return this.Channel.GetAPCSInfo(arguments, out xml, out attachments);
        }

        /// <summary>
        /// Get GSGW revision information.
        /// </summary>
        /// <param name="arguments">Arguments.</param>
        /// <param name="xml">GSGW revision information.</param>
        /// <param name="attachments">Attachments.</param>
        /// <returns>
        /// Agent result.
        /// </returns>
        public AgentResult GetGSGWInfo(string arguments, out string xml, out IDictionary<string, string> attachments)
        {
            return this.Channel.GetGSGWInfo(arguments, out xml, out attachments);
        }

        /// <summary>
        /// Get WAC revision information.
        /// </summary>
        /// <param name="arguments">Arguments.</param>
        /// <param name="xml">WAC revision information.</param>
        /// <param name="attachments">Attachments.</param>
        /// <returns>
        /// Agent result.
        /// </returns>
        public AgentResult GetWACInfo(string arguments, out string xml, out IDictionary<string, string> attachments)
        {
            return this.Channel.GetWACInfo(arguments, out xml, out attachments);
        }

        /// <summary>
        /// Get UGS revision information.
        /// </summary>
        /// <param name="arguments">Arguments.</param>
        /// <param name="xml">UGS revision information.</param>
        /// <param name="attachments">Attachments.</param>
        /// <returns>
        /// Agent result.
        /// </returns>
        public AgentResult GetUGSInfo(string arguments, out string xml, out IDictionary<string, string> attachments)
        {
            return this.Channel.GetUGSInfo(arguments, out xml, out attachments);
        }

        /// <summary>
        /// Creates the WCF header RW.
        /// </summary>
        /// <param name="holder">holder.</param>
        /// <returns>
        /// An instance of IWCFHeaderRW object.
        /// </returns>
        public IWCFHeaderRW CreateWCFHeaderRW(WCFInfoHolder holder = null)
        {
            // The header reader/writer is bound to this proxy's InnerChannel, so it only affects
            // calls made through this instance. The holder may be null, as the default value
            // allows.
            return new WCFHeaderRW(this.InnerChannel, holder);
        }
    }
}
