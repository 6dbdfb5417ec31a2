// The tests share the registry store, the VP folder read through it, and the agent's static state: one at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace Welbetor.IA.iPCS.ChronusENG.CIMAgent.Core.VP.Tests
{
    using System;
    using System.IO;
    using System.Reflection;
    using Microsoft.Win32;
    using Welbetor.IA.iPCS.ChronusENG.CIMAgent.Core.VP.AgentService.Collector;

    /// <summary>
    /// A CENTUM VP installed for one test: its own folder (INSTALL, program/BKHRevInf.exe, stations) and registry
    /// values, in a temporary Mono registry store (MONO_REGISTRY_PATH), never the machine's own.
    /// </summary>
    public sealed class VPInstallation : IDisposable
    {
        private const string Key_Welbetor = @"Software\WELBETOR";

        private const string Key_WowWelbetor = @"Software\Wow6432Node\WELBETOR";

        static VPInstallation()
        {
            // Mono reads it once, at the process's first registry access: the test command sets it (see README).
            if (string.IsNullOrEmpty(Environment.GetEnvironmentVariable("MONO_REGISTRY_PATH")))
            {
                // A static constructor's throw makes every later use of this type fail too, so no
                // test reaches the machine's own registry.
                throw new InvalidOperationException("Run the tests with MONO_REGISTRY_PATH set to a temporary folder.");
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="VPInstallation"/> class.
        /// </summary>
        /// <param name="registered">Whether the registry values exist.</param>
        /// <param name="underWow6432Node">Whether they stand under Software\Wow6432Node.</param>
        public VPInstallation(bool registered = true, bool underWow6432Node = false)
        {
            // The GUID gives each test its own folder, so leftovers from an aborted run never
            // collide.
            this.Top = Path.Combine(Path.GetTempPath(), "cimagent-vp-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(this.Top, "INSTALL"));
            Directory.CreateDirectory(Path.Combine(this.Top, "program"));
            Directory.CreateDirectory(Path.Combine(this.Top, "stations"));
            string here = Path.GetDirectoryName(typeof(VPInstallation).Assembly.Location);
            // BKHRevInf.exe must be built beside the test assembly. Otherwise File.Copy throws and
            // no test starts.
            File.Copy(Path.Combine(here, "BKHRevInf.exe"), Path.Combine(this.Top, "program", "BKHRevInf.exe"));

            // Values left by an aborted test are cleared first, so with registered false none
            // exist at all.
            DeleteKeys();
            if (registered)
            {
                string root = underWow6432Node ? Key_WowWelbetor : Key_Welbetor;
                SetValue(root + @"\CentumProductInfo", "Product_Reg", "CENTUMVP");
                SetValue(root + @"\CENTUMVP\INSTALLER", "PackageGroup", "CENTUMVP");
                SetValue(root + @"\CENTUMVP\COMMON", "TOP", this.Top);
            }

            // ProductCollectorVP keeps the revision it read for the process's life: each test starts without it.
            typeof(ProductCollectorVP).GetField("productRevision", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        }

        /// <summary>
        /// Gets the VP top folder.
        /// </summary>
        public string Top { get; private set; }

        /// <summary>
        /// Writes a file into INSTALL (Trev.txt, patch files).
        /// </summary>
        /// <param name="name">File name.</param>
        /// <param name="content">Content.</param>
        public void WriteInstallFile(string name, string content)
        {
            File.WriteAllText(Path.Combine(this.Top, "INSTALL", name), content);
        }

        /// <summary>
        /// Adds the station that BKHRevInf answers for an address.
        /// </summary>
        /// <param name="address">Domain * 256 + station; 0 for this HIS.</param>
        /// <param name="csvLines">The station's RevInf CSV.</param>
        public void AddStation(int address, params string[] csvLines)
        {
            // The file is named by address, for example 257.csv for domain 1, station 1. The
            // caller must give the address already computed.
            File.WriteAllLines(Path.Combine(this.Top, "stations", address + ".csv"), csvLines);
        }

        /// <summary>
        /// Removes the folder and the registry values.
        /// </summary>
        public void Dispose()
        {
            DeleteKeys();
            // The recursive delete throws if a file inside is still held open.
            Directory.Delete(this.Top, true);
        }

        private static void SetValue(string key, string name, string value)
        {
            using (RegistryKey created = Registry.LocalMachine.CreateSubKey(key))
            {
                created.SetValue(name, value);

                // Mono writes a key's values a few seconds later unless flushed; BKHRevInf reads them at once.
                created.Flush();
            }
        }

        private static void DeleteKeys()
        {
            // With false, a key that is already absent is not an error.
            Registry.LocalMachine.DeleteSubKeyTree(Key_Welbetor, false);
            Registry.LocalMachine.DeleteSubKeyTree(Key_WowWelbetor, false);
        }
    }
}
