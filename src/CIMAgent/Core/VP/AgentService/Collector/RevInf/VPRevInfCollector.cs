/*
 * Builds the tool's command line from the request XML: "-T" followed by the packed address, then
 * "-C" followed by the acquisition flag. Domain 3, station 5 and mode All give "-T 773 -C 0". The
 * tool's output file is expected to have a .csv extension.
 */
using System.Xml;
using Welbetor.IA.iPCS.ChronusENG.CIMAgent.Core.VP.AgentService.Collector.RevInf.Executer;
using Welbetor.IA.iPCS.ChronusENG.CIMAccessor.DataModel;

namespace Welbetor.IA.iPCS.ChronusENG.CIMAgent.Core.VP.AgentService.Collector.RevInf
{
    public abstract class VPRevInfCollector : RevInfCollector
    {
        protected string cmd = "";

        public VPRevInfCollector(string revision, IRevInfExecuterFactory factory)
            :base(revision, factory)
        {
        }

        protected override string GetArguments()
        {
            return arguments;
        }

        protected override void SetArguments(string argumentXml)
        {
            base.SetArguments(argumentXml);

            XmlDocument doc = new XmlDocument();
            // Invalid request XML throws here, before anything is deleted or run.
            doc.LoadXml(argumentXml);

            // A missing Domain or Station gives an empty address, but "-T " is still non-empty, so
            // GetInfo's empty-argument check passes.
            string addr = GetAddr(doc, "/RevInfArguments");
            arguments = string.Format("-T {0}", addr);

            AcquisitionMode mode = this.GetXmlValue(doc, "/RevInfArguments/AcquisitionMode/text()", AcquisitionMode.Latest);
            arguments += string.Format(" -C {0}", ConvertAcquisitionMode2RevInfArg(mode));

            outputExtension = ".csv";
        }
    }
}
