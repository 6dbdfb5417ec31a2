/*
 * Creates the VP add-on and its functions inside a VPInstallation and checks what they read from
 * the registry and the install folder. That covers whether the add-on is enabled, the installed
 * revision, the patch files, the licences and the additional data configuration. Tests that need
 * licences build AddOnFunctionsVP directly with a LicensedCollectorFactory, while the others take
 * their functions from CIMAgentAddOnVP.CreateFunction.
 */
namespace Welbetor.IA.iPCS.ChronusENG.CIMAgent.Core.VP.Tests
{
    using System.Linq;
    using System.Xml.Linq;
    using Welbetor.IA.iPCS.ChronusENG.CIMAccessor;
    using Xunit;

    /// <summary>
    /// The add-on's start and its functions, as the host creates them.
    /// </summary>
    public class AddOnTests
    {
        /// <summary>
        /// Registration enables the add-on whether or not it sits under Wow6432Node, and no
        /// registration disables it. Name and Revision are the same in every case.
        /// </summary>
        [Theory]
        [InlineData(true, false, true)]
        [InlineData(true, true, true)]
        [InlineData(false, false, false)]
        public void AddOnStartsEnabledOnlyWhereCentumVPIsRegistered(bool registered, bool underWow6432Node, bool enabled)
        {
            using (new VPInstallation(registered, underWow6432Node))
            {
                var addOn = new CIMAgentAddOnVP();

                Assert.Equal("VP", addOn.Name);
                Assert.Equal("R1.03.00", addOn.Revision);
                Assert.Equal(enabled, addOn.IsEnable);
            }
        }

        [Fact]
        public void GetRevisionsAnswersTheInstalledRevision()
        {
            using (var vp = new VPInstallation())
            {
                // Only the first line of Trev.txt is taken as the revision; the second line is
                // ignored.
                vp.WriteInstallFile("Trev.txt", "R6.09.00\r\nsecond line\r\n");

                var revisions = new CIMAgentAddOnVP().CreateFunction().GetRevisions();

                Assert.Equal(AgentResult.Success, revisions.Result);
                var revision = Assert.Single(revisions.Items);
                Assert.Equal("VP", revision.Type);
                Assert.Equal("R6.09.00", revision.Revision);
                Assert.Equal("R1.03.00", revision.CIMRevision);
                // RevInf stays off with the add-on's own functions, since the test grants no
                // licence.
                Assert.False(revision.IsEnableRevInf);
            }
        }

        /// <summary>
        /// LHS1100 and LHM1101 each enable RevInf when Trev.txt exists. Without Trev.txt the
        /// revision is null and RevInf stays off despite the licence.
        /// </summary>
        [Theory]
        [InlineData(true, "LHS1100", "R6.09.00", true)]
        [InlineData(true, "LHM1101", "R6.09.00", true)]
        [InlineData(false, "LHS1100", null, false)]
        public void RevInfIsEnabledByItsLicenceOnlyWithAnInstalledRevision(bool withTrev, string license, string revision, bool enabled)
        {
            using (var vp = new VPInstallation())
            {
                if (withTrev)
                {
                    vp.WriteInstallFile("Trev.txt", "R6.09.00");
                }

                var data = new AddOnFunctionsVP(new LicensedCollectorFactory(license)).GetRevisions().Items.Single();

                Assert.Equal(revision, data.Revision);
                Assert.Equal(enabled, data.IsEnableRevInf);
            }
        }

        [Fact]
        public void GetPatchesAnswersOnlyWellFormedPatchesNewerThanTheRevision()
        {
            using (var vp = new VPInstallation())
            {
                vp.WriteInstallFile("Trev.txt", "R6.09.00");
                // Patch files are named R plus five digits. Against R6.09.00, R60800 is older,
                // R60900 is equal and Rabcde is not numeric, so only R60901 and R61000 count.
                foreach (var name in new[] { "R61000.txt", "R60800.txt", "R60900.txt", "R60901.txt", "Rabcde.txt" })
                {
                    vp.WriteInstallFile(name, "patch");
                }

                var patches = new CIMAgentAddOnVP().CreateFunction().GetPatches();

                Assert.Equal(AgentResult.Success, patches.Result);
                // R60901 becomes 6.09.01: one digit, then two, then two. The expected order is
                // ascending even though R61000.txt is written first.
                Assert.Equal(new[] { "6.09.01", "6.10.00" }, patches.Items.Select(p => p.Version));
                Assert.All(patches.Items, p => Assert.Equal("Welbetor CENTUM VP", p.Name));
            }
        }

        [Fact]
        public void GetPatchesAnswersNotInstalledWithoutTheInstallFolder()
        {
            using (new VPInstallation(registered: false))
            {
                // Without registration there is no install folder, and the result is NotInstalled
                // rather than an empty list.
                Assert.Equal(AgentResult.NotInstalled, new CIMAgentAddOnVP().CreateFunction().GetPatches().Result);
            }
        }

        [Fact]
        public void GetLicensesAnswersNoneFromTheLicenceManager()
        {
            // Runs outside a VPInstallation; with no licences, the product and station are still
            // filled and the list is empty.
            var licenses = new CIMAgentAddOnVP().CreateFunction().GetLicenses("STN0102");

            Assert.Equal("CENTUM VP", licenses.Product);
            Assert.Equal("STN0102", licenses.Station);
            Assert.Empty(licenses.Items);
        }

        /// <summary>
        /// OnlyOldLicense is true only for the FCS station with no licence. LHS5100 or LHM5100
        /// clears it, and STN0102 does not set it. Items holds one entry per licence given.
        /// </summary>
        [Theory]
        [InlineData("FCS0101", null, true)]
        [InlineData("FCS0101", "LHS5100", false)]
        [InlineData("FCS0101", "LHM5100", false)]
        [InlineData("STN0102", null, false)]
        public void AnFcsWithoutTheNewKeyLicenceOnlyHasOldLicences(string station, string license, bool onlyOldLicense)
        {
            var factory = license == null ? new LicensedCollectorFactory() : new LicensedCollectorFactory(license);

            var licenses = new AddOnFunctionsVP(factory).GetLicenses(station);

            Assert.Equal(onlyOldLicense, licenses.OnlyOldLicense);
            Assert.Equal(license == null ? 0 : 1, licenses.Items.Count);
        }

        [Fact]
        public void GetAdditionalDataConfNamesFilesUnderTheVPFolder()
        {
            using (var vp = new VPInstallation())
            {
                var config = new CIMAgentAddOnVP().CreateFunction().GetAdditionalDataConf();

                // All paths are absolute under vp.Top: the server configuration file sits under
                // CAMS and the executable under tool.
                Assert.Equal(vp.Top, config.GetRootFolderPath());
                var file = XElement.Parse(config.GetFileConfig()).Descendants("File").Single();
                Assert.Equal(vp.Top + @"\CAMS\ServerConfig.xml", (string)file.Element("Target").Element("FilePath"));
                Assert.Equal("ServerConfig.xml", (string)file.Element("Result").Element("Key"));
                Assert.Contains(vp.Top + @"\tool\vhpload.exe", config.GetExcecutableConfig());
            }
        }
    }
}
