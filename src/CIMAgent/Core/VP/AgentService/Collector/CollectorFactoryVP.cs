using System;
using Welbetor.IA.iPCS.ChronusENG.CIMAgent.Core.AgentService.Collector;
using Welbetor.IA.iPCS.ChronusENG.CIMAgent.Core.VP.AgentService.Collector.RevInf;
using Welbetor.IA.iPCS.ChronusENG.CIMAgent.Core.VP.AgentService.Collector.RevInf.Executer;

namespace Welbetor.IA.iPCS.ChronusENG.CIMAgent.Core.VP.AgentService.Collector
{
    /// <summary>
    /// Collector factory for VP
    /// </summary>
    public class CollectorFactoryVP : ICollectorFactoryVP
    {
        /// <summary>
        /// Revision information executer factory
        /// </summary>
        private IRevInfExecuterFactory factory = new RevInfExecuterFactory();

        /// <summary>
        /// Get product collector
        /// </summary>
        /// <returns>Instance of product collector</returns>
        public IProductCollectorVP GetProductCollector()
        {
            // A new product collector is created on each call, so callers always get freshly
            // collected values.
            return new ProductCollectorVP(null, null);
        }

        /// <summary>
        /// Get revision information collector (HIS)
        /// </summary>
        /// <returns>Instance of IRevInfCollector</returns>
        public IRevInfCollector GetHISRevInfCollector(string revision)
        {
            // All collectors share this one executer factory; each call returns a new collector
            // bound to the given revision.
            return new HISRevInfCollector(revision, this.factory);
        }

        /// <summary>
        /// Get revision information collector (FCS)
        /// </summary>
        /// <returns>Instance of IRevInfCollector</returns>
        public IRevInfCollector GetFCSRevInfCollector(string revision)
        {
            return new FCSRevInfCollector(revision, this.factory);
        }

        /// <summary>
        /// Get revision information collecot (FCS IO module)
        /// </summary>
        /// <returns>Instance of IRevInfCollector, or null when not supported on this platform</returns>
        public IRevInfCollector GetFCSIOMRevInfCollector(string revision)
        {
            // Only PlatformNotSupportedException is turned into null; any other constructor
            // exception propagates.
            try
            {
                return new FCSIOMRevInfCollector(revision, this.factory);
            }
            catch (PlatformNotSupportedException)
            {
                // Callers must check for null before using the result.
                return null;
            }

        }

        /// <summary>
        /// Get revision information collector (BCV)
        /// </summary>
        /// <returns>Instance of IRevInfCollector</returns>
        public IRevInfCollector GetBCVRevInfCollector(string revision)
        {
            return new BCVRevInfCollector(revision, this.factory);
        }

        /// <summary>
        /// Get revision information collector (APCS)
        /// </summary>
        /// <returns>Instance of IRevInfCollector</returns>
        public IRevInfCollector GetAPCSRevInfCollector(string revision)
        {
            return new APCSRevInfCollector(revision, this.factory);
        }

        /// <summary>
        /// Get revision information collector (GSGW)
        /// </summary>
        /// <returns>Instance of IRevInfCollector</returns>
        public IRevInfCollector GetGSGWRevInfCollector(string revision)
        {
            return new GSGWRevInfCollector(revision, this.factory);
        }

        /// <summary>
        /// Get revision information collector (WAN)
        /// </summary>
        /// <returns>Instance of IRevInfCollector</returns>
        public IRevInfCollector GetWANRevInfCollector(string revision)
        {
            return new WANRevInfCollector(revision, this.factory);
        }

        /// <summary>
        /// Get revision information collector (BCV OPC)
        /// </summary>
        /// <returns>Instance of IRevInfCollector</returns>
        public IRevInfCollector GetBCVOPCRevInfCollector(string revision)
        {
            return new BCVOPCRevInfCollector(revision, this.factory);
        }

        /// <summary>
        /// Get license collector
        /// </summary>
        /// <returns>Instance of license collector</returns>
        public ILicenseCollector GetLicenseCollector()
        {
            // A new license collector is created on each call.
            return new LicenseCollector(null);
        }
    }
}
