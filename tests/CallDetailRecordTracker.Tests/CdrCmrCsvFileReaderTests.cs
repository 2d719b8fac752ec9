/*
 * xUnit tests of CdrCmrCsvFileReader.LoadCsvFile on CDR and CMR text built by TestData. They check
 * which calls fall in a one-hour window, the table names and typed fields, and what empty or null
 * text and a file count of 0 give. The arguments after the text go in as a monitoring ID, a file
 * count, the window and a handler ID.
 */
using System;
using System.Data;
using System.Globalization;
using System.Threading;
using VoIPHelpersLib;
using Xunit;

namespace CallDetailRecordTracker.Tests
{
    public class CdrCmrCsvFileReaderTests
    {
        private static readonly TimeSpan Window = TimeSpan.FromHours(1);

        [Fact]
        public void CdrFileGivesTheCallsInsideTheWindow()
        {
            // The third call, with 120, is expected to fall outside the one-hour window, leaving
            // 101 and 102.
            string text = TestData.Cdr((101, 10), (102, 20), (103, 120));
            DataTable table = new CdrCmrCsvFileReader().LoadCsvFile("cdr_C_01_201412012159_5", text, 7, 1, Window, Guid.Empty).Table;

            Assert.Equal("VoipCDRs", table.TableName);
            Assert.Equal(new object[] { 101, 102 }, new[] { table.Rows[0]["globalCallID_callId"], table.Rows[1]["globalCallID_callId"] });
            DataRow row = table.Rows[0];
            // The address is expected as the stored integer, not as a dotted string.
            Assert.Equal(16777343, row["origIpAddr"]);
            Assert.Equal("1001", row["callingPartyNumber"]);
            // origCause_value is typed long, unlike the int call ID, so the expected value must be
            // 16L for Assert.Equal to match.
            Assert.Equal(16L, row["origCause_value"]);
            Assert.Equal("2002", row["finalCalledPartyNumber"]);
            Assert.Equal(7, row["voipCCMMonitoringID"]);
            Assert.Equal("cdr_C_01_201412012159_5", row["filename"]);
            Assert.True((DateTime)row["dateTimeDisconnect"] > (DateTime)row["dateTimeConnect"]);
        }

        [Fact]
        public void CmrFileGivesMosAndPacketLoss()
        {
            string text = TestData.Cmr((101, "4.1000"), (102, "null"));
            CultureInfo culture = Thread.CurrentThread.CurrentCulture;
            // A culture with a decimal comma checks that "4.1000" still parses as 4.1; the finally
            // restores the culture even when loading throws.
            Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
            DataTable table;
            try
            {
                table = new CdrCmrCsvFileReader().LoadCsvFile("cmr_C_01_201412012159_5", text, 0, 1, Window, Guid.Empty).Table;
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culture;
            }

            Assert.Equal("VoipCMRs", table.TableName);
            Assert.Equal(2, table.Rows.Count);
            Assert.Equal(4.1f, table.Rows[0]["mos"]);
            Assert.Equal(10, table.Rows[0]["packetLoss"]);
            // The text "null" becomes DBNull, not zero.
            Assert.Equal(DBNull.Value, table.Rows[1]["mos"]);
        }

        [Fact]
        public void NoFilesOrNoRecordsGiveAnEmptyTable()
        {
            var reader = new CdrCmrCsvFileReader();
            // A file count of 0 gives no rows even for valid CDR text.
            Assert.Equal(0, reader.LoadCsvFile("cdr_x", TestData.Cdr((1, 10)), 0, 0, Window, Guid.Empty).Table.Rows.Count);
            // Empty text gives a table with no columns at all, while null text throws.
            Assert.Empty(reader.LoadCsvFile("cdr_x", "", 0, 1, Window, Guid.Empty).Table.Columns);
            Assert.Throws<ArgumentNullException>(() => reader.LoadCsvFile("cdr_x", null, 0, 1, Window, Guid.Empty));
        }
    }
}
