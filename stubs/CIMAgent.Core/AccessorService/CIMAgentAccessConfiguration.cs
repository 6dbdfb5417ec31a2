// Stand-in for the CIM Agent core (Welbetor.IA.iPCS.ChronusENG.CIMAgent.Core.AccessorService), which cannot be had:
// how the accessor service reaches an agent service.
namespace Welbetor.IA.iPCS.ChronusENG.CIMAgent.Core.AccessorService
{
    using System.ServiceModel;

    /// <summary>
    /// Configuration of the connections to agent services.
    /// </summary>
    public class CIMAgentAccessConfiguration
    {
        /// <summary>
        /// Gets or sets the port of the agent services; set by the host.
        /// </summary>
        public static int AgentServicePort { get; set; }

        /// <summary>
        /// Gets the port and the binding of an agent service.
        /// </summary>
        /// <param name="ipAddress">Address of the agent's PC.</param>
        /// <param name="port">Port.</param>
        /// <param name="binding">Binding.</param>
        public void GetBinding(string ipAddress, out int port, out NetTcpBinding binding)
        {
            port = AgentServicePort;
            binding = new NetTcpBinding();
        }
    }
}
