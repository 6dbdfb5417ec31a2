// Stand-in for the maker's BKHRevInf.exe and the stations it asks over the control network, which cannot be had:
// "-T <address> -C <mode>" copies <VP top>/stations/<address>.csv (address = domain * 256 + station, 0 = this HIS)
// to <VP top>/his/save/RevInf/StnRevInf.csv and exits 0; with no such station it writes nothing and exits 1.
// The VP top comes from the registry values of the installed CENTUM VP.
namespace Welbetor.IA.iPCS.ChronusENG.Stubs.BKHRevInf
{
    using System;
    using System.IO;
    using Microsoft.Win32;

    /// <summary>
    /// BKHRevInf stand-in.
    /// </summary>
    public static class Program
    {
        private const string Registry_Welbetor = @"HKEY_LOCAL_MACHINE\Software\WELBETOR\";

        /// <summary>
        /// Entry point.
        /// </summary>
        /// <param name="args">-T address -C mode.</param>
        /// <returns>0 when the station answered, else 1.</returns>
        public static int Main(string[] args)
        {
            int index = Array.IndexOf(args, "-T");
            var productReg = Registry.GetValue(Registry_Welbetor + "CentumProductInfo", "Product_Reg", null);
            var top = Registry.GetValue(Registry_Welbetor + productReg + @"\COMMON", "TOP", null) as string;
            if (index < 0 || index + 1 >= args.Length || top == null)
            {
                Console.Error.WriteLine("Usage: BKHRevInf -T <address> -C <mode>, with CENTUM VP installed.");
                return 1;
            }

            string station = Path.Combine(top, "stations", args[index + 1] + ".csv");
            if (!File.Exists(station))
            {
                Console.Error.WriteLine("No answer from station {0}.", args[index + 1]);
                return 1;
            }

            string output = Path.Combine(top, "his", "save", "RevInf");
            Directory.CreateDirectory(output);
            File.Copy(station, Path.Combine(output, "StnRevInf.csv"), true);
            return 0;
        }
    }
}
