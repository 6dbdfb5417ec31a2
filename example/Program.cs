// Example of the CIM Agent host (a Windows service of the maker, which cannot be had), doing the host's part and no more:
// creates the VP add-on, registers it, prints what its functions answer, and serves its agent service on port P and
// its accessor service on P + 1 (Mono cannot open both on one port) until a line or the end of standard input.
namespace Welbetor.IA.iPCS.ChronusENG.CIMAgent.Host.Example
{
    using System;
    using System.Globalization;
    using Welbetor.IA.iPCS.ChronusENG.CIMAgent.Core;
    using Welbetor.IA.iPCS.ChronusENG.CIMAgent.Core.AccessorService;
    using Welbetor.IA.iPCS.ChronusENG.CIMAgent.Core.AccessorService.Accessor;
    using Welbetor.IA.iPCS.ChronusENG.CIMAgent.Core.AgentService;
    using Welbetor.IA.iPCS.ChronusENG.CIMAgent.Core.VP;

    /// <summary>
    /// Host example.
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// Entry point.
        /// </summary>
        /// <param name="args">[port P], 8200 when not given.</param>
        /// <returns>0 after serving, 1 when the add-on is disabled.</returns>
        public static int Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0], CultureInfo.InvariantCulture) : 8200;

            var addOn = new CIMAgentAddOnVP();
            Console.WriteLine("Add-on {0} {1}, enabled: {2}", addOn.Name, addOn.Revision, addOn.IsEnable);
            if (!addOn.IsEnable)
            {
                Console.WriteLine("CENTUM VP is not installed: the add-on is disabled.");
                return 1;
            }

            AgentRevision.AddOnRevisions[addOn.Name] = addOn.Revision;
            var functions = addOn.CreateFunction();
            CIMAgentAccessorBroker.RegisterFunctions(addOn.Name, functions);

            var revisions = functions.GetRevisions();
            foreach (var revision in revisions.Items)
            {
                Console.WriteLine("Revision ({0}): {1} {2}, CIM {3}, RevInf enabled: {4}", revisions.Result, revision.Type, revision.Revision, revision.CIMRevision, revision.IsEnableRevInf);
            }

            var patches = functions.GetPatches();
            Console.WriteLine("Patches ({0}): {1}", patches.Result, patches.Items.Count);
            foreach (var patch in patches.Items)
            {
                Console.WriteLine("  {0} {1}, installed {2:s}", patch.Name, patch.Version, patch.InstallDate);
            }

            var config = functions.GetAdditionalDataConf();
            Console.WriteLine("Additional data under {0}:", config.GetRootFolderPath());
            Console.WriteLine("  {0}", config.GetExcecutableConfig());
            Console.WriteLine("  {0}", config.GetFileConfig());

            CIMAgentConfiguration4Agent.ServerPort = port;
            CIMAgentAccessConfiguration.AgentServicePort = port;
            var agentService = addOn.CreateAgentService();
            agentService.Open();
            CIMAgentConfiguration4Agent.ServerPort = port + 1;
            var accessorService = addOn.CreateAccessorService();
            accessorService.Open();
            Console.WriteLine("Agent service: {0}", agentService.BaseAddresses[0]);
            Console.WriteLine("Accessor service: {0}", accessorService.BaseAddresses[0]);
            Console.WriteLine("Serving; a line or the end of standard input stops.");

            Console.ReadLine();
            accessorService.Close();
            agentService.Close();
            return 0;
        }
    }
}
