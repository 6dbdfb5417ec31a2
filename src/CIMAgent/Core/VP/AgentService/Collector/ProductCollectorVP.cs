using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Microsoft.Win32;
using Welbetor.IA.iPCS.ChronusENG.Log;
using Welbetor.IA.iPCS.ChronusENG.CIMAccessor;
using Welbetor.IA.iPCS.ChronusENG.CIMAgent.Core.AgentService.Collector;
using Welbetor.IA.iPCS.ChronusENG.CIMAgent.Core.AgentService.DataModel;

namespace Welbetor.IA.iPCS.ChronusENG.CIMAgent.Core.VP.AgentService.Collector
{
    /// <summary>
    /// Collector of CENTUM VP Product Information.
    /// </summary>
    public class ProductCollectorVP : IProductCollectorVP
    {
        #region Constant Definition

        // Target product type
        public const string Type = "VP";

        // ProductName attribute value of VP
        public const string AttributeValue_ProductName_VP = "Welbetor CENTUM VP";

        // Registry: Top of CENTUM VP
        private const string Registry_VPTopPathCommon = @"WELBETOR\{0}\COMMON";

        // Registry: Key Name of Software
        private const string Registry_Software = @"HKEY_LOCAL_MACHINE\Software\";
        /// <summary>
        /// Used to repeat a registry lookup under the 32-bit view when the 64-bit key has no value.
        /// </summary>
        private const string Registry_WowSoftware = @"HKEY_LOCAL_MACHINE\Software\Wow6432Node\";

        // Registry Value: Installed path
        private const string Registry_TOP = "TOP";

        // Registry: Common Top Path
        private const string Registry_CENTUMProductInfo = @"HKEY_LOCAL_MACHINE\Software\WELBETOR\CentumProductInfo";

        // Registry Value: Installed version
        private const string Registry_Product_Reg = "Product_Reg";
        
        // Registry: SID of Installer
        private const string Registry_VPTopPathInstaller = @"WELBETOR\{0}\INSTALLER";

        // Registry Value: Installed SID
        private const string Registry_PackageGroup = "PackageGroup";

        // FileName
        private const string Filename_Trev = "Trev.txt";
        /// <summary>
        /// The matched names are filtered again by ConvertPatchRevisionAsFormat. Only an R followed
        /// by five digits yields a version.
        /// </summary>
        private const string Filename_Patch = "R?????.txt";

        // Folder
        private const string Folder_VPInstall = "INSTALL";
        private const string Folder_RSInstall = @"WELBETOR\INSTALL";

        #endregion

        #region Constructor

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="folderVP"></param>
        /// <param name="executer"></param>
        public ProductCollectorVP(string folderVP = null, ILicenseAccessExecuter executer = null)
        {
            if (folderVP == null)
            {
                // May be empty when the registry has no TOP value. GetPatches then reports
                // NotInstalled, and GetProductRevision returns empty.
                folderVP = GetVPInstallFolder();
            }
            if (executer == null)
            {
                executer = new LicenseAccessExecuter();
            }

            this.folderVP = folderVP;
            this.executer = executer;
            this.logger = LoggerManager.Instance.GetLoggerByObject(this);
        }

        #endregion

        #region Variable

        /// <summary>
        /// Logger
        /// </summary>
        private ILogger logger = null;

        /// <summary>
        /// Folder path of VP INSTALL.
        /// </summary>
        private string folderVP = string.Empty;

        /// <summary>
        /// Access Executer object
        /// </summary>
        private ILicenseAccessExecuter executer;

        /// <summary>
        /// Cache of Revision
        /// </summary>
        private static string productRevision;
        
        #endregion

        #region IProductCollectorVP implementation

        /// <summary>
        /// Get Product Revision.
        /// </summary>
        /// <returns>Product Revision</returns>
        public string GetProductRevision()
        {
            // The cache is static, so the first successful read serves every instance for the life
            // of the process, whatever folder later instances were given.
            if (productRevision != null)
            {
                return productRevision;
            }

            // Check VP install folder has been selected.
            if (!string.IsNullOrEmpty(folderVP))
            {
                // Get VP revision.
                string pathRevisionFile = Path.Combine(folderVP, Filename_Trev);
                // A missing file is not cached, so later calls look for it again.
                if (File.Exists(pathRevisionFile))
                {
                    // Parse Trev.txt file
                    try
                    {
                        // Shares read, write and delete access so that reading does not block
                        // other processes using the file.
                        using (FileStream fs = new FileStream(pathRevisionFile, FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete))
                        {
                            using (StreamReader sr = new StreamReader(fs, Encoding.Default))
                            {
                                // An empty file leaves the cache null and returns empty, so the
                                // next call reads it again.
                                productRevision = sr.ReadLine();
                                return productRevision ?? string.Empty;
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // To avoid occurring I/O error in message box when user access disk, throw an exception.
                        // Message Box occurs I/O Error if user access disk as File Explorer during service started.
                        throw new CIMAgentException(AgentResult.ErrorOccured, ErrorCodeDetailCIMAgent.InstallInfoAccessErrorVP, string.Format("Faild to read file: {0}", pathRevisionFile), ex);
                    }
                }
            }

            return string.Empty;
        }

        /// <summary>
        /// Is supported revision information.
        /// </summary>
        /// <returns>result of feature supported</returns>
        public bool IsSupportedRevInf()
        {
            try
            {
                // Any failure of the license check is logged and treated as unsupported rather
                // than thrown.
                ILicenseCollector collector = new LicenseCollector(executer);
                return collector.HasLicense("LHS1100") ||
                    collector.HasLicense("LHM1101");
            }
            catch (Exception ex)
            {
                logger.Error("Failed to check license.", ex);
                return false;
            }
        }

        /// <summary>
        /// VP installed or not
        /// </summary>
        /// <returns>VP installed or not</returns>
        public static bool IsVPInstalled()
        {
            // Check VP product identifier key. If fail in both VP installation folder and alternative folder, VP not installed.
            // Argument of GetValue() return name of VP INSTALLER registry key.
            // Return value of GetValue() is PackageGroup value.
            string keyName = Registry_Software + string.Format(CultureInfo.InvariantCulture, Registry_VPTopPathInstaller, GetProductReg());
            // Registry.GetValue returns null both for a missing key and for a missing value. The
            // 64-bit view is tried first, then the 32-bit one.
            if (Registry.GetValue(keyName, Registry_PackageGroup, null) != null)
            {
                return true;
            }
            if (Registry.GetValue(keyName.Replace(Registry_Software, Registry_WowSoftware), Registry_PackageGroup, null) != null)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Get Top folder of CENTUM VP.
        /// </summary>
        /// <returns>Top folder of CENTUM VP</returns>
        public static string GetVPTopFolder()
        {
            // Get Top folder fo VP from registry.
            // Argument of GetValue() return name of VP COMMON registry key.
            // Return value of GetValue() is Top folder of VP.
            return GetTopFolder(Registry_Software + string.Format(CultureInfo.InvariantCulture, Registry_VPTopPathCommon, GetProductReg()));
        }

        /// <summary>
        /// Get revision data of CENTUM VP.
        /// </summary>
        /// <returns>Revision data</returns>
        public IRevisionsData GetRevision()
        {
            string revision = GetProductRevision();

            RevisionData data;
            // The license check runs only when a revision was read. Without a revision,
            // IsEnableRevInf is always false.
            if (string.IsNullOrEmpty(revision))
            {
                data = new RevisionData() { Type = Type, CIMRevision = AgentRevisionVP.Revision, IsEnableRevInf = false };
            }
            else
            {
                data = new RevisionData() { Type = Type, Revision = revision, CIMRevision = AgentRevisionVP.Revision, IsEnableRevInf = IsSupportedRevInf() };
            }

            // Always reports Success, even when no revision could be read.
            RevisionsData revisions = new RevisionsData(AgentResult.Success);
            revisions.AddData(data);
            return revisions;
        }

        /// <summary>
        /// Get patches of CENTUM VP newer than installed revision.
        /// </summary>
        /// <returns>Patches data</returns>
        public IPatchesData GetPatches()
        {
            // Check VP install folder exists.
            if (string.IsNullOrEmpty(folderVP) || !Directory.Exists(folderVP))
            {
                return new PatchesData(AgentResult.NotInstalled);
            }

            // Remove leading "R" of revision.
            string revision = GetProductRevision();
            // The prefix is stripped so the revision compares with the formatted patch version.
            // For example, "R6.07.00" becomes "6.07.00".
            revision = revision.StartsWith("R") ? revision.Substring(1) : revision;

            try
            {
                string[] patchFiles = Directory.GetFiles(folderVP, Filename_Patch);
                PatchesData patches = new PatchesData(AgentResult.Success);
                // Sorted so that patches are added in ascending file-name order.
                foreach (string patchFile in patchFiles.OrderBy(x => x).ToList())
                {
                    string version = ConvertPatchRevisionAsFormat(Path.GetFileNameWithoutExtension(patchFile));

                    // Add only patches newer than installed revision.
                    if (!string.IsNullOrEmpty(version) && string.CompareOrdinal(revision, version) < 0)
                    {
                        // The install date is the file's creation time.
                        PatchData patch = new PatchData() { Name = AttributeValue_ProductName_VP, InstallDate = File.GetCreationTime(patchFile), Version = version };
                        patches.AddData(patch);
                    }
                }
                return patches;
            }
            catch (Exception ex)
            {
                // Any enumeration or file-time failure discards the patches collected so far.
                throw new CIMAgentException(AgentResult.ErrorOccured, ErrorCodeDetailCIMAgent.PatchFileAccessDeniedVP, "Failed to access patch file.", ex);
            }
        }

        #endregion

        #region Common Function

        /// <summary>
        /// Get Install folder of CENTUM VP.
        /// </summary>
        /// <returns>Install folder of CENTUM VP</returns>
        private string GetVPInstallFolder()
        {
            string top = GetVPTopFolder();

            if (!string.IsNullOrEmpty(top))
            {
                return Path.Combine(top, Folder_VPInstall);
            }

            return string.Empty;
        }

        /// <summary>
        /// Get Top folder of CENTUM through Registry.
        /// </summary>
        /// <param name="basePath">base Path of VP from Registry</param>
        /// <returns>Top folder</returns>
        private static string GetTopFolder(string basePath)
        {
            // Get top folder from registry.
            object obj = Registry.GetValue(basePath, Registry_TOP, null);

            // Check 32-bit register data
            if (obj == null)
            {
                // Get top folder from registry.
                obj = Registry.GetValue(basePath.Replace(Registry_Software, Registry_WowSoftware), Registry_TOP, null);
            }

            if (obj != null)
            {
                return obj.ToString();
            }

            return string.Empty;
        }

        /// <summary>
        /// Get product reg region from Registry
        /// </summary>
        private static string GetProductReg()
        {
            // Get version info from registry.
            object obj = Registry.GetValue(Registry_CENTUMProductInfo, Registry_Product_Reg, null);

            // Check 32-bit register data 
            if (obj == null)
            {
                // Get version info from registry.
                obj = Registry.GetValue(Registry_CENTUMProductInfo.Replace(Registry_Software, Registry_WowSoftware), Registry_Product_Reg, null);
            }
            
            if (obj != null)
            {
                return obj.ToString();
            }

            return string.Empty;
        }

        /// <summary>
        /// Convert patch revision to revision format. Format is "x.yy.zz"
        /// </summary>
        /// <param name="patchFileName">Patch File name</param>
        /// <returns>converted revision</returns>
        private string ConvertPatchRevisionAsFormat(string patchFileName)
        {
            string converted = "";
            string pattern = @"^R(?<version>\d{1})(?<revision>\d{2})(?<subrevision>\d{2})";
            // For example, "R60710" gives "6.07.10". Trailing characters after the five digits are
            // ignored, and a name that does not match yields an empty string.
            Match m = Regex.Match(patchFileName, pattern);
            try
            {
                if (m.Success)
                {
                    string version = m.Groups["version"].Value;
                    string revision = m.Groups["revision"].Value;
                    string subrevision = m.Groups["subrevision"].Value;

                    converted = string.Format("{0}.{1}.{2}", version, revision, subrevision);
                }
            }
            catch (Exception ex)
            {
                logger.Warn("The invalid revision number {0} is come.{1}", patchFileName, ex);
            }


            return converted;
        }

        #endregion
    }
}
