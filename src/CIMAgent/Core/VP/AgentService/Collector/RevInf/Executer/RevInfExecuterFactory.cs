/*
 * Hands out the executer that collectors use to run BKHRevInf.exe, a new one per call.
 */
namespace Welbetor.IA.iPCS.ChronusENG.CIMAgent.Core.VP.AgentService.Collector.RevInf.Executer
{
    public class RevInfExecuterFactory : IRevInfExecuterFactory
    {
        public IRevInfExecuter CreateBKHRevInfExecuter()
        {
            return new BKHRevInfExecuter();
        }
    }
}
