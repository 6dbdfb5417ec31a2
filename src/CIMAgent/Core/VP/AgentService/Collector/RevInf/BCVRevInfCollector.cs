using System;
using System.Linq;
using Welbetor.IA.iPCS.ChronusENG.CIMAccessor;
using Welbetor.IA.iPCS.ChronusENG.CIMAgent.Core.VP.AgentService.Collector.RevInf.Executer;

namespace Welbetor.IA.iPCS.ChronusENG.CIMAgent.Core.VP.AgentService.Collector.RevInf
{
    /// <summary>
    /// Collector of BCV RevInf.
    /// </summary>
    public class BCVRevInfCollector : VPRevInfCollector, IRevInfCollector
    {
        #region Constant Definition

        // Name of Root Element
        public const string Element_Root = "BCVRevInf";

        // Identifier of CSVStation Information
        private const string Identifier_StationInfo = "STNB";
        // Identifier of CSVRevision
        private const string Identifier_Revision = "FREV";
        // Identifier of CSVGeneration Date
        private const string Identifier_GenerationDate = "GEND";
        // Identifier of CSVCPU Status
        private const string Identifier_CPUStatus = "CPUS";
        // Identifier of CSVCPU Revision
        private const string Identifier_CPURevision = "CPST";
        
        // Name of XML element(There is no such attribute in CSV)
        public const string Element_CommunicationModule = "CommunicationModule";
        
        #endregion

        #region Constructor

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="revision">CENTUM VP revision</param>
        /// <param name="factory">CIM executer factory</param>
        public BCVRevInfCollector(string revision, IRevInfExecuterFactory factory) : base(revision, factory)
        {
            // The base constructor has already run by this point, so this check guards only the
            // CreateBKHRevInfExecuter call below.
            if (factory == null)
            {
                throw new ArgumentNullException("factory");
            }

            this.executer = factory.CreateBKHRevInfExecuter();

            // The key name and the output file name share the same value, and the tool's output is
            // read as CSV.
            this.keyName = this.outputFile = "StnRevInf";
            this.targetExtension = ".csv";
        }

        #endregion

        #region Function

        /// <summary>
        /// Create XML from content of target file.
        /// </summary>
        /// <param name="content">target file content</param>
        /// <returns>result file content by XML format</returns>
        protected override string CreateXmlFromTargetFile(string content)
        {
            // Check Status of CPU module
            CheckTotalResultByCPUS(content);

            // Create result xml file
            using (ResultWriter writer = new ResultWriter(Element_Root, AgentResult.Success))
            {
                // CsvReader treats null content as empty, so a missing file gives a reader with no
                // lines rather than an exception here.
                CsvReader reader = new CsvReader(content);

                // Check target station type
                if (!IsStation(reader))
                {
                    // IsStation only tests that an STNB line exists. No field of that line is
                    // checked.
                    throw new CIMAgentException(AgentResult.ErrorOccured, ErrorCodeDetailCIMAgent.StationTypeMismatchVP, "Target station is not BCV.");
                }

                // Outupt Common XML node from CSV
                writer.WriteElementString(Element_StationName, reader.GetValue(Identifier_StationInfo, 1, 2));
                // Field indexes count the identifier as field 0 and the running number as field 1,
                // so station data starts at field 2 of the first STNB line. An absent field is
                // passed on as null.
                writer.WriteElementString(Element_StationType, reader.GetValue(Identifier_StationInfo, 1, 3));
                writer.WriteElementString(Element_DomainNumber, reader.GetValue(Identifier_StationInfo, 1, 4));
                writer.WriteElementString(Element_StationNumber, reader.GetValue(Identifier_StationInfo, 1, 5));
                writer.WriteElementString(Element_OppositeDomainNumber, reader.GetValue(Identifier_StationInfo, 1, 6));
                writer.WriteElementString(Element_OppositeStationNumber, reader.GetValue(Identifier_StationInfo, 1, 7));
                writer.WriteElementString(Element_Comment, reader.GetValue(Identifier_StationInfo, 1, 8));
                writer.WriteElementString(Element_Alias, reader.GetValue(Identifier_StationInfo, 1, 9));
                writer.WriteElementString(Element_Revision, reader.GetValue(Identifier_Revision, 1, 2));
                // Fields 2 and 3 are the date and the time. The value is null when either is
                // missing or the two do not parse together.
                writer.WriteElementString(Element_GenerationTimestamp, reader.GetDateTime(Identifier_GenerationDate, 1, 2, 3));

                // Create xml by Communication Modiule
                WriteCommunicationModuleXML(writer, reader);
                return writer.Close();
            }
        }

        /// <summary>
        /// Write Communication Module of target station.
        /// </summary>
        /// <param name="writer">xml result</param>
        /// <param name="reader">original result</param>
        private void WriteCommunicationModuleXML(ResultWriter writer, CsvReader reader)
        {
            // This counts only the modules actually written, so ids stay 0, 1, 2… even when lines
            // with an empty position are skipped.
            int cntCommModule = 0;
            // Each item is fields 2, 10 and 11 of one CPST line. Missing fields come back as ""
            // rather than null.
            foreach (var cpuInfo in reader.GetValues(Identifier_CPURevision, 2, 10, 11))
            {
                // A CPST line with an empty field 2 is not a module. It is skipped without using
                // up an id.
                string position = cpuInfo[0];
                // Is CPU module?
                if (!string.IsNullOrEmpty(position))
                {
                    using (writer.WriteStartElement(Element_CommunicationModule))
                    {
                        writer.WriteAttributeString(Attribute_id, cntCommModule);
                        cntCommModule++;

                        string mac1 = cpuInfo[1];
                        string mac2 = cpuInfo[2];

                        // Detect communication failed if both of MAC address are empty.
                        AgentResult status = 
                            string.IsNullOrEmpty(mac1) && string.IsNullOrEmpty(mac2) ? AgentResult.Failed : AgentResult.Success;

                        // Result make Communication status.
                        writer.WriteAttributeString(Attribute_Status, status);
                        // The whole tool output is logged so that a failed module can be traced
                        // back to its source lines.
                        if (status == AgentResult.Failed)
                        {
                            this.logger.Warn("Communicatiom Module({0}) failed.", position);
                            this.logger.Warn("RevInf output file:" + Environment.NewLine + reader.Content);
                            writer.WriteAttributeString(Attribute_ErrorCode, ErrorCodeDetailCIMAgent.AVRCommunicationModuleFailed);
                        }

                        // Position (Slot number)
                        writer.WriteElementString(Element_Position, position);

                        // State of AVR and C5 is both of MAC addreess are empty.
                        if (status == AgentResult.Failed)
                        {
                            // Leaving here still ends the element through the using block. A
                            // failed module keeps its Position but gets no MAC elements.
                            continue;
                        }

                        // Output Mac Address 
                        writer.WriteElementString(Element_MACAddress1, mac1);
                        writer.WriteElementString(Element_MACAddress2, mac2);
                    }
                }
            }
        }


        /// <summary>
        /// Chec station type is station type information.
        /// </summary>
        /// <param name="reader">csv reader</param>
        /// <returns>Station type information or not</returns>
        private bool IsStation(CsvReader reader)
        {
            // Presence of the STNB identifier is the only test. It is exact and case-sensitive.
            return reader.IsExist(Identifier_StationInfo);
        }
        #endregion
    }
}
