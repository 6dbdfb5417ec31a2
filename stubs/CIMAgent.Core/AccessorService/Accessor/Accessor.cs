// Stand-in for the CIM Agent core (Welbetor.IA.iPCS.ChronusENG.CIMAgent.Core.AccessorService.Accessor), which cannot be had:
// the broker through which the accessor service reaches the Agent core. No Active Directory here: access is granted.
namespace Welbetor.IA.iPCS.ChronusENG.CIMAgent.Core.AccessorService.Accessor
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Net;
    using System.ServiceModel;
    using System.Xml.Linq;
    using Welbetor.IA.iPCS.ChronusENG.CIMAccessor;
    using Welbetor.IA.iPCS.ChronusENG.CIMAccessor.Accessor.Args;
    using Welbetor.IA.iPCS.ChronusENG.CIMAccessor.DataModel;
    using Welbetor.IA.iPCS.ChronusENG.CIMAccessor.Result;
    using Welbetor.IA.iPCS.ChronusENG.CIMAccessor.Utility;
    using Welbetor.IA.iPCS.ChronusENG.CIMAgent.Core.AccessorService.Accessor.Args;
    using Welbetor.IA.iPCS.ChronusENG.CIMAgent.Core.AccessorService.Accessor.Result;
    using Welbetor.IA.iPCS.ChronusENG.CIMAgent.Core.AddOn;

    /// <summary>
    /// Hands out the accessor of an agent.
    /// </summary>
    /// <typeparam name="T">Accessor type.</typeparam>
    public interface IAgentAccessorFactory<T>
    {
        /// <summary>
        /// Gets the accessor of the agent at an address.
        /// </summary>
        /// <param name="ipAddress">Address of the agent's PC.</param>
        /// <returns>Accessor, or null.</returns>
        T GetAccessor(string ipAddress);
    }

    /// <summary>
    /// What the accessor service asks the Agent core.
    /// </summary>
    public interface ICIMAgentAccessorBroker
    {
        /// <summary>
        /// Throws when the WCF caller is not on this machine.
        /// </summary>
        void ThrowIfClientIsNotLocal();

        /// <summary>
        /// Gets whether the caller may access a project.
        /// </summary>
        /// <param name="projectId">Project.</param>
        /// <returns>True when granted.</returns>
        bool HasAccessRights(GlobalADProjectID projectId);

        /// <summary>
        /// Gets the PC information and the additional data asked for.
        /// </summary>
        /// <param name="args">Arguments.</param>
        /// <param name="holder">WCF information.</param>
        /// <returns>PC information.</returns>
        GetPCInformationRetVal GetPCInformation(GetPCInformationArgs args, WCFInfoHolder holder);

        /// <summary>
        /// Gets the licences of a station.
        /// </summary>
        /// <param name="args">Arguments.</param>
        /// <param name="holder">WCF information.</param>
        /// <returns>Licences.</returns>
        GetLicensesRetVal GetLicenses(GetLicensesArgs args, WCFInfoHolder holder);

        /// <summary>
        /// Creates the error XML of a failed call.
        /// </summary>
        /// <param name="name">Root element name.</param>
        /// <param name="result">Result.</param>
        /// <param name="detail">Detail XML or text.</param>
        /// <returns>XML text.</returns>
        string CreateErrorXml(string name, AgentResult result, string detail);
    }

    /// <summary>
    /// Broker to the Agent core: the PC information of this machine, and what the registered add-on functions answer.
    /// </summary>
    public class CIMAgentAccessorBroker : ICIMAgentAccessorBroker
    {
        private static readonly IDictionary<string, AddOnFunctions> Functions = new Dictionary<string, AddOnFunctions>();

        /// <summary>
        /// Registers the functions of an add-on; done by the host.
        /// </summary>
        /// <param name="addOnName">Add-on name.</param>
        /// <param name="functions">Add-on functions.</param>
        public static void RegisterFunctions(string addOnName, AddOnFunctions functions)
        {
            lock (Functions)
            {
                Functions[addOnName] = functions;
            }
        }

        /// <summary>
        /// Mono gives no remote endpoint of a net.tcp caller: a caller is taken as local when it reached the service on a
        /// loopback address. A call without WCF is local.
        /// </summary>
        public void ThrowIfClientIsNotLocal()
        {
            var context = OperationContext.Current;
            if (context == null)
            {
                return;
            }

            var host = context.IncomingMessageHeaders.To.Host;
            IPAddress address;
            if (host != "localhost" && !(IPAddress.TryParse(host, out address) && IPAddress.IsLoopback(address)))
            {
                throw new CIMUserAuthenticationException(AgentResult.AuthenticationError, ErrorCodeDetailCIMAgent.NoIDAAccessPermission, "The client is not on this machine.");
            }
        }

        /// <see cref="ICIMAgentAccessorBroker.HasAccessRights"/>
        public bool HasAccessRights(GlobalADProjectID projectId)
        {
            return true;
        }

        /// <see cref="ICIMAgentAccessorBroker.GetPCInformation"/>
        public GetPCInformationRetVal GetPCInformation(GetPCInformationArgs args, WCFInfoHolder holder)
        {
            var retVal = new GetPCInformationRetVal();
            retVal.Data["PCName"] = Environment.MachineName;
            retVal.Data["OSVersion"] = Environment.OSVersion.VersionString;
            foreach (var type in args.AdditionalDataTypes ?? new List<AdditionalDataType>())
            {
                var files = new Dictionary<string, byte[]>();
                foreach (var config in GetFunctions().Select(f => f.GetAdditionalDataConf()).Where(c => c.additionalDataTypePair.Id == (int)type))
                {
                    foreach (var file in XElement.Parse(config.GetFileConfig()).Descendants("File"))
                    {
                        var path = ((string)file.Element("Target").Element("FilePath")).Replace('\\', Path.DirectorySeparatorChar);
                        if (File.Exists(path))
                        {
                            files[(string)file.Element("Result").Element("Key")] = File.ReadAllBytes(path);
                        }
                    }
                }

                retVal.AdditionalData[new EnumIdNamePair<AdditionalDataType>(type)] = files;
            }

            return retVal;
        }

        /// <see cref="ICIMAgentAccessorBroker.GetLicenses"/>
        public GetLicensesRetVal GetLicenses(GetLicensesArgs args, WCFInfoHolder holder)
        {
            var retVal = new GetLicensesRetVal();
            var xml = new XElement("Licenses");
            foreach (var licenses in GetFunctions().Select(f => f.GetLicenses(args.TargetStation)))
            {
                xml.Add(new XElement(
                    "Product",
                    new XAttribute("Name", licenses.Product),
                    new XAttribute("Station", licenses.Station),
                    new XAttribute("OnlyOldLicense", licenses.OnlyOldLicense),
                    licenses.Items.Select(name => new XElement("License", name))));
                retVal.AgentResult = AgentResultPriority.GetWorstResult(retVal.AgentResult, licenses.Result);
            }

            retVal.Data["Licenses"] = xml.ToString(SaveOptions.DisableFormatting);
            return retVal;
        }

        /// <see cref="ICIMAgentAccessorBroker.CreateErrorXml"/>
        public string CreateErrorXml(string name, AgentResult result, string detail)
        {
            return new ErrorXml(name, result).GetXml(detail);
        }

        private static IList<AddOnFunctions> GetFunctions()
        {
            lock (Functions)
            {
                return Functions.Values.ToList();
            }
        }
    }
}
