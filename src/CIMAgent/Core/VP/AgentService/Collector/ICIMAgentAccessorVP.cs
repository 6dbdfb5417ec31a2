namespace Welbetor.IA.iPCS.ChronusENG.CIMAgent.Core.VP.AgentService.Collector
{
    using System.Collections.Generic;
    using Welbetor.IA.iPCS.ChronusENG.CIMAccessor;
    using Welbetor.IA.iPCS.ChronusENG.CIMAccessor.Utility;
    using Welbetor.IA.iPCS.ChronusENG.CIMAgent.Core.VP.AccessorService.Accessor;

    /// <summary>
    /// This interface is CIMAgentService client accessor.
    /// </summary>
    public interface ICIMAgentAccessorVP
    {
        /// <summary>
        /// Gets the server name of connection.
        /// </summary>
        string IPAddress { get; }

        /// <summary>
        /// Get HIS revision information.
        /// </summary>
        /// <param name="xml">HIS revision information.</param>
        /// <param name="attachments">Attachments.</param>
        /// <param name="holder">Holder.</param>
        /// <returns>Agent result.</returns>
        AgentResult GetHISInfo(out string xml, out IDictionary<string, string> attachments, WCFInfoHolder holder);

        /// <summary>
        /// Get FCS revision information.
        /// </summary>
        /// <param name="arguments">Arguments.</param>
        /// <param name="xml">FCS revision information.</param>
        /// <param name="attachments">Attachments.</param>
        /// <param name="holder">Holder.</param>
        /// <returns>Agent result.</returns>
        AgentResult GetFCSInfo(string arguments, out string xml, out IDictionary<string, string> attachments, WCFInfoHolder holder);

        /// <summary>
        /// Get BCV revision information.
        /// </summary>
        /// <param name="arguments">Arguments.</param>
        /// <param name="xml">BCVrevision information.</param>
        /// <param name="attachments">Attachments.</param>
        /// <param name="holder">Holder.</param>
        /// <returns>Agent result.</returns>
        AgentResult GetBCVInfo(string arguments, out string xml, out IDictionary<string, string> attachments, WCFInfoHolder holder);

        /// <summary>
        /// Get APCS revision information (VP depended)
        /// </summary>
        /// <param name="arguments">Arguments.</param>
        /// <param name="xml">APCS revision information.</param>
        /// <param name="attachments">Attachments.</param>
        /// <param name="holder">Holder.</param>
        /// <returns>Agent result.</returns>
        AgentResult GetAPCSInfo(string arguments, out string xml, out IDictionary<string, string> attachments, WCFInfoHolder holder);

        /// <summary>
        /// Get GSGW revision information.
        /// </summary>
        /// <param name="arguments">Arguments.</param>
        /// <param name="xml">GSGW revision information.</param>
        /// <param name="attachments">Attachments.</param>
        /// <param name="holder">Holder.</param>
        /// <returns>Agent result.</returns>
        AgentResult GetGSGWInfo(string arguments, out string xml, out IDictionary<string, string> attachments, WCFInfoHolder holder);

        /// <summary>
        /// Get WAC revision information.
        /// </summary>
        /// <param name="arguments">Arguments.</param>
        /// <param name="xml">WAC revision information.</param>
        /// <param name="attachments">Attachments.</param>
        /// <param name="holder">Holder.</param>
        /// <returns>Agent result.</returns>
        AgentResult GetWACInfo(string arguments, out string xml, out IDictionary<string, string> attachments, WCFInfoHolder holder);

        /// <summary>
        /// Get UGS revision information.
        /// </summary>
        /// <param name="arguments">Arguments.</param>
        /// <param name="xml">UGS revision information.</param>
        /// <param name="attachments">Attachments.</param>
        /// <param name="holder">Holder.</param>
        /// <returns>Agent result.</returns>
        AgentResult GetUGSInfo(string arguments, out string xml, out IDictionary<string, string> attachments, WCFInfoHolder holder);
    }
}
