/*
 * Runs the accessor and agent services over net.tcp on this machine and calls them as a client
 * would. Hosts registers the add-on, opens the agent service and then the accessor service, and
 * hands out a channel to the accessor. Each networked test opens one Hosts inside a VPInstallation
 * and disposes both at the end. Two tests use no network: one gives the accessor service a broker
 * that denies access, and the other drives the agent accessor with proxies whose first connection
 * is dropped. Hosts writes process-wide static settings, such as the ports and the registered
 * add-on functions.
 */
namespace Welbetor.IA.iPCS.ChronusENG.CIMAgent.Core.VP.Tests
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.ServiceModel;
    using System.ServiceModel.Channels;
    using System.Text;
    using System.Xml.Linq;
    using Welbetor.IA.iPCS.ChronusENG.CIMAccessor;
    using Welbetor.IA.iPCS.ChronusENG.CIMAccessor.Accessor.Args;
    using Welbetor.IA.iPCS.ChronusENG.CIMAccessor.Accessor.VP;
    using Welbetor.IA.iPCS.ChronusENG.CIMAccessor.Accessor.VP.Args;
    using Welbetor.IA.iPCS.ChronusENG.CIMAccessor.DataModel;
    using Welbetor.IA.iPCS.ChronusENG.CIMAccessor.Utility;
    using Welbetor.IA.iPCS.ChronusENG.CIMAgent.Core.AccessorService;
    using Welbetor.IA.iPCS.ChronusENG.CIMAgent.Core.AccessorService.Accessor;
    using Welbetor.IA.iPCS.ChronusENG.CIMAgent.Core.AccessorService.Accessor.Args;
    using Welbetor.IA.iPCS.ChronusENG.CIMAgent.Core.AccessorService.Accessor.Result;
    using Welbetor.IA.iPCS.ChronusENG.CIMAgent.Core.AgentService;
    using Welbetor.IA.iPCS.ChronusENG.CIMAgent.Core.VP.AccessorService;
    using Welbetor.IA.iPCS.ChronusENG.CIMAgent.Core.VP.AccessorService.Accessor;
    using Welbetor.IA.iPCS.ChronusENG.CIMAgent.Core.VP.AgentService;
    using Welbetor.IA.iPCS.ChronusENG.CIMAgent.Utility;
    using Xunit;

    /// <summary>
    /// The accessor service called over WCF on this machine, reaching the agent service as the host opens them.
    /// </summary>
    public class AccessorServiceTests
    {
        /// <summary>
        /// The agent service listens on this port and the accessor service on AgentPort + 1; every
        /// Hosts uses the same two ports.
        /// </summary>
        private const int AgentPort = 18210;

        [Fact]
        public void GetStationInfoAnswersLicencesAndTheAgentsRefusal()
        {
            using (new VPInstallation())
            using (var hosts = new Hosts())
            {
                // Type "ABC" makes the accessor ask the agent for BCV revision data, as the
                // BCVRevInf element and the GetBCVInfo method in its error show. Domain 1 and
                // Station 2 become the station name STN0102 in the licence part, two digits each.
                var answer = XElement.Parse(hosts.Client.GetStationInfo(new GetStationInfoArgs { AgentAddress = "127.0.0.1", Type = "ABC", Domain = 1, Station = 2 }).Xml);

                Assert.Equal("StationInfo", answer.Name);
                Assert.Equal("127.0.0.1", (string)answer.Attribute("Address"));
                // The overall status is Error because the default agent service holds no RevInf
                // licence and refuses; the accessor still answers a full document and carries the
                // agent's refusal inside it.
                Assert.Equal("Error", (string)answer.Attribute("Status"));
                var exception = answer.Element("BCVRevInf").Element("Exception");
                Assert.Equal("GetBCVInfo", (string)exception.Attribute("Method"));
                Assert.Equal("NoLicense2ExecuteRevInfVP", (string)exception.Attribute("ErrorCode"));
                // The licence part is filled even though revision collection failed, and it has no
                // License element because no licence is granted.
                var licenses = answer.Element("Licenses").Element("Product");
                Assert.Equal("STN0102", (string)licenses.Attribute("Station"));
                Assert.Empty(licenses.Elements("License"));
            }
        }

        [Fact]
        public void GetStationInfoDoesNotSupportAnUnknownStationType()
        {
            using (new VPInstallation())
            using (var hosts = new Hosts())
            {
                // For a type the accessor does not know, the answer is NotSupportResult with an
                // empty root, so neither revision nor licence data is added.
                var answer = XElement.Parse(hosts.Client.GetStationInfo(new GetStationInfoArgs { AgentAddress = "127.0.0.1", Type = "XYZ" }).Xml);

                Assert.Equal("NotSupportResult", (string)answer.Attribute("Status"));
                Assert.Empty(answer.Elements());
            }
        }

        [Fact]
        public void ACallerWithoutAccessRightsIsRefused()
        {
            // Built directly, with no hosts and no VPInstallation; the answer depends only on the
            // broker's HasAccessRights returning false.
            var service = new CIMAccessorServiceVP(new BrokerWithoutAccessRights());

            var answer = XElement.Parse(service.GetStationInfo(new GetStationInfoArgs { AgentAddress = "127.0.0.1", Type = "ABC" }).Xml);

            Assert.Equal("StationInfo", answer.Name);
            Assert.Equal("AuthenticationError", (string)answer.Attribute("Status"));
        }

        [Fact]
        public void GetStationPCInfoOfAStationAnswersThePCAndItsAdditionalData()
        {
            using (var vp = new VPInstallation())
            using (var hosts = new Hosts())
            {
                // ServerConfig.xml under CAMS is the file that the add-on's additional data
                // configuration names, under the key ServerConfig.xml, so the SystemDefined
                // request has a file to read.
                Directory.CreateDirectory(Path.Combine(vp.Top, "CAMS"));
                File.WriteAllText(Path.Combine(vp.Top, "CAMS", "ServerConfig.xml"), "<ServerConfig/>");
                // Type "Station" is requested together with SystemDefined additional data. The
                // status comes back as NotSupportResult, yet the PC name, the licences and the
                // additional data still arrive.
                var args = new GetStationPCInfoArgs { AgentAddress = "127.0.0.1", ProxyIpAddress = "127.0.0.1", Type = "Station", AdditionalDataTypes = new List<AdditionalDataType> { AdditionalDataType.SystemDefined } };

                var retVal = hosts.Client.GetStationPCInfo(args);

                var answer = XElement.Parse(retVal.Xml);
                Assert.Equal("StationPCInfo", answer.Name);
                Assert.Equal("NotSupportResult", (string)answer.Attribute("Status"));
                Assert.Equal(Environment.MachineName, (string)answer.Element("PCName"));
                Assert.NotNull(answer.Element("Licenses"));
                // AdditionalData is keyed first by the type wrapped in an EnumIdNamePair and then
                // by the file key; file contents arrive as bytes, which here are UTF-8 text.
                var files = retVal.AdditionalData[new EnumIdNamePair<AdditionalDataType>(AdditionalDataType.SystemDefined)];
                Assert.Equal("<ServerConfig/>", Encoding.UTF8.GetString(files["ServerConfig.xml"]));
            }
        }

        [Fact]
        public void ALicensedAgentsRevisionXmlAndAttachmentComeBackToTheClient()
        {
            // Hosts serves this agent service, built with an LHS1100 licence, in place of the
            // add-on's default agent service.
            using (var vp = new VPInstallation())
            using (var hosts = new Hosts(new CIMAgentServiceVP(new LicensedCollectorFactory("LHS1100"))))
            {
                // Station 0 gets one STNH station row and one PKGI package row.
                vp.AddStation(0, "STNH,1,HIS0164,HIS,1,64,HIS comment,HIS-A", "PKGI,1,LHS1100,Standard Operation");

                var retVal = hosts.Client.GetHISInfo(new GetHISInfoArgs { AgentAddress = "127.0.0.1" });

                var answer = XElement.Parse(retVal.Xml);
                Assert.Equal("Success", (string)answer.Attribute("Status"));
                // RevInf names the element that holds the revision data.
                Assert.Equal("HISRevInf", (string)answer.Attribute("RevInf"));
                Assert.Equal("HIS0164", (string)answer.Element("HISRevInf").Element("StationName"));
                // StnRevInf.csv carries the station's CSV text, so the PKGI row written above
                // reaches the client as written.
                Assert.Contains("PKGI,1,LHS1100", retVal.Attachments["StnRevInf.csv"]);
            }
        }

        [Fact]
        public void AfterAConnectionDropsTheAccessorReconnectsEvenWhenClosingTheOldChannelFails()
        {
            // Only the first proxy this factory creates is dropped; every later one answers.
            var factory = new DroppingProxyFactory();
            var accessor = new CIMAgentAccessorVP("127.0.0.1", factory);
            string xml;
            IDictionary<string, string> attachments;

            // The accessor's first attempt fails with a CommunicationException, and closing that
            // proxy fails the same way. The call must still succeed through a second proxy.
            Assert.Equal(AgentResult.Success, accessor.GetHISInfo(out xml, out attachments, null));
            Assert.Equal("<HISRevInf/>", xml);
            // Exactly two proxies are created: the dropped one and the one that answered.
            Assert.Equal(2, factory.Created);
        }

        /// <summary>
        /// The host's part: the add-on registered, its agent service on AgentPort and its accessor service on the next.
        /// </summary>
        private sealed class Hosts : IDisposable
        {
            private readonly ServiceHost agent;

            private readonly ServiceHost accessor;

            /// <summary>
            /// Serves the client channel and is closed first in Dispose.
            /// </summary>
            private readonly ChannelFactory<ICIMAccessorServiceVP> factory;

            /// <summary>
            /// A given agentService is hosted as a single instance on AgentPort, and WCF accepts an
            /// instance only for a service marked InstanceContextMode.Single. When it is null, the
            /// add-on creates its own agent service.
            /// </summary>
            public Hosts(CIMAgentServiceVP agentService = null)
            {
                var addOn = new CIMAgentAddOnVP();
                // These static registrations and ports stay set after Dispose, for every later
                // test in the process.
                AgentRevision.AddOnRevisions[addOn.Name] = addOn.Revision;
                CIMAgentAccessorBroker.RegisterFunctions(addOn.Name, addOn.CreateFunction());
                // Both port settings hold AgentPort while the agent service is created.
                CIMAgentAccessConfiguration.AgentServicePort = AgentPort;
                CIMAgentConfiguration4Agent.ServerPort = AgentPort;
                if (agentService == null)
                {
                    this.agent = addOn.CreateAgentService();
                }
                else
                {
                    this.agent = new ServiceHost(agentService, new Uri("net.tcp://localhost:" + AgentPort + "/Welbetor/CIMAgentServiceVP"));
                    // An empty relative address puts the endpoint at the base address above.
                    this.agent.AddServiceEndpoint(typeof(ICIMAgentServiceVP), new NetTcpBinding(), string.Empty);
                }

                // ServerPort changes only between the two Create calls, so the order of these
                // lines decides which port each service gets.
                CIMAgentConfiguration4Agent.ServerPort = AgentPort + 1;
                this.accessor = addOn.CreateAccessorService();
                // The agent opens before the accessor, and the client is made only once both are
                // open.
                this.agent.Open();
                this.accessor.Open();
                // The client points at the accessor's first base address, whatever port that
                // service was created with.
                this.factory = new ChannelFactory<ICIMAccessorServiceVP>(new NetTcpBinding(), this.accessor.BaseAddresses[0].ToString());
                this.Client = this.factory.CreateChannel();
            }

            public ICIMAccessorServiceVP Client { get; private set; }

            /// <summary>
            /// Closes in the reverse order of opening: the client factory, then the accessor, then
            /// the agent.
            /// </summary>
            public void Dispose()
            {
                this.factory.Close();
                this.accessor.Close();
                this.agent.Close();
            }
        }

        /// <summary>
        /// A broker of the Agent core that grants no access rights.
        /// </summary>
        private sealed class BrokerWithoutAccessRights : ICIMAgentAccessorBroker
        {
            /// <summary>
            /// Does nothing, so the check for a local client passes.
            /// </summary>
            public void ThrowIfClientIsNotLocal()
            {
            }

            /// <summary>
            /// Always false, which makes the service answer AuthenticationError.
            /// </summary>
            public bool HasAccessRights(GlobalADProjectID projectId)
            {
                return false;
            }

            public GetPCInformationRetVal GetPCInformation(GetPCInformationArgs args, WCFInfoHolder holder)
            {
                // Throws; the refusal test needs no PC information, licences or error XML from
                // this broker.
                throw new NotSupportedException();
            }

            public GetLicensesRetVal GetLicenses(GetLicensesArgs args, WCFInfoHolder holder)
            {
                throw new NotSupportedException();
            }

            public string CreateErrorXml(string name, AgentResult result, string detail)
            {
                throw new NotSupportedException();
            }
        }

        /// <summary>
        /// Agent proxies of which the first has lost its connection: its call and its close fail with a communication
        /// error while its channel is still open. The next one answers.
        /// </summary>
        private sealed class DroppingProxyFactory : IServiceProxyFactory<ICIMAgentServiceVP>
        {
            /// <summary>
            /// Counts every Create call, so the test can see how many connections the accessor
            /// made.
            /// </summary>
            public int Created { get; private set; }

            public ICIMAgentServiceVP Create(string ipAddress)
            {
                this.Created++;
                // Only the proxy from the first call, where Created is 1, is dropped.
                return new AgentProxy(this.Created == 1);
            }
        }

        /// <summary>
        /// An open agent proxy that answers GetHISInfo, or fails as a dropped connection does.
        /// </summary>
        private sealed class AgentProxy : CommunicationObject, ICIMAgentServiceVP, IWCFHeaderRWCreator
        {
            /// <summary>
            /// When true, both GetHISInfo and Close throw a CommunicationException.
            /// </summary>
            private readonly bool dropped;

            public AgentProxy(bool dropped)
            {
                this.dropped = dropped;
                // Opened here as a live channel would be; OnOpen does nothing, so opening cannot
                // fail.
                this.Open();
            }

            /// <summary>
            /// CommunicationObject requires both default timeouts, and Open() and Close() without
            /// arguments use them.
            /// </summary>
            protected override TimeSpan DefaultCloseTimeout
            {
                get { return TimeSpan.FromSeconds(1); }
            }

            protected override TimeSpan DefaultOpenTimeout
            {
                get { return TimeSpan.FromSeconds(1); }
            }

            public AgentResult GetHISInfo(out string xml, out IDictionary<string, string> attachments)
            {
                // Nothing here faults the object, so after this throws the proxy still reports
                // Opened, and its State does not reveal the drop.
                this.ThrowIfDropped();
                xml = "<HISRevInf/>";
                attachments = new Dictionary<string, string>();
                return AgentResult.Success;
            }

            public AgentResult GetFCSInfo(string arguments, out string xml, out IDictionary<string, string> attachments)
            {
                // The reconnect test uses only GetHISInfo; the other contract methods throw.
                throw new NotSupportedException();
            }

            public AgentResult GetBCVInfo(string arguments, out string xml, out IDictionary<string, string> attachments)
            {
                throw new NotSupportedException();
            }

            public AgentResult GetAPCSInfo(string arguments, out string xml, out IDictionary<string, string> attachments)
            {
                throw new NotSupportedException();
            }

            public AgentResult GetGSGWInfo(string arguments, out string xml, out IDictionary<string, string> attachments)
            {
                throw new NotSupportedException();
            }

            public AgentResult GetWACInfo(string arguments, out string xml, out IDictionary<string, string> attachments)
            {
                throw new NotSupportedException();
            }

            public AgentResult GetUGSInfo(string arguments, out string xml, out IDictionary<string, string> attachments)
            {
                throw new NotSupportedException();
            }

            public IWCFHeaderRW CreateWCFHeaderRW(WCFInfoHolder holder = null)
            {
                return new WCFHeaderRW(null, holder);
            }

            protected override void OnOpen(TimeSpan timeout)
            {
            }

            /// <summary>
            /// Closing a dropped proxy throws, so the accessor has to get past a failing close
            /// before it can reconnect.
            /// </summary>
            protected override void OnClose(TimeSpan timeout)
            {
                this.ThrowIfDropped();
            }

            /// <summary>
            /// Abort does nothing, so aborting a dropped proxy always succeeds.
            /// </summary>
            protected override void OnAbort()
            {
            }

            /// <summary>
            /// Asynchronous open and close are not supported; only the synchronous paths are used.
            /// </summary>
            protected override IAsyncResult OnBeginOpen(TimeSpan timeout, AsyncCallback callback, object state)
            {
                throw new NotSupportedException();
            }

            protected override void OnEndOpen(IAsyncResult result)
            {
                throw new NotSupportedException();
            }

            protected override IAsyncResult OnBeginClose(TimeSpan timeout, AsyncCallback callback, object state)
            {
                throw new NotSupportedException();
            }

            protected override void OnEndClose(IAsyncResult result)
            {
                throw new NotSupportedException();
            }

            private void ThrowIfDropped()
            {
                if (this.dropped)
                {
                    // The message reads the way an aborted socket is reported.
                    throw new CommunicationException("The socket connection was aborted.");
                }
            }
        }
    }
}
