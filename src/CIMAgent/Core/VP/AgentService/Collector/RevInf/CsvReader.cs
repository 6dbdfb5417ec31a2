using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Welbetor.IA.iPCS.ChronusENG.CIMAgent.Core.VP.AgentService.Collector.RevInf
{
    /// <summary>
    /// Reader of the CSV that BKHRevInf writes: one record a line, field 0 the identifier, field 1 a running number.
    /// </summary>
    public class CsvReader
    {
        #region -- Member --

        /// <summary>
        /// Each item is one non-blank line split on every comma. Quoted fields are not recognised.
        /// </summary>
        private readonly List<string[]> records;

        #endregion

        #region -- Constructor & Destructor --

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="content">CSV text</param>
        public CsvReader(string content)
        {
            this.Content = content ?? string.Empty;
            // Splitting on both CR and LF with empty entries removed handles CRLF endings and
            // drops blank lines.
            this.records = this.Content
                .Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(line => line.Split(','))
                .ToList();
        }

        #endregion

        #region -- Public method --

        /// <summary>
        /// CSV text
        /// </summary>
        public string Content { get; private set; }

        /// <summary>
        /// Whether a line with the identifier exists.
        /// </summary>
        /// <param name="id">Identifier</param>
        /// <returns>True when it exists</returns>
        public bool IsExist(string id)
        {
            return this.GetRecords(id).Any();
        }

        /// <summary>
        /// Field of the first line with the identifier.
        /// </summary>
        /// <param name="id">Identifier</param>
        /// <param name="col">Field index</param>
        /// <returns>Value, or null when absent</returns>
        public string GetValue(string id, int col)
        {
            return this.GetValue(id, 1, col);
        }

        /// <summary>
        /// Field of the row-th line with the identifier.
        /// </summary>
        /// <param name="id">Identifier</param>
        /// <param name="row">Line number among the lines with the identifier, from 1</param>
        /// <param name="col">Field index</param>
        /// <returns>Value, or null when absent</returns>
        public string GetValue(string id, int row, int col)
        {
            // row counts from 1 among the lines with this identifier. A row of 1 or less yields
            // the first such line.
            string[] record = this.GetRecords(id).Skip(row - 1).FirstOrDefault();
            // A line shorter than col + 1 fields gives null, the same as a missing line.
            return record != null && col < record.Length ? record[col] : null;
        }

        /// <summary>
        /// Fields of every line with the identifier.
        /// </summary>
        /// <param name="id">Identifier</param>
        /// <param name="cols">Field indexes</param>
        /// <returns>One list a line, the fields asked for ("" when missing)</returns>
        public List<List<string>> GetValues(string id, params int[] cols)
        {
            // Missing fields become "" instead of null, so a line of any length yields a list of
            // cols.Length items. Lines come in file order.
            return this.GetRecords(id)
                .Select(record => cols.Select(col => col < record.Length ? record[col] : string.Empty).ToList())
                .ToList();
        }

        /// <summary>
        /// Date and time of the row-th line with the identifier, as yyyy-MM-ddTHH:mm:ss.
        /// </summary>
        /// <param name="id">Identifier</param>
        /// <param name="row">Line number among the lines with the identifier, from 1</param>
        /// <param name="dateCol">Field index of the date</param>
        /// <param name="timeCol">Field index of the time</param>
        /// <returns>Timestamp, or null when absent or unreadable</returns>
        public string GetDateTime(string id, int row, int dateCol, int timeCol)
        {
            string date = this.GetValue(id, row, dateCol);
            string time = this.GetValue(id, row, timeCol);
            DateTime value;
            if (date == null || time == null
                || !DateTime.TryParse(date + " " + time, CultureInfo.InvariantCulture, DateTimeStyles.None, out value))
            {
                return null;
            }

            // Both the parse and this output use the invariant culture, so the result does not
            // depend on the machine's regional settings.
            return value.ToString("yyyy-MM-ddTHH:mm:ss", CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Bytes of every line with the identifier, fields from 2 on read as hex.
        /// </summary>
        /// <param name="id">Identifier</param>
        /// <returns>Bytes; empty when none</returns>
        public byte[] GetDump(string id)
        {
            return ToBytes(this.GetRecords(id), 2);
        }

        /// <summary>
        /// Bytes of the lines with the identifier whose field 2 is the key, fields from 3 on read as hex.
        /// </summary>
        /// <param name="id">Identifier</param>
        /// <param name="key">Value of field 2</param>
        /// <returns>Bytes; empty when none</returns>
        public byte[] GetDump(string id, string key)
        {
            // The length test keeps lines with fewer than three fields from being indexed at field
            // 2.
            return ToBytes(this.GetRecords(id).Where(record => record.Length > 2 && record[2] == key), 3);
        }

        #endregion

        #region -- Private method --

        private IEnumerable<string[]> GetRecords(string id)
        {
            // Split always returns at least one element, so field 0 exists even for a line without
            // commas.
            return this.records.Where(record => record[0] == id);
        }

        private static byte[] ToBytes(IEnumerable<string[]> records, int firstCol)
        {
            var bytes = new List<byte>();
            // Fields from every matching line are joined in file order into one byte sequence.
            foreach (string field in records.SelectMany(record => record.Skip(firstCol)))
            {
                // Each pair of hex digits becomes one byte, and an odd trailing digit is dropped.
                // For example, "0A1F" gives 0x0A 0x1F and "0A1" gives only 0x0A. A pair that is
                // not hex makes Convert.ToByte throw.
                for (int i = 0; i + 1 < field.Length; i += 2)
                {
                    bytes.Add(Convert.ToByte(field.Substring(i, 2), 16));
                }
            }
            return bytes.ToArray();
        }

        #endregion
    }
}
