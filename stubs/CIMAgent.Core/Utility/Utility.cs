// Stand-in for the CIM Agent core (Welbetor.IA.iPCS.ChronusENG.CIMAgent.Core.Utility), which cannot be had:
// the revision gate of the agent service's calls, and the helpers of the WCF connections.
namespace Welbetor.IA.iPCS.ChronusENG.CIMAgent.Core.Utility
{
    using System;
    using System.ServiceModel;
    using Welbetor.IA.iPCS.ChronusENG.Log;

    /// <summary>
    /// Revision from which a call is supported, and whether it needs revision information.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = false, Inherited = false)]
    public class SupportedRevisionAttribute : Attribute
    {
        private readonly string revision;

        private readonly bool isRevInfNecessary;

        /// <summary>
        /// Initializes a new instance of the <see cref="SupportedRevisionAttribute"/> class.
        /// </summary>
        /// <param name="revision">Oldest supported product revision; empty for any.</param>
        /// <param name="isRevInfNecessary">Whether the call needs revision information.</param>
        public SupportedRevisionAttribute(string revision, bool isRevInfNecessary)
        {
            this.revision = revision;
            this.isRevInfNecessary = isRevInfNecessary;
        }

        /// <summary>
        /// Gets whether the call is supported.
        /// </summary>
        /// <param name="productRevision">Installed product revision.</param>
        /// <param name="isEnableRevInf">Whether revision information can be collected.</param>
        /// <returns>False when revision information is needed and not enabled, or the product is older than the revision.</returns>
        public bool IsSupported(string productRevision, bool isEnableRevInf)
        {
            if (this.isRevInfNecessary && !isEnableRevInf)
            {
                return false;
            }

            return string.IsNullOrEmpty(this.revision) || string.CompareOrdinal(productRevision ?? string.Empty, this.revision) >= 0;
        }
    }

    /// <summary>
    /// Logs a communication object that faults while in use.
    /// </summary>
    public class CommunicationObserver : IDisposable
    {
        private readonly ICommunicationObject communicationObject;

        private readonly ILogger logger;

        /// <summary>
        /// Initializes a new instance of the <see cref="CommunicationObserver"/> class.
        /// </summary>
        /// <param name="communicationObject">Communication object; nothing is observed when null.</param>
        /// <param name="logger">Logger.</param>
        public CommunicationObserver(ICommunicationObject communicationObject, ILogger logger)
        {
            this.communicationObject = communicationObject;
            this.logger = logger;
            if (this.communicationObject != null)
            {
                this.communicationObject.Faulted += this.OnFaulted;
            }
        }

        /// <summary>
        /// Throws when the channel of the current WCF caller is no longer open.
        /// </summary>
        public static void ThrowIfChannelNotOpened()
        {
            var context = OperationContext.Current;
            if (context != null && context.Channel.State != CommunicationState.Opened)
            {
                throw new CommunicationObjectAbortedException("The channel of the caller is " + context.Channel.State + ".");
            }
        }

        /// <summary>
        /// Stops observing.
        /// </summary>
        public void Dispose()
        {
            if (this.communicationObject != null)
            {
                this.communicationObject.Faulted -= this.OnFaulted;
            }
        }

        private void OnFaulted(object sender, EventArgs e)
        {
            this.logger.Warn("The communication object {0} faulted.", sender);
        }
    }

    /// <summary>
    /// Counts the retries of a call.
    /// </summary>
    public class RetryChecker
    {
        private const int MaxRetryCount = 3;

        private int count;

        /// <summary>
        /// Gets whether to retry.
        /// </summary>
        /// <param name="isUnlimited">Whether to retry whatever the count.</param>
        /// <returns>True while retries are left.</returns>
        public bool ShallRetry(bool isUnlimited)
        {
            return isUnlimited || this.count < MaxRetryCount;
        }

        /// <summary>
        /// Counts one retry.
        /// </summary>
        public void CountUp()
        {
            this.count++;
        }
    }
}
