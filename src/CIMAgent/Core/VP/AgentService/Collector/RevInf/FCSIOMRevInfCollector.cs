using System;
using System.Xml;
using Welbetor.IA.iPCS.ChronusENG.CIMAccessor;
using Welbetor.IA.iPCS.ChronusENG.CIMAgent.Core.VP.AgentService.Collector.RevInf.Executer;

namespace Welbetor.IA.iPCS.ChronusENG.CIMAgent.Core.VP.AgentService.Collector.RevInf
{
    /// <summary>
    /// Collector of FCS IO Module RevInf.
    /// </summary>
    public class FCSIOMRevInfCollector : VPRevInfCollector, IRevInfCollector
    {
        #region Constant Definition
        // IO Module RevInf
        public const string Element_Root = "IORevInf";
        public const string Attribute_Type = "Type";
        #endregion

        #region Constructor
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="revision">CENTUM VP revision</param>
        /// <param name="factory">CIM executer factory</param>
        public FCSIOMRevInfCollector(string revision, IRevInfExecuterFactory factory) : base(revision, factory)
        {
            // The base constructor has already received the factory, so this check guards only the
            // executer creation below.
            if (factory == null)
            {
                throw new ArgumentNullException("factory");
            }

            if (revision == null)
            {
                throw new ArgumentNullException("revision");
            }

            // This is a string comparison, so "R6.05.00" and every revision that sorts after it
            // are refused.
            if (revision.CompareTo("R6.05.00") >= 0)
            {
                throw new PlatformNotSupportedException();
            }

            this.executer = factory.CreateBKHRevInfExecuter();

            // The key name starts as the root element name but is replaced by the IO Name
            // attribute in GetArguments.
            this.keyName = this.outputFile = Element_Root;
            // Only this collector sets an output extension, which here is .txt.
            this.outputExtension = ".txt";

            // No target file
            this.targetExtension = ".csv";
        }
        #endregion

        #region Argument variable
        /// <summary>
        /// IO type
        /// </summary>
        private string type;

        /// <summary>
        /// Train number
        /// </summary>
        private int train;

        /// <summary>
        /// Domain number
        /// </summary>
        private int domain;

        /// <summary>
        /// Station number
        /// </summary>
        private int station;

        /// <summary>
        /// IO name
        /// </summary>
        private string name;

        /// <summary>
        /// Node number
        /// </summary>
        private int node;

        /// <summary>
        /// Unit number
        /// </summary>
        private int unit;

        /// <summary>
        /// Slot number
        /// </summary>
        private int slot;
        #endregion
        #region Function
        /// <summary>
        /// Create arguments for execution.
        /// </summary>
        /// <returns>arguments</returns>
        protected override string GetArguments()
        {
            // The argument XML must be well formed, or LoadXml throws before any field is set.
            XmlDocument xml = new XmlDocument();
            xml.LoadXml(this.argumentXml);

            // Get arguments from XML
            this.type = this.GetXmlValue<string>(xml, "//IO/@Type", string.Empty);
            // The key name is taken from the request, so each IO module gets its own key.
            this.keyName = this.GetXmlValue<string>(xml, "//IO/@Name", string.Empty);
            this.domain = this.GetXmlValue<int>(xml, "//IO/@Domain", 0);
            this.station = this.GetXmlValue<int>(xml, "//IO/@Station", 0);
            // The module type is stored in the field named name, and that field is passed as the
            // second command argument.
            this.name = this.GetXmlValue<string>(xml, "//IO/@ModuleType", string.Empty);
            // These fields are kept because CreateXmlWithStatus echoes them back. GetArguments
            // must therefore run before it.
            this.train = this.GetXmlValue<int>(xml, "//IO/@Train", 0);
            this.node = this.GetXmlValue<int>(xml, "//IO/@Node", 0);
            this.unit = this.GetXmlValue<int>(xml, "//IO/@Unit", 0);
            this.slot = this.GetXmlValue<int>(xml, "//IO/@Slot", 0);
            // Terminal defaults to 1 when the attribute is absent. Every other numeric argument
            // defaults to 0.
            int terminal = this.GetXmlValue<int>(xml, "//IO/@Terminal", 1);
            int displayType = this.GetXmlValue<int>(xml, "//IO/@DisplayType", 0);

            // Create argument to connect BKHWM100 command.
            return string.Format(
                "-I {0} {1} {2} {3} {4} {5} {6} {7}", domain * 256 + station, name, train, node, unit, slot, terminal, displayType);
        }

        /// <summary>
        /// Create XML from specified status.
        /// </summary>
        /// <param name="status">Execution result</param>
        /// <returns>XML result</returns>
        protected override string CreateXmlWithStatus(AgentResult status)
        {
            using (ResultWriter writer = new ResultWriter(Element_Root, status))
            {
                // The Type attribute is written first, ahead of all child elements.
                writer.WriteAttributeString(Attribute_Type, type);
                writer.WriteElementString(Element_Train, train.ToString());
                writer.WriteElementString(Element_DomainNumber, domain.ToString());
                writer.WriteElementString(Element_StationNumber, station.ToString());
                writer.WriteElementString(Element_NodeNumber, node.ToString());

                // The unit number appears only when the train is 2. For any other train the
                // element is left out.
                if (train == 2)
                {
                    writer.WriteElementString(Element_UnitNumber, unit.ToString());
                }
                if (type == "NIU")
                {
                    // Slot number of NIU is Left = 25, Right = 26.
                    writer.WriteElementString(Element_SlotNumber, (slot == 25) ? "Left" : "Right");
                }
                else
                {
                    // Non-NIU modules write the slot as a plain number.
                    writer.WriteElementString(Element_SlotNumber, slot.ToString());
                }

                return writer.Close();
            }
        }

        /// <summary>
        /// Create XML from content of target file.
        /// </summary>
        /// <param name="content">target file content</param>
        /// <returns>result file content by XML format</returns>
        protected override string CreateXmlFromTargetFile(string content)
        {
            // This collector builds its result only through CreateXmlWithStatus, so a target file
            // is never parsed.
            throw new PlatformNotSupportedException();
        }
        #endregion
    }
}
