// Stand-in for the maker's CIMAccessor library (Welbetor.IA.iPCS.ChronusENG.CIMAccessor), which cannot be had:
// the CIM exceptions and their XML form.
namespace Welbetor.IA.iPCS.ChronusENG.CIMAccessor
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Xml;
    using System.Xml.Linq;

    /// <summary>
    /// Exception carrying an agent result and an error code.
    /// </summary>
    public class CIMException : Exception
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="CIMException"/> class.
        /// </summary>
        /// <param name="result">Agent result.</param>
        /// <param name="code">Error code.</param>
        /// <param name="message">Message.</param>
        /// <param name="inner">Inner exception.</param>
        public CIMException(AgentResult result, ErrorCode code, string message, Exception inner = null)
            : base(message, inner)
        {
            this.Result = result;
            this.ErrorCode = code;
        }

        /// <summary>
        /// Gets the agent result.
        /// </summary>
        public AgentResult Result { get; private set; }

        /// <summary>
        /// Gets the error code.
        /// </summary>
        public ErrorCode ErrorCode { get; private set; }
    }

    /// <summary>
    /// Exception of the CIM Agent.
    /// </summary>
    public class CIMAgentException : CIMException
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="CIMAgentException"/> class.
        /// </summary>
        /// <param name="result">Agent result.</param>
        /// <param name="code">Error code.</param>
        /// <param name="message">Message.</param>
        /// <param name="inner">Inner exception.</param>
        public CIMAgentException(AgentResult result, ErrorCode code, string message, Exception inner = null)
            : base(result, code, message, inner)
        {
        }
    }

    /// <summary>
    /// Exception of a refused user.
    /// </summary>
    public class CIMUserAuthenticationException : CIMException
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="CIMUserAuthenticationException"/> class.
        /// </summary>
        /// <param name="result">Agent result.</param>
        /// <param name="code">Error code.</param>
        /// <param name="message">Message.</param>
        public CIMUserAuthenticationException(AgentResult result, ErrorCode code, string message)
            : base(result, code, message)
        {
        }
    }

    /// <summary>
    /// XML form of an exception: method, result, error code and the messages of the exception and its inner ones.
    /// </summary>
    public static class ExceptionXml
    {
        private const string Element_Exception = "Exception";

        private const string Element_Message = "Message";

        /// <summary>
        /// Creates the XML of a CIM Agent exception.
        /// </summary>
        /// <param name="exception">Exception.</param>
        /// <param name="method">Method that failed.</param>
        /// <returns>XML text.</returns>
        public static string CreateExceptionXml(CIMAgentException exception, string method)
        {
            return CreateExceptionXml(exception, method, exception.Result, exception.ErrorCode);
        }

        /// <summary>
        /// Creates the XML of an exception.
        /// </summary>
        /// <param name="exception">Exception.</param>
        /// <param name="method">Method that failed.</param>
        /// <param name="result">Agent result.</param>
        /// <param name="code">Error code.</param>
        /// <returns>XML text.</returns>
        public static string CreateExceptionXml(Exception exception, string method, AgentResult result, ErrorCode code)
        {
            var root = new XElement(
                Element_Exception,
                new XAttribute("Method", method),
                new XAttribute("Result", result),
                new XAttribute("ErrorCode", code));
            for (var e = exception; e != null; e = e.InnerException)
            {
                root.Add(new XElement(Element_Message, e.Message));
            }

            return root.ToString(SaveOptions.DisableFormatting);
        }

        /// <summary>
        /// Gets the messages of an exception XML.
        /// </summary>
        /// <param name="xml">XML text.</param>
        /// <returns>Messages; empty when the text is no exception XML.</returns>
        public static IList<string> GetExceptionList(string xml)
        {
            try
            {
                var root = XElement.Parse(xml);
                if (root.Name == Element_Exception)
                {
                    return root.Elements(Element_Message).Select(m => m.Value).ToList();
                }
            }
            catch (XmlException)
            {
            }

            return new List<string>();
        }
    }
}
