// Stand-in for the CIM Agent core (Welbetor.IA.iPCS.ChronusENG.CIMAgent.Core.AgentService), which cannot be had:
// the agent service's configuration and request lock.
namespace Welbetor.IA.iPCS.ChronusENG.CIMAgent.Core.AgentService
{
    using System;
    using System.ServiceModel;
    using System.Threading;

    /// <summary>
    /// Configuration of the services that the Agent opens.
    /// </summary>
    public class CIMAgentConfiguration4Agent
    {
        /// <summary>
        /// Gets or sets the port of the next service to create; set by the host (Mono cannot open two services on one port).
        /// </summary>
        public static int ServerPort { get; set; }

        /// <summary>
        /// Gets the port and the binding of the service.
        /// </summary>
        /// <param name="port">Port.</param>
        /// <param name="binding">Binding.</param>
        public void GetCIMAgentServerBinding(out int port, out NetTcpBinding binding)
        {
            port = ServerPort;
            binding = new NetTcpBinding();
        }
    }

    /// <summary>
    /// Lets the agent service work on one request at a time.
    /// </summary>
    public class CIMAgentServiceLock : IDisposable
    {
        private static readonly SemaphoreSlim Semaphore = new SemaphoreSlim(1, 1);

        private bool locked;

        /// <summary>
        /// Initializes a new instance of the <see cref="CIMAgentServiceLock"/> class; waits for the lock.
        /// </summary>
        public CIMAgentServiceLock()
        {
            Semaphore.Wait();
            this.locked = true;
        }

        /// <summary>
        /// Releases the lock.
        /// </summary>
        public void Dispose()
        {
            if (this.locked)
            {
                this.locked = false;
                Semaphore.Release();
            }
        }
    }
}
