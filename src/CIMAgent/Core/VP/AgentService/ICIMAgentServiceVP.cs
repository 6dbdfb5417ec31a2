namespace Welbetor.IA.iPCS.ChronusENG.CIMAgent.Core.VP.AgentService
{
    using System.Collections.Generic;
    using System.ServiceModel;
    using Welbetor.IA.iPCS.ChronusENG.CIMAccessor;

    /// <summary>
    /// This interface is VP CIMAgentService interface.
    /// </summary>
    [ServiceContract]
    public interface ICIMAgentServiceVP
    {
        /// <summary>
        /// Get HIS revision information.
        /// </summary>
        /// <param name="xml">HIS revision information.</param>
        /// <param name="attachments">Attachments.</param>
        /// <returns>Agent result.</returns>
        [OperationContract]
        AgentResult GetHISInfo(out string xml, out IDictionary<string, string> attachments);

        /// <summary>
        /// Get FCS revision information.
        /// </summary>
        /// <param name="arguments">Arguments.</param>
        /// <param name="xml">FCS revision information.</param>
        /// <param name="attachments">Attachments.</param>
        /// <returns>Agent result.</returns>
        [OperationContract]
        AgentResult GetFCSInfo(string arguments, out string xml, out IDictionary<string, string> attachments);

        /// <summary>
        /// Get BCV revision information.
        /// </summary>
        /// <param name="arguments">Arguments.</param>
        /// <param name="xml">BCVrevision information.</param>
        /// <param name="attachments">Attachments.</param>
        /// <returns>Agent result.</returns>
        [OperationContract]
        AgentResult GetBCVInfo(string arguments, out string xml, out IDictionary<string, string> attachments);

        /// <summary>
        /// Get APCS revision information (VP depended)
        /// </summary>
        /// <param name="arguments">Arguments.</param>
        /// <param name="xml">APCS revision information.</param>
        /// <param name="attachments">Attachments.</param>
        /// <returns>Agent result.</returns>
        [OperationContract]
        AgentResult GetAPCSInfo(string arguments, out string xml, out IDictionary<string, string> attachments);

        /// <summary>
        /// Get GSGW revision information.
        /// </summary>
        /// <param name="arguments">Arguments.</param>
        /// <param name="xml">GSGW revision information.</param>
        /// <param name="attachments">Attachments.</param>
        /// <returns>Agent result.</returns>
        [OperationContract]
        AgentResult GetGSGWInfo(string arguments, out string xml, out IDictionary<string, string> attachments);

        /// <summary>
        /// Get WAC revision information.
        /// </summary>
        /// <param name="arguments">Arguments.</param>
        /// <param name="xml">WAC revision information.</param>
        /// <param name="attachments">Attachments.</param>
        /// <returns>Agent result.</returns>
        [OperationContract]
        AgentResult GetWACInfo(string arguments, out string xml, out IDictionary<string, string> attachments);

        /// <summary>
        /// Get UGS revision information.
        /// </summary>
        /// <param name="arguments">Arguments.</param>
        /// <param name="xml">UGS revision information.</param>
        /// <param name="attachments">Attachments.</param>
        /// <returns>Agent result.</returns>
        [OperationContract]
        AgentResult GetUGSInfo(string arguments, out string xml, out IDictionary<string, string> attachments);
    }
}
