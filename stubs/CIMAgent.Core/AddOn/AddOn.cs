// Stand-in for the CIM Agent core (Welbetor.IA.iPCS.ChronusENG.CIMAgent.Core.AddOn), which cannot be had:
// the base classes of an add-on that the host loads.
namespace Welbetor.IA.iPCS.ChronusENG.CIMAgent.Core.AddOn
{
    using System.ServiceModel;
    using System.Xml;
    using Welbetor.IA.iPCS.ChronusENG.CIMAccessor.DataModel;
    using Welbetor.IA.iPCS.ChronusENG.CIMAgent.Core.AgentService.DataModel;

    /// <summary>
    /// An add-on of the CIM Agent.
    /// </summary>
    public abstract class CIMAgentAddOn
    {
        /// <summary>
        /// Gets or sets a value indicating whether the add-on's product is installed.
        /// </summary>
        public bool IsEnable { get; protected set; }

        /// <summary>
        /// Gets or sets the add-on name.
        /// </summary>
        public string Name { get; protected set; }

        /// <summary>
        /// Gets or sets the add-on revision.
        /// </summary>
        public string Revision { get; protected set; }

        /// <summary>
        /// Creates the add-on functions.
        /// </summary>
        /// <returns>Add-on functions.</returns>
        public abstract AddOnFunctions CreateFunction();

        /// <summary>
        /// Creates the accessor service host.
        /// </summary>
        /// <returns>Service host, not opened.</returns>
        public abstract ServiceHost CreateAccessorService();

        /// <summary>
        /// Creates the agent service host.
        /// </summary>
        /// <returns>Service host, not opened.</returns>
        public abstract ServiceHost CreateAgentService();
    }

    /// <summary>
    /// Functions that an add-on answers to the Agent core.
    /// </summary>
    public abstract class AddOnFunctions
    {
        /// <summary>
        /// Gets the product revisions.
        /// </summary>
        /// <returns>Revisions.</returns>
        public abstract IRevisionsData GetRevisions();

        /// <summary>
        /// Gets the product patches.
        /// </summary>
        /// <returns>Patches.</returns>
        public abstract IPatchesData GetPatches();

        /// <summary>
        /// Gets the licences of a station.
        /// </summary>
        /// <param name="targetStation">Station name.</param>
        /// <returns>Licences.</returns>
        public abstract ILicensesData GetLicenses(string targetStation);

        /// <summary>
        /// Gets the additional data configuration.
        /// </summary>
        /// <returns>Configuration.</returns>
        public abstract AdditionalDataConfig GetAdditionalDataConf();
    }

    /// <summary>
    /// Configuration of the additional data collected with the PC information.
    /// </summary>
    public abstract class AdditionalDataConfig
    {
        /// <summary>
        /// Root folder of the product.
        /// </summary>
        protected internal string rootFolderPath;

        /// <summary>
        /// Configuration XML.
        /// </summary>
        protected internal XmlDocument doc;

        /// <summary>
        /// Type of the additional data.
        /// </summary>
        protected internal EnumIdNamePair<AdditionalDataType> additionalDataTypePair;

        /// <summary>
        /// Gets the root folder of the product.
        /// </summary>
        /// <returns>Folder path.</returns>
        public abstract string GetRootFolderPath();

        /// <summary>
        /// Gets the executables to run.
        /// </summary>
        /// <returns>XML of the executables.</returns>
        public abstract string GetExcecutableConfig();

        /// <summary>
        /// Gets the files to collect.
        /// </summary>
        /// <returns>XML of the files.</returns>
        public abstract string GetFileConfig();

        /// <summary>
        /// Gets the performance counters to read.
        /// </summary>
        /// <returns>XML of the counters.</returns>
        public abstract string GetPerformanceCounterConfig();

        /// <summary>
        /// Gets the registry values to read.
        /// </summary>
        /// <returns>XML of the registry values.</returns>
        public abstract string GetRegistryConfig();
    }
}
