// Stand-in for the maker's CIMAccessor library (Welbetor.IA.iPCS.ChronusENG.CIMAccessor.Accessor.Args), which cannot be had:
// the common arguments of the accessor service's calls.
namespace Welbetor.IA.iPCS.ChronusENG.CIMAccessor.Accessor.Args
{
    using System.Globalization;
    using System.Runtime.Serialization;
    using System.Xml.Linq;
    using Welbetor.IA.iPCS.ChronusENG.CIMAccessor.DataModel;

    /// <summary>
    /// Project of the Active Directory that a request belongs to.
    /// </summary>
    [DataContract]
    public class GlobalADProjectID
    {
        /// <summary>
        /// Gets or sets the project id.
        /// </summary>
        [DataMember]
        public string Id { get; set; }
    }

    /// <summary>
    /// Address of the agent and of the station asked for.
    /// </summary>
    [DataContract]
    public class AgentAccessArgs
    {
        /// <summary>
        /// Gets or sets the IP address (or host name) of the agent's PC.
        /// </summary>
        [DataMember]
        public string AgentAddress { get; set; }

        /// <summary>
        /// Gets or sets the project of the request.
        /// </summary>
        [DataMember]
        public GlobalADProjectID GlobalADProjectID { get; set; }

        /// <summary>
        /// Gets or sets the domain number of the station.
        /// </summary>
        [DataMember]
        public int Domain { get; set; }

        /// <summary>
        /// Gets or sets the station number.
        /// </summary>
        [DataMember]
        public int Station { get; set; }

        /// <summary>
        /// Gets or sets how much revision information is asked for.
        /// </summary>
        [DataMember]
        public AcquisitionMode AcquisitionMode { get; set; }

        /// <summary>
        /// Gets the agent's address.
        /// </summary>
        /// <returns>Address, empty when none.</returns>
        public string GetAgentAddressString()
        {
            return this.AgentAddress ?? string.Empty;
        }

        /// <summary>
        /// Gets the RevInf argument XML of the station.
        /// </summary>
        /// <returns>XML text.</returns>
        public string GetAddressXmlString()
        {
            return this.CreateAddressXml().ToString(SaveOptions.DisableFormatting);
        }

        /// <summary>
        /// Gets a text for logs.
        /// </summary>
        /// <returns>Text.</returns>
        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "Agent={0},Domain={1},Station={2},Mode={3}", this.AgentAddress, this.Domain, this.Station, this.AcquisitionMode);
        }

        /// <summary>
        /// Creates the RevInf argument XML.
        /// </summary>
        /// <returns>Root element.</returns>
        protected virtual XElement CreateAddressXml()
        {
            return new XElement(
                "RevInfArguments",
                new XElement("Domain", this.Domain),
                new XElement("Station", this.Station),
                new XElement("AcquisitionMode", this.AcquisitionMode));
        }
    }
}
