// Stand-in for the maker's CIMAccessor library (Welbetor.IA.iPCS.ChronusENG.CIMAccessor.Result), which cannot be had:
// the result priority and the error XML of the accessor service.
namespace Welbetor.IA.iPCS.ChronusENG.CIMAccessor.Result
{
    using System.Xml;
    using System.Xml.Linq;

    /// <summary>
    /// Severity of agent results.
    /// </summary>
    public static class AgentResultPriority
    {
        /// <summary>
        /// Gets the worse of two results: Success, INFO, WARN, item statuses, NotSupportResult/NotInstalled, errors
        /// (AgentResult is declared in that order).
        /// </summary>
        /// <param name="first">First result.</param>
        /// <param name="second">Second result.</param>
        /// <returns>The worse one.</returns>
        public static AgentResult GetWorstResult(AgentResult first, AgentResult second)
        {
            return second > first ? second : first;
        }
    }

    /// <summary>
    /// Error answer: a root element with the result and the detail inside.
    /// </summary>
    public class ErrorXml
    {
        private readonly string root;

        private readonly AgentResult result;

        /// <summary>
        /// Initializes a new instance of the <see cref="ErrorXml"/> class.
        /// </summary>
        /// <param name="root">Root element name.</param>
        /// <param name="result">Result.</param>
        public ErrorXml(string root, AgentResult result)
        {
            this.root = root;
            this.result = result;
        }

        /// <summary>
        /// Gets the XML text.
        /// </summary>
        /// <param name="detail">Detail: XML (kept as XML) or text.</param>
        /// <returns>XML text.</returns>
        public string GetXml(string detail)
        {
            var element = new XElement(this.root, new XAttribute("Status", this.result));
            if (!string.IsNullOrEmpty(detail))
            {
                element.Add(ToContent(detail));
            }

            return element.ToString(SaveOptions.DisableFormatting);
        }

        /// <summary>
        /// Reads a value as an XML element where it is one, else keeps it as text.
        /// </summary>
        /// <param name="value">Value.</param>
        /// <returns>Element or text.</returns>
        internal static object ToContent(string value)
        {
            try
            {
                return XElement.Parse(value);
            }
            catch (XmlException)
            {
                return value;
            }
        }
    }
}
