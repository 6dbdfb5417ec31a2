/*
 * Serves the VP revision-information requests over WCF. Each public operation logs itself, enters
 * a CIMAgentServiceLock and rewrites the WCF header. It then checks the calling method's
 * SupportedRevisionAttributeVP against the product revision and RevInf flag, and hands its
 * arguments to a revision-information collector that the VP collector factory builds for the
 * current revision. Results come back through out parameters as XML plus a string-to-string
 * attachment map, with an AgentResult status, and any exception inside the lock is turned by
 * HandleException into a status and exception XML instead of a fault. The revision and the flag
 * are held in fields, read at construction and again on every support check. The service behavior
 * makes one shared instance and lets WCF run one call at a time on it, so these fields and the
 * header reader-writer are not used by two requests at once.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Security.Permissions;
using System.ServiceModel;
using System.Xml;
using System.Xml.XPath;
using Welbetor.IA.iPCS.ChronusENG.CIMAccessor;
using Welbetor.IA.iPCS.ChronusENG.CIMAccessor.Utility;
using Welbetor.IA.iPCS.ChronusENG.CIMAgent.Core.AgentService;
using Welbetor.IA.iPCS.ChronusENG.CIMAgent.Core.AgentService.Collector;
using Welbetor.IA.iPCS.ChronusENG.CIMAgent.Core.VP.AgentService.Collector;
using Welbetor.IA.iPCS.ChronusENG.CIMAgent.Core.VP.AgentService.Collector.RevInf;
using Welbetor.IA.iPCS.ChronusENG.CIMAgent.Utility.XML;
using Welbetor.IA.iPCS.ChronusENG.Log;

namespace Welbetor.IA.iPCS.ChronusENG.CIMAgent.Core.VP.AgentService
{
    /// <summary>
    /// CIMAgent WCF Service for VP
    /// </summary>
    [ServiceBehavior(
        IncludeExceptionDetailInFaults = true,
        ConcurrencyMode = ConcurrencyMode.Single,
        InstanceContextMode = InstanceContextMode.Single)]

    public class CIMAgentServiceVP : ICIMAgentServiceVP
    {
        /// <summary>
        /// Logger
        /// </summary>
        private ILogger logger = null;
        /// <summary>
        /// Collector Factory for common
        /// </summary>
        private ICollectorFactory commonFactory = null;
        /// <summary>
        /// Collector factory for VP
        /// </summary>
        private ICollectorFactoryVP factory = null;
        /// <summary>
        /// WCF header access
        /// </summary>
        private IWCFHeaderRW wcfHeaderRW = null;
        /// <summary>
        /// RevInf VP revision
        /// </summary>
        private string revisionVP = string.Empty;
        /// <summary>
        /// Is enable RevInf VP
        /// </summary>
        private bool isEnableRevInfVP = false;
        /// <summary>
        /// Initializes a new instance of the <see cref="CIMAgentServiceVP"/> class.
        /// </summary>
        public CIMAgentServiceVP() : this(null, null, null) { }

        /// <summary>
        /// Initializes a new instance of the <see cref="CIMAgentServiceVP"/> class.
        /// </summary>
        public CIMAgentServiceVP(ICollectorFactoryVP factory = null, ICollectorFactory commonFactory = null, IWCFHeaderRW wcfHeaderRW = null)
        {
            // Any dependency not passed in falls back to a concrete default; the parameterless
            // constructor passes three nulls, so it always gets CollectorFactoryVP,
            // CollectorFactory and a WCFHeaderRW built with null.
            if (factory == null) factory = new CollectorFactoryVP();
            if (commonFactory == null) commonFactory = new CollectorFactory();
            if (wcfHeaderRW == null) wcfHeaderRW = new WCFHeaderRW(null);

            this.factory = factory;
            this.commonFactory = commonFactory;
            this.wcfHeaderRW = wcfHeaderRW;
            // The logger is resolved for this object through LoggerManager, and it is the one used
            // by every MethodLogger and by HandleException.
            this.logger = LoggerManager.Instance.GetLoggerByObject(this);

            // Must stay after the factory assignment, because SetRevisions asks this.factory for
            // the product collector and would find it null if moved above it.
            SetRevisions(); // initialize revision and add-on revision
        }

        /// <summary>
        /// GetHISInfo
        /// </summary>
        /// <param name="xml">XML</param>
        /// <param name="attachments">attachments</param>
        /// <returns>AgentResult</returns>
        [SupportedRevisionAttributeVP("", true)]
        [PrincipalPermission(SecurityAction.Demand, Role = @"ADS_AGENT")]
        public AgentResult GetHISInfo(out string xml, out IDictionary<string, string> attachments)
        {
            // The MethodLogger wraps the whole call, including the catch, so the message set on
            // its Result in the catch is in place before the using ends.
            using (var methodLogger = new MethodLogger(logger, MethodInfo.GetCurrentMethod().Name))
            {
                // The out parameters get values before the try, so they are assigned on every
                // path; the collector call overwrites both on success and HandleException
                // overwrites xml on failure.
                xml = string.Empty;
                attachments = new Dictionary<string, string>();

                try { 
                    // Everything that touches headers, revisions and collectors runs inside this
                    // lock object's using block, which disposes it when the block is left by
                    // return or by exception.
                    using (new CIMAgentServiceLock())
                    {
                        // The header is rewritten before the support check, so a rejected request
                        // still has its response header written.
                        this.ReadWriteWCFHeader(MethodInfo.GetCurrentMethod().Name);

                        // IsSupported inspects the attributes of the method that calls it and
                        // re-reads the revision; a false answer becomes a CIMAgentException with
                        // ERROR, which the catch below turns into an ERROR result and exception
                        // XML.
                        if (this.IsSupported() == false) throw new CIMAgentException(AgentResult.ERROR, ErrorCodeDetailCIMAgent.NoLicense2ExecuteRevInfVP, "CIM Agent rejects the request because of no required license or not supported request.");
                        
                    // HIS takes no arguments, so an empty argument string is passed; revisionVP
                    // here is the value IsSupported has just re-read.
                    return factory.GetHISRevInfCollector(this.revisionVP).GetInfo("", out xml, out attachments);

                    } // using (CIMAgentServiceLock())
                } 
                catch (Exception e)
                {
                    // Only the message is kept on the method logger; the full exception goes to
                    // HandleException for logging and for the XML sent back.
                    methodLogger.Result = e.Message;
                    return HandleException(e, MethodInfo.GetCurrentMethod().Name, out xml);
                } // try-catch
            } // using (MethodLogger())
        }

        /// <summary>
        /// GetFCSInfo
        /// </summary>
        /// <param name="xml"></param>
        /// <param name="attachments"></param>
        /// <returns></returns>
        [SupportedRevisionAttributeVP("", true)]
        [PrincipalPermission(SecurityAction.Demand, Role = @"ADS_AGENT")]
        public AgentResult GetFCSInfo(string arguments, out string xml, out IDictionary<string, string> attachments)
        {
            using (var methodLogger = new MethodLogger(logger, MethodInfo.GetCurrentMethod().Name))
            {
                // Unlike the other operations, attachments starts as null and xml is set only
                // inside the try, so on an exception path the caller gets null attachments.
                attachments = null;
                try
                {
                    using (new CIMAgentServiceLock())
                    {
                        this.ReadWriteWCFHeader(MethodInfo.GetCurrentMethod().Name);

                        // Only this operation logs its raw arguments, at Info level.
                        logger.Info("Arguments:\r\n" + arguments);

                        xml = string.Empty;

                        if (this.IsSupported() == false) throw new CIMAgentException(AgentResult.ERROR, ErrorCodeDetailCIMAgent.NoLicense2ExecuteRevInfVP, "CIM Agent rejects the request because of no required license or not supported request.");
                        
                        // The status is held rather than returned at once, so the returned XML can
                        // be checked first.
                        var functionResult = factory.GetFCSRevInfCollector(this.revisionVP).GetInfo(arguments, out xml, out attachments);
                        // The check runs only for an OK result with non-empty XML; WARN, INFO and
                        // ERROR results, and empty XML, pass through unchecked.
                        if (functionResult == AgentResult.OK && !string.IsNullOrEmpty(xml))
                        {
                            // For Reformat xml
                            var doc = new XmlDocument();
                            // Parsing is the check: malformed XML makes LoadXml throw an
                            // XmlException, which the catch turns into ERROR with InternalError
                            // detail, replacing xml with exception XML even though the collector
                            // reported OK. The parsed document is not written back, so xml is
                            // returned as the collector produced it.
                            doc.LoadXml(xml);
                            // The result of MoveToFirstChild is discarded; this line only walks
                            // into the parsed document.
                            doc.CreateNavigator().MoveToFirstChild();   // Check xml format
                        }

                        return functionResult;

                    } // using (CIMAgentServiceLock())
                }
                catch (Exception e)
                {
                    methodLogger.Result = e.Message;
                    // HandleException assigns xml itself, which is what lets xml count as assigned
                    // on this path although it was first set inside the try.
                    return HandleException(e, MethodInfo.GetCurrentMethod().Name, out xml);
                }
            }
        }

        /// <summary>
        /// GetBCVInfo
        /// </summary>
        /// <param name="xml"></param>
        /// <param name="attachments"></param>
        /// <returns></returns>
        [SupportedRevisionAttributeVP("", true)]
        [PrincipalPermission(SecurityAction.Demand, Role = @"ADS_AGENT")]
        public AgentResult GetBCVInfo(string arguments, out string xml, out IDictionary<string, string> attachments)
        {
            using (var methodLogger = new MethodLogger(logger, MethodInfo.GetCurrentMethod().Name))
            {
                xml = string.Empty;
                attachments = new Dictionary<string, string>();

                try
                {
                    using (new CIMAgentServiceLock())
                    {
                        this.ReadWriteWCFHeader(MethodInfo.GetCurrentMethod().Name);

                        if (this.IsSupported() == false) throw new CIMAgentException(AgentResult.ERROR, ErrorCodeDetailCIMAgent.NoLicense2ExecuteRevInfVP, "CIM Agent rejects the request because of no required license or not supported request.");
                        
                        // Same flow as GetHISInfo, but the caller's arguments go to the BCV
                        // collector for the current revision.
                        return factory.GetBCVRevInfCollector(this.revisionVP).GetInfo(arguments, out xml, out attachments);
                    } // using (CIMAgentServiceLock())
                }
                catch (Exception e)
                {
                    methodLogger.Result = e.Message;
                    return HandleException(e, MethodInfo.GetCurrentMethod().Name, out xml);
                } // try-catch
            } // using(MethodLogger())
        }

        /// <summary>
        /// GetAPCSInfo
        /// </summary>
        /// <param name="xml"></param>
        /// <param name="attachments"></param>
        /// <returns></returns>
        [SupportedRevisionAttributeVP("", true)]
        [PrincipalPermission(SecurityAction.Demand, Role = @"ADS_AGENT")]
        public AgentResult GetAPCSInfo(string arguments, out string xml, out IDictionary<string, string> attachments)
        {
            using (var methodLogger = new MethodLogger(logger, MethodInfo.GetCurrentMethod().Name))
            {
                xml = string.Empty;
                attachments = new Dictionary<string, string>();

                try
                {
                    using (new CIMAgentServiceLock())
                    {
                        this.ReadWriteWCFHeader(MethodInfo.GetCurrentMethod().Name);

                        if (this.IsSupported() == false) throw new CIMAgentException(AgentResult.ERROR, ErrorCodeDetailCIMAgent.NoLicense2ExecuteRevInfVP, "CIM Agent rejects the request because of no required license or not supported request.");
                        
                        // Arguments pass straight through to the APCS collector, and its status,
                        // XML and attachments are returned unchanged.
                        return factory.GetAPCSRevInfCollector(this.revisionVP).GetInfo(arguments, out xml, out attachments);

                    } // using (CIMAgentServiceLock())
                }
                catch (Exception e)
                {
                    methodLogger.Result = e.Message;
                    return HandleException(e, MethodInfo.GetCurrentMethod().Name, out xml);
                } // try-catch
            } // using(MethodLogger())
        }

        /// <summary>
        /// GetGSGWInfo
        /// </summary>
        /// <param name="xml"></param>
        /// <param name="attachments"></param>
        /// <returns></returns>
        [SupportedRevisionAttributeVP("", true)]
        [PrincipalPermission(SecurityAction.Demand, Role = @"ADS_AGENT")]
        public AgentResult GetGSGWInfo(string arguments, out string xml, out IDictionary<string, string> attachments)
        {
            using (var methodLogger = new MethodLogger(logger, MethodInfo.GetCurrentMethod().Name))
            {
                xml = string.Empty;
                attachments = new Dictionary<string, string>();
                try
                {
                    using (new CIMAgentServiceLock())
                    {
                        this.ReadWriteWCFHeader(MethodInfo.GetCurrentMethod().Name);

                        if (this.IsSupported() == false) throw new CIMAgentException(AgentResult.ERROR, ErrorCodeDetailCIMAgent.NoLicense2ExecuteRevInfVP, "CIM Agent rejects the request because of no required license or not supported request.");
                            
                        // Arguments pass straight through to the GSGW collector, and its status,
                        // XML and attachments are returned unchanged.
                        return factory.GetGSGWRevInfCollector(this.revisionVP).GetInfo(arguments, out xml, out attachments);

                    } // using (CIMAgentServiceLock())
                }
                catch (Exception e)
                {
                    methodLogger.Result = e.Message;
                    return HandleException(e, MethodInfo.GetCurrentMethod().Name, out xml);
                } // try-catch
            } // using(MethodLogger())
        }

        /// <summary>
        /// GetWACInfo
        /// </summary>
        /// <param name="xml"></param>
        /// <param name="attachments"></param>
        /// <returns></returns>
        [SupportedRevisionAttributeVP("", true)]
        [PrincipalPermission(SecurityAction.Demand, Role = @"ADS_AGENT")]
        public AgentResult GetWACInfo(string arguments, out string xml, out IDictionary<string, string> attachments)
        {
            using (var methodLogger = new MethodLogger(logger, MethodInfo.GetCurrentMethod().Name))
            {
                xml = string.Empty;
                attachments = new Dictionary<string, string>();

                try
                {
                    using (new CIMAgentServiceLock())
                    {
                        this.ReadWriteWCFHeader(MethodInfo.GetCurrentMethod().Name);

                        if (this.IsSupported() == false) throw new CIMAgentException(AgentResult.ERROR, ErrorCodeDetailCIMAgent.NoLicense2ExecuteRevInfVP, "CIM Agent rejects the request because of no required license or not supported request.");
                        
                        // This operation is served by the WAN collector from the factory.
                        return factory.GetWANRevInfCollector(this.revisionVP).GetInfo(arguments, out xml, out attachments);

                    } // using (CIMAgentServiceLock())
                }
                catch (Exception e)
                {
                    methodLogger.Result = e.Message;
                    return HandleException(e, MethodInfo.GetCurrentMethod().Name, out xml);
                } // try-catch
            } // using(MethodLogger())
        }

        /// <summary>
        /// GetUGSInfo
        /// </summary>
        /// <param name="xml"></param>
        /// <param name="attachments"></param>
        /// <returns></returns>
        [SupportedRevisionAttributeVP("", true)]
        [PrincipalPermission(SecurityAction.Demand, Role = @"ADS_AGENT")]
        public AgentResult GetUGSInfo(string arguments, out string xml, out IDictionary<string, string> attachments)
        {
            using (var methodLogger = new MethodLogger(logger, MethodInfo.GetCurrentMethod().Name))
            {
                xml = string.Empty;
                attachments = new Dictionary<string, string>();

                try
                {
                    using (new CIMAgentServiceLock())
                    {
                        this.ReadWriteWCFHeader(MethodInfo.GetCurrentMethod().Name);

                        if (this.IsSupported() == false) throw new CIMAgentException(AgentResult.ERROR, ErrorCodeDetailCIMAgent.NoLicense2ExecuteRevInfVP, "CIM Agent rejects the request because of no required license or not supported request.");
                        
                        // This operation is served by the BCV OPC collector from the factory.
                        return factory.GetBCVOPCRevInfCollector(this.revisionVP).GetInfo(arguments, out xml, out attachments);
                    } // using (CIMAgentServiceLock())
                }
                catch (Exception e)
                {
                    methodLogger.Result = e.Message;
                    return HandleException(e, MethodInfo.GetCurrentMethod().Name, out xml);
                } // try-catch
            } // using(MethodLogger())
        }

        #region Private Method

        /// <summary>
        /// SetRevisions
        /// </summary>
        private void SetRevisions()
        {
            // A fresh product collector is requested on each call, so both fields reflect the
            // product state at the moment SetRevisions runs.
            var productCollector = factory.GetProductCollector();

            // revisionVP is the string later handed to every collector factory method and to the
            // attribute check.
            this.revisionVP = productCollector.GetProductRevision();
            // isEnableRevInfVP is the second input to SupportedRevisionAttributeVP.IsSupported.
            this.isEnableRevInfVP = productCollector.IsSupportedRevInf();
        }

        #region Common

        /// <summary>
        /// GetValue
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="doc">Instance of xmldocument</param>
        /// <param name="xpath">XPath</param>
        /// <param name="defaultValue">default value for result</param>
        /// <returns>Result(return default value when not found specified element or catched exception)</returns>
        private T GetValue<T>(XmlDocument doc, string xpath, T defaultValue)
        {
            // Every failure path returns defaultValue: a null document, no node for the XPath, a
            // value the type converter rejects, or any exception, including an invalid XPath,
            // which the empty catch swallows.
            try
            {
                if (doc != null)
                {
                    var node = doc.SelectSingleNode(xpath);
                    if (node != null)
                    {
                        // The converter comes from TypeDescriptor for T; for example
                        // GetValue<int>(doc, "//A/@N", -1) returns 12 when the attribute is "12"
                        // and -1 when it is "x", because IsValid rejects "x" before any
                        // conversion.
                        var tc = System.ComponentModel.TypeDescriptor.GetConverter(typeof(T));

                        if (tc != null && tc.IsValid(node.Value))
                        {
                            return (T)tc.ConvertFromString(node.Value);
                        }
                    } // if (node != null)
                } // if (doc != null)
            }
            catch
            { }

            return defaultValue;
        }

        /// <summary>
        /// IsSupported
        /// </summary>
        /// <returns></returns>
        private bool IsSupported()
        {
            // Frame 1 of a new stack trace is the method that called IsSupported, so that method's
            // SupportedRevisionAttributeVP decides the answer. IsSupported must therefore be
            // called directly from the attributed operation: called from another helper, the frame
            // would point at that helper, find no attribute and return true.
            var attrs = Attribute.GetCustomAttributes(new StackTrace(true).GetFrame(1).GetMethod(), typeof(SupportedRevisionAttributeVP));

            // A calling method without the attribute is treated as supported, and the revisions
            // are not re-read.
            if (attrs.Length != 0)
            {
                // Revisions are re-read on every check, so a license or revision change after
                // construction is seen by the next request, and the collector call that follows
                // uses the new revisionVP.
                this.SetRevisions(); // re-read data

                // Only the first attribute found is consulted.
                if (((SupportedRevisionAttributeVP)attrs[0]).IsSupported(this.revisionVP, this.isEnableRevInfVP) == false)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Get content from IDictionary
        /// </summary>
        /// <param name="attachments"></param>
        /// <param name="key"></param>
        /// <returns></returns>
        private string GetContent(IDictionary<string, string> attachments, string key)
        {
            string result;
            // A null map and a missing key both give an empty string, so callers cannot tell an
            // absent key from a key mapped to an empty string.
            if (attachments != null && attachments.TryGetValue(key, out result))
            {
                return result;
            }
            return string.Empty;
        }

        /// <summary>
        /// Get IO module info
        /// </summary>
        /// <param name="arguments"></param>
        /// <param name="attachments"></param>
        /// <param name="navigator">XPath navigator</param>
        /// <param name="moduleAccess">IRevInfCollector</param>
        private void GetIOMInfo(string arguments, IDictionary<string, string> attachments, XPathNavigator navigator, IRevInfCollector moduleAccess)
        {
            XmlDocument doc = new XmlDocument();
            // arguments must be well-formed XML, since LoadXml throws otherwise.
            doc.LoadXml(arguments);

            // Every child element of any Modules element is one module, and its element name
            // becomes the IO Type in the argument built for it.
            var moduleNodes = doc.SelectNodes(@"//Modules/*");
            foreach (XmlNode node in moduleNodes)
            {
                IDictionary<string, string> keyValuePairsModule;
                string moduleInfo;

                // Each module is queried separately, with its own RevInfArgument document built
                // from the node's attributes.
                var moduleArg = CreateModuleArguments(node);
                AgentResult funcResult = moduleAccess.GetInfo(moduleArg, out moduleInfo, out keyValuePairsModule);

                // Modules whose collector returns anything other than OK or WARN are skipped:
                // nothing is appended and their attachments are dropped.
                if (funcResult == AgentResult.OK || funcResult == AgentResult.WARN)
                {
                    if (!string.IsNullOrEmpty(moduleInfo))
                    {
                        // The module's XML fragment is appended as a new child under the
                        // navigator's current node, so results build up in module order.
                        navigator.AppendChild(moduleInfo);
                    }

                    foreach (var item in keyValuePairsModule)
                    {
                        // Entries are added one by one; if attachments is a Dictionary, a key
                        // already added by an earlier module throws ArgumentException and ends the
                        // loop.
                        attachments.Add(item);
                    }
                }
            } // foreach (XmlNode node in moduleNodes)
        }

        /// <summary>
        /// Create module arguments
        /// </summary>
        /// <param name="node"></param>
        /// <returns></returns>
        private string CreateModuleArguments(XmlNode node)
        {
            string xml = null;

            // The argument is a RevInfArgument element carrying this agent's revision, host name
            // and local time, with one nested IO element describing the module.
            using (IXmlWriterWithEncoding writer = new XmlWriterWithEncoding())
            {
                // Start Document
                writer.WriteStartElement("RevInfArgument");
                writer.WriteAttributeString("Revision", AgentRevisionVP.Revision);
                writer.WriteAttributeString("ComputerName", System.Net.Dns.GetHostName());
                // The sortable "s" form has no offset, so the "%K" form is appended, which for
                // local time adds the offset such as +09:00, giving a local timestamp with its
                // offset.
                writer.WriteAttributeString("DateTime", string.Format("{0}{1}", DateTime.Now.ToString("s"), DateTime.Now.ToString("%K")));
                writer.WriteStartElement("IO");
                // Type is the module element's name, for example NIU for an NIU element.
                writer.WriteAttributeString("Type", node.Name);

                // Each WriteAttribute copies one source attribute under a new name, such as
                // DomainNumber to Domain and NodeNumber to Node, and writes nothing when the
                // source attribute is absent.
                WriteAttribute("Name", @"@Name", node, writer);
                WriteAttribute("Domain", @"@DomainNumber", node, writer);
                WriteAttribute("Station", @"@StationNumber", node, writer);
                WriteAttribute("ModuleType", @"@ModuleType", node, writer);
                WriteAttribute("Train", @"@Train", node, writer);
                WriteAttribute("Node", @"@NodeNumber", node, writer);
                WriteAttribute("Unit", @"@UnitNumber", node, writer);
                // NIU nodes have no slot number; their Position is mapped to a fixed slot instead.
                if (node.Name == @"NIU")
                {   // for NIU
                	XmlNode slotNode = node.SelectSingleNode(@"@Position");
                	if (slotNode != null)
                	{
                		// Position L gives Slot 25 and R gives Slot 26; any other value, or no
                		// Position attribute, leaves Slot out.
                		switch(slotNode.Value)
                		{
                		case "L":
                			writer.WriteAttributeString("Slot", "25");
                			break;
                		case "R":
                			writer.WriteAttributeString("Slot", "26");
                			break;
                		default:
                			break;
                		}
	                }
                }
                else
                {
	                // All other module types copy SlotNumber into Slot as it stands.
	                WriteAttribute("Slot", @"@SlotNumber", node, writer);
                }
                WriteAttribute("Terminal", @"@TerminalNumber", node, writer);
                WriteAttribute("DisplayType", @"@DisplayType", node, writer);

                // End Document
                writer.WriteEndElement();
                // The two end calls close IO and then RevInfArgument, in that order.
                writer.WriteEndElement();
                writer.Close();
                // The text is taken only after both elements are ended and the writer is closed,
                // so it holds the complete argument document.
                xml = writer.ToString();
            }

            return xml;
        }

        /// <summary>
        /// Write attribute for node
        /// </summary>
        /// <param name="name">Attribute name</param>
        /// <param name="xpath">xpath</param>
        /// <param name="node">XmlNode</param>
        /// <param name="writer">XmlTextWriter</param>
        private void WriteAttribute(string name, string xpath, XmlNode node, IXmlWriterWithEncoding writer)
        {
            // xpath is evaluated relative to node, so "@Name" selects that node's own Name
            // attribute.
            XmlNode item = node.SelectSingleNode(xpath);
            if (item != null)
            {
                writer.WriteAttributeString(name, item.Value);
            }
        }

        /// <summary>
        /// Read WCF header and Write WCF header
        /// </summary>
        /// <param name="methodName"></param>
        /// <returns></returns>
        private WCFInfoHolder ReadWriteWCFHeader(string methodName)
        {
            // Read Header.
            var holder = new WCFInfoHolder();
            // A new holder is installed on the shared reader-writer for each call, so header
            // values from a previous request are not reused in this holder.
            this.wcfHeaderRW.WCFHeaderInfo = holder;

            this.wcfHeaderRW.ReadHeaderToWCFHolder(methodName, true);

            #region 独自の戻りヘッダ。

            // Set PCName in WCFHeader.
            holder.AddHeaderArgs(WCFInfoHolder.WCFHeader_PC_Name, PCName);

            #region Revision and AddOnRevision for Response File

            // The RequestId stored in the output header under this method's name is copied into
            // the input header; indexing by methodName needs an entry for this method.
            holder.InputWCFHeader[WCFInfoHolder.WCFHeader_Request_Id] = holder.OutputWCFHeader[methodName][WCFInfoHolder.WCFHeader_Request_Id]; // Set RequestId for Reading Response File
            // The add-on revisions are merged into the input header through ToDictionary, which
            // throws ArgumentException if one of their keys is already present there.
            holder.InputWCFHeader = holder.InputWCFHeader.Concat(AgentRevision.AddOnRevisions).ToDictionary(p => p.Key, p => p.Value);

            #endregion

            #endregion

            // Write header.
            this.wcfHeaderRW.WriteHeaderByWCFHolder(methodName);
            // The holder is read back from the reader-writer rather than from the local, and the
            // operations ignore this return value.
            return this.wcfHeaderRW.WCFHeaderInfo;
        }

        /// <summary>
        /// HandleException
        /// </summary>
        /// <param name="e"></param>
        /// <returns></returns>
        private AgentResult HandleException(Exception e, string methodName, out string xml)
        {
            // ERROR is the result unless the exception is a CIMAgentException carrying its own.
            AgentResult result = AgentResult.ERROR;    // Force Error

            // Error catch tanni wa method. CAN'T RETURN EXCEPTION

            if (e is CIMAgentException)
            {
                // The exception's own Result both picks the log level and is returned, so a
                // collector can end a call as WARN or INFO by throwing.
                result = ((CIMAgentException)e).Result;
                switch(result)
                {
                case AgentResult.WARN:
                    logger.Warn(string.Format("{0} returned {1} status.", methodName, AgentResult.WARN), e);
                    break;
                case AgentResult.INFO:
                    logger.Info(string.Format("{0} returned {1} status.", methodName, AgentResult.INFO), e);
                    break;
                default:
                    // ERROR and every other result are logged at error level.
                    logger.Error(string.Format("{0} returned {1} status.", methodName, result), e);
                    break;
                }
                
                // The XML built from the exception is what the caller receives in place of
                // collector output; for the license rejection in the operations it carries
                // NoLicense2ExecuteRevInfVP.
                xml = ExceptionXml.CreateExceptionXml((CIMAgentException)e, methodName);
            }
            else
            {
                // 上記以外のエラー
                logger.Error(string.Format("{0} occurred Exception.", methodName), e);
                // Any other exception, such as an XmlException from the FCS check, becomes ERROR
                // with InternalError detail.
                xml = ExceptionXml.CreateExceptionXml(e, methodName, result, ErrorCodeDetailCIMAgent.InternalError);
            }
            // The status is returned rather than rethrown, so callers get a result and XML instead
            // of a fault.
            return result;
        }

        /// <summary>
        /// PCName
        /// </summary>
        private static readonly string PCName = Environment.MachineName;

        #endregion

        #endregion
    }
}
