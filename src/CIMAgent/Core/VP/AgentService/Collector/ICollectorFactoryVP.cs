namespace Welbetor.IA.iPCS.ChronusENG.CIMAgent.Core.VP.AgentService.Collector
{
    using Welbetor.IA.iPCS.ChronusENG.CIMAgent.Core.AgentService.Collector;
    using Welbetor.IA.iPCS.ChronusENG.CIMAgent.Core.VP.AgentService.Collector.RevInf;

    /// <summary>
    /// This interface is collector factory.
    /// </summary>
    public interface ICollectorFactoryVP
    {
        /// <summary>
        /// Get IProductCollectorVP object.
        /// </summary>
        /// <returns>The instance of IProductCollectorVP.</returns>
        IProductCollectorVP GetProductCollector();

        /// <summary>
        /// Get IRevInfCollector object.
        /// </summary>
        /// <param name="revision">HIS Revision.</param>
        /// <returns>The instance of IHISRevInfCollector.</returns>
        IRevInfCollector GetHISRevInfCollector(string revision);

        /// <summary>
        /// Get IRevInfCollector object.
        /// </summary>
        /// <param name="revision">FCS Revision.</param>
        /// <returns>The instance of IRevInfCollector.</returns>
        IRevInfCollector GetFCSRevInfCollector(string revision);

        /// <summary>
        /// Get IRevInfCollector object.
        /// </summary>
        /// <param name="revision">FCS IOM Revision.</param>
        /// <returns>The instance of IRevInfCollector.</returns>
        IRevInfCollector GetFCSIOMRevInfCollector(string revision);

        /// <summary>
        /// Get IRevInfCollector object.
        /// </summary>
        /// <param name="revision">BCV Revision.</param>
        /// <returns>The instance of IRevInfCollector.</returns>
        IRevInfCollector GetBCVRevInfCollector(string revision);

        /// <summary>
        /// Get IRevInfCollector object.
        /// </summary>
        /// <param name="revision">APCS Revision.</param>
        /// <returns>The instance of IRevInfCollector.</returns>
        IRevInfCollector GetAPCSRevInfCollector(string revision);

        /// <summary>
        /// Get IRevInfCollector object.
        /// </summary>
        /// <param name="revision">GSGW Revision.</param>
        /// <returns>The instance of IRevInfCollector.</returns>
        IRevInfCollector GetGSGWRevInfCollector(string revision);

        /// <summary>
        /// Get IRevInfCollector object.
        /// </summary>
        /// <param name="revision">WAN Revision.</param>
        /// <returns>The instance of IRevInfCollector.</returns>
        IRevInfCollector GetWANRevInfCollector(string revision);

        /// <summary>
        /// Get IRevInfCollector object.
        /// </summary>
        /// <param name="revision">BCV OPC Revision.</param>
        /// <returns>The instance of IRevInfCollector.</returns>
        IRevInfCollector GetBCVOPCRevInfCollector(string revision);
        
        /// <summary>
        /// Get ILicenseCollector object.
        /// </summary>
        /// <returns>The instance of ILicenseCollector.</returns>
        ILicenseCollector GetLicenseCollector();
    }
}
