/*
 * Base for collectors that run the revision-information tool and turn its output into result XML.
 * GetInfo parses the request through SetArguments, builds the output path from the executer's
 * folder, deletes any old output, runs the tool and reads the file into an attachment. It then
 * passes the attachment named keyName plus targetExtension to the subclass's
 * CreateXmlFromTargetFile. Before GetInfo, a subclass must set executer, keyName, outputFile and
 * both extensions, and its SetArguments must fill arguments. Shared helpers read typed XML values,
 * build station addresses from Domain and Station elements, and check CSV sections.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using Welbetor.IA.iPCS.ChronusENG.CIMAccessor;
using Welbetor.IA.iPCS.ChronusENG.CIMAgent.Core.VP.AgentService.Collector.RevInf.Executer;
using Welbetor.IA.iPCS.ChronusENG.CIMAccessor.DataModel;
using Welbetor.IA.iPCS.ChronusENG.Log;

namespace Welbetor.IA.iPCS.ChronusENG.CIMAgent.Core.VP.AgentService.Collector.RevInf
{
    public abstract class RevInfCollector : IRevInfCollector
    {
        #region -- Const --

        /// <summary>
        /// Element and attribute names that subclasses use when they write result XML.
        /// </summary>
        public const string Element_StationName = "StationName";
        public const string Element_StationType = "StationType";
        public const string Element_DomainNumber = "DomainNumber";
        public const string Element_StationNumber = "StationNumber";
        public const string Element_OppositeDomainNumber = "OppositeDomainNumber";
        public const string Element_OppositeStationNumber = "OppositeStationNumber";

        public const string Element_Comment = "Comment";
        public const string Element_Alias = "Alias";
        public const string Element_Revision = "Revision";
        public const string Element_GenerationTimestamp = "GenerationTimestamp";

        public const string Element_Train = "Train";
        public const string Element_NodeNumber = "NodeNumber";
        public const string Element_UnitNumber = "UnitNumber";
        public const string Element_SlotNumber = "SlotNumber";
        public const string Element_CPU = "CPU";

        public const string Element_Position = "Position";
        public const string Element_Type = "Type";
        public const string Element_Style = "Style";
        public const string Element_HardwareRevision = "HardwareRevision";
        public const string Element_OtherRevision = "OtherRevision";
        public const string Element_MACAddress1 = "MACAddress1";
        public const string Element_MACAddress2 = "MACAddress2";
        public const string Element_Dump = "Dump";

        public const string Attribute_id = "id";
        public const string Attribute_Status = "Status";
        public const string Attribute_ErrorCode = "ErrorCode";

        /// <summary>
        /// Row identifiers for sections of the tool's CSV output.
        /// </summary>
        private const string Identifier_CPUStatus = "CPUS";
        private const string Identifier_GenerationDate = "GEND";

        #endregion

        #region -- Member --

        /// <summary>
        /// These hold request and naming state. The subclass constructor sets the names, and each
        /// GetInfo call overwrites the argument fields, so an instance keeps the values of its last
        /// request.
        /// </summary>
        protected string argumentXml = string.Empty;
        protected string arguments = string.Empty;
        protected string revision = string.Empty;
        protected IRevInfExecuterFactory factory = null;
        protected IRevInfExecuter executer = null;
        protected ILogger logger = null;

        protected string keyName = string.Empty;
        protected string outputFile = string.Empty;
        protected string outputExtension = string.Empty;
        protected string targetExtension = string.Empty;

        #endregion

        #region -- Constructor & Destructor --

        public RevInfCollector(string revision, IRevInfExecuterFactory factory)
        {
            this.factory = factory;
            this.revision = revision;
            this.logger = LoggerManager.Instance.GetLoggerByObject(this);
        }

        #endregion

        #region -- Public method --

        /// <summary>
        /// Failures are thrown as CIMAgentException, so a normal return is always Success.
        /// attachments then holds exactly one entry.
        /// </summary>
        public AgentResult GetInfo(string argumentXml, out string xml, out IDictionary<string, string> attachments)
        {
            attachments = new Dictionary<string, string>();
            AgentResult status = AgentResult.Success;

            SetArguments(argumentXml);

            xml = string.Empty;
            string outputPath = GetOutputPath();
            // Deleting first ensures the existence check after the run can only find a file this
            // run wrote. A failed delete is logged and the run goes on.
            RemoveFile(outputPath);
            string arg = GetArguments();
            if (string.IsNullOrEmpty(arg))
            {
                throw new CIMAgentException(
                    AgentResult.Fail,
                    ErrorCodeDetailCIMAgent.FCSInvalidRequest,
                    "Argument is null or empty : " + arg
                    );
            }
            // When executer is null nothing runs, and the missing output file causes the exception
            // below.
            CallRevInf(arg);
            if (System.IO.File.Exists(outputPath))
            {
                string content = LoadContent(outputPath);
                // The key is keyName plus the real file extension, for example "StnRevInf" +
                // ".csv" = "StnRevInf.csv".
                attachments.Add(this.keyName + System.IO.Path.GetExtension(outputPath), content);
            }
            else
            {
                throw new CIMAgentException(
                   AgentResult.Fail,
                   ErrorCodeDetailCIMAgent.RevInfOutputFileNotExistVP,
                   "BKHRevInf OutputFile is not exist."
                   );
            }
            string tmpContent;
            // The lookup finds the file only when outputExtension equals targetExtension. An empty
            // file is treated the same as a missing one.
            if (attachments.TryGetValue(GetTargetFile(), out tmpContent) && !string.IsNullOrEmpty(tmpContent))
            {
                xml = CreateXmlFromTargetFile(tmpContent);
                return status;
            }
            else
            {
                throw new CIMAgentException(
                   AgentResult.Fail,
                   ErrorCodeDetailCIMAgent.RevInfOutputFileErrorVP,
                   "BKHRevInf OutputFile is not exist."
                   );
            }
        }

        #endregion

        #region -- Protected method --

        protected abstract string GetArguments();
        protected virtual void SetArguments(string argumentXml)
        {
            this.argumentXml = argumentXml;
        }

        /// <summary>
        /// Builds a result that carries only keyName and the given status. Close returns the
        /// finished text.
        /// </summary>
        protected virtual string CreateXmlWithStatus(AgentResult status)
        {
            using (ResultWriter writer = new ResultWriter(keyName, status))
            {
                return writer.Close();
            }
        }

        protected abstract string CreateXmlFromTargetFile(string content);

        /// <summary>
        /// Reads node.Value, so the xpath must point at a text() or attribute node, because an
        /// element's Value is null. The text is converted with the TypeConverter for T. A missing
        /// document or node, text the converter rejects, or any exception gives defaultValue.
        /// </summary>
        protected T GetXmlValue<T>(XmlDocument doc, string xpath, T defaultValue)
        {
            try
            {
                if (doc != null)
                {
                    XmlNode node = doc.SelectSingleNode(xpath);
                    if (node != null)
                    {
                        System.ComponentModel.TypeConverter converter = System.ComponentModel.TypeDescriptor.GetConverter(typeof(T));
                        if (converter != null && converter.IsValid(node.Value))
                        {
                            return (T)converter.ConvertFromString(node.Value);
                        }
                    }
                }
            }
            catch { }
            return defaultValue;
        }

        /// <summary>
        /// Works like the overload above, but evaluates xpath against baseNode, so relative paths
        /// start there.
        /// </summary>
        protected T GetXmlValue<T>(XmlNode baseNode, string xpath, T defaultValue)
        {
            try
            {
                if (baseNode != null)
                {
                    XmlNode node = baseNode.SelectSingleNode(xpath);
                    if (node != null)
                    {
                        System.ComponentModel.TypeConverter converter = System.ComponentModel.TypeDescriptor.GetConverter(typeof(T));
                        if (converter != null && converter.IsValid(node.Value))
                        {
                            return (T)converter.ConvertFromString(node.Value);
                        }
                    }
                }
            }
            catch { }
            return defaultValue;
        }

        /// <summary>
        /// Packs the address into one number with the domain in the high byte: domain 3 and station
        /// 5 give 3*256+5 = 773. Missing or non-numeric values give "".
        /// </summary>
        protected string GetAddr(XmlDocument doc, string xpath)
        {
            int domain;
            int station;
            if (GetDomainStation(doc, xpath, out domain, out station))
            {
                return (domain * 256 + station).ToString();
            }
            return "";
        }

        /// <summary>
        /// Zero-pads each part to two digits: domain 3 and station 5 give "0305". Values above 99
        /// take more digits, so the result is no longer four characters.
        /// </summary>
        protected string GetAddress(XmlDocument doc, string xpath)
        {
            int domain;
            int station;
            if (GetDomainStation(doc, xpath, out domain, out station))
            {
                return string.Format("{0:00}{1:00}", domain, station);
            }
            return "";
        }

        /// <summary>
        /// Only All maps to "0". Every other mode, including the default Latest, maps to "1".
        /// </summary>
        protected string ConvertAcquisitionMode2RevInfArg(AcquisitionMode mode)
        {
            return mode != AcquisitionMode.All ? "1" : "0";
        }

        /// <summary>
        /// Throws when the CPUS section is absent, and logs the whole CSV. Otherwise the result is
        /// Failed if either of the two values read from CPUS is exactly "Fail".
        /// </summary>
        protected AgentResult CheckTotalResultByCPUS(string content)
        {
            CsvReader reader = new CsvReader(content);
            if (!reader.IsExist(Identifier_CPUStatus))
            {
                logger.Error("Not exist CPUS in RevInf csv :" + Environment.NewLine + content);
                throw new CIMAgentException(
                    AgentResult.Fail,
                    ErrorCodeDetailCIMAgent.RevInfOutputFileErrorVP,
                    "Not exist CPUS in RevInf csv.");
            }

            string status1 = reader.GetValue(Identifier_CPUStatus, 1, 2);
            string status2 = reader.GetValue(Identifier_CPUStatus, 1, 3);
            return status1 == "Fail" || status2 == "Fail" ? AgentResult.Failed : AgentResult.Success;
        }
        /// <summary>
        /// Only checks that GEND is present. The section's contents are not examined.
        /// </summary>
        protected void CheckFailedByGEND(string content)
        {
            CsvReader reader = new CsvReader(content);
            if (!reader.IsExist(Identifier_GenerationDate))
            {
                logger.Error("Not exist GEND in RevInf csv :" + Environment.NewLine + content);
                throw new CIMAgentException(
                    AgentResult.Fail,
                    ErrorCodeDetailCIMAgent.RevInfOutputFileErrorVP,
                    "Not exist GEND in RevInf csv.");
            }
        }
        #endregion

        #region -- Private method --

        private void RemoveFile(string file)
        {
            try
            {
                if (System.IO.File.Exists(file))
                {
                    System.IO.File.Delete(file);
                }
            }
            catch (Exception ex)
            {
                logger.Error(string.Format("RemoveFile failed. : {0}", file), ex);
            }
        }

        /// <summary>
        /// With no executer the folder is "", so Path.Combine gives a bare file name that resolves
        /// against the current directory.
        /// </summary>
        private string GetOutputFolderPath()
        {
            if (executer != null)
            {
                return executer.GetOutputFolderPath();
            }
            return "";
        }

        private void CallRevInf(string arguments)
        {
            if (executer != null)
            {
                executer.Execute(arguments);
            }
        }

        /// <summary>
        /// Decodes with Encoding.Default, so the tool's output must be in the platform's default
        /// encoding.
        /// </summary>
        private string LoadContent(string path)
        {
            using (System.IO.StreamReader reader = new System.IO.StreamReader(path, System.Text.Encoding.Default))
            {
                return reader.ReadToEnd();
            }
        }

        #region -- Path --

        /// <summary>
        /// For example, the executer folder plus "StnRevInf" + ".csv".
        /// </summary>
        private string GetOutputPath()
        {
            return System.IO.Path.Combine(
                GetOutputFolderPath(), outputFile + outputExtension);
        }

        private string GetTargetFile()
        {
            return keyName + targetExtension;
        }

        #endregion
        /// <summary>
        /// Expects Domain and Station child elements under the node at xpath, as in
        /// &lt;RevInfArguments&gt;&lt;Domain&gt;3&lt;/Domain&gt;&lt;Station&gt;5&lt;/Station&gt;&lt;/RevInfArguments&gt;.
        /// Both must parse as int. On any failure both outputs are 0 and the result is false.
        /// </summary>
        private bool GetDomainStation(XmlDocument doc, string xpath, out int domain, out int station)
        {
            domain = 0;
            station = 0;

            if (doc != null)
            {
                XmlNode node = doc.SelectSingleNode(xpath);
                if (node != null)
                {
                    XmlNode dmNode = node.SelectSingleNode("Domain/text()");
                    XmlNode stNode = node.SelectSingleNode("Station/text()");
                    if (dmNode != null && stNode != null
                        && int.TryParse(dmNode.Value, out domain)
                        && int.TryParse(stNode.Value, out station))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        #endregion
    }
}
