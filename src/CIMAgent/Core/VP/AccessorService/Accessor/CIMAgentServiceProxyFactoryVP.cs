namespace Welbetor.IA.iPCS.ChronusENG.CIMAgent.Core.VP.AccessorService.Accessor
{
    using System;
    using System.ServiceModel;
    using Welbetor.IA.iPCS.ChronusENG.CIMAgent.Core.AccessorService;
    using Welbetor.IA.iPCS.ChronusENG.CIMAgent.Core.AgentService.Collector;
    using Welbetor.IA.iPCS.ChronusENG.CIMAgent.Core.VP.AgentService;
    using Welbetor.IA.iPCS.ChronusENG.CIMAgent.Utility;
    using Welbetor.IA.iPCS.ChronusENG.Log;

    /// <summary>
    /// This class is CIMAgentService proxy factory.
    /// </summary>
    public class CIMAgentServiceProxyFactoryVP : IServiceProxyFactory<ICIMAgentServiceVP>
    {
        /// <summary>
        /// Creates a instance of ICIMAgentServiceVP for the remote ip address machine.
        /// </summary>
        /// <param name="ipAddress">IP address of remote machine.</param>
        /// <returns>
        /// A instance of ICIMAgentServiceVP.
        /// </returns>
        /// <exception cref="System.ArgumentNullException">ipAddress is null.</exception>
        /// <exception cref="System.ArgumentException">ipAddress is empty.</exception>
        public ICIMAgentServiceVP Create(string ipAddress)
        {
            if (ipAddress == null)
            {
                throw new ArgumentNullException("ipAddress");
            }

            // Null was already rejected above, so this catches only the empty string and raises
            // the separate ArgumentException.
            if (string.IsNullOrEmpty(ipAddress))
            {
                throw new ArgumentException("ipAddress cannot be empty.", "ipAddress");
            }

            int port;
            NetTcpBinding binding;
            var config = new CIMAgentAccessConfiguration();
            // The port and binding are read per address from configuration. The binding is used
            // below without a null check.
            config.GetBinding(ipAddress, out port, out binding);

            // Dump binding settings.
            var logger = LoggerManager.Instance.GetLoggerByObject(this);
            // This logs on every Create, so each proxy records the binding limits it was built
            // with.
            logger.Info(string.Format("NetTcpBinding.MaxBufferSize:{0}", binding.MaxBufferSize));
            logger.Info(string.Format("NetTcpBinding.OpenTimeout:{0}", binding.OpenTimeout));
            logger.Info(string.Format("NetTcpBinding.CloseTimeout:{0}", binding.CloseTimeout));
            logger.Info(string.Format("NetTcpBinding.SendTimeout:{0}", binding.SendTimeout));

            var remoteAddress = new EndpointAddress(string.Format("net.tcp://{0}:{1}/Welbetor/CIMAgentServiceVP", ipAddress, port));
            // Each call returns a new proxy, and this factory keeps no reference to it.
            return new CIMAgentServiceProxyVP(binding, remoteAddress);
        }
    }
}
