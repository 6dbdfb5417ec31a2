// Stand-in for the maker's CIMAccessor library (Welbetor.IA.iPCS.ChronusENG.CIMAccessor.Accessor.VP), which cannot be had:
// the WCF contract of the VP accessor service, with its arguments and answers.
namespace Welbetor.IA.iPCS.ChronusENG.CIMAccessor.Accessor.VP
{
    using System.ServiceModel;
    using Welbetor.IA.iPCS.ChronusENG.CIMAccessor.Accessor.VP.Args;
    using Welbetor.IA.iPCS.ChronusENG.CIMAccessor.Accessor.VP.Result;

    /// <summary>
    /// VP accessor service.
    /// </summary>
    [ServiceContract]
    public interface ICIMAccessorServiceVP
    {
        /// <summary>
        /// Gets the HIS information of an agent's PC.
        /// </summary>
        /// <param name="args">Arguments.</param>
        /// <returns>Answer.</returns>
        [OperationContract]
        GetHISInfoRetVal GetHISInfo(GetHISInfoArgs args);

        /// <summary>
        /// Gets the information of a station PC.
        /// </summary>
        /// <param name="args">Arguments.</param>
        /// <returns>Answer.</returns>
        [OperationContract]
        GetStationPCInfoRetVal GetStationPCInfo(GetStationPCInfoArgs args);

        /// <summary>
        /// Gets the information of a station.
        /// </summary>
        /// <param name="args">Arguments.</param>
        /// <returns>Answer.</returns>
        [OperationContract]
        GetStationInfoRetVal GetStationInfo(GetStationInfoArgs args);

        /// <summary>
        /// Gets the information of an FCS.
        /// </summary>
        /// <param name="args">Arguments.</param>
        /// <returns>Answer.</returns>
        [OperationContract]
        GetFCSInfoRetVal GetFCSInfo(GetFCSInfoArgs args);
    }
}
