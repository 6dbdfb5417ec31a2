// Stand-in for the CIM Agent core (Welbetor.IA.iPCS.ChronusENG.CIMAgent.Core.AgentService.Collector), which cannot be had:
// the common collectors, and the licence manager (LicenseAccessExecuter), which here always reports no licence.
namespace Welbetor.IA.iPCS.ChronusENG.CIMAgent.Core.AgentService.Collector
{
    using System.Collections.Generic;
    using Welbetor.IA.iPCS.ChronusENG.CIMAccessor;
    using Welbetor.IA.iPCS.ChronusENG.CIMAgent.Core.AgentService.DataModel;

    /// <summary>
    /// Factory of the collectors common to all add-ons.
    /// </summary>
    public interface ICollectorFactory
    {
    }

    /// <summary>
    /// Factory of the collectors common to all add-ons.
    /// </summary>
    public class CollectorFactory : ICollectorFactory
    {
    }

    /// <summary>
    /// Reads the licences installed on this PC.
    /// </summary>
    public interface ILicenseAccessExecuter
    {
        /// <summary>
        /// Gets the names of the installed licences.
        /// </summary>
        /// <returns>Licence names.</returns>
        IList<string> GetLicenses();
    }

    /// <summary>
    /// Stand-in for the licence manager: no licence is installed, always.
    /// </summary>
    public class LicenseAccessExecuter : ILicenseAccessExecuter
    {
        /// <see cref="ILicenseAccessExecuter.GetLicenses"/>
        public IList<string> GetLicenses()
        {
            return new List<string>();
        }
    }

    /// <summary>
    /// Collects licences.
    /// </summary>
    public interface ILicenseCollector
    {
        /// <summary>
        /// Gets whether a licence is installed.
        /// </summary>
        /// <param name="name">Licence name.</param>
        /// <returns>True when installed.</returns>
        bool HasLicense(string name);

        /// <summary>
        /// Gets the licences of a product for a station.
        /// </summary>
        /// <param name="product">Product name.</param>
        /// <param name="station">Station name.</param>
        /// <param name="onlyOldLicense">Whether only the licences of old revisions apply.</param>
        /// <returns>Licences.</returns>
        ILicensesData GetLicenses(string product, string station, bool onlyOldLicense);
    }

    /// <summary>
    /// Collects the licences that the licence manager reports.
    /// </summary>
    public class LicenseCollector : ILicenseCollector
    {
        private readonly ILicenseAccessExecuter executer;

        /// <summary>
        /// Initializes a new instance of the <see cref="LicenseCollector"/> class.
        /// </summary>
        /// <param name="executer">Licence reader; the licence manager when null.</param>
        public LicenseCollector(ILicenseAccessExecuter executer)
        {
            this.executer = executer ?? new LicenseAccessExecuter();
        }

        /// <see cref="ILicenseCollector.HasLicense"/>
        public bool HasLicense(string name)
        {
            return this.executer.GetLicenses().Contains(name);
        }

        /// <see cref="ILicenseCollector.GetLicenses"/>
        public ILicensesData GetLicenses(string product, string station, bool onlyOldLicense)
        {
            var licenses = new LicensesData(AgentResult.Success, product, station, onlyOldLicense);
            foreach (var name in this.executer.GetLicenses())
            {
                licenses.AddData(name);
            }

            return licenses;
        }
    }
}
