// Stand-in for the maker's CIMAccessor library (Welbetor.IA.iPCS.ChronusENG.CIMAccessor.Accessor.VP.Args), which cannot be had:
// the arguments of the VP accessor service's calls.
namespace Welbetor.IA.iPCS.ChronusENG.CIMAccessor.Accessor.VP.Args
{
    using System.Collections.Generic;
    using System.Linq;
    using System.Runtime.Serialization;
    using System.Xml.Linq;
    using Welbetor.IA.iPCS.ChronusENG.CIMAccessor.Accessor.Args;
    using Welbetor.IA.iPCS.ChronusENG.CIMAccessor.DataModel;

    /// <summary>
    /// Arguments of GetHISInfo.
    /// </summary>
    [DataContract]
    public class GetHISInfoArgs : AgentAccessArgs
    {
        /// <summary>
        /// Gets or sets the additional data asked for with the PC information.
        /// </summary>
        [DataMember]
        public List<AdditionalDataType> AdditionalDataTypes { get; set; }
    }

    /// <summary>
    /// Arguments of GetStationPCInfo.
    /// </summary>
    [DataContract]
    public class GetStationPCInfoArgs : GetHISInfoArgs
    {
        /// <summary>
        /// Gets or sets the station PC type (UGS, SIOS, APCS, GSGW, Station).
        /// </summary>
        [DataMember]
        public string Type { get; set; }

        /// <summary>
        /// Gets or sets the address of the agent that reaches the station PC.
        /// </summary>
        [DataMember]
        public string ProxyIpAddress { get; set; }
    }

    /// <summary>
    /// Arguments of GetStationInfo.
    /// </summary>
    [DataContract]
    public class GetStationInfoArgs : AgentAccessArgs
    {
        /// <summary>
        /// Gets or sets the station type (ABC, AVR, AW).
        /// </summary>
        [DataMember]
        public string Type { get; set; }
    }

    /// <summary>
    /// Arguments of GetFCSInfo.
    /// </summary>
    [DataContract]
    public class GetFCSInfoArgs : AgentAccessArgs
    {
        /// <summary>
        /// Gets or sets the IO modules asked for.
        /// </summary>
        [DataMember]
        public List<IOModuleArgs> Modules { get; set; }

        /// <summary>
        /// Creates the RevInf argument XML with the modules.
        /// </summary>
        /// <returns>Root element.</returns>
        protected override XElement CreateAddressXml()
        {
            var xml = base.CreateAddressXml();
            xml.Add(new XElement("Modules", (this.Modules ?? new List<IOModuleArgs>()).Select(m => m.ToXml())));
            return xml;
        }
    }

    /// <summary>
    /// An IO module of an FCS.
    /// </summary>
    [DataContract]
    public class IOModuleArgs
    {
        /// <summary>
        /// Gets or sets the module kind: IOM, IOM2 or NIU.
        /// </summary>
        [DataMember]
        public string Type { get; set; }

        /// <summary>
        /// Gets or sets the train.
        /// </summary>
        [DataMember]
        public int Train { get; set; }

        /// <summary>
        /// Gets or sets the node number.
        /// </summary>
        [DataMember]
        public int NodeNumber { get; set; }

        /// <summary>
        /// Gets or sets the unit number (none on a node without units).
        /// </summary>
        [DataMember]
        public int? UnitNumber { get; set; }

        /// <summary>
        /// Gets or sets the slot number (IOM, IOM2).
        /// </summary>
        [DataMember]
        public int? SlotNumber { get; set; }

        /// <summary>
        /// Gets or sets the position, L or R (NIU).
        /// </summary>
        [DataMember]
        public string Position { get; set; }

        /// <summary>
        /// Gets or sets the module type, if known.
        /// </summary>
        [DataMember]
        public string ModuleType { get; set; }

        /// <summary>
        /// Creates the module's element of the RevInf argument XML.
        /// </summary>
        /// <returns>Element.</returns>
        internal XElement ToXml()
        {
            return new XElement(
                this.Type,
                new XAttribute("Train", this.Train),
                new XAttribute("NodeNumber", this.NodeNumber),
                this.UnitNumber == null ? null : new XAttribute("UnitNumber", this.UnitNumber),
                this.SlotNumber == null ? null : new XAttribute("SlotNumber", this.SlotNumber),
                this.Position == null ? null : new XAttribute("Position", this.Position),
                this.ModuleType == null ? null : new XAttribute("ModuleType", this.ModuleType));
        }
    }
}
