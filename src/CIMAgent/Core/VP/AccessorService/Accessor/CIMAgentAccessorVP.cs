/*
 * Gives callers one client per remote IP address for the VP agent service, holding a single WCF
 * proxy that is created on demand and dropped after any failure. Each public Get...Info method
 * passes its own method name to CallAgentMethod, which packs the arguments into an object array,
 * runs CallAgentMethodCore and unpacks the out values from that same array. The core method holds
 * the instance lock, reconnects if the proxy is null, writes request headers, invokes the proxy
 * method by name through reflection and reads the reply headers back. On failure it disposes the
 * proxy so that the next attempt builds a fresh one. Communication errors and some timeouts are
 * retried under a RetryChecker, and other failures are rethrown as CIMAgentException with
 * ConnectionError.
 */
namespace Welbetor.IA.iPCS.ChronusENG.CIMAgent.Core.VP.AccessorService.Accessor
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Reflection;
    using System.ServiceModel;
    using Welbetor.IA.iPCS.ChronusENG.CIMAccessor;
    using Welbetor.IA.iPCS.ChronusENG.CIMAccessor.Utility;
    using Welbetor.IA.iPCS.ChronusENG.CIMAgent.Core.AgentService.Collector;
    using Welbetor.IA.iPCS.ChronusENG.CIMAgent.Core.Utility;
    using Welbetor.IA.iPCS.ChronusENG.CIMAgent.Core.VP.AgentService;
    using Welbetor.IA.iPCS.ChronusENG.CIMAgent.Core.VP.AgentService.Collector;
    using Welbetor.IA.iPCS.ChronusENG.CIMAgent.Utility;
    using Welbetor.IA.iPCS.ChronusENG.Log;

    /// <summary>
    /// This class is CIMAgentService client accessor.
    /// </summary>
    public class CIMAgentAccessorVP : ICIMAgentAccessorVP, IDisposable
    {
        /// <summary>
        /// Guards the proxy field for construction, calls and Dispose. Monitor locks are reentrant,
        /// so Dispose can take this lock again while CallAgentMethodCore already holds it on the
        /// same thread.
        /// </summary>
        private object syncObject = new object();

        /// <summary>
        /// Used by ConnectIfNotConnected to build a new proxy whenever the proxy field is null,
        /// both at construction and after each Dispose.
        /// </summary>
        private IServiceProxyFactory<ICIMAgentServiceVP> factory;

        /// <summary>
        /// Null after Dispose until the next call recreates it. The code casts it to
        /// ICommunicationObject and IWCFHeaderRWCreator, and in the timeout branch to ClientBase of
        /// ICIMAgentServiceVP, so the factory's product must support those casts.
        /// </summary>
        private ICIMAgentServiceVP proxy;

        private ILogger logger;

        /// <summary>
        /// Initializes a new instance of the CIMAgentAccessorVP class.
        /// </summary>
        /// <param name="ipAddress">IP address of remote machine.</param>
        /// <param name="factory">Service proxy factory.</param>
        public CIMAgentAccessorVP(string ipAddress, IServiceProxyFactory<ICIMAgentServiceVP> factory)
        {
            // Only null is rejected here; an empty string is passed on to the factory, which
            // decides whether it is acceptable.
            if (ipAddress == null)
            {
                throw new ArgumentNullException("ipAddress");
            }

            if (factory == null)
            {
                throw new ArgumentNullException("factory");
            }

            lock (this.syncObject)
            {
                this.IPAddress = ipAddress;
                this.factory = factory;
                this.logger = LoggerManager.Instance.GetLoggerByObject(this);
                // The proxy is created eagerly, so any exception from factory.Create escapes the
                // constructor and no accessor is produced.
                this.ConnectIfNotConnected();
            }
        }

        /// <summary>
        /// Gets the server name of connection.
        /// </summary>
        public string IPAddress
        {
            get; private set;
        }

        /// <summary>
        /// Dispose this object.
        /// </summary>
        public void Dispose()
        {
            // Dispose does not retire the accessor: it only clears the proxy, and the next call
            // builds a new one through ConnectIfNotConnected.
            lock (this.syncObject)
            {
                ICommunicationObject co = this.proxy as ICommunicationObject;
                if (co != null)
                {
                    try
                    {
                        // Dispose all of the connection.
                        if (co.State != CommunicationState.Faulted)
                        {
                            // Close is attempted only on a channel that has not faulted, because
                            // closing a faulted WCF channel throws; a faulted one is aborted
                            // instead.
                            co.Close();
                        }
                        else
                        {
                            co.Abort();
                        }
                    }
                    catch (CommunicationException)
                    {
                        // Expected failures while closing are handled by aborting the channel and
                        // are not reported to the caller.
                        co.Abort();
                    }
                    catch (TimeoutException)
                    {
                        co.Abort();
                    }
                    catch (Exception)
                    {
                        // Any other failure still aborts the channel before it is rethrown, so the
                        // connection is not left half open.
                        co.Abort();
                        throw;
                    }
                    finally
                    {
                        // Clears the proxy even when the exception is rethrown, so the next call
                        // always reconnects.
                        this.proxy = null;
                    }
                }

                // Also covers a proxy that is not an ICommunicationObject, which skips the block
                // above but must still be dropped.
                this.proxy = null;
            }
        }

        /// <summary>
        /// Get HIS revision information.
        /// </summary>
        /// <param name="xml">HIS revision information.</param>
        /// <param name="attachments">Attachments.</param>
        /// <param name="holder">Holder.</param>
        /// <returns>Agent result.</returns>
        public AgentResult GetHISInfo(out string xml, out IDictionary<string, string> attachments, WCFInfoHolder holder)
        {
            // The current method name, "GetHISInfo", becomes the name that CallAgentMethodCore
            // invokes on the proxy by reflection. Renaming this method without renaming the proxy
            // method would break the call at run time.
            return this.CallAgentMethod(MethodBase.GetCurrentMethod().Name, out xml, out attachments, holder);
        }

        /// <summary>
        /// Get FCS revision information.
        /// </summary>
        /// <param name="arguments">Arguments.</param>
        /// <param name="xml">FCS revision information.</param>
        /// <param name="attachments">Attachments.</param>
        /// <param name="holder">Holder.</param>
        /// <returns>Agent result.</returns>
        public AgentResult GetFCSInfo(string arguments, out string xml, out IDictionary<string, string> attachments, WCFInfoHolder holder)
        {
            // Same name-based dispatch as GetHISInfo, using the overload that also sends an
            // arguments string.
            return this.CallAgentMethod(MethodBase.GetCurrentMethod().Name, arguments, out xml, out attachments, holder);
        }

        /// <summary>
        /// Get BCV revision information.
        /// </summary>
        /// <param name="arguments">Arguments.</param>
        /// <param name="xml">BCVrevision information.</param>
        /// <param name="attachments">Attachments.</param>
        /// <param name="holder">Holder.</param>
        /// <returns>Agent result.</returns>
        public AgentResult GetBCVInfo(string arguments, out string xml, out IDictionary<string, string> attachments, WCFInfoHolder holder)
        {
            return this.CallAgentMethod(MethodBase.GetCurrentMethod().Name, arguments, out xml, out attachments, holder);
        }

        /// <summary>
        /// Get APCS revision information (VP depended)
        /// </summary>
        /// <param name="arguments">Arguments.</param>
        /// <param name="xml">APCS revision information.</param>
        /// <param name="attachments">Attachments.</param>
        /// <param name="holder">Holder.</param>
        /// <returns>Agent result.</returns>
        public AgentResult GetAPCSInfo(string arguments, out string xml, out IDictionary<string, string> attachments, WCFInfoHolder holder)
        {
            return this.CallAgentMethod(MethodBase.GetCurrentMethod().Name, arguments, out xml, out attachments, holder);
        }

        /// <summary>
        /// Get GSGW revision information.
        /// </summary>
        /// <param name="arguments">Arguments.</param>
        /// <param name="xml">GSGW revision information.</param>
        /// <param name="attachments">Attachments.</param>
        /// <param name="holder">Holder.</param>
        /// <returns>Agent result.</returns>
        public AgentResult GetGSGWInfo(string arguments, out string xml, out IDictionary<string, string> attachments, WCFInfoHolder holder)
        {
            return this.CallAgentMethod(MethodBase.GetCurrentMethod().Name, arguments, out xml, out attachments, holder);
        }

        /// <summary>
        /// Get WAC revision information.
        /// </summary>
        /// <param name="arguments">Arguments.</param>
        /// <param name="xml">WAC revision information.</param>
        /// <param name="attachments">Attachments.</param>
        /// <param name="holder">Holder.</param>
        /// <returns>Agent result.</returns>
        public AgentResult GetWACInfo(string arguments, out string xml, out IDictionary<string, string> attachments, WCFInfoHolder holder)
        {
            return this.CallAgentMethod(MethodBase.GetCurrentMethod().Name, arguments, out xml, out attachments, holder);
        }

        /// <summary>
        /// Get UGS revision information.
        /// </summary>
        /// <param name="arguments">Arguments.</param>
        /// <param name="xml">UGS revision information.</param>
        /// <param name="attachments">Attachments.</param>
        /// <param name="holder">Holder.</param>
        /// <returns>Agent result.</returns>
        public AgentResult GetUGSInfo(string arguments, out string xml, out IDictionary<string, string> attachments, WCFInfoHolder holder)
        {
            return this.CallAgentMethod(MethodBase.GetCurrentMethod().Name, arguments, out xml, out attachments, holder);
        }

        /// <summary>
        /// Connect CIMAgentService if don't connected.
        /// </summary>
        private void ConnectIfNotConnected()
        {
            // Reuses a live proxy and builds a new one only after construction has not yet set it
            // or Dispose has cleared it.
            if (this.proxy == null)
            {
                this.proxy = this.factory.Create(this.IPAddress);
            }
        }

        /// <summary>
        /// Log the exceptions of the XML if the result is not success.
        /// </summary>
        /// <param name="result">Result.</param>
        /// <param name="xml">XML.</param>
        private void LogIfNotSuccess(AgentResult result, string xml)
        {
            // If not success, enable the error log.
            if (result != AgentResult.Success)
            {
                // Each entry parsed from the returned XML is logged as its own error line, and
                // only when the result is not Success.
                var exlist = ExceptionXml.GetExceptionList(xml);
                foreach (string s in exlist)
                {
                    this.logger.Error(s);
                }
            }
        }

        /// <summary>
        /// Call a method of CIMAgentService.
        /// </summary>
        /// <param name="name">Name of method.</param>
        /// <param name="xml">Out parameter of information as xml.</param>
        /// <param name="attachments">Attachments.</param>
        /// <param name="holder">Holder.</param>
        /// <returns>Result.</returns>
        private AgentResult CallAgentMethod(string name, out string xml, out IDictionary<string, string> attachments, WCFInfoHolder holder)
        {
            // Two slots match the proxy signature GetHISInfo(out xml, out attachments).
            // Reflection's InvokeMember writes out-parameter values back into this array, which is
            // how the results are returned.
            object[] objs = new object[2];
            AgentResult result = this.CallAgentMethodCore(name, ref objs, holder);
            // Slot 0 holds xml and slot 1 holds attachments; the casts fail if the proxy method's
            // parameter order differs.
            xml = (string)objs[0];
            attachments = (IDictionary<string, string>)objs[1];
            this.logger.Debug("Result of {0} method : {1}", name, result.ToString());
            this.logger.Debug(xml);
            this.LogIfNotSuccess(result, xml);
            return result;
        }

        /// <summary>
        /// Call a method of CIMAgentService.
        /// </summary>
        /// <param name="name">Name of method.</param>
        /// <param name="arguments">Arguments of method.</param>
        /// <param name="xml">Out parameter of information as xml.</param>
        /// <param name="attachments">Attachments.</param>
        /// <param name="holder">Holder.</param>
        /// <returns>Result.</returns>
        private AgentResult CallAgentMethod(string name, string arguments, out string xml, out IDictionary<string, string> attachments, WCFInfoHolder holder)
        {
            // Slot 0 carries the arguments in, while slots 1 and 2 receive xml and attachments,
            // matching the proxy signature (arguments, out xml, out attachments).
            object[] objs = new object[] { arguments, null, null };
            AgentResult result = this.CallAgentMethodCore(name, ref objs, holder);
            xml = (string)objs[1];
            attachments = (IDictionary<string, string>)objs[2];
            this.logger.Debug("Result of {0} method : {1}", name, result.ToString());
            this.logger.Debug(xml);
            this.LogIfNotSuccess(result, xml);
            return result;
        }

        /// <summary>
        /// Call a method of CIMAgentService.
        /// </summary>
        /// <param name="name">Name of method.</param>
        /// <param name="objs">Objects of arguments.</param>
        /// <param name="holder">Holder.</param>
        /// <returns>Result.</returns>
        private AgentResult CallAgentMethodCore(string name, ref object[] objs, WCFInfoHolder holder)
        {
            // The lock spans the whole call, including every retry, so concurrent calls on one
            // accessor run one at a time and none can see a proxy that another call is disposing.
            lock (this.syncObject)
            {
                // A new checker for each call means retry counts never carry over between calls.
                RetryChecker checker = new RetryChecker();
                // The loop ends only by return or throw. Each continue follows a Dispose, so the
                // next pass runs with a newly created proxy.
                while (true)
                {
                    this.ConnectIfNotConnected();
                    using (new CommunicationObserver(this.proxy as ICommunicationObject, this.logger))
                    {
                        using (MethodLogger methodLog = new MethodLogger(this.logger, this.IPAddress, name))
                        {
                            var sw = new Stopwatch();
                            try
                            {
                                // The holder's data is written into the outgoing headers before
                                // the call, and on success the reply headers are read back into
                                // the same holder.
                                using (IWCFHeaderRW wh = (this.proxy as IWCFHeaderRWCreator).CreateWCFHeaderRW(holder))
                                {
                                    wh.WriteHeaderByWCFHolder(name);
                                    // The stopwatch measures only the remote invocation, and the
                                    // timeout branch uses that time to decide whether a retry
                                    // still fits.
                                    sw.Start();
                                    AgentResult result;
                                    try
                                    {
                                        // Because the method is invoked through InvokeMember,
                                        // exceptions from the service call arrive wrapped in a
                                        // TargetInvocationException, which is why the catch below
                                        // inspects InnerException.
                                        result = (AgentResult)
                                        this.proxy.GetType().InvokeMember(
                                            name,
                                            BindingFlags.InvokeMethod,
                                            null,
                                            this.proxy,
                                            objs);
                                    }
                                    finally
                                    {
                                        sw.Stop();
                                    }

                                    // Reached only when the invocation returned normally; a failed
                                    // call never reads reply headers.
                                    wh.ReadHeaderToWCFHolder(name, true);
                                    methodLog.Result = result.ToString();
                                    return result;
                                }
                            }
                            catch (TargetInvocationException ex)
                            {
                                ErrorCode code;
                                string message;
                                if (ex.InnerException != null)
                                {
                                    // An unsupported operation is not retried and not thrown: it
                                    // is logged, the proxy is dropped and OtherError is returned
                                    // to the caller.
                                    if (ex.InnerException is ActionNotSupportedException)
                                    {
                                        this.logger.Error(string.Format("{0} is not supported. [ErrorCode: {1}]", name, ErrorCodeDetailCIMAgent.AgentServiceMethodNotFound), ex.InnerException);
                                        this.Dispose();
                                        methodLog.Result = AgentResult.OtherError.ToString();
                                        return AgentResult.OtherError;
                                    }
                                    else if ((ex.InnerException is System.ServiceModel.Security.SecurityNegotiationException) ||
                                             (ex.InnerException is System.ServiceModel.Security.SecurityAccessDeniedException))
                                    {
                                        // Authentication and authorization failures are not
                                        // retried and end in the shared throw below with the
                                        // authentication error code.
                                        code = ErrorCodeDetailCIMAgent.AgentServiceWcfUserAuthentificationError;
                                        message = string.Format("{0} is failed. (PermissionError)", name);
                                    }
                                    else if (ex.InnerException is CommunicationObjectAbortedException)
                                    {
                                        code = ErrorCodeDetailCIMAgent.AgentServiceCommunicationError;
                                        message = string.Format("{0} is failed. (Client channel is closed.)", name);
                                    }
                                    else if (ex.InnerException is EndpointNotFoundException)
                                    {
                                        code = ErrorCodeDetailCIMAgent.AgentServiceCommunicationError;
                                        message = string.Format("{0} is failed. (Endpoint is not found.)", name);
                                    }
                                    else if (ex.InnerException is CommunicationException)
                                    {
                                        // In WCF the aborted-channel, endpoint-not-found and
                                        // security exceptions derive from CommunicationException.
                                        // Testing them earlier keeps them out of this retry
                                        // branch, so reordering these checks would change which
                                        // failures are retried.
                                        if (checker.ShallRetry(false))
                                        {
                                            this.Dispose();
                                            this.logger.Info("Try to reconnect with CIMAgentServiceVP.");
                                            checker.CountUp();
                                            continue;
                                        }
                                        else
                                        {
                                            code = ErrorCodeDetailCIMAgent.AgentServiceCommunicationError;
                                            message = string.Format("Connection Error:{0}", name);
                                        }
                                    }
                                    else if (ex.InnerException is TimeoutException)
                                    {
                                        if (checker.ShallRetry(false))
                                        {
                                            // A retry is allowed only if the failed attempt plus
                                            // ten seconds still fits within the binding's
                                            // SendTimeout. For example, with a 60 s SendTimeout,
                                            // 25 s elapsed gives 35 s and the call is retried,
                                            // while 55 s elapsed gives 65 s and the branch falls
                                            // through to a timeout error.
                                            TimeSpan timeout = sw.Elapsed;
                                            timeout = timeout.Add(new TimeSpan(0, 0, 10));
                                            // The proxy is read here before Dispose, since Dispose
                                            // clears the field.
                                            if (timeout.CompareTo(((ClientBase<ICIMAgentServiceVP>)this.proxy).Endpoint.Binding.SendTimeout) <= 0)
                                            {
                                                this.Dispose();
                                                this.logger.Info("Try to reconnect with CIMAgentServiceVP.");
                                                checker.CountUp();
                                                continue;
                                            }
                                        }

                                        // Reached when the checker refuses another attempt or when
                                        // too little of the send timeout would remain.
                                        code = ErrorCodeDetailCIMAgent.AgentServiceTimeoutError;
                                        message = string.Format("Timeout Error:{0}", name);
                                    }
                                    else
                                    {
                                        code = ErrorCodeDetailCIMAgent.InternalError;
                                        message = string.Format("{0} is failed.", name);
                                    }
                                }
                                else
                                {
                                    // A TargetInvocationException without an inner exception is
                                    // treated as an internal error.
                                    code = ErrorCodeDetailCIMAgent.InternalError;
                                    message = string.Format("{0} is failed.", name);
                                }

                                // Every path that is not retried logs, drops the proxy so the next
                                // call reconnects, marks the method log as ConnectionError and
                                // throws a CIMAgentException with ConnectionError.
                                this.logger.Error(message, ex.InnerException);
                                this.Dispose();
                                methodLog.Result = AgentResult.ConnectionError.ToString();
                                throw new CIMAgentException(AgentResult.ConnectionError, code, message, ex.InnerException);
                            }
                            catch (Exception ex)
                            {
                                // This catch handles failures outside the invocation itself, such
                                // as creating or writing the headers or casting the proxy. A
                                // CIMAgentException thrown by the sibling catch above is not
                                // caught here and propagates unchanged.
                                string message = string.Format("{0} is failed.", name);
                                this.logger.Error(message, ex);
                                this.Dispose();
                                methodLog.Result = AgentResult.ConnectionError.ToString();
                                throw new CIMAgentException(AgentResult.ConnectionError, ErrorCodeDetailCIMAgent.InternalError, message, ex);
                            }
                        }
                    }
                }
            }
        }
    }
}
