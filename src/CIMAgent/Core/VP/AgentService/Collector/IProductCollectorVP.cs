namespace Welbetor.IA.iPCS.ChronusENG.CIMAgent.Core.VP.AgentService.Collector
{
    using Welbetor.IA.iPCS.ChronusENG.CIMAgent.Core.AgentService.DataModel;

    /// <summary>
    /// This interface is product collector object (VPn).
    /// </summary>
    public interface IProductCollectorVP
    {
        /// <summary>
        /// Gets product revision.
        /// </summary>
        /// <returns>Revision.</returns>
        string GetProductRevision();

        /// <summary>
        /// Is support revision information command?
        /// </summary>
        /// <returns>If the product is supported its return value is true otherwise false.</returns>
        bool IsSupportedRevInf();

        /// <summary>
        /// Gets the Revision.
        /// </summary>
        /// <returns>The instance of IRevisionsData object.</returns>
        IRevisionsData GetRevision();

        /// <summary>
        /// Gets the Patches.
        /// </summary>
        /// <returns>The instance of IPatchesData object.</returns>
        IPatchesData GetPatches();
    }
}
