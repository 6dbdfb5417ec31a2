// Stand-in for the maker's CIMAccessor library (Welbetor.IA.iPCS.ChronusENG.CIMAccessor), which cannot be had:
// results and error codes that the add-on uses.
namespace Welbetor.IA.iPCS.ChronusENG.CIMAccessor
{
    /// <summary>
    /// Result of an agent call, from the best to the worst (see AgentResultPriority).
    /// </summary>
    /// <remarks>
    /// NormalEnd is declared before its aliases: Mono's ToString() then reads "Success" (it picks by binary search).
    /// </remarks>
    public enum AgentResult
    {
        NormalEnd = 0,
        Success = NormalEnd,
        OK = NormalEnd,
        INFO,
        WARN,
        Unspecified,
        Excluded,
        Unacquired,
        Failed,
        NotSupportResult,
        NotInstalled,
        Fail,
        Error,
        ERROR = Error,
        ErrorOccured,
        ExecutionError,
        AuthenticationError,
        ConnectionError,
        OtherError,
    }

    /// <summary>
    /// Named error code.
    /// </summary>
    public class ErrorCode
    {
        private readonly string name;

        /// <summary>
        /// Initializes a new instance of the <see cref="ErrorCode"/> class.
        /// </summary>
        /// <param name="name">Name of the code.</param>
        public ErrorCode(string name)
        {
            this.name = name;
        }

        /// <summary>
        /// Gets the name of the code.
        /// </summary>
        /// <returns>Name of the code.</returns>
        public override string ToString()
        {
            return this.name;
        }
    }

    /// <summary>
    /// Error codes of the CIM Agent.
    /// </summary>
    public static class ErrorCodeDetailCIMAgent
    {
        public static readonly ErrorCode InternalError = new ErrorCode("InternalError");
        public static readonly ErrorCode NoIDAAccessPermission = new ErrorCode("NoIDAAccessPermission");
        public static readonly ErrorCode NoLicense2ExecuteRevInfVP = new ErrorCode("NoLicense2ExecuteRevInfVP");
        public static readonly ErrorCode InstallInfoAccessErrorVP = new ErrorCode("InstallInfoAccessErrorVP");
        public static readonly ErrorCode PatchFileAccessDeniedVP = new ErrorCode("PatchFileAccessDeniedVP");
        public static readonly ErrorCode RevInfLaunchErrorVP = new ErrorCode("RevInfLaunchErrorVP");
        public static readonly ErrorCode RevInfOutputFileErrorVP = new ErrorCode("RevInfOutputFileErrorVP");
        public static readonly ErrorCode RevInfOutputFileNotExistVP = new ErrorCode("RevInfOutputFileNotExistVP");
        public static readonly ErrorCode StationTypeMismatchVP = new ErrorCode("StationTypeMismatchVP");
        public static readonly ErrorCode FCSInvalidRequest = new ErrorCode("FCSInvalidRequest");
        public static readonly ErrorCode FCSIoAdaptorFailed = new ErrorCode("FCSIoAdaptorFailed");
        public static readonly ErrorCode FCSIoModuleFailed = new ErrorCode("FCSIoModuleFailed");
        public static readonly ErrorCode FCSProcessorModuleFailed = new ErrorCode("FCSProcessorModuleFailed");
        public static readonly ErrorCode AVRCommunicationModuleFailed = new ErrorCode("AVRCommunicationModuleFailed");
        public static readonly ErrorCode AWCommunicationModuleFailed = new ErrorCode("AWCommunicationModuleFailed");
        public static readonly ErrorCode UGSHostPcFailed = new ErrorCode("UGSHostPcFailed");
        public static readonly ErrorCode AgentServiceCommunicationError = new ErrorCode("AgentServiceCommunicationError");
        public static readonly ErrorCode AgentServiceMethodNotFound = new ErrorCode("AgentServiceMethodNotFound");
        public static readonly ErrorCode AgentServiceTimeoutError = new ErrorCode("AgentServiceTimeoutError");
        public static readonly ErrorCode AgentServiceWcfUserAuthentificationError = new ErrorCode("AgentServiceWcfUserAuthentificationError");
    }
}
