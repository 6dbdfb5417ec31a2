/*
 * Serves WCF requests (a new instance per call, calls may run concurrently) for revision, license
 * and PC information about HIS, station PC, station and FCS targets, returning it as XML plus
 * attachment text. Each public method checks the arguments, the client's locality and IDA access
 * rights. It then builds a WCFInfoHolder carrying the PC name, a fresh request ID and add-on
 * revision headers, and passes that holder to every downstream call. Data comes from the broker
 * (PC information, licenses) and from a VP accessor chosen by address (revision XML), and the
 * worst AgentResult among the parts wins. Authentication failures return only an error XML; other
 * exceptions still return whatever data was gathered.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.ServiceModel;
using System.Text;
using System.Xml;
using Welbetor.IA.iPCS.ChronusENG.CIMAccessor;
using Welbetor.IA.iPCS.ChronusENG.CIMAccessor.Accessor;
using Welbetor.IA.iPCS.ChronusENG.CIMAccessor.Accessor.Args;
using Welbetor.IA.iPCS.ChronusENG.CIMAccessor.Accessor.VP;
using Welbetor.IA.iPCS.ChronusENG.CIMAccessor.Accessor.VP.Args;
using Welbetor.IA.iPCS.ChronusENG.CIMAccessor.Accessor.VP.Result;
using Welbetor.IA.iPCS.ChronusENG.CIMAccessor.DataModel;
using Welbetor.IA.iPCS.ChronusENG.CIMAccessor.Result;
using Welbetor.IA.iPCS.ChronusENG.CIMAccessor.Utility;
using Welbetor.IA.iPCS.ChronusENG.CIMAccessor.VP.Result;
using Welbetor.IA.iPCS.ChronusENG.CIMAgent.Core.AccessorService.Accessor;
using Welbetor.IA.iPCS.ChronusENG.CIMAgent.Core.AccessorService.Accessor.Args;
using Welbetor.IA.iPCS.ChronusENG.CIMAgent.Core.AccessorService.Accessor.Result;
using Welbetor.IA.iPCS.ChronusENG.CIMAgent.Core.VP.AccessorService.Accessor;
using Welbetor.IA.iPCS.ChronusENG.CIMAgent.Core.VP.AgentService.Collector;
using Welbetor.IA.iPCS.ChronusENG.CIMAgent.Utility;
using Welbetor.IA.iPCS.ChronusENG.Log;

namespace Welbetor.IA.iPCS.ChronusENG.CIMAgent.Core.VP.AccessorService
{
    /// <summary>
    /// Provided as service by CIMAgent.
    /// </summary>
    [ServiceBehavior(IncludeExceptionDetailInFaults = true, ConcurrencyMode = ConcurrencyMode.Multiple, InstanceContextMode = InstanceContextMode.PerCall)]
    public class CIMAccessorServiceVP : ICIMAccessorServiceVP
    {
        /// <summary>
        /// PC Name.
        /// </summary>
        private static readonly string PCName = Environment.MachineName;

        /// <summary>
        /// Logger.
        /// </summary>
        private ILogger logger;

        /// <summary>
        /// IAgentAccessorFactory(VP).
        /// </summary>
        private IAgentAccessorFactory<ICIMAgentAccessorVP> factoryForCIMAgentVP;

        /// <summary>
        /// ICIMAgentAccessorBroker.
        /// </summary>
        private ICIMAgentAccessorBroker innerAccessor;

        /// <summary>
        /// Initializes a new instance of the <see cref="CIMAccessorServiceVP"/> class.
        /// </summary>
        public CIMAccessorServiceVP()
            : this(null, null)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CIMAccessorServiceVP"/> class.
        /// </summary>
        /// <param name="innerAccessor">ICIMAgentAccessorBroker.</param>
        /// <param name="factoryForCIMAgentVP">IAgentAccessorFactory(VP).</param>
        public CIMAccessorServiceVP(ICIMAgentAccessorBroker innerAccessor = null, IAgentAccessorFactory<ICIMAgentAccessorVP> factoryForCIMAgentVP = null)
        {
            // A null broker falls back to a new CIMAgentAccessorBroker, so the parameterless
            // constructor, which passes nulls, still gets a working instance while callers can
            // inject another implementation.
            if (innerAccessor == null)
            {
                innerAccessor = new CIMAgentAccessorBroker();
            }

            this.innerAccessor = innerAccessor;

            if (factoryForCIMAgentVP == null)
            {
                // A null factory falls back to the shared CIMAgentAccessorFactoryVP.Instance, so
                // every service instance built with defaults resolves VP accessors through the
                // same factory.
                factoryForCIMAgentVP = CIMAgentAccessorFactoryVP.Instance;
            }

            this.factoryForCIMAgentVP = factoryForCIMAgentVP;

            // The logger is requested for this object, so log lines from each per-call instance go
            // through the logger LoggerManager assigns to it.
            logger = LoggerManager.Instance.GetLoggerByObject(this);
        }

        /// <summary>
        /// Service method. Get HISInfo.
        /// </summary>
        /// <param name="args">Argument.</param>
        /// <returns>Return Value and Attachments.</returns>
        public GetHISInfoRetVal GetHISInfo(GetHISInfoArgs args)
        {
            // A null argument fails before the MethodLogger scope opens, so nothing is logged for
            // it and the caller receives the exception rather than an XML result.
            if (args == null)
            {
                throw new ArgumentNullException("args");
            }

            // The MethodLogger scope wraps the whole request; the catch blocks set its Result to
            // the exception message so the scope can report the failure.
            using (MethodLogger methodlog = new MethodLogger(logger, args.ToString(), MethodBase.GetCurrentMethod().Name))
            {
                // The same name is used as the key under which GetRevInfo stores the revision XML
                // in data and as the element name given to StationPCInfoXml.GetXml.
                var xmlName = "HISRevInf";

                // These start empty with a NormalEnd result, so a failure before any merge still
                // yields a response built from empty collections with the error result.
                var result = AgentResult.NormalEnd;
                var attachments = new AttachmentsDictionary();
                IDictionary<EnumIdNamePair<AdditionalDataType>, IDictionary<string, byte[]>> additional = new Dictionary<EnumIdNamePair<AdditionalDataType>, IDictionary<string, byte[]>>();
                var data = new DataDictionary();

                try
                {
                    // The locality check comes before any data gathering, so a rejected client
                    // triggers no broker or accessor calls; whatever it throws goes to the catch
                    // blocks below.
                    innerAccessor.ThrowIfClientIsNotLocal();

                    // A missing permission throws CIMUserAuthenticationException, which the first
                    // catch turns into a bare error XML with no data.
                    this.ThrowIfNoIDAAccessPermission(args.GlobalADProjectID);

                    // Create WCF Information.
                    WCFInfoHolder holder = this.CreateWCFInfoHolder(MethodBase.GetCurrentMethod().Name);

                    // Get PC Information.
                    GetPCInformationRetVal pcInfoVal = innerAccessor.GetPCInformation(CreateArgs(args), holder);
                    // Merge returns a dictionary that is assigned back, so the PC information is
                    // accumulated into data instead of replacing it.
                    data = data.Merge(pcInfoVal.Data);
                    attachments = attachments.Merge(pcInfoVal.Attachments);
                    // Additional data is taken over as a whole from the PC information, because no
                    // later call in this method supplies any.
                    additional = pcInfoVal.AdditionalData;
                    // The PC information result becomes the baseline that the later results are
                    // compared against.
                    result = pcInfoVal.AgentResult;

                    //// Get License.
                    GetLicensesRetVal licenseInfo = innerAccessor.GetLicenses(CreateArgs(args, string.Empty), holder);
                    data = data.Merge(licenseInfo.Data);
                    // GetWorstResult keeps the more severe of the two results, so a license
                    // failure downgrades an otherwise normal response but never upgrades an error.
                    result = AgentResultPriority.GetWorstResult(result, licenseInfo.AgentResult);

                    // The VP accessor is resolved from the agent address string, the same address
                    // that is reported in the response XML.
                    var accessor = factoryForCIMAgentVP.GetAccessor(args.GetAgentAddressString());
                    if (accessor == null)
                    {
                        // A null accessor aborts the request here. PC information and licenses are
                        // already merged, so they still appear in the response, but with an error
                        // result.
                        throw new CIMAgentException(AgentResult.Error, ErrorCodeDetailCIMAgent.InternalError, "vpAccessor is null");
                    }

                    //// Get RevInf.
                    var tmpResult = GetRevInfo(accessor.GetHISInfo, xmlName, attachments, data, holder);
                    // GetRevInfo has already put the revision XML, or an error XML, into data
                    // under xmlName and copied attachments on success; only the result needs
                    // combining here.
                    result = AgentResultPriority.GetWorstResult(result, tmpResult);

                    // Output headers are logged only when every step succeeded, because any
                    // exception skips this line.
                    this.RecordWCFHeaderResult(holder);
                }
                catch (CIMUserAuthenticationException e)
                {
                    logger.Error("GetHISInfo is failed with CIMUserAuthenticationException.", e);
                    methodlog.Result = e.Message;
                    // Authentication failure discards the collected data, attachments and
                    // additional data and returns only an error XML with an empty element name.
                    return new GetHISInfoRetVal(new ErrorXml("StationPCInfo", e.Result).GetXml(string.Empty));
                }
                catch (CIMException e)
                {
                    logger.Error("GetHISInfo is failed with CIMException.", e);
                    methodlog.Result = e.Message;
                    // A CIMException keeps its own result code, and execution falls through to the
                    // normal response so partial data is still returned.
                    result = e.Result;
                }
                catch (Exception e)
                {
                    logger.Error("GetHISInfo is failed with Exception.", e);
                    methodlog.Result = e.Message;
                    // Any other exception is reported as AgentResult.Error, again with the partial
                    // data built so far.
                    result = AgentResult.Error;
                }

                // The response XML is named after xmlName and carries the accumulated data, the
                // agent address and the worst result seen.
                return new GetHISInfoRetVal(new StationPCInfoXml(data, args.GetAgentAddressString(), result).GetXml(xmlName), attachments, additional);
            }
        }

        /// <summary>
        /// Service method. Get StationPCInfo.
        /// </summary>
        /// <param name="args">Argument.</param>
        /// <returns>Return Value and Attachments.</returns>
        public GetStationPCInfoRetVal GetStationPCInfo(GetStationPCInfoArgs args)
        {
            if (args == null)
            {
                throw new ArgumentNullException("args");
            }

            // The proxy address is added to the log text because the revision information for a
            // station PC is fetched through the accessor for that proxy.
            string logMessage = string.Format("{0},Proxy={1}", args.ToString(), args.ProxyIpAddress);
            using (MethodLogger methodlog = new MethodLogger(logger, logMessage, MethodBase.GetCurrentMethod().Name))
            {
                // (Inc. SubItems)
                string xmlName = string.Empty;

                var result = AgentResult.NormalEnd;
                var attachments = new AttachmentsDictionary();
                IDictionary<EnumIdNamePair<AdditionalDataType>, IDictionary<string, byte[]>> additional = new Dictionary<EnumIdNamePair<AdditionalDataType>, IDictionary<string, byte[]>>();
                var data = new DataDictionary();

                try
                {
                    innerAccessor.ThrowIfClientIsNotLocal();

                    this.ThrowIfNoIDAAccessPermission(args.GlobalADProjectID);

                    // Create WCF Information.
                    WCFInfoHolder holder = this.CreateWCFInfoHolder(MethodBase.GetCurrentMethod().Name);

                    // Get PC Information.
                    GetPCInformationRetVal pcInfoVal = innerAccessor.GetPCInformation(CreateArgs(args), holder);
                    // PC information is merged first; its result becomes the baseline for the
                    // worst-result comparisons that follow.
                    data = data.Merge(pcInfoVal.Data);
                    attachments = attachments.Merge(pcInfoVal.Attachments);
                    additional = pcInfoVal.AdditionalData;
                    result = pcInfoVal.AgentResult;

                    // Get License.
                    GetLicensesRetVal licenseInfo = innerAccessor.GetLicenses(CreateArgs(args, string.Empty), holder);
                    // Licenses are requested with an empty target station, which asks at PC level
                    // rather than for a named station.
                    data = data.Merge(licenseInfo.Data);
                    result = AgentResultPriority.GetWorstResult(result, licenseInfo.AgentResult);

                    //// Get RevInf.
                    var tmpResult = this.GetStationPCRevInfo(args, attachments, data, out xmlName, holder);
                    result = AgentResultPriority.GetWorstResult(result, tmpResult);

                    this.RecordWCFHeaderResult(holder);
                }
                catch (CIMUserAuthenticationException e)
                {
                    logger.Error("GetStationPCInfo is failed with CIMUserAuthenticationException.", e);
                    methodlog.Result = e.Message;
                    // As in GetHISInfo, an authentication failure returns only a bare error XML
                    // named "StationPCInfo".
                    return new GetStationPCInfoRetVal(new ErrorXml("StationPCInfo", e.Result).GetXml(string.Empty));
                }
                catch (CIMException e)
                {
                    logger.Error("GetStationPCInfo is failed with CIMException.", e);
                    methodlog.Result = e.Message;
                    // Other CIM failures keep their result code and still return the data merged
                    // so far.
                    result = e.Result;
                }
                catch (Exception e)
                {
                    logger.Error("GetStationPCInfo is failed with Exception.", e);
                    methodlog.Result = e.Message;
                    result = AgentResult.Error;
                }

                // The attachments passed to GetStationPCRevInfo were filled in place, so revision
                // attachments reach this response without being merged again.
                return new GetStationPCInfoRetVal(new StationPCInfoXml(data, args.GetAgentAddressString(), result).GetXml(xmlName), attachments, additional);
            }
        }

        /// <summary>
        /// Service method. Get StationInfo.
        /// </summary>
        /// <param name="args">Argument.</param>
        /// <returns>Return Value.</returns>
        public GetStationInfoRetVal GetStationInfo(GetStationInfoArgs args)
        {
            if (args == null)
            {
                throw new ArgumentNullException("args");
            }

            using (MethodLogger methodlog = new MethodLogger(logger, args.ToString(), MethodBase.GetCurrentMethod().Name))
            {
                // (Inc. SubItems)
                var result = AgentResult.NormalEnd;
                // Attachments and data are filled in place by GetStationRevInfo and then extended
                // by the license merge.
                var attachments = new AttachmentsDictionary();
                var data = new DataDictionary();

                // Common
                string stationName = string.Empty;
                // Both out values start empty, so a failure before GetStationRevInfo assigns them
                // leaves the element name empty in the final XML.
                string xmlName = string.Empty;

                try
                {
                    innerAccessor.ThrowIfClientIsNotLocal();

                    this.ThrowIfNoIDAAccessPermission(args.GlobalADProjectID);

                    // The result is set to NormalEnd before the revision call, which then replaces
                    // it with its own value.
                    result = AgentResult.NormalEnd;

                    // Create WCF Information.
                    WCFInfoHolder holder = this.CreateWCFInfoHolder(MethodBase.GetCurrentMethod().Name);

                    // Revision information must come before licenses because this call produces
                    // the station name used for the license query.
                    result = this.GetStationRevInfo(args, attachments, data, out stationName, out xmlName, holder);

                    //// Get License.
                    GetLicensesRetVal licenseInfo = innerAccessor.GetLicenses(CreateArgs(args, stationName), holder);
                    // Licenses are fetched for the derived station name, for example "STN0102" for
                    // domain 1 and station 2.
                    data = data.Merge(licenseInfo.Data);
                    result = AgentResultPriority.GetWorstResult(result, licenseInfo.AgentResult);

                    this.RecordWCFHeaderResult(holder);
                }
                catch (ArgumentOutOfRangeException)
                {
                    // An unsupported station type, or any other ArgumentOutOfRangeException raised
                    // in the try block, is answered with a NotSupportResult error XML and no data.
                    logger.Error("StationType.{0} is not supported.", args.Type);
                    methodlog.Result = string.Format("StationType.{0} is not supported.", args.Type);
                    return new GetStationInfoRetVal(new ErrorXml("StationInfo", AgentResult.NotSupportResult).GetXml(string.Empty));
                }
                catch (CIMUserAuthenticationException e)
                {
                    logger.Error("GetStationInfo is failed with CIMUserAuthenticationException.", e);
                    methodlog.Result = e.Message;
                    // Authentication failures return a bare error XML named "StationInfo" with no
                    // data or attachments.
                    return new GetStationInfoRetVal(new ErrorXml("StationInfo", e.Result).GetXml(string.Empty));
                }
                catch (CIMException e)
                {
                    logger.Error("GetStationInfo is failed with CIMException.", e);
                    methodlog.Result = e.Message;
                    // A CIMException keeps its result code and falls through to the normal
                    // response built from the partial data.
                    result = e.Result;
                }
                catch (Exception e)
                {
                    logger.Error("GetStationInfo is failed with Exception.", e);
                    methodlog.Result = e.Message;
                    result = AgentResult.Error;
                }

                // The response uses StationInfoXml rather than StationPCInfoXml and carries no
                // additional-data dictionary.
                return new GetStationInfoRetVal(new StationInfoXml(data, args.GetAgentAddressString(), result).GetXml(xmlName), attachments);
            }
        }

        /// <summary>
        /// Service method. Get FCSInfo.
        /// </summary>
        /// <param name="args">Argument.</param>
        /// <returns>Return Value.</returns>
        public GetFCSInfoRetVal GetFCSInfo(GetFCSInfoArgs args)
        {
            if (args == null)
            {
                throw new ArgumentNullException("args");
            }

            using (MethodLogger methodlog = new MethodLogger(logger, args.ToString(), MethodBase.GetCurrentMethod().Name))
            {
                // (Inc. SubItems)
                var result = AgentResult.NormalEnd;
                var attachments = new AttachmentsDictionary();
                var data = new DataDictionary();
                // Common
                string xmlName = "FCSRevInf";

                try
                {
                    innerAccessor.ThrowIfClientIsNotLocal();

                    this.ThrowIfNoIDAAccessPermission(args.GlobalADProjectID);

                    // Create WCF Information.
                    WCFInfoHolder holder = this.CreateWCFInfoHolder(MethodBase.GetCurrentMethod().Name);

                    // The accessor is looked up by the agent address string, as in GetHISInfo and
                    // GetStationInfo.
                    var accessor = factoryForCIMAgentVP.GetAccessor(args.GetAgentAddressString());

                    // The address XML is passed to the accessor as the argument document, and the
                    // returned result becomes the baseline before the license check.
                    result = this.GetRevInfo(accessor.GetFCSInfo, args.GetAddressXmlString(), xmlName, attachments, data, holder);

                    //// Get License.
                    GetLicensesRetVal licenseInfo = innerAccessor.GetLicenses(CreateArgs(args, this.GetStationName(args.GetAddressXmlString(), "FCS")), holder);
                    // The license query above targets the FCS station name built from the same
                    // address XML, for example "FCS0317" for domain 3 and station 17.
                    data = data.Merge(licenseInfo.Data);
                    result = AgentResultPriority.GetWorstResult(result, licenseInfo.AgentResult);

                    this.RecordWCFHeaderResult(holder);
                }
                catch (CIMUserAuthenticationException e)
                {
                    logger.Error("GetFCSInfo is failed with CIMUserAuthenticationException.", e);
                    methodlog.Result = e.Message;
                    // Authentication failures return a bare error XML named "StationInfo", as in
                    // GetStationInfo.
                    return new GetFCSInfoRetVal(new ErrorXml("StationInfo", e.Result).GetXml(string.Empty));
                }
                catch (CIMException e)
                {
                    logger.Error("GetFCSInfo is failed with CIMException.", e);
                    methodlog.Result = e.Message;
                    result = e.Result;
                }
                catch (Exception e)
                {
                    logger.Error("GetFCSInfo is failed with Exception.", e);
                    methodlog.Result = e.Message;
                    result = AgentResult.Error;
                }

                // The FCS response is rendered with StationInfoXml under the fixed "FCSRevInf"
                // name.
                return new GetFCSInfoRetVal(new StationInfoXml(data, args.GetAgentAddressString(), result).GetXml(xmlName), attachments);
            }
        }

        /// <summary>
        /// Throw exception if no IDA Access permission.
        /// </summary>
        /// <param name="projectId">Access project ID.</param>
        private void ThrowIfNoIDAAccessPermission(GlobalADProjectID projectId)
        {
            // Access rights are judged by the broker for the requested project ID; a refusal
            // becomes an AuthenticationError result through the callers' first catch block.
            if (!innerAccessor.HasAccessRights(projectId))
            {
                throw new CIMUserAuthenticationException(AgentResult.AuthenticationError, ErrorCodeDetailCIMAgent.NoIDAAccessPermission, "No IDA Access Permission.");
            }
        }

        #region common

        /// <summary>
        /// Call HISRevInf, and convert result.
        /// </summary>
        /// <param name="revinf">Delegate.</param>
        /// <param name="name">XML name.</param>
        /// <param name="attachments">Attachments.</param>
        /// <param name="data">Data.</param>
        /// <param name="holder">WCF info holder.</param>
        /// <returns>Value of HISRevInf is AgentResult.</returns>
        private AgentResult GetRevInfo(HISRevInfDelegate revinf, string name, IDictionary<string, string> attachments, IDictionary<string, string> data, WCFInfoHolder holder)
        {
            // Initialized because the delegate writes it through an out parameter; it holds either
            // the revision XML or the error text returned alongside a failed result.
            string result = string.Empty;
            IDictionary<string, string> info;

            // The holder is passed through so the accessor call carries the same request ID and
            // headers as the other calls in this request.
            var ret = revinf.Invoke(out result, out info, holder);

            // On any non-normal result the returned text is wrapped into an error XML by the
            // broker, and the attachments from the failed call are ignored.
            if (ret != AgentResult.NormalEnd)
            {
                // other than Normal.
                result = innerAccessor.CreateErrorXml(name, ret, result);
            }
            else
            {
                // On success each returned attachment is added to the caller's dictionary, which
                // the caller then returns in its response.
                foreach (KeyValuePair<string, string> pair in info)
                {
                    attachments.Add(pair);
                }
            }

            // Data always receives an entry under name, either the revision XML or the error XML,
            // so the response carries that element in both cases.
            data.Add(name, result);

            // The raw accessor result is returned so the caller can combine it with the other
            // results by severity.
            return ret;
        }

        /// <summary>
        /// Call StnRevInf, and convert result.
        /// </summary>
        /// <param name="revinf">Delegate.</param>
        /// <param name="arguments">Argument XML.</param>
        /// <param name="name">XML name.</param>
        /// <param name="attachments">Attachments.</param>
        /// <param name="data">Data.</param>
        /// <param name="holder">WCF info holder.</param>
        /// <returns>Value of StnRevInf is AgentResult.</returns>
        private AgentResult GetRevInfo(StnRevInfDelegate revinf, string arguments, string name, IDictionary<string, string> attachments, IDictionary<string, string> data, WCFInfoHolder holder)
        {
            string result = string.Empty;
            IDictionary<string, string> info;

            // The argument XML is logged in full before the call, so the exact input sent to the
            // accessor can be matched against its result in the log.
            this.logger.Info("RevInf Arguments:" + Environment.NewLine + arguments);
            var ret = revinf.Invoke(arguments, out result, out info, holder);

            // Same contract as the parameterless overload: a failure becomes an error XML and its
            // attachments are dropped.
            if (ret != AgentResult.NormalEnd)
            {
                // other than Normal.
                result = innerAccessor.CreateErrorXml(name, ret, result);
            }
            else
            {
                foreach (KeyValuePair<string, string> pair in info)
                {
                    attachments.Add(pair);
                }
            }

            // Data receives an entry under name whether the call succeeded or failed.
            data.Add(name, result);

            return ret;
        }

        #endregion

        #region GetStationPCInfo

        /// <summary>
        /// Get RevInfo(PC).
        /// </summary>
        /// <param name="args">Argument.</param>
        /// <param name="attachments">Attachments.</param>
        /// <param name="data">Data.</param>
        /// <param name="key">XML name.</param>
        /// <param name="holder">WCF info holder.</param>
        /// <returns>Value of GetStationPCRevInfo is AgentResult.</returns>
        private AgentResult GetStationPCRevInfo(GetStationPCInfoArgs args, IDictionary<string, string> attachments, IDictionary<string, string> data, out string key, WCFInfoHolder holder)
        {
            // The accessor is resolved from the proxy IP address, not the agent address used
            // elsewhere.
            var accessor = factoryForCIMAgentVP.GetAccessor(args.ProxyIpAddress);
            // The key is assigned before any branch so the "Station" case returns with an empty
            // element name.
            key = string.Empty;

            if (accessor == null)
            {
                // A null accessor throws here, before the type is inspected, so even an
                // unsupported type reports this error instead.
                throw new CIMAgentException(AgentResult.Error, ErrorCodeDetailCIMAgent.InternalError, "agentAccessorVP is null");
            }

            switch (args.Type)
            {
                // UGS and SIOS share one accessor call and one element name.
                case "UGS":
                case "SIOS":
                    key = "BCVOPCRevInf";
                    return this.GetRevInfo(accessor.GetUGSInfo, args.GetAddressXmlString(), key, attachments, data, holder);
                case "APCS":
                    key = "APCSRevInf";
                    return this.GetRevInfo(accessor.GetAPCSInfo, args.GetAddressXmlString(), key, attachments, data, holder);
                case "GSGW":
                    key = "GSGWRevInf";
                    return this.GetRevInfo(accessor.GetGSGWInfo, args.GetAddressXmlString(), key, attachments, data, holder);
                // "Station" makes no accessor call and returns NotSupportResult, leaving data
                // without a revision entry.
                case "Station":
                    return AgentResult.NotSupportResult;
                default:
                    logger.Error(string.Format("StationPCType.{0} is not supported.", args.Type));
                    // The exception's parameter name is "type"; in GetStationPCInfo this reaches
                    // the general catch and becomes AgentResult.Error.
                    throw new ArgumentOutOfRangeException("type");
            }
        }
        #endregion

        #region GetStationInfo

        /// <summary>
        /// Get RevInfo(Station).
        /// </summary>
        /// <param name="args">Argument.</param>
        /// <param name="attachments">Attachments.</param>
        /// <param name="data">Data.</param>
        /// <param name="name">Station name.</param>
        /// <param name="key">XML name.</param>
        /// <param name="holder">WCF info holder.</param>
        /// <returns>Value of GetStationRevInfo is AgentResult.</returns>
        private AgentResult GetStationRevInfo(GetStationInfoArgs args, IDictionary<string, string> attachments, IDictionary<string, string> data, out string name, out string key, WCFInfoHolder holder)
        {
            // The accessor is resolved from the agent address string for station requests.
            var accessor = factoryForCIMAgentVP.GetAccessor(args.GetAgentAddressString());

            const string Header = "STN";
            key = string.Empty;
            // Error is the default, so a null accessor skips the switch and returns Error with an
            // empty key instead of throwing.
            var result = AgentResult.Error;

            if (accessor != null)
            {
                switch (args.Type)
                {
                    // ABC and AVR share the BCV accessor call and element name.
                    case "ABC":
                    case "AVR":
                        key = "BCVRevInf";
                        result = this.GetRevInfo(accessor.GetBCVInfo, args.GetAddressXmlString(), key, attachments, data, holder);
                        break;
                    case "AW":
                        key = "WANRevInf";
                        result = this.GetRevInfo(accessor.GetWACInfo, args.GetAddressXmlString(), key, attachments, data, holder);
                        break;
                    default:
                        // An unsupported type throws; GetStationInfo catches this and answers with
                        // NotSupportResult.
                        throw new ArgumentOutOfRangeException("type");
                }
            }

            // The station name is computed even when the accessor was null, so the license query
            // in GetStationInfo still gets a target.
            name = this.GetStationName(args.GetAddressXmlString(), Header);

            return result;
        }

        #endregion

        /// <summary>
        /// Builds a name from a prefix and two-digit domain and station numbers read from the
        /// address XML; LoadXml throws XmlException if the text is not well-formed XML.
        /// </summary>
        private string GetStationName(string addressXml, string basename)
        {
            int domain = 0;
            int station = 0;

            var xml = new XmlDocument();
            xml.LoadXml(addressXml);

            // The XPath takes the text of the first Domain element at any depth; a missing element
            // or empty text leaves domain at 0.
            var nodeDomain = xml.SelectSingleNode("//Domain/text()");
            if (nodeDomain != null)
            {
                // Non-numeric text such as "A1" leaves the value at 0 instead of failing the
                // request.
                if (!int.TryParse(nodeDomain.Value, out domain))
                {
                    domain = 0;
                }
            }

            // The Station number is read the same way, with the same fallback to 0.
            var nodeStation = xml.SelectSingleNode("//Station/text()");
            if (nodeStation != null)
            {
                if (!int.TryParse(nodeStation.Value, out station))
                {
                    station = 0;
                }
            }

            // The "00" format pads to at least two digits: prefix "STN", domain 1, station 5 gives
            // "STN0105"; values of 100 or more print in full, so domain 123 gives "STN12305".
            return string.Format("{0}{1:00}{2:00}", basename, domain, station);
        }

        #region Combine of attachments

        /// <summary>
        /// Combine attachments.
        /// </summary>
        /// <param name="key">file key</param>
        /// <param name="attachments">attachments</param>
        /// <param name="modules">module keys</param>
        /// <param name="name">attachments file name</param>
        /// <param name="content">attachments content</param>
        private void CombineAttachments(string key, IDictionary<string, string> attachments, List<string> modules, out string name, out string content)
        {
            // The keys are copied once into a list so CombineModules can search and sort them
            // without touching the dictionary.
            List<string> keys = new List<string>(attachments.Keys);
            string ext = ".txt";
            // The CSV extension is chosen only when "key.csv" exists; otherwise ".txt" is used
            // even if "key.txt" is absent.
            if (keys.Contains(key + ".csv"))
            {
                ext = ".csv";
            }

            // The output name is the key plus the chosen extension, and the base file's content,
            // if present, starts the combined text.
            name = key + ext;
            var sb = new StringBuilder();
            string value;
            if (attachments.TryGetValue(name, out value))
            {
                sb.AppendLine(value);
            }

            // Modules are combined in the order the caller lists them, and within each module in
            // sorted key order.
            foreach (var module in modules)
            {
                CombineModules(attachments, keys, module, ext, sb);
            }

            content = sb.ToString();
        }

        private static void CombineModules(IDictionary<string, string> attachments, List<string> keys, string key, string ext, StringBuilder sb)
        {
            // Matches names that start with module plus "-" and end with the extension: for module
            // "M" and ".txt", "M-1.txt" and "M-b.txt" match, but "M.txt" and "M-1.csv" do not.
            var modules = keys.FindAll(x => x.StartsWith(key + "-") && x.EndsWith(ext));
            // The default string sort orders names textually, so "M-10.txt" sorts before
            // "M-2.txt".
            modules.Sort();
            foreach (var module in modules)
            {
                string value;
                if (attachments.TryGetValue(module, out value))
                {
                    // Text files get a separator line of 80 dashes before each module; CSV content
                    // is appended directly so the rows stay contiguous.
                    if (ext == ".txt")
                    {
                        sb.AppendLine(new string('-', 80));
                    }

                    sb.AppendLine(value);
                }
            }
        }
        #endregion

        #region private functions

        /// <summary>
        /// Create WCF Information.
        /// </summary>
        /// <returns>WCF Information.</returns>
        private WCFInfoHolder CreateWCFInfoHolder(string methodName)
        {
            var holder = new WCFInfoHolder();

            // Every downstream call made with this holder carries the local machine name as a
            // header.
            holder.AddHeaderArgs(WCFInfoHolder.WCFHeader_PC_Name, PCName);

            // A new upper-case GUID per request identifies the call; logging it with the method
            // name lets downstream log entries be tied back to this request.
            var id = Guid.NewGuid().ToString().ToUpper();
            logger.Info(string.Format(CultureInfo.InvariantCulture, "Create RequstID. Method={0}, ID={1}", methodName, id));
            // After these two headers, the add-on revisions are appended and rebuilt with
            // ToDictionary, which throws ArgumentException if a revision key equals an existing
            // header key.
            holder.AddHeaderArgs(WCFInfoHolder.WCFHeader_Request_Id, id);

            // Addition revision
            holder.InputWCFHeader = holder.InputWCFHeader
                .Concat(AgentRevision.AddOnRevisions)
                .ToDictionary(p => p.Key, p => p.Value);

            return holder;
        }

        /// <summary>
        /// Record WCF Header.
        /// </summary>
        /// <param name="holder">WCF Info.</param>
        private void RecordWCFHeaderResult(WCFInfoHolder holder)
        {
            // Each output header group returned by the downstream calls is logged as
            // "[group]key=value,key=value", using invariant culture formatting.
            foreach (var wcfHeader in holder.OutputWCFHeader)
            {
                var headers = wcfHeader.Value.Select(p => string.Format(CultureInfo.InvariantCulture, "{0}={1}", p.Key, p.Value)).ToArray();
                logger.Info(string.Format(CultureInfo.InvariantCulture, "Finish to request. [{0}]{1}", wcfHeader.Key, string.Join(",", headers)));
            }
        }

        /// <summary>
        /// PC information is requested from the agent address with the additional data types the
        /// caller asked for.
        /// </summary>
        private static GetPCInformationArgs CreateArgs(GetStationPCInfoArgs args)
        {
            return new GetPCInformationArgs(args.AgentAddress, args.AdditionalDataTypes);
        }

        /// <summary>
        /// Same mapping for HIS requests, which carry the same agent address and additional data
        /// type fields.
        /// </summary>
        private static GetPCInformationArgs CreateArgs(GetHISInfoArgs args)
        {
            return new GetPCInformationArgs(args.AgentAddress, args.AdditionalDataTypes);
        }

        /// <summary>
        /// Accepts any AgentAccessArgs so all four service methods can share it; an empty
        /// targetStation is what the PC-level callers pass.
        /// </summary>
        private static GetLicensesArgs CreateArgs(AgentAccessArgs args, string targetStation)
        {
            return new GetLicensesArgs(targetStation, args.AgentAddress);
        }

        /// <summary>
        /// Return Value of HISRevInf.
        /// </summary>
        /// <param name="xml">Output XML.</param>
        /// <param name="attachments">Attachments.</param>
        /// <param name="holder">WCF Information.</param>
        /// <returns>Result.</returns>
        private delegate AgentResult HISRevInfDelegate(out string xml, out IDictionary<string, string> attachments, WCFInfoHolder holder);

        /// <summary>
        /// Return Value of StnRevInf.
        /// </summary>
        /// <param name="arguments">Input XML.</param>
        /// <param name="xml">Output XML.</param>
        /// <param name="attachments">Attachments.</param>
        /// <param name="holder">WCF Information.</param>
        /// <returns>Result.</returns>
        private delegate AgentResult StnRevInfDelegate(string arguments, out string xml, out IDictionary<string, string> attachments, WCFInfoHolder holder);

        #endregion
    }
}
