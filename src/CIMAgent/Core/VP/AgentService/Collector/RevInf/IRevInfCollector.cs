namespace Welbetor.IA.iPCS.ChronusENG.CIMAgent.Core.VP.AgentService.Collector.RevInf
{
    using System.Collections.Generic;
    using Welbetor.IA.iPCS.ChronusENG.CIMAccessor;
    using Welbetor.IA.iPCS.ChronusENG.CIMAgent.Core.AgentService.Collector;

    /// <summary>
    /// This interface is revision information collector.
    /// </summary>
    public interface IRevInfCollector
    {
        /// <summary>
        /// Get revision information.
        /// </summary>
        /// <param name="argumentXml">Argument XML.</param>
        /// <param name="xml">XML data.</param>
        /// <param name="attachments">Attachments.</param>
        /// <returns>Agent result.</returns>
        AgentResult GetInfo(string argumentXml, out string xml, out IDictionary<string, string> attachments);
    }
}
