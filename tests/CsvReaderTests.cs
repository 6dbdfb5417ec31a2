/*
 * Checks how CsvReader looks up fields: a missing record, line or field, or a date it cannot
 * parse, gives null, while GetValues fills a short line with an empty string.
 */
namespace Welbetor.IA.iPCS.ChronusENG.CIMAgent.Core.VP.Tests
{
    using Welbetor.IA.iPCS.ChronusENG.CIMAgent.Core.VP.AgentService.Collector.RevInf;
    using Xunit;

    /// <summary>
    /// The rules of BKHRevInf's CSV that the collectors rest on: what is absent reads as null, and is left out.
    /// </summary>
    public class CsvReaderTests
    {
        [Fact]
        public void WhatIsAbsentOrUnreadableReadsAsNull()
        {
            // The GEND line's date field holds an impossible month and day.
            var reader = new CsvReader("STNF,1,FCS0101\r\nGEND,1,2026/13/45,10:00:00\r\nFREV,1,R6.09.00\r\nFREV,2,R6.09.01\r\n");

            // The second argument picks the FREV line numbered 2, and field 2 counts from the
            // record name at 0.
            Assert.Equal("R6.09.01", reader.GetValue("FREV", 2, 2));
            Assert.Null(reader.GetValue("FREV", 3, 2));
            Assert.Null(reader.GetValue("STNF", 1, 3));
            Assert.Null(reader.GetValue("CPUS", 2));
            Assert.Null(reader.GetDateTime("GEND", 1, 2, 3));
            Assert.Null(reader.GetDateTime("STNF", 1, 2, 3));
        }

        [Fact]
        public void GetValuesGivesEveryLineWithAnEmptyFieldForAMissingOne()
        {
            var reader = new CsvReader("CPST,1,L,CP471\nSTNF,1,FCS0101\nCPST,2,R\n");

            var values = reader.GetValues("CPST", 2, 3);

            Assert.Equal(new[] { "L", "CP471" }, values[0]);
            // The second CPST line stops after field 2, so field 3 comes back as an empty string
            // rather than null.
            Assert.Equal(new[] { "R", string.Empty }, values[1]);
        }
    }
}
