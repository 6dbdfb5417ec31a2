// Stand-in for the CIM Agent's utility library (Welbetor.IA.iPCS.ChronusENG.CIMAgent.Utility), which cannot be had:
// the proxy factory type and the XML writer that the add-on uses.
namespace Welbetor.IA.iPCS.ChronusENG.CIMAgent.Utility
{
    /// <summary>
    /// Creates the WCF proxy of a service on a PC.
    /// </summary>
    /// <typeparam name="T">Service contract.</typeparam>
    public interface IServiceProxyFactory<T>
    {
        /// <summary>
        /// Creates the proxy of the service on a PC.
        /// </summary>
        /// <param name="ipAddress">Address of the PC.</param>
        /// <returns>Proxy.</returns>
        T Create(string ipAddress);
    }
}

namespace Welbetor.IA.iPCS.ChronusENG.CIMAgent.Utility.XML
{
    using System;
    using System.IO;
    using System.Text;
    using System.Xml;

    /// <summary>
    /// XML writer into a text that declares UTF-8.
    /// </summary>
    public interface IXmlWriterWithEncoding : IDisposable
    {
        /// <summary>
        /// Starts an element.
        /// </summary>
        /// <param name="localName">Element name.</param>
        void WriteStartElement(string localName);

        /// <summary>
        /// Writes an attribute.
        /// </summary>
        /// <param name="localName">Attribute name.</param>
        /// <param name="value">Value.</param>
        void WriteAttributeString(string localName, string value);

        /// <summary>
        /// Ends the current element.
        /// </summary>
        void WriteEndElement();

        /// <summary>
        /// Ends the document.
        /// </summary>
        void Close();
    }

    /// <summary>
    /// XML writer into a text that declares UTF-8; ToString() gives the text.
    /// </summary>
    public class XmlWriterWithEncoding : IXmlWriterWithEncoding
    {
        private readonly Utf8StringWriter text = new Utf8StringWriter();

        private readonly XmlWriter writer;

        /// <summary>
        /// Initializes a new instance of the <see cref="XmlWriterWithEncoding"/> class.
        /// </summary>
        public XmlWriterWithEncoding()
        {
            this.writer = XmlWriter.Create(this.text);
        }

        /// <see cref="IXmlWriterWithEncoding.WriteStartElement"/>
        public void WriteStartElement(string localName)
        {
            this.writer.WriteStartElement(localName);
        }

        /// <see cref="IXmlWriterWithEncoding.WriteAttributeString"/>
        public void WriteAttributeString(string localName, string value)
        {
            this.writer.WriteAttributeString(localName, value);
        }

        /// <see cref="IXmlWriterWithEncoding.WriteEndElement"/>
        public void WriteEndElement()
        {
            this.writer.WriteEndElement();
        }

        /// <see cref="IXmlWriterWithEncoding.Close"/>
        public void Close()
        {
            this.writer.Close();
        }

        /// <summary>
        /// Closes the writer.
        /// </summary>
        public void Dispose()
        {
            this.writer.Close();
        }

        /// <summary>
        /// Gets the XML text written until Close().
        /// </summary>
        /// <returns>XML text.</returns>
        public override string ToString()
        {
            return this.text.ToString();
        }

        private class Utf8StringWriter : StringWriter
        {
            public override Encoding Encoding
            {
                get { return Encoding.UTF8; }
            }
        }
    }
}
