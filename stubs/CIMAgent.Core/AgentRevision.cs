// Stand-in for the CIM Agent core (Welbetor.IA.iPCS.ChronusENG.CIMAgent.Core), which cannot be had:
// the revisions of the loaded add-ons.
namespace Welbetor.IA.iPCS.ChronusENG.CIMAgent.Core
{
    using System.Collections.Generic;

    /// <summary>
    /// Revisions of the CIM Agent.
    /// </summary>
    public static class AgentRevision
    {
        /// <summary>
        /// Add-on name to add-on revision, filled by the host; sent as WCF headers.
        /// </summary>
        public static readonly IDictionary<string, string> AddOnRevisions = new Dictionary<string, string>();
    }
}
