/*
 * Builds collectors for tests by passing each RevInf collector request, revision and all, to a
 * real CollectorFactoryVP, while the product and licence collectors are built here around this
 * instance. As the ILicenseAccessExecuter it answers GetLicenses with the list given to the
 * constructor, so each test fixes the licences that those collectors are shown.
 */
namespace Welbetor.IA.iPCS.ChronusENG.CIMAgent.Core.VP.Tests
{
    using System.Collections.Generic;
    using Welbetor.IA.iPCS.ChronusENG.CIMAgent.Core.AgentService.Collector;
    using Welbetor.IA.iPCS.ChronusENG.CIMAgent.Core.VP.AgentService.Collector;
    using Welbetor.IA.iPCS.ChronusENG.CIMAgent.Core.VP.AgentService.Collector.RevInf;

    /// <summary>
    /// The add-on's own collector factory, with the test's own licence executer in place of the licence manager.
    /// </summary>
    public class LicensedCollectorFactory : ICollectorFactoryVP, ILicenseAccessExecuter
    {
        private readonly CollectorFactoryVP factory = new CollectorFactoryVP();

        /// <summary>
        /// Kept as the array passed in, not a copy: with no arguments it is empty, and being an
        /// array it rejects Add and Remove.
        /// </summary>
        private readonly IList<string> licenses;

        /// <summary>
        /// Initializes a new instance of the <see cref="LicensedCollectorFactory"/> class.
        /// </summary>
        /// <param name="licenses">Licences that the test's executer reports.</param>
        public LicensedCollectorFactory(params string[] licenses)
        {
            this.licenses = licenses;
        }

        public IList<string> GetLicenses()
        {
            return this.licenses;
        }

        public IProductCollectorVP GetProductCollector()
        {
            // The first constructor argument is left null, and this instance goes in second, the
            // same object that answers GetLicenses.
            return new ProductCollectorVP(null, this);
        }

        public ILicenseCollector GetLicenseCollector()
        {
            return new LicenseCollector(this);
        }

        public IRevInfCollector GetHISRevInfCollector(string revision)
        {
            // Each RevInf getter passes the revision on unchanged and returns the wrapped
            // factory's collector as it is.
            return this.factory.GetHISRevInfCollector(revision);
        }

        public IRevInfCollector GetFCSRevInfCollector(string revision)
        {
            return this.factory.GetFCSRevInfCollector(revision);
        }

        public IRevInfCollector GetFCSIOMRevInfCollector(string revision)
        {
            return this.factory.GetFCSIOMRevInfCollector(revision);
        }

        public IRevInfCollector GetBCVRevInfCollector(string revision)
        {
            return this.factory.GetBCVRevInfCollector(revision);
        }

        public IRevInfCollector GetAPCSRevInfCollector(string revision)
        {
            return this.factory.GetAPCSRevInfCollector(revision);
        }

        public IRevInfCollector GetGSGWRevInfCollector(string revision)
        {
            return this.factory.GetGSGWRevInfCollector(revision);
        }

        public IRevInfCollector GetWANRevInfCollector(string revision)
        {
            return this.factory.GetWANRevInfCollector(revision);
        }

        public IRevInfCollector GetBCVOPCRevInfCollector(string revision)
        {
            // The revision is not checked here, so an unknown or null one gets whatever
            // CollectorFactoryVP does with it.
            return this.factory.GetBCVOPCRevInfCollector(revision);
        }
    }
}
