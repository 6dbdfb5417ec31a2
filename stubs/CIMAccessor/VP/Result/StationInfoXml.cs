// Stand-in for the maker's CIMAccessor library (Welbetor.IA.iPCS.ChronusENG.CIMAccessor.VP.Result), which cannot be had:
// the answers of the VP accessor service.
namespace Welbetor.IA.iPCS.ChronusENG.CIMAccessor.VP.Result
{
    using System.Collections.Generic;
    using System.Xml.Linq;
    using Welbetor.IA.iPCS.ChronusENG.CIMAccessor.Result;

    /// <summary>
    /// Answer XML: a root element with the agent address and the result, and each data entry inside
    /// (an XML value as it is, a text value in an element named after its key).
    /// </summary>
    public abstract class StationXml
    {
        private readonly string root;

        private readonly IDictionary<string, string> data;

        private readonly string address;

        private readonly AgentResult result;

        /// <summary>
        /// Initializes a new instance of the <see cref="StationXml"/> class.
        /// </summary>
        /// <param name="root">Root element name.</param>
        /// <param name="data">Data entries.</param>
        /// <param name="address">Agent address.</param>
        /// <param name="result">Result.</param>
        protected StationXml(string root, IDictionary<string, string> data, string address, AgentResult result)
        {
            this.root = root;
            this.data = data;
            this.address = address;
            this.result = result;
        }

        /// <summary>
        /// Gets the XML text.
        /// </summary>
        /// <param name="revInfName">Name of the element holding the revision information (empty when none).</param>
        /// <returns>XML text.</returns>
        public string GetXml(string revInfName)
        {
            var element = new XElement(this.root, new XAttribute("Address", this.address ?? string.Empty), new XAttribute("Status", this.result));
            if (!string.IsNullOrEmpty(revInfName))
            {
                element.Add(new XAttribute("RevInf", revInfName));
            }

            foreach (var pair in this.data)
            {
                var content = ErrorXml.ToContent(pair.Value ?? string.Empty);
                element.Add(content is XElement ? content : new XElement(pair.Key, content));
            }

            return element.ToString(SaveOptions.DisableFormatting);
        }
    }

    /// <summary>
    /// Answer XML of a station.
    /// </summary>
    public class StationInfoXml : StationXml
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="StationInfoXml"/> class.
        /// </summary>
        /// <param name="data">Data entries.</param>
        /// <param name="address">Agent address.</param>
        /// <param name="result">Result.</param>
        public StationInfoXml(IDictionary<string, string> data, string address, AgentResult result)
            : base("StationInfo", data, address, result)
        {
        }
    }

    /// <summary>
    /// Answer XML of a station PC.
    /// </summary>
    public class StationPCInfoXml : StationXml
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="StationPCInfoXml"/> class.
        /// </summary>
        /// <param name="data">Data entries.</param>
        /// <param name="address">Agent address.</param>
        /// <param name="result">Result.</param>
        public StationPCInfoXml(IDictionary<string, string> data, string address, AgentResult result)
            : base("StationPCInfo", data, address, result)
        {
        }
    }
}
