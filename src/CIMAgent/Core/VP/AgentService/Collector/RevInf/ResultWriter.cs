using System;
using System.Globalization;
using System.Text;
using System.Xml;
using Welbetor.IA.iPCS.ChronusENG.CIMAccessor;

namespace Welbetor.IA.iPCS.ChronusENG.CIMAgent.Core.VP.AgentService.Collector.RevInf
{
    /// <summary>
    /// Writer of the RevInf result XML.
    /// </summary>
    public class ResultWriter : IDisposable
    {
        #region -- Member --

        /// <summary>
        /// All XML goes into this buffer, and Close returns it as a string.
        /// </summary>
        private readonly StringBuilder text = new StringBuilder();
        private readonly XmlWriter writer;

        #endregion

        #region -- Constructor & Destructor --

        /// <summary>
        /// Constructor: starts the root element.
        /// </summary>
        /// <param name="root">Name of the root element</param>
        public ResultWriter(string root)
        {
            // Without the declaration the result begins with the root element, so it can be
            // embedded in other XML.
            this.writer = XmlWriter.Create(this.text, new XmlWriterSettings() { OmitXmlDeclaration = true });
            // The root is open from construction on, so attributes written next land on the root
            // element.
            this.writer.WriteStartElement(root);
        }

        /// <summary>
        /// Constructor: starts the root element with its status.
        /// </summary>
        /// <param name="root">Name of the root element</param>
        /// <param name="status">Status of the result</param>
        public ResultWriter(string root, AgentResult status)
            : this(root)
        {
            // The status must be written before any child element, because XmlWriter throws once
            // element content has started.
            this.WriteAttributeString(RevInfCollector.Attribute_Status, status);
        }

        #endregion

        #region -- Public method --

        /// <summary>
        /// Writes an element with a text; nothing when the value is null.
        /// </summary>
        /// <param name="name">Element name</param>
        /// <param name="value">Text</param>
        public void WriteElementString(string name, string value)
        {
            // A null value writes nothing; an empty string still writes an empty element.
            if (value != null)
            {
                this.writer.WriteElementString(name, value);
            }
        }

        /// <summary>
        /// Writes an attribute of the current element.
        /// </summary>
        /// <param name="name">Attribute name</param>
        /// <param name="value">Value</param>
        public void WriteAttributeString(string name, string value)
        {
            this.writer.WriteAttributeString(name, value);
        }

        /// <summary>
        /// Writes an attribute of the current element.
        /// </summary>
        /// <param name="name">Attribute name</param>
        /// <param name="value">Value</param>
        public void WriteAttributeString(string name, int value)
        {
            // Invariant culture keeps ids such as 10 as "10" whatever the machine locale.
            this.WriteAttributeString(name, value.ToString(CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// Writes an attribute of the current element.
        /// </summary>
        /// <param name="name">Attribute name</param>
        /// <param name="value">Value</param>
        public void WriteAttributeString(string name, AgentResult value)
        {
            // This writes the enum member name, not its numeric value.
            this.WriteAttributeString(name, value.ToString());
        }

        /// <summary>
        /// Writes an attribute of the current element.
        /// </summary>
        /// <param name="name">Attribute name</param>
        /// <param name="value">Value</param>
        public void WriteAttributeString(string name, ErrorCode value)
        {
            this.WriteAttributeString(name, value.ToString());
        }

        /// <summary>
        /// Starts an element, ended when the returned object is disposed.
        /// </summary>
        /// <param name="name">Element name</param>
        /// <returns>Ender of the element</returns>
        public IDisposable WriteStartElement(string name)
        {
            // The caller must dispose the result, usually with using, and in reverse order of
            // opening so nesting stays correct.
            this.writer.WriteStartElement(name);
            return new ElementEnder(this.writer);
        }

        /// <summary>
        /// Ends the document.
        /// </summary>
        /// <returns>XML text without declaration</returns>
        public string Close()
        {
            // WriteEndDocument ends every open element, root included, and Flush pushes buffered
            // output into the StringBuilder before it is read.
            this.writer.WriteEndDocument();
            this.writer.Flush();
            return this.text.ToString();
        }

        /// <summary>
        /// Closes the writer.
        /// </summary>
        public void Dispose()
        {
            // Only Close returns the text; Dispose alone discards it.
            this.writer.Close();
        }

        #endregion

        #region -- Private class --

        /// <summary>
        /// Each Dispose ends one element, so disposing twice would also close the parent.
        /// </summary>
        private class ElementEnder : IDisposable
        {
            private readonly XmlWriter writer;

            public ElementEnder(XmlWriter writer)
            {
                this.writer = writer;
            }

            public void Dispose()
            {
                this.writer.WriteEndElement();
            }
        }

        #endregion
    }
}
