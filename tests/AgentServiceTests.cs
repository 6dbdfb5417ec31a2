/*
 * Calls the VP agent service's RevInf methods against a station CSV written by
 * VPInstallation.AddStation and checks the XML they answer. Without a licence, each method answers
 * Error. With the LHS1100 licence from Licensed(), each method reads the requested station's CSV
 * and maps its rows to elements, marking parts it cannot read as failed or unacquired. Call
 * invokes a method by its name through reflection, so one theory can cover several methods.
 * AssertValues and AssertStation compare child elements against Name=Value strings.
 */
namespace Welbetor.IA.iPCS.ChronusENG.CIMAgent.Core.VP.Tests
{
    using System.Collections.Generic;
    using System.Linq;
    using System.Xml.Linq;
    using Welbetor.IA.iPCS.ChronusENG.CIMAccessor;
    using Welbetor.IA.iPCS.ChronusENG.CIMAccessor.Accessor.Args;
    using Welbetor.IA.iPCS.ChronusENG.CIMAccessor.Accessor.VP.Args;
    using Welbetor.IA.iPCS.ChronusENG.CIMAgent.Core.VP.AgentService;
    using Xunit;

    /// <summary>
    /// The agent service's licence gate, and the RevInf collection behind it: the service with the test's own licence,
    /// its collectors, BKHRevInfExecuter and the BKHRevInf stand-in answering from the test's station CSV.
    /// </summary>
    public class AgentServiceTests
    {
        /// <summary>
        /// Each row holds a record tag, a row number starting at 1, and the row's fields. The
        /// asserts map STNF to the station, FREV to the revision, GEND to the generation time, CPST
        /// and MINF to the two CPUs, IOST through IODM to one I/O module, and CHER with SIMM to the
        /// adapters.
        /// </summary>
        private static readonly string[] FCS =
        {
            "STNF,1,FCS0101,AFV30D,1,1,FCS comment,FCS-A",
            "FREV,1,R6.09.00",
            "GEND,1,2026/12/01,10:00:00",
            "OPSF,1,OPT1,R1.01",
            "USTK,1,TASK1,R2.01",
            "APSK,1,TEMPLATE1",
            "CPUS,1,Ready,Ready",
            "CPST,1,L,CP471,S1,U:1,F1,S2,C3,SNL,00-00-64-00-00-01,00-00-64-00-00-02",
            "CPST,2,R,CP471,S1,U:2,F1,S2,C3,SNR,,",
            "MINF,1,L,0A0B",
            "MINF,2,R,0C0D",
            "NODE,1,1,1",
            "IOST,1,1,2,AAI141,Ready",
            "IOTP,1,Analog",
            "MOTP,1,AAI141-S",
            "IOMM,1,S1:R2,F3",
            "SENO,1,IOSN1",
            "BPTP,1,BPT1",
            "BPIF,1,BPM1",
            "IODM,1,0102",
            "CHER,1,1,x,AdapterA",
            "CHER,2,2,x,AdapterB",
            "CHER,3,3,x,AdapterC",
            "SIMM,1,1,0x4000,SIMSN1,R1",
            "SIMM,2,2,0x1000,,",
            "SIMM,3,3,0x8000,,",
        };

        /// <summary>
        /// Holds only the station, revision and time rows. That is enough for the refusal test, but
        /// read as an FCS it fails with RevInfOutputFileErrorVP.
        /// </summary>
        private static readonly string[] APCS =
        {
            "STNF,1,APCS0106,APCS,1,6,APCS comment,APCS-A",
            "FREV,1,R6.09.00",
            "GEND,1,2026/12/01,10:00:00",
        };

        /// <summary>
        /// Each method answers Error with NoLicense2ExecuteRevInfVP even though both the revision
        /// file and a station CSV exist, so the refusal does not come from missing data.
        /// </summary>
        [Theory]
        [InlineData("GetHISInfo")]
        [InlineData("GetFCSInfo")]
        [InlineData("GetBCVInfo")]
        [InlineData("GetAPCSInfo")]
        [InlineData("GetGSGWInfo")]
        [InlineData("GetWACInfo")]
        [InlineData("GetUGSInfo")]
        public void EveryRevInfCallIsRefusedWithoutItsLicence(string method)
        {
            using (var vp = new VPInstallation())
            {
                vp.WriteInstallFile("Trev.txt", "R6.09.00");
                vp.AddStation(262, APCS);
                XElement xml;
                IDictionary<string, string> attachments;

                // CIMAgentServiceVP built without arguments grants no licence.
                var result = Call(new CIMAgentServiceVP(), method, Arguments(1, 6), out xml, out attachments);

                Assert.Equal(AgentResult.Error, result);
                // The error element names the refused method in its Method attribute.
                Assert.Equal(method, (string)xml.Attribute("Method"));
                Assert.Equal("NoLicense2ExecuteRevInfVP", (string)xml.Attribute("ErrorCode"));
                Assert.Contains("no required license", xml.Element("Message").Value);
            }
        }

        [Fact]
        public void HISRevInfComesFromThisHIS()
        {
            using (var vp = new VPInstallation())
            {
                // Each tag below maps to one element asserted later, and each PKGI row becomes a
                // Package element.
                vp.AddStation(
                    0,
                    "PJTN,1,MYPJT",
                    "STNH,1,HIS0164,HIS,1,64,HIS comment,HIS-A",
                    "NTOS,1,Windows 10",
                    "PCTY,1,PC-1000",
                    "PCSN,1,PCSN-1",
                    "OPKB,1,R1.00,COM1,2.0",
                    "RLNO,1,R6.09.00",
                    "USER,1,Operator",
                    "COMP,1,Welbetor",
                    "IDNO,1,3",
                    "PKGI,1,LHS1100,Standard Operation",
                    "PKGI,2,LHS5100,Standard Builder");
                string text;
                IDictionary<string, string> attachments;

                // Unlike the other RevInf methods, GetHISInfo takes no station arguments.
                Assert.Equal(AgentResult.Success, Licensed().GetHISInfo(out text, out attachments));

                var xml = XElement.Parse(text);
                Assert.Equal("HISRevInf", xml.Name);
                AssertValues(
                    xml,
                    "ProjectName=MYPJT",
                    "StationName=HIS0164",
                    "StationType=HIS",
                    "DomainNumber=1",
                    "StationNumber=64",
                    "Comment=HIS comment",
                    "Alias=HIS-A",
                    "OSVersion=Windows 10",
                    "PCType=PC-1000",
                    "PCSerialNumber=PCSN-1",
                    "OPKBRevision=R1.00",
                    "OPKBPort=COM1",
                    "DriverVersion=2.0",
                    "ReleaseNumber=R6.09.00",
                    "UserName=Operator",
                    "CompanyName=Welbetor",
                    "IDModuleNumber=3");
                var packages = xml.Elements("Package").ToList();
                // Package ids keep the CSV row numbers 1 and 2, whereas CPU and adapter ids count
                // from 0.
                Assert.Equal(new[] { "1", "2" }, packages.Select(p => (string)p.Attribute("id")));
                AssertValues(packages[1], "Model=LHS5100", "Name=Standard Builder");
                Assert.Contains("PJTN,1,MYPJT", attachments["StnRevInf.csv"]);
            }
        }

        [Fact]
        public void FCSRevInfHasItsCPUsIOModulesAndIOAdapters()
        {
            using (var vp = new VPInstallation())
            {
                vp.AddStation(257, FCS);
                // Two modules are requested, but only slot 2 matches an IOST row, so slot 3 comes
                // back unacquired.
                var args = new GetFCSInfoArgs
                {
                    Domain = 1,
                    Station = 1,
                    Modules = new List<IOModuleArgs>
                    {
                        new IOModuleArgs { Type = "IOM", Train = 1, NodeNumber = 1, SlotNumber = 2 },
                        new IOModuleArgs { Type = "IOM", Train = 1, NodeNumber = 1, SlotNumber = 3 },
                    },
                };
                string text;
                IDictionary<string, string> attachments;

                // The FCS method takes its station and its module list as the address XML of the
                // args.
                Assert.Equal(AgentResult.Success, Licensed().GetFCSInfo(args.GetAddressXmlString(), out text, out attachments));

                var xml = XElement.Parse(text);
                AssertStation(xml, "FCSRevInf", "FCS0101", "AFV30D", "1", "1", "FCS");
                AssertValues(xml, "OptionSoftwareType=OPT1", "OptionSoftwareRevision=R1.01", "UserTaskType=TASK1", "UserTaskRevision=R2.01", "ApplicationTemplate=TEMPLATE1");

                var cpus = xml.Elements("CPU").ToList();
                // CPU ids count from 0 although the CPST rows are numbered from 1.
                Assert.Equal(new[] { "0", "1" }, cpus.Select(c => (string)c.Attribute("id")));
                Assert.All(cpus, c => Assert.Equal("Success", (string)c.Attribute("Status")));
                // OtherRevision joins three CPST fields with commas, so F1, S2 and C3 give
                // "F1,S2,C3".
                AssertValues(cpus[0], "Position=L", "Type=CP471", "Style=S1", "HardwareRevision=U:1", "OtherRevision=F1,S2,C3", "SerialNumber=SNL", "MACAddress1=00-00-64-00-00-01", "MACAddress2=00-00-64-00-00-02", "Dump=Cgs=");
                // Empty MAC fields in the right CPU's row leave out the MAC elements, yet that CPU
                // still reports Success.
                Assert.Null(cpus[1].Element("MACAddress1"));
                AssertValues(cpus[1], "Position=R", "Dump=DA0=");

                var modules = xml.Elements("IORevInf").ToList();
                Assert.Equal("Success", (string)modules[0].Attribute("Status"));
                AssertValues(modules[0], "ModuleCategory=Analog", "Train=1", "DomainNumber=1", "StationNumber=1", "NodeNumber=1", "SlotNumber=2", "ModuleType=AAI141-S", "ModuleAndFirmRevision=S1:R2", "FirmRevision=F3", "SerialNumber=IOSN1", "BasePlateType=BPT1", "BasePlateModel=BPM1", "Dump=AQI=");
                // A module has no UnitNumber element, whereas the adapters below do.
                Assert.Null(modules[0].Element("UnitNumber"));
                // Slot 3, which has no rows, gets status Unacquired, error FCSIoModuleFailed and
                // an empty Dump element.
                Assert.Equal("Unacquired", (string)modules[1].Attribute("Status"));
                Assert.Equal("FCSIoModuleFailed", (string)modules[1].Attribute("ErrorCode"));
                AssertValues(modules[1], "SlotNumber=3", "Dump=");

                // The three CHER rows yield two adapters. Terminal 1, which has a SIMM serial,
                // succeeds; terminal 3 has FCSIoAdaptorFailed and no serial; terminal 2 does not
                // appear.
                var adapters = xml.Elements("IOAdapter").ToList();
                Assert.Equal(new[] { "0", "1" }, adapters.Select(a => (string)a.Attribute("id")));
                Assert.Equal("Success", (string)adapters[0].Attribute("Status"));
                AssertValues(adapters[0], "Train=1", "NodeNumber=1", "UnitNumber=1", "Terminal=1", "AdaptorType=AdapterA", "SerialNumber=SIMSN1", "ModuleAndFirmRevision=R1");
                Assert.Equal("FCSIoAdaptorFailed", (string)adapters[1].Attribute("ErrorCode"));
                AssertValues(adapters[1], "Terminal=3", "AdaptorType=AdapterC");
                Assert.Null(adapters[1].Element("SerialNumber"));
                Assert.True(attachments.ContainsKey("StnRevInf.csv"));
            }
        }

        [Fact]
        public void BCVRevInfHasItsCommunicationModules()
        {
            using (var vp = new VPInstallation())
            {
                // STNB carries two extra fields, the opposite domain and station; in the CPST rows
                // only the position and the MAC fields are checked.
                vp.AddStation(
                    261,
                    "STNB,1,BCV0105,ABC,1,5,2,6,BCV comment,BCV-A",
                    "FREV,1,R6.09.00",
                    "GEND,1,2026/12/01,10:00:00",
                    "CPUS,1,Ready,Ready",
                    "CPST,1,L,x,x,x,x,x,x,x,00-00-64-00-00-11,00-00-64-00-00-12",
                    "CPST,2,R,x,x,x,x,x,x,x,,");
                string text;
                IDictionary<string, string> attachments;

                Assert.Equal(AgentResult.Success, Licensed().GetBCVInfo(Arguments(1, 5), out text, out attachments));

                var xml = XElement.Parse(text);
                // The type is ABC while the comment and alias carry the BCV prefix, which is why
                // AssertStation takes the prefix separately.
                AssertStation(xml, "BCVRevInf", "BCV0105", "ABC", "1", "5", "BCV");
                AssertValues(xml, "OppositeDomainNumber=2", "OppositeStationNumber=6");
                var modules = xml.Elements("CommunicationModule").ToList();
                Assert.Equal(new[] { "0", "1" }, modules.Select(m => (string)m.Attribute("id")));
                AssertValues(modules[0], "Position=L", "MACAddress1=00-00-64-00-00-11", "MACAddress2=00-00-64-00-00-12");
                // Unlike an FCS CPU, a BCV communication module whose MAC fields are empty is
                // Failed with AVRCommunicationModuleFailed.
                Assert.Equal("Failed", (string)modules[1].Attribute("Status"));
                Assert.Equal("AVRCommunicationModuleFailed", (string)modules[1].Attribute("ErrorCode"));
                Assert.Null(modules[1].Element("MACAddress1"));
            }
        }

        [Theory]
        [InlineData("GetAPCSInfo", "APCSRevInf", "APCS")]
        [InlineData("GetGSGWInfo", "GSGWRevInf", "GSGW")]
        public void StationPCRevInfHasItsStation(string method, string root, string type)
        {
            using (var vp = new VPInstallation())
            {
                // Both types use the same STNF layout; only the type and the station name differ.
                vp.AddStation(262, "STNF,1," + type + "0106," + type + ",1,6," + type + " comment," + type + "-A", "FREV,1,R6.09.00", "GEND,1,2026/12/01,10:00:00");
                XElement xml;
                IDictionary<string, string> attachments;

                Assert.Equal(AgentResult.Success, Call(Licensed(), method, Arguments(1, 6), out xml, out attachments));

                AssertStation(xml, root, type + "0106", type, "1", "6", type);
            }
        }

        [Fact]
        public void WANRevInfHasItsCommunicationModules()
        {
            using (var vp = new VPInstallation())
            {
                // The WAN rows have no FREV, so Revision is not checked and AssertValues is used
                // instead of AssertStation.
                vp.AddStation(
                    264,
                    "STNB,1,WAN0108,AW,1,8,3,9,WAN comment,WAN-A",
                    "GEND,1,2026/12/01,10:00:00",
                    "CPUS,1,Ready,Ready",
                    "CPST,1,L,x,x,x,x,FL1,FR1,x,00-00-64-00-00-21,00-00-64-00-00-22,00-00-64-00-00-23,00-00-64-00-00-24",
                    "CPST,2,R,x,x,x,x,x,x,x,00-00-64-00-00-31,,,");
                string text;
                IDictionary<string, string> attachments;

                // GetWACInfo answers with a WANRevInf root.
                Assert.Equal(AgentResult.Success, Licensed().GetWACInfo(Arguments(1, 8), out text, out attachments));

                var xml = XElement.Parse(text);
                Assert.Equal("WANRevInf", xml.Name);
                AssertValues(xml, "StationName=WAN0108", "StationType=AW", "DomainNumber=1", "StationNumber=8", "OppositeDomainNumber=3", "OppositeStationNumber=9", "Comment=WAN comment", "Alias=WAN-A", "GenerationTimestamp=2026-12-01T10:00:00");
                var modules = xml.Elements("CommunicationModule").ToList();
                Assert.Equal(new[] { "0", "1" }, modules.Select(m => (string)m.Attribute("id")));
                // Both firm revisions come from the left CPST row. After L, its sixth and seventh
                // fields are FL1 and FR1; the left module gets FL1 and the right module gets FR1,
                // although the right row has x in that place.
                AssertValues(modules[0], "Position=L", "FirmRevision=FL1", "MACAddress1=00-00-64-00-00-21", "MACAddress2=00-00-64-00-00-22", "OpenBusMACAddress1=00-00-64-00-00-23", "OpenBusMACAddress2=00-00-64-00-00-24");
                // The right row's empty second MAC field still yields an empty MACAddress2
                // element.
                AssertValues(modules[1], "Position=R", "FirmRevision=FR1", "MACAddress1=00-00-64-00-00-31", "MACAddress2=");
            }
        }

        [Fact]
        public void BCVOPCRevInfHasItsHosts()
        {
            using (var vp = new VPInstallation())
            {
                // PCST rows describe hosts by name, service ID and state. Ready gives Success,
                // while Fail gives Failed with UGSHostPcFailed.
                vp.AddStation(
                    265,
                    "STNF,1,UGS0109,UGS,1,9,UGS comment,UGS-A",
                    "FREV,1,R6.09.00",
                    "GEND,1,2026/12/01,10:00:00",
                    "PCST,1,HOST1,SVC1,Ready",
                    "PCST,2,HOST2,SVC2,Fail");
                string text;
                IDictionary<string, string> attachments;

                Assert.Equal(AgentResult.Success, Licensed().GetUGSInfo(Arguments(1, 9), out text, out attachments));

                var xml = XElement.Parse(text);
                // GetUGSInfo answers with a BCVOPCRevInf root.
                AssertStation(xml, "BCVOPCRevInf", "UGS0109", "UGS", "1", "9", "UGS");
                var hosts = xml.Elements("Host").ToList();
                Assert.Equal(new[] { "Success", "Failed" }, hosts.Select(h => (string)h.Attribute("Status")));
                AssertValues(hosts[0], "Name=HOST1", "ServiceID=SVC1");
                Assert.Equal("UGSHostPcFailed", (string)hosts[1].Attribute("ErrorCode"));
            }
        }

        /// <summary>
        /// An APCS request on FCS rows is a type mismatch with ErrorOccured, whereas a missing CSV
        /// or unreadable rows give Fail.
        /// </summary>
        [Theory]
        [InlineData("GetAPCSInfo", "FCS", AgentResult.ErrorOccured, "StationTypeMismatchVP")]
        [InlineData("GetBCVInfo", "none", AgentResult.Fail, "RevInfOutputFileNotExistVP")]
        [InlineData("GetFCSInfo", "APCS", AgentResult.Fail, "RevInfOutputFileErrorVP")]
        [InlineData("GetGSGWInfo", "FCS without GEND", AgentResult.Fail, "RevInfOutputFileErrorVP")]
        public void ACollectionThatCannotBeReadFailsWithItsErrorCode(string method, string station, AgentResult expected, string errorCode)
        {
            using (var vp = new VPInstallation())
            {
                if (station != "none")
                {
                    // For "FCS without GEND" the FCS rows are written without the GEND row; for
                    // "FCS" and "APCS" the filter keeps every row.
                    vp.AddStation(257, (station == "APCS" ? APCS : FCS).Where(line => !(station.EndsWith("without GEND") && line.StartsWith("GEND"))).ToArray());
                }

                XElement xml;
                IDictionary<string, string> attachments;

                // GetGSGWInfo on FCS rows without GEND reports the file error, not
                // StationTypeMismatchVP.
                Assert.Equal(expected, Call(Licensed(), method, Arguments(1, 1), out xml, out attachments));
                Assert.Equal(errorCode, (string)xml.Attribute("ErrorCode"));
            }
        }

        private static CIMAgentServiceVP Licensed()
        {
            // LHS1100 is a licence that enables RevInf, so the methods get past the licence check.
            return new CIMAgentServiceVP(new LicensedCollectorFactory("LHS1100"));
        }

        private static string Arguments(int domain, int station)
        {
            // Domain and station are given as the address XML string that the non-HIS methods
            // take.
            return new AgentAccessArgs { Domain = domain, Station = station }.GetAddressXmlString();
        }

        private static AgentResult Call(ICIMAgentServiceVP service, string method, string arguments, out XElement xml, out IDictionary<string, string> attachments)
        {
            // GetHISInfo has only its two out parameters, while the other methods take the
            // arguments string first.
            var info = typeof(ICIMAgentServiceVP).GetMethod(method);
            var args = info.GetParameters().Length == 2 ? new object[2] : new object[] { arguments, null, null };
            // Invoke writes the out parameters back into args, so the XML and the attachments are
            // always its last two entries.
            var result = (AgentResult)info.Invoke(service, args);
            xml = XElement.Parse((string)args[args.Length - 2]);
            attachments = (IDictionary<string, string>)args[args.Length - 1];
            return result;
        }

        private static void AssertStation(XElement xml, string root, string name, string type, string domain, string station, string prefix)
        {
            Assert.Equal(root, xml.Name);
            // Checks eight elements. Revision must be R6.09.00, and the generation time is the
            // GEND date and time joined by 'T'.
            AssertValues(xml, "StationName=" + name, "StationType=" + type, "DomainNumber=" + domain, "StationNumber=" + station, "Comment=" + prefix + " comment", "Alias=" + prefix + "-A", "Revision=R6.09.00", "GenerationTimestamp=2026-12-01T10:00:00");
        }

        private static void AssertValues(XElement xml, params string[] elements)
        {
            foreach (var element in elements)
            {
                // Splits at the first '=' only, so values that contain '=' survive: "Dump=Cgs="
                // gives Dump and Cgs=, and "MACAddress2=" checks for an empty element.
                var pair = element.Split(new[] { '=' }, 2);
                // A missing element fails here with the whole XML in the message, instead of with
                // a NullReferenceException on the next line.
                Assert.True(xml.Element(pair[0]) != null, pair[0] + " is missing in " + xml);
                Assert.Equal(pair[1], xml.Element(pair[0]).Value);
            }
        }
    }
}
