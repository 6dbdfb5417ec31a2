using System;
using System.Linq;
using Welbetor.IA.iPCS.ChronusENG.CIMAccessor;
using Welbetor.IA.iPCS.ChronusENG.CIMAgent.Core.VP.AgentService.Collector.RevInf.Executer;

namespace Welbetor.IA.iPCS.ChronusENG.CIMAgent.Core.VP.AgentService.Collector.RevInf
{
    /// <summary>
    /// Collector of BCVOPC RevInf.
    /// </summary>
    public class BCVOPCRevInfCollector : VPRevInfCollector, IRevInfCollector
    {
        #region Constant Definition

        // Name of Root Element
        public const string Element_Root = "BCVOPCRevInf";

        // Name of XML element(There is no such attribute in CSV)
        public const string Element_Host = "Host";
        public const string Element_Name = "Name";
        public const string Element_ServiceID = "ServiceID";
        
        // Identifier of CSVStation Information
        private const string Identifier_StationInfo = "STNF";
        // Identifier of CSVRevision
        private const string Identifier_Revision = "FREV";
        // Identifier of CSVGeneration Date
        private const string Identifier_GenerationDate = "GEND";
        // Identifier of CSVPC Redundancy State
        private const string Identifier_RedundancyState = "PCST";
        // Identifier of CSVCPU Status
        private const string Identifier_CPUStatus = "CPUS";

        #endregion

        #region Constructor

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="revision">CENTUM VP revision</param>
        /// <param name="factory">CIM executer factory</param>
        public BCVOPCRevInfCollector(string revision, IRevInfExecuterFactory factory) : base(revision, factory)
        {
            // The base constructor has already received the factory, so this check guards only the
            // executer creation below.
            if (factory == null)
            {
                throw new ArgumentNullException("factory");
            }

            this.executer = factory.CreateBKHRevInfExecuter();

            // The key name and the output file name share one value.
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
            // Check Command execute succesed or not.
            CheckFailedByGEND(content);

            // Create result xml file
            using (ResultWriter writer = new ResultWriter(Element_Root, AgentResult.Success))
            {
                CsvReader reader = new CsvReader(content);

                // Check target station type
                if (!IsStationPC(reader))
                {
                    // This throws inside the using block, so no Host element is written for a
                    // station of the wrong type.
                    throw new CIMAgentException(AgentResult.ErrorOccured, ErrorCodeDetailCIMAgent.StationTypeMismatchVP, "Target station is not Station PC.");
                }

                // Outupt Common XML node from CSV
                writer.WriteElementString(Element_StationName, reader.GetValue(Identifier_StationInfo, 1, 2));
                writer.WriteElementString(Element_StationType, reader.GetValue(Identifier_StationInfo, 1, 3));
                writer.WriteElementString(Element_DomainNumber, reader.GetValue(Identifier_StationInfo, 1, 4));
                writer.WriteElementString(Element_StationNumber, reader.GetValue(Identifier_StationInfo, 1, 5));
                writer.WriteElementString(Element_Comment, reader.GetValue(Identifier_StationInfo, 1, 6));
                writer.WriteElementString(Element_Alias, reader.GetValue(Identifier_StationInfo, 1, 7));
                writer.WriteElementString(Element_Revision, reader.GetValue(Identifier_Revision, 1, 2));
                writer.WriteElementString(Element_GenerationTimestamp, reader.GetDateTime(Identifier_GenerationDate, 1, 2, 3));

                // Create xml by host
                foreach (var hostInfo in reader.GetValues(Identifier_RedundancyState, 1, 2, 3, 4))
                {
                    // Disposing the returned scope closes the Host element. Attributes must be
                    // written before Name and ServiceID, because an attribute cannot follow child
                    // content.
                    using (writer.WriteStartElement(Element_Host))
                    {
                        // Each PCST record yields its values in the requested order: [0] id, [1]
                        // name, [2] service ID, [3] result. One Host element is written per
                        // record, and none if PCST is absent.
                        writer.WriteAttributeString(Attribute_id, hostInfo[0]);

                        // Output Fail as status error if result for Host is Fail
                        AgentResult status = (hostInfo[3] == "Fail") ? AgentResult.Failed : AgentResult.Success;
                        // Only the exact text "Fail" marks a host as failed. Any other value,
                        // including an empty one, is written as Success.
                        writer.WriteAttributeString(Attribute_Status, status);
                        if (status == AgentResult.Failed)
                        {
                            // The whole file content is logged once for each failed host. The root
                            // was opened with Success, and nothing here changes that status.
                            this.logger.Warn("UGS Host PC failed. RevInf output file: " + Environment.NewLine + content);
                            writer.WriteAttributeString(Attribute_ErrorCode, ErrorCodeDetailCIMAgent.UGSHostPcFailed);
                        }
                        
                        
                        writer.WriteElementString(Element_Name, hostInfo[1]);
                        writer.WriteElementString(Element_ServiceID, hostInfo[2]);
                    }
                }
                return writer.Close();
            }
        }

        /// <summary>
        /// Chec station type is station type information.
        /// </summary>
        /// <param name="reader">csv reader</param>
        /// <returns>Station type information or not</returns>
        private bool IsStationPC(CsvReader reader)
        {
            if (reader.IsExist(Identifier_StationInfo) && !reader.IsExist(Identifier_CPUStatus))
            {
                return true;
            }
            return false;
        }
        #endregion
    }
}
