/*
 * Collects revision information for WAN stations. The constructor takes a BKHRevInf executer from
 * the factory and names both the output and the target StnRevInf with .csv. The CSV is first
 * checked for a CPUS section and must contain STNB, or the station type is rejected. Station
 * fields come from STNB, the timestamp from GEND, and one CommunicationModule element is written
 * for each CPST row that has a position.
 */
using System;
using System.Collections.Generic;
using Welbetor.IA.iPCS.ChronusENG.CIMAccessor;
using Welbetor.IA.iPCS.ChronusENG.CIMAccessor.DataModel;
using Welbetor.IA.iPCS.ChronusENG.CIMAgent.Core.VP.AgentService.Collector.RevInf.Executer;
using Welbetor.IA.iPCS.ChronusENG.Log;

namespace Welbetor.IA.iPCS.ChronusENG.CIMAgent.Core.VP.AgentService.Collector.RevInf
{
    public class WANRevInfCollector : VPRevInfCollector, IRevInfCollector
    {
        #region -- Const --
        public const string Element_Root = "WANRevInf";
        public const string Element_FirmRevision = "FirmRevision";
        public const string Element_OpenBusMACAddress1 = "OpenBusMACAddress1";
        public const string Element_OpenBusMACAddress2 = "OpenBusMACAddress2";

        public const string Element_CommunicationModule = "CommunicationModule";
        private const string Identifier_StationInfo = "STNB";
        private const string Identifier_GenerationDate = "GEND";
        private const string Identifier_CPURevision = "CPST";
        private const string Identifier_CPUStatus = "CPUS";

        #endregion

        #region -- Constructor --

        public WANRevInfCollector(string revision, IRevInfExecuterFactory factory)
            : base(revision, factory)
        {
            // The base constructor has already stored the factory. This check comes before its
            // first use.
            if (factory == null)
            {
                throw new ArgumentNullException("factory");
            }
            this.executer = factory.CreateBKHRevInfExecuter();
            this.keyName = outputFile = "StnRevInf";
            targetExtension = ".csv";
        }

        #endregion

        protected override string CreateXmlFromTargetFile(string content)
        {
            // Throws when CPUS is missing, before anything is written. The root is still written
            // with Success.
            CheckTotalResultByCPUS(content);
            using (ResultWriter writer = new ResultWriter(Element_Root, AgentResult.Success))
            {
                CsvReader reader = new CsvReader(content);
                // Without an STNB section the output is not treated as a WAN station, and a
                // type-mismatch error is raised.
                if (!IsStation(reader))
                {
                    throw new CIMAgentException(
                        AgentResult.Fail,
                        ErrorCodeDetailCIMAgent.StationTypeMismatchVP,
                        "Target station is not WAN.");
                }
                // Columns 2 to 9 of STNB row 1 map in order to name, type, domain, station,
                // opposite domain, opposite station, comment and alias.
                writer.WriteElementString(Element_StationName, reader.GetValue(Identifier_StationInfo, 1, 2));
                writer.WriteElementString(Element_StationType, reader.GetValue(Identifier_StationInfo, 1, 3));
                writer.WriteElementString(Element_DomainNumber, reader.GetValue(Identifier_StationInfo, 1, 4));
                writer.WriteElementString(Element_StationNumber, reader.GetValue(Identifier_StationInfo, 1, 5));
                writer.WriteElementString(Element_OppositeDomainNumber, reader.GetValue(Identifier_StationInfo, 1, 6));
                writer.WriteElementString(Element_OppositeStationNumber, reader.GetValue(Identifier_StationInfo, 1, 7));
                writer.WriteElementString(Element_Comment, reader.GetValue(Identifier_StationInfo, 1, 8));
                writer.WriteElementString(Element_Alias, reader.GetValue(Identifier_StationInfo, 1, 9));
                // The timestamp is built from columns 2 and 3 of the GEND row.
                writer.WriteElementString(Element_GenerationTimestamp, reader.GetDateTime(Identifier_GenerationDate, 1, 2, 3));

                WriteCommunicationModuleXml(writer, reader);
                return writer.Close();
            }
        }

        private void WriteCommunicationModuleXml(ResultWriter writer, CsvReader reader)
        {
            int id = 0;
            // The code reads each returned list by position, in the order the columns are
            // requested. Index 0 is the position, 3 and 4 are the MAC addresses, and 5 and 6 are
            // the open-bus MAC addresses.
            List<List<string>> cpuSts = reader.GetValues(Identifier_CPURevision, 2, 7, 8, 10, 11, 12, 13);
            foreach (List<string> csv in cpuSts)
            {
                string position = csv[0];
                // Rows with an empty position are skipped without using an id, so ids stay
                // consecutive over the modules that are written, such as 0 and 1.
                if (!string.IsNullOrEmpty(position))
                {
                    using (writer.WriteStartElement(Element_CommunicationModule))
                    {
                        writer.WriteAttributeString(Attribute_id, id);
                        ++id;

                        string mac1 = csv[3];
                        string mac2 = csv[4];

                        // A module fails only when both MAC addresses are empty. One address is
                        // enough for Success.
                        AgentResult status = string.IsNullOrEmpty(mac1) && string.IsNullOrEmpty(mac2) ? AgentResult.Failed : AgentResult.Success;
                        writer.WriteAttributeString(Attribute_Status, status);
                        if (status == AgentResult.Failed)
                        {
                            logger.Warn("Communicatiom Module({0}) failed.", position);
                            logger.Warn("RevInf output file:" + Environment.NewLine + reader.Content);
                            writer.WriteAttributeString(Attribute_ErrorCode, ErrorCodeDetailCIMAgent.AWCommunicationModuleFailed);
                        }

                        writer.WriteElementString(Element_Position, position);

                        // continue still disposes the element scope, so a failed module holds only
                        // id, Status, ErrorCode and Position.
                        if (status == AgentResult.Failed)
                            continue;

                        // The firmware revision is always read from the first CPST row: index 1
                        // for position "L", otherwise index 2. For example, a second row with
                        // position "R" gets cpuSts[0][2].
                        writer.WriteElementString(Element_FirmRevision, position == "L" ? cpuSts[0][1] : cpuSts[0][2]);
                        writer.WriteElementString(Element_MACAddress1, mac1);
                        writer.WriteElementString(Element_MACAddress2, mac2);
                        writer.WriteElementString(Element_OpenBusMACAddress1, csv[5]);
                        writer.WriteElementString(Element_OpenBusMACAddress2, csv[6]);
                    }
                }
            }
        }

        #region -- Private method --

        private bool IsStation(CsvReader reader)
        {
            return reader.IsExist(Identifier_StationInfo);
        }
        #endregion
    }
}
