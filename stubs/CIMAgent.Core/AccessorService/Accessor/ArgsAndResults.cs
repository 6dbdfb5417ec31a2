// Stand-in for the CIM Agent core (Welbetor.IA.iPCS.ChronusENG.CIMAgent.Core.AccessorService.Accessor.Args and .Result),
// which cannot be had: the arguments and answers of the broker.
namespace Welbetor.IA.iPCS.ChronusENG.CIMAgent.Core.AccessorService.Accessor.Args
{
    using System.Collections.Generic;
    using Welbetor.IA.iPCS.ChronusENG.CIMAccessor.DataModel;

    /// <summary>
    /// Arguments of GetPCInformation.
    /// </summary>
    public class GetPCInformationArgs
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="GetPCInformationArgs"/> class.
        /// </summary>
        /// <param name="agentAddress">Address of the agent's PC.</param>
        /// <param name="additionalDataTypes">Additional data asked for.</param>
        public GetPCInformationArgs(string agentAddress, List<AdditionalDataType> additionalDataTypes)
        {
            this.AgentAddress = agentAddress;
            this.AdditionalDataTypes = additionalDataTypes;
        }

        /// <summary>
        /// Gets the address of the agent's PC.
        /// </summary>
        public string AgentAddress { get; private set; }

        /// <summary>
        /// Gets the additional data asked for.
        /// </summary>
        public List<AdditionalDataType> AdditionalDataTypes { get; private set; }
    }

    /// <summary>
    /// Arguments of GetLicenses.
    /// </summary>
    public class GetLicensesArgs
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="GetLicensesArgs"/> class.
        /// </summary>
        /// <param name="targetStation">Station name.</param>
        /// <param name="agentAddress">Address of the agent's PC.</param>
        public GetLicensesArgs(string targetStation, string agentAddress)
        {
            this.TargetStation = targetStation;
            this.AgentAddress = agentAddress;
        }

        /// <summary>
        /// Gets the station name.
        /// </summary>
        public string TargetStation { get; private set; }

        /// <summary>
        /// Gets the address of the agent's PC.
        /// </summary>
        public string AgentAddress { get; private set; }
    }
}

namespace Welbetor.IA.iPCS.ChronusENG.CIMAgent.Core.AccessorService.Accessor.Result
{
    using System.Collections.Generic;
    using Welbetor.IA.iPCS.ChronusENG.CIMAccessor;
    using Welbetor.IA.iPCS.ChronusENG.CIMAccessor.DataModel;

    /// <summary>
    /// Answer of GetPCInformation.
    /// </summary>
    public class GetPCInformationRetVal
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="GetPCInformationRetVal"/> class.
        /// </summary>
        public GetPCInformationRetVal()
        {
            this.Data = new Dictionary<string, string>();
            this.Attachments = new Dictionary<string, string>();
            this.AdditionalData = new Dictionary<EnumIdNamePair<AdditionalDataType>, IDictionary<string, byte[]>>();
        }

        /// <summary>
        /// Gets the data entries.
        /// </summary>
        public IDictionary<string, string> Data { get; private set; }

        /// <summary>
        /// Gets the attachments.
        /// </summary>
        public IDictionary<string, string> Attachments { get; private set; }

        /// <summary>
        /// Gets the additional data.
        /// </summary>
        public IDictionary<EnumIdNamePair<AdditionalDataType>, IDictionary<string, byte[]>> AdditionalData { get; private set; }

        /// <summary>
        /// Gets or sets the result.
        /// </summary>
        public AgentResult AgentResult { get; set; }
    }

    /// <summary>
    /// Answer of GetLicenses.
    /// </summary>
    public class GetLicensesRetVal
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="GetLicensesRetVal"/> class.
        /// </summary>
        public GetLicensesRetVal()
        {
            this.Data = new Dictionary<string, string>();
        }

        /// <summary>
        /// Gets the data entries.
        /// </summary>
        public IDictionary<string, string> Data { get; private set; }

        /// <summary>
        /// Gets or sets the result.
        /// </summary>
        public AgentResult AgentResult { get; set; }
    }
}
