namespace Welbetor.IA.iPCS.ChronusENG.CIMAgent.Core.VP.AgentService.Collector.RevInf.Executer
{
    /// <summary>
    /// This interface is revision information executer.
    /// </summary>
    public interface IRevInfExecuter
    {
        /// <summary>
        /// Execute.
        /// </summary>
        /// <param name="arguments">Arguments.</param>
        void Execute(string arguments);

        /// <summary>
        /// Gets GetOutputFolder data.
        /// </summary>
        /// <returns>Return GetOutputFolder, and it will be a fullpath of the GetOutputFolder.</returns>
        string GetOutputFolderPath();

        /// <summary>
        /// Set for OutputFolder path.
        /// </summary>
        /// <param name="outputFolder">OutputFolderVP.</param>
        void SetOutputFolderPath(string outputFolder);
    }
}
