/*
 * Runs BKHRevInf.exe. The copy beside the entry assembly is used when it exists; otherwise the one
 * under the product's program folder. By default the tool's output goes to his\save\RevInf under
 * the same top folder.
 */
using Welbetor.IA.iPCS.ChronusENG.Log;

namespace Welbetor.IA.iPCS.ChronusENG.CIMAgent.Core.VP.AgentService.Collector.RevInf.Executer
{
    public class BKHRevInfExecuter : RevInfExecuter, IRevInfExecuter
    {
        public BKHRevInfExecuter()
        {
            this.logger = LoggerManager.Instance.GetLoggerByObject(this);
            this.outputFolder = string.Join(System.IO.Path.DirectorySeparatorChar.ToString(), new string[] { ProductCollectorVP.GetVPTopFolder(), "his", "save", "RevInf" });
        }
        protected override string GetRevInfPath()
        {
            // The lookup is repeated on every call, so a copy placed beside the agent later takes
            // over without a restart.
            string current = System.IO.Path.Combine(System.IO.Directory.GetParent(System.Reflection.Assembly.GetEntryAssembly().Location).FullName, "BKHRevInf.exe");
            if (System.IO.File.Exists(current))
            {
                return current;
            }
            return string.Join(System.IO.Path.DirectorySeparatorChar.ToString(), new string[] { ProductCollectorVP.GetVPTopFolder(), "program", @"BKHRevInf.exe" });
        }
    }
}
