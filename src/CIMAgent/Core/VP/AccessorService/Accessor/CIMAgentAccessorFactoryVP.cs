namespace Welbetor.IA.iPCS.ChronusENG.CIMAgent.Core.VP.AccessorService.Accessor
{
    using System;
    using System.Collections.Generic;
    using Welbetor.IA.iPCS.ChronusENG.CIMAgent.Core.AccessorService.Accessor;
    using Welbetor.IA.iPCS.ChronusENG.CIMAgent.Core.VP.AgentService.Collector;

    /// <summary>
    /// This class is CIMAgentService client accessor.
    /// </summary>
    public class CIMAgentAccessorFactoryVP : IAgentAccessorFactory<ICIMAgentAccessorVP>
    {
        /// <summary>
        /// Guards both creation of the singleton and the accessors map, so lookups from every
        /// thread share this one lock.
        /// </summary>
        private static object syncRoot = new object();

        private static CIMAgentAccessorFactoryVP instance = null;

        /// <summary>
        /// ICIMAgentAccessorVP interface objects by IP address.
        /// </summary>
        private IDictionary<string, ICIMAgentAccessorVP> accessors = new Dictionary<string, ICIMAgentAccessorVP>(StringComparer.InvariantCultureIgnoreCase);

        /// <summary>
        /// Prevents a default instance of the CIMAgentAccessorFactoryVP class from being created.
        /// </summary>
        private CIMAgentAccessorFactoryVP()
        {
        }

        /// <summary>
        /// Gets CIMAgentAccessorFactoryVP instance.
        /// </summary>
        /// <value>
        /// Accessor factory.
        /// </value>
        public static CIMAgentAccessorFactoryVP Instance
        {
            get
            {
                // Checked outside the lock so reads after creation skip locking. It is checked
                // again inside because two threads can both see null here.
                if (instance == null)
                {
                    lock (syncRoot)
                    {
                        if (instance == null)
                        {
                            instance = new CIMAgentAccessorFactoryVP();
                        }
                    }
                }

                return instance;
            }
        }

        /// <summary>
        /// Get ICIMAgentAccessorVP object.
        /// </summary>
        /// <param name="ipAddress">The IpAddress of VP.</param>
        /// <returns>The instance of ICIMAgentAccessorVP inteface object.</returns>
        public ICIMAgentAccessorVP GetAccessor(string ipAddress)
        {
            // A null or empty address returns null instead of throwing, so callers must check the
            // result.
            if (string.IsNullOrEmpty(ipAddress))
            {
                return null;
            }

            // Dictionary is not thread-safe. Lookup and insert must share one lock, or two callers
            // could both miss and the second Add would throw on the duplicate key.
            lock (syncRoot)
            {
                ICIMAgentAccessorVP accessor;
                // Keys ignore case, so "HOST01" and "host01" share one accessor. Accessors are
                // never removed, so each stays cached for the life of the singleton.
                if (!this.accessors.TryGetValue(ipAddress, out accessor))
                {
                    accessor = new CIMAgentAccessorVP(ipAddress, new CIMAgentServiceProxyFactoryVP());
                    this.accessors.Add(ipAddress, accessor);
                }

                return accessor;
            }
        }
    }
}
