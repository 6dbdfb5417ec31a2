namespace Welbetor.IA.iPCS.ChronusENG.CIMAgent.Core.VP.AgentService.Collector.RevInf.Executer
{
    /// <summary>
    /// This interface is revision executer factory.
    /// </summary>
    public interface IRevInfExecuterFactory
    {
        /// <summary>
        /// Creates IRevInfExecuter instance for BKHRevInf.exe.
        /// </summary>
        /// <returns>Instance of IRevInfExecuter object.</returns>
        IRevInfExecuter CreateBKHRevInfExecuter();
    }
}
