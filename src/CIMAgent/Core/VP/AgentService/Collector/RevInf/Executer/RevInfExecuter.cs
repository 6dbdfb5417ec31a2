/*
 * Starts the revision-information tool with no shell and no window, then waits for it in
 * one-second slices. Between slices it checks the communication channel. Any failure during start
 * or wait kills the process and is rethrown as a launch error. The finally block disposes the
 * process and logs how long the run took. Subclasses supply the tool path and set the logger and
 * output folder, which collectors read to find the output.
 */
using System;
using System.Diagnostics;
using Welbetor.IA.iPCS.ChronusENG.CIMAccessor;
using Welbetor.IA.iPCS.ChronusENG.CIMAgent.Core.Utility;
using Welbetor.IA.iPCS.ChronusENG.Log;

namespace Welbetor.IA.iPCS.ChronusENG.CIMAgent.Core.VP.AgentService.Collector.RevInf.Executer
{
    public abstract class RevInfExecuter : IRevInfExecuter
    {
        #region -- Member --

        protected ILogger logger = null;
        protected abstract string GetRevInfPath();
        protected string outputFolder = string.Empty;
        #endregion

        #region -- Constructor & Destructor --

        public RevInfExecuter()
        {
        }

        #endregion

        #region -- Public method --

        public void Execute(string arguments)
        {
            string exePath = GetRevInfPath();
            DateTime st = DateTime.Now;
            logger.Info(string.Format("Execute {0} {1}", exePath, arguments));
            Process pro = null;
            try
            {
                ProcessStartInfo pstart = new ProcessStartInfo()
                {
                    FileName = exePath,
                    UseShellExecute = false,
                    CreateNoWindow = true,
                    Arguments = arguments,
                };

                pro = Process.Start(pstart);
                try
                {
                    pro.PriorityClass = ProcessPriorityClass.Normal;
                }
                catch (InvalidOperationException) when (pro.HasExited)
                {
                    // The tool has already finished: no priority is left to set.
                }
                // WaitForExit(1000) returns false after each second that the process is still
                // running. There is no overall time limit: the loop ends only when the tool exits
                // or the channel check throws. That throw reaches the catch below, which kills the
                // tool.
                while (!pro.WaitForExit(1000))
                {
                    CommunicationObserver.ThrowIfChannelNotOpened();
                }
                return;
            }
            catch (Exception ex)
            {
                // pro is still null when Process.Start itself threw, and then there is nothing to
                // kill.
                if (pro != null)
                {
                    try
                    {
                        pro.Kill();
                    }
                    catch (Exception e)
                    {
                        // A failed kill is only logged, so the caller still gets the launch error
                        // with the first exception inside it.
                        logger.Error(string.Format("{0} cannot be killed.", exePath), e);
                    }
                }

                // Every exception is wrapped this way, including one thrown by the channel check,
                // so callers see a single error code for all launch and wait failures.
                throw new CIMAgentException(
                    AgentResult.Fail,
                    ErrorCodeDetailCIMAgent.RevInfLaunchErrorVP,
                    string.Format("Failed to execute {0}.", exePath), ex);
            }
            finally
            {
                if (pro != null)
                {
                    pro.Dispose();
                }

                // This runs on success and on failure, so each call writes one Finish line with
                // the elapsed milliseconds.
                DateTime et = DateTime.Now;
                TimeSpan span = et - st;
                this.logger.Info(string.Format("Finish {0} {1} [{2} ms]", exePath, arguments, span.TotalMilliseconds));
            }
        }

        public string GetOutputFolderPath()
        {
            return this.outputFolder;
        }

        /// <summary>
        /// Replaces the default folder. It must be called before a collector builds its output
        /// path, or the collector looks in the old folder.
        /// </summary>
        public void SetOutputFolderPath(string outputFolder)
        {
            this.outputFolder = outputFolder;
        }

        #endregion
    }
}
