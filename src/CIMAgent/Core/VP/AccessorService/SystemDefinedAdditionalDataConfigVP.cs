/*
 * Builds a fixed additional-data configuration that names one executable to run and one file to
 * collect, with the product top folder put into every {0} placeholder. The constructor formats the
 * template once and parses it into the inherited doc. Each Get...Config accessor then returns the
 * outer XML of one section, found by a path relative to the document. The performance counter and
 * registry sections are empty, so their accessors return only the empty element.
 */
using System.Xml;
using Welbetor.IA.iPCS.ChronusENG.CIMAccessor.DataModel;
using Welbetor.IA.iPCS.ChronusENG.CIMAgent.Core.VP.AgentService.Collector;
using Welbetor.IA.iPCS.ChronusENG.CIMAgent.Core.AddOn;

namespace Welbetor.IA.iPCS.ChronusENG.CIMAgent.Core.VP.AccessorService
{
    public class SystemDefinedAdditionalDataConfigVP : AdditionalDataConfig
    {
        /// <summary>
        /// Each path starts at the document node, so its first step matches the root element and
        /// its second step matches one section.
        /// </summary>
        private readonly string XPath_AddData_Executables = "AdditionalData/Executables";
        private readonly string XPath_AddData_Files = "AdditionalData/Files";
        private readonly string XPath_AddData_PerformanceCounters = "AdditionalData/PerformanceCounters";
        private readonly string XPath_AddData_Registries = "AdditionalData/Registries";

        private readonly string ConfigurationXML = "";
        /// <summary>
        /// Both {0} placeholders get the same root folder, so a root of C:\VP gives
        /// C:\VP\tool\vhpload.exe and C:\VP\CAMS\ServerConfig.xml. Because the template goes
        /// through string.Format, any literal brace added here must be doubled.
        /// </summary>
        private readonly string ConfigurationXMLBase = @"<?xml version=""1.0"" encoding=""utf-8""?>
                <AdditionalData ProductName=""ProductName1"">
                    <Executables>
                        <Executable>
                            <Target>
                                <ExePath>{0}\tool\vhpload.exe</ExePath>
                                <Argument></Argument>
                            </Target>
                            <Result Output=""stdout"">
                                <Key>VP_vhpload.txt</Key>
                            </Result>
                        </Executable>
                    </Executables>
                    <Files>
                        <File>
                            <Target>
                                <FilePath>{0}\CAMS\ServerConfig.xml</FilePath>
                            </Target>
                            <Result>
                                <Key>ServerConfig.xml</Key>
                            </Result>
                        </File>
                    </Files>
                    <PerformanceCounters>
                    </PerformanceCounters>
                    <Registries>
                    </Registries>
                </AdditionalData> ";

        #region constructor

        public SystemDefinedAdditionalDataConfigVP()
            : base()
        {
            this.rootFolderPath = ProductCollectorVP.GetVPTopFolder();
            // Formatting has to happen before LoadXml, because the parsed document must hold the
            // final paths that the accessors return.
            ConfigurationXML = string.Format(System.Globalization.CultureInfo.InvariantCulture, ConfigurationXMLBase, rootFolderPath);
            doc = new XmlDocument();
            doc.LoadXml(ConfigurationXML);
            // Tags this configuration as the system-defined kind of additional data.
            this.additionalDataTypePair = new EnumIdNamePair<AdditionalDataType>(AdditionalDataType.SystemDefined);
        }

        #endregion

        #region public method

        public override string GetRootFolderPath()
        {
            return rootFolderPath;
        }

        public override string GetExcecutableConfig()
        {
            // The template always contains this section, so the node is found and the result is
            // the whole <Executables> element with its children.
            return doc.SelectSingleNode(XPath_AddData_Executables).OuterXml;
        }

        public override string GetFileConfig()
        {
            return doc.SelectSingleNode(XPath_AddData_Files).OuterXml;
        }

        public override string GetPerformanceCounterConfig()
        {
            return doc.SelectSingleNode(XPath_AddData_PerformanceCounters).OuterXml;
        }

        public override string GetRegistryConfig()
        {
            return doc.SelectSingleNode(XPath_AddData_Registries).OuterXml;
        }

        #endregion public method
    }
}
