using System;
using System.Linq;
using Welbetor.IA.iPCS.ChronusENG.CIMAccessor;
using Welbetor.IA.iPCS.ChronusENG.CIMAgent.Core.AgentService.Collector;
using Welbetor.IA.iPCS.ChronusENG.CIMAgent.Core.VP.AgentService.Collector.RevInf.Executer;

namespace Welbetor.IA.iPCS.ChronusENG.CIMAgent.Core.VP.AgentService.Collector.RevInf
{
    /// <summary>
    /// Collector of APCS RevInf.
    /// </summary>
    public class APCSRevInfCollector : VPRevInfCollector, IRevInfCollector
    {
        #region Constant Definition

        // Name of Root Element
        public const string Element_Root = "APCSRevInf";

        // Identifier of CSVStation Information
        private const string Identifier_StationInfo = "STNF";
        // Identifier of CSVRevision
        private const string Identifier_Revision = "FREV";
        // Identifier of CSVGeneration Date
        private const string Identifier_GenerationDate = "GEND";
        // Identifier of CSVCPU Status
        private const string Identifier_CPUStatus = "CPUS";

        #endregion

        #region Constructor

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="revision">CENTUM VP revision</param>
        /// <param name="factory">CIM executer factory</param>
        public APCSRevInfCollector(string revision, IRevInfExecuterFactory factory) : base(revision, factory)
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
                // The GEND check above has already passed before any CSV row is read here.
                CsvReader reader = new CsvReader(content);

                // Check target station type
                if (!IsStationPC(reader))
                {
                    // This throws inside the using block, so the writer is disposed and no partial
                    // XML is returned.
                    throw new CIMAgentException(AgentResult.ErrorOccured, ErrorCodeDetailCIMAgent.StationTypeMismatchVP, "Target station is not Station PC.");
                }

                // Outupt Common XML node from CSV
                writer.WriteElementString(Element_StationName, reader.GetValue(Identifier_StationInfo, 1, 2));
                // STNF fields 2 to 7 are read in order, and the write order here fixes the element
                // order in the result XML.
                writer.WriteElementString(Element_StationType, reader.GetValue(Identifier_StationInfo, 1, 3));
                writer.WriteElementString(Element_DomainNumber, reader.GetValue(Identifier_StationInfo, 1, 4));
                writer.WriteElementString(Element_StationNumber, reader.GetValue(Identifier_StationInfo, 1, 5));
                writer.WriteElementString(Element_Comment, reader.GetValue(Identifier_StationInfo, 1, 6));
                writer.WriteElementString(Element_Alias, reader.GetValue(Identifier_StationInfo, 1, 7));
                writer.WriteElementString(Element_Revision, reader.GetValue(Identifier_Revision, 1, 2));
                // The generation timestamp is built from two GEND fields, 2 and 3, rather than
                // from a single value.
                writer.WriteElementString(Element_GenerationTimestamp, reader.GetDateTime(Identifier_GenerationDate, 1, 2, 3));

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
            // A file counts as a Station PC only when it has an STNF row and no CPUS row. A CPUS
            // row rejects the file even when STNF is present.
            if (reader.IsExist(Identifier_StationInfo) && !reader.IsExist(Identifier_CPUStatus))
            {
                return true;
            }
            return false;
        }
        #endregion
    }
}
