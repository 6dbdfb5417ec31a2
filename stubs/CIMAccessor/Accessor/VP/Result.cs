// Stand-in for the maker's CIMAccessor library (Welbetor.IA.iPCS.ChronusENG.CIMAccessor.Accessor.VP.Result), which cannot be had:
// the answers of the VP accessor service's calls.
namespace Welbetor.IA.iPCS.ChronusENG.CIMAccessor.Accessor.VP.Result
{
    using System.Collections.Generic;
    using System.Linq;
    using System.Runtime.Serialization;
    using Welbetor.IA.iPCS.ChronusENG.CIMAccessor.DataModel;

    /// <summary>
    /// Answer: XML and attachments (file name to content).
    /// </summary>
    [DataContract]
    public class RevInfRetVal
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="RevInfRetVal"/> class.
        /// </summary>
        /// <param name="xml">XML.</param>
        /// <param name="attachments">Attachments; none when null.</param>
        public RevInfRetVal(string xml, IDictionary<string, string> attachments)
        {
            this.Xml = xml;
            this.Attachments = new Dictionary<string, string>(attachments ?? new Dictionary<string, string>());
        }

        /// <summary>
        /// Gets or sets the XML.
        /// </summary>
        [DataMember]
        public string Xml { get; set; }

        /// <summary>
        /// Gets or sets the attachments.
        /// </summary>
        [DataMember]
        public Dictionary<string, string> Attachments { get; set; }
    }

    /// <summary>
    /// Answer with additional data (by type, file key to content).
    /// </summary>
    [DataContract]
    public class RevInfWithAdditionalDataRetVal : RevInfRetVal
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="RevInfWithAdditionalDataRetVal"/> class.
        /// </summary>
        /// <param name="xml">XML.</param>
        /// <param name="attachments">Attachments; none when null.</param>
        /// <param name="additional">Additional data; none when null.</param>
        public RevInfWithAdditionalDataRetVal(string xml, IDictionary<string, string> attachments, IDictionary<EnumIdNamePair<AdditionalDataType>, IDictionary<string, byte[]>> additional)
            : base(xml, attachments)
        {
            this.AdditionalData = (additional ?? new Dictionary<EnumIdNamePair<AdditionalDataType>, IDictionary<string, byte[]>>())
                .ToDictionary(p => p.Key, p => new Dictionary<string, byte[]>(p.Value));
        }

        /// <summary>
        /// Gets or sets the additional data.
        /// </summary>
        [DataMember]
        public Dictionary<EnumIdNamePair<AdditionalDataType>, Dictionary<string, byte[]>> AdditionalData { get; set; }
    }

    /// <summary>
    /// Answer of GetHISInfo.
    /// </summary>
    [DataContract]
    public class GetHISInfoRetVal : RevInfWithAdditionalDataRetVal
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="GetHISInfoRetVal"/> class.
        /// </summary>
        /// <param name="xml">XML.</param>
        /// <param name="attachments">Attachments.</param>
        /// <param name="additional">Additional data.</param>
        public GetHISInfoRetVal(string xml, IDictionary<string, string> attachments = null, IDictionary<EnumIdNamePair<AdditionalDataType>, IDictionary<string, byte[]>> additional = null)
            : base(xml, attachments, additional)
        {
        }
    }

    /// <summary>
    /// Answer of GetStationPCInfo.
    /// </summary>
    [DataContract]
    public class GetStationPCInfoRetVal : RevInfWithAdditionalDataRetVal
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="GetStationPCInfoRetVal"/> class.
        /// </summary>
        /// <param name="xml">XML.</param>
        /// <param name="attachments">Attachments.</param>
        /// <param name="additional">Additional data.</param>
        public GetStationPCInfoRetVal(string xml, IDictionary<string, string> attachments = null, IDictionary<EnumIdNamePair<AdditionalDataType>, IDictionary<string, byte[]>> additional = null)
            : base(xml, attachments, additional)
        {
        }
    }

    /// <summary>
    /// Answer of GetStationInfo.
    /// </summary>
    [DataContract]
    public class GetStationInfoRetVal : RevInfRetVal
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="GetStationInfoRetVal"/> class.
        /// </summary>
        /// <param name="xml">XML.</param>
        /// <param name="attachments">Attachments.</param>
        public GetStationInfoRetVal(string xml, IDictionary<string, string> attachments = null)
            : base(xml, attachments)
        {
        }
    }

    /// <summary>
    /// Answer of GetFCSInfo.
    /// </summary>
    [DataContract]
    public class GetFCSInfoRetVal : RevInfRetVal
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="GetFCSInfoRetVal"/> class.
        /// </summary>
        /// <param name="xml">XML.</param>
        /// <param name="attachments">Attachments.</param>
        public GetFCSInfoRetVal(string xml, IDictionary<string, string> attachments = null)
            : base(xml, attachments)
        {
        }
    }
}
