/*
 * Turns CDR or CMR text exported as CSV into a DataTable wrapped in DataTableEventArgs.
 * LoadCsvFile opens the text with a header-aware CsvReader and hands it to InsertCsvDataToTable.
 * That method builds the table schema on the first record, using the filename prefix "cdr" or
 * "cmr". It then sends each record to a row builder for that kind. Both row builders share
 * CreateCommonTableRow, which copies and type-converts only the columns whose names appear in the
 * CSV header. Per-row failures are logged and the row is skipped, while whole-file failures are
 * logged and give an empty table.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using LumenWorks.Framework.IO.Csv;
using ValteMex.FreeTools.Logging;

namespace VoIPHelpersLib
{
    /// <summary>
    /// Keeps no state between calls, so each LoadCsvFile call builds its own table from scratch.
    /// </summary>
    public class CdrCmrCsvFileReader
    {
        public CdrCmrCsvFileReader()
        {
        }

        /// <summary>
        /// A fileCount of zero is checked before the null checks, so it returns an empty table even
        /// when filename or fileData is null. Any exception raised while reading is logged here and
        /// becomes an empty table instead of being rethrown.
        /// </summary>
        public virtual DataTableEventArgs LoadCsvFile(string filename, string fileData, int ccmMonitoringId, int fileCount, TimeSpan filter, Guid currentFTPHandlerID)
        {
            if (fileCount == 0)
            {
                return new DataTableEventArgs(new DataTable(), filename, currentFTPHandlerID);
            }
            if (filename == null)
                throw new ArgumentNullException(nameof(filename));
            if (fileData == null)
                throw new ArgumentNullException(nameof(fileData));
            try
            {
                // The text is re-encoded as UTF-8 bytes so the CSV reader, which takes a
                // TextReader, can read it through a StreamReader over an in-memory stream.
                byte[] byteString = Encoding.UTF8.GetBytes(fileData);
                Stream stream = new MemoryStream(byteString);

                // The second argument tells CsvReader that the first record is a header row, which
                // InsertCsvDataToTable reads back with GetFieldHeaders.
                using (CsvReader csv = new CsvReader(new StreamReader(stream), true))
                {
                    return InsertCsvDataToTable( csv, filename, ccmMonitoringId, filter, currentFTPHandlerID);
                }
            }
            catch (Exception ex)
            {
                Logger.Log.Error("Exception while performing  LoadCsvFile operation : ",ex);
            }
            return new DataTableEventArgs(new DataTable(), filename, currentFTPHandlerID);
        }

        /// <summary>
        /// Reads every record, choosing CDR or CMR handling by the filename prefix without regard
        /// to case. If the file has a header but no data records, the loop never runs and the empty
        /// table below is returned. A filename with neither prefix reads through all records and
        /// returns a table with no columns or rows.
        /// </summary>
        private DataTableEventArgs InsertCsvDataToTable(CsvReader csv, string filename, int ccmMonitoringId, TimeSpan filter,Guid currentFTPHandlerID)
        {
            try
            {
                // Counts records handled so far, and its value of 1 marks the first pass, when the
                // schema is created.
                int fieldCount = 1;
                // Records shorter than the header give empty strings for the missing fields
                // instead of raising an error.
                csv.MissingFieldAction = MissingFieldAction.ReplaceByEmpty;
                string[] headers = csv.GetFieldHeaders();
                bool read = csv.ReadNextRecord();
                DataTable table = new DataTable();
                Dictionary<string, int?> deviceRegionPairs = new Dictionary<string, int?>();
                while (read)
                {
                    // The schema is added only once, before the first row is built, because the
                    // row builders create rows from this table's columns.
                    if (fieldCount == 1)
                    {
                        // First time loop
                        if (filename.StartsWith("cdr", StringComparison.InvariantCultureIgnoreCase))
                        {
                            ConstructCdrTable(table);
                        }
                        else if (filename.StartsWith("cmr", StringComparison.InvariantCultureIgnoreCase))
                        {
                            ConstructCmrTable(table);
                        }
                    }
                    if (filename.StartsWith("cdr", StringComparison.InvariantCultureIgnoreCase))
                    {
                        CreateCdrTableRow(table, headers, csv, ccmMonitoringId, deviceRegionPairs, filename, filter);
                    }
                    else if (filename.StartsWith("cmr", StringComparison.InvariantCultureIgnoreCase))
                    {
                        CreateCmrTableRow(table, headers, csv, ccmMonitoringId, filename);
                    }
                    fieldCount++;
                    // Read next line from the CSV file
                    read = csv.ReadNextRecord();
                    // The filled table is returned as soon as the reader runs out of records.
                    if (read == false)
                    {
                        return new DataTableEventArgs(table, filename, currentFTPHandlerID);
                    }
                }
            }
            catch (Exception ex)
            {
                // Logs and then rethrows, so LoadCsvFile's handler also logs the failure and
                // returns an empty table.
                Logger.Log.ErrorFormat("Exception occured while performing csv fileinto table [fileName:{0}], ex: {1}", filename, ex);
                throw;
            }
            return new DataTableEventArgs(new DataTable(), filename, currentFTPHandlerID);
        }

        /// <summary>
        /// Sets the column names and types that CDR rows are matched against. Only columns whose
        /// names also appear in the CSV header get values, and the rest stay DBNull.
        /// </summary>
        private void ConstructCdrTable(DataTable table)
        {
            // Set Table's name
            table.TableName = "VoipCDRs";

            // Add extra columns
            table.Columns.Add(new DataColumn("filename", typeof(string)));

            // CDR's specific columns
            table.Columns.Add(new DataColumn("pkid", typeof(Guid)));
            table.Columns.Add(new DataColumn("dateTimeDisconnect", typeof(DateTime)));
            table.Columns.Add(new DataColumn("voipCCMMonitoringID", typeof(int)));
            table.Columns.Add(new DataColumn("globalCallID_callId", typeof(int)));
            table.Columns.Add(new DataColumn("origLegCallIdentifier", typeof(int)));
            table.Columns.Add(new DataColumn("origIpAddr", typeof(int)));
            table.Columns.Add(new DataColumn("origDeviceName", typeof(string)));
            table.Columns.Add(new DataColumn("callingPartyNumber", typeof(string)));
            table.Columns.Add(new DataColumn("origCause_value", typeof(long)));
            table.Columns.Add(new DataColumn("destIpAddr", typeof(int)));
            table.Columns.Add(new DataColumn("destDeviceName", typeof(string)));
            table.Columns.Add(new DataColumn("originalCalledPartyNumber", typeof(string)));
            table.Columns.Add(new DataColumn("finalCalledPartyNumber", typeof(string)));
            table.Columns.Add(new DataColumn("destCause_value", typeof(long)));
            table.Columns.Add(new DataColumn("duration", typeof(int)));
            table.Columns.Add(new DataColumn("lastRedirectRedirectReason", typeof(int)));
            table.Columns.Add(new DataColumn("dateTimeConnect", typeof(DateTime)));
        }

        /// <summary>
        /// Sets the CMR schema. The columns "mos" and "packetLoss" are computed by
        /// CreateCmrTableRow rather than copied from a CSV field of that name.
        /// </summary>
        private void ConstructCmrTable(DataTable table)
        {
            // Set Table's name
            table.TableName = "VoipCMRs";

            // Add extra columns
            table.Columns.Add(new DataColumn("voipCCMMonitoringID", typeof(int)));

            // CMR's specific columns
            table.Columns.Add(new DataColumn("globalCallID_callManagerId", typeof(int)));
            table.Columns.Add(new DataColumn("globalCallID_callId", typeof(int)));
            table.Columns.Add(new DataColumn("callIdentifier", typeof(int)));
            table.Columns.Add(new DataColumn("dateTimeStamp", typeof(DateTime)));
            table.Columns.Add(new DataColumn("numberPacketsSent", typeof(int)));
            table.Columns.Add(new DataColumn("numberOctetsSent", typeof(int)));
            table.Columns.Add(new DataColumn("numberPacketsReceived", typeof(int)));
            table.Columns.Add(new DataColumn("numberOctetsReceived", typeof(int)));
            table.Columns.Add(new DataColumn("numberPacketsLost", typeof(int)));
            table.Columns.Add(new DataColumn("jitter", typeof(int)));
            table.Columns.Add(new DataColumn("latency", typeof(int)));
            table.Columns.Add(new DataColumn("mos", typeof(float)));
            table.Columns.Add(new DataColumn("packetLoss", typeof(int)));
            table.Columns.Add(new DataColumn("filename", typeof(string)));
        }

        /// <summary>
        /// Builds one CDR row and adds it only if both connect and disconnect times fall strictly
        /// inside the window from now minus filter up to now. Any failure, including a null row
        /// from CreateCommonTableRow or a bad Guid, is caught and logged, and the row is dropped.
        /// </summary>
        private static void CreateCdrTableRow(DataTable table, IEnumerable<string> headers, CsvReader csv, int ccmMonitoringId,
         IDictionary<string, int?> deviceNameRegionPairs, string filename, TimeSpan filter)
        {
            try
            {
                DataRow row = CreateCommonTableRow(table, headers, csv);
                DateTime dateTimeConnect = DateTime.Parse(row["dateTimeConnect"].ToString());
                DateTime dateTimeDisconnect = DateTime.Parse(row["dateTimeDisconnect"].ToString());
                // For example, with filter at one hour and the clock at 12:00, filterTime is
                // 11:00. A call that connected at 11:30 and disconnected at 11:40 is kept, but one
                // that connected at 10:59 is dropped.
                DateTime filterTime = DateTime.Now.Add(filter.Negate());
                // A time_t of zero converts to 1970 and so always falls outside the window.
                if (dateTimeConnect <= filterTime || dateTimeConnect >= DateTime.Now || dateTimeDisconnect <= filterTime || dateTimeDisconnect >= DateTime.Now)
                {
                    return;
                }
                row["filename"] = filename;
                row["voipCCMMonitoringID"] = ccmMonitoringId;

                string origDeviceName = Convert.ToString(row["origDeviceName"]);
                if (deviceNameRegionPairs.ContainsKey(origDeviceName))
                {
                    if (deviceNameRegionPairs[origDeviceName].HasValue)
                    {
                        row["origRegionID"] = deviceNameRegionPairs[origDeviceName];
                    }
                }
                string destDeviceName = Convert.ToString(row["destDeviceName"]);
                if (deviceNameRegionPairs.ContainsKey(destDeviceName))
                {
                    if (deviceNameRegionPairs[destDeviceName].HasValue)
                    {
                        row["destRegionID"] = deviceNameRegionPairs[destDeviceName];
                    }
                }
                table.Rows.Add(row);
            }
            catch(Exception ex)
            {
                Logger.Log.ErrorFormat("Cannot parse data from csv: {0}", ex);
            }
        }

        /// <summary>
        /// Builds one CMR row with a MOS score and a packet-loss percentage. Unlike CDR rows, CMR
        /// rows have no time filter.
        /// </summary>
        private static void CreateCmrTableRow(DataTable table, IEnumerable<string> headers, CsvReader csv, int ccmMonitoringId, string filename)
        {
            try
            {
                DataRow row = CreateCommonTableRow(table, headers, csv);
                // Drops the first four characters of the filename, so "cmr_abc" is stored as
                // "abc". A filename shorter than four characters throws, and the row is skipped by
                // the catch below.
                row["filename"] = filename.Remove(0, 4);
                row["voipCCMMonitoringID"] = ccmMonitoringId;
                // The MOS value is read from the raw "varVQMetrics" field. If it is missing or
                // unreadable, the mos column stays DBNull.
                float? mos = ParseMOSData(csv["varVQMetrics"]);
                if (mos != null)
                {
                    row["mos"] = mos;
                }
                // The counts are read again from the raw CSV fields so the percentage can be
                // computed. An empty or non-numeric count throws, and the row is dropped.
                int numberPacketsReceived = Convert.ToInt32(csv["numberPacketsReceived"]);
                int numberPacketsLost = Convert.ToInt32(csv["numberPacketsLost"]);
                row["packetLoss"] = CalculatePacketLoss(numberPacketsReceived, numberPacketsLost);
                table.Rows.Add(row);

            }
            catch(Exception ex)
            {
                Logger.Log.ErrorFormat("Cannot parse data from csv:{0}", ex);
            }
        }

        /// <summary>
        /// Makes a new row for the table without adding it. Each column whose name is in the header
        /// is converted from its CSV text by the column type. Guid text is passed to the Guid
        /// constructor, which throws on bad input. DateTime columns are parsed as integer time_t,
        /// and Int32 and Int64 columns as numbers. If any of those number parses fails, the method
        /// logs it and returns null instead of a partial row.
        /// </summary>
        private static DataRow CreateCommonTableRow(DataTable table, IEnumerable<string> headers, CsvReader csv)
        {
            DataRow row = table.NewRow();
            foreach (DataColumn column in table.Columns)
            {
                // Header matching is exact and case-sensitive, because it uses the default string
                // comparison of Contains.
                if (headers.Contains(column.ColumnName))
                {
                    string rawValue = csv[column.ColumnName];

                    if (column.DataType.Equals(typeof(Guid)))
                    {
                        Guid newGuid = new Guid(rawValue);
                        row[column.ColumnName] = newGuid;
                        continue;
                    }

                    if (column.DataType.Equals(typeof(DateTime)))
                    {
                        int dateTimeInput;
                        if (!int.TryParse(rawValue, out dateTimeInput))
                        {
                            Logger.Log.ErrorFormat("Cannot convert DateTime value [column:{0},rawValue:{1}]", column.ColumnName, rawValue);
                            return null;
                        }
                        row[column.ColumnName] = ConvertDateTime(dateTimeInput);
                        continue;
                    }

                    if (column.DataType.Equals(typeof(Int32)))
                    {
                        int dataInput;
                        if (!int.TryParse(rawValue,out dataInput))
                        {
                            Logger.Log.ErrorFormat("Cannot convert int value [column:{0},rawValue:{1}]", column.ColumnName, rawValue);
                            return null;
                        }
                        row[column.ColumnName] = dataInput;
                        continue;
                    }
                    
                    if (column.DataType.Equals(typeof(Int64)))
                    {
                        long dataInput;
                        if (!long.TryParse(rawValue, out dataInput))
                        {
                            Logger.Log.ErrorFormat("Cannot convert long value [column:{0},rawValue:{1}]", column.ColumnName, rawValue);
                            return null;
                        }
                        row[column.ColumnName] = dataInput;
                        continue;
                    }
                    // Any other column type, such as string or float, is assigned the raw text as
                    // it is.
                    row[column.ColumnName] = rawValue;
                }
            }
            return row;
        }

        /// <summary>
        /// Treats the value as seconds since the Unix epoch in UTC and returns it in local time.
        /// For example, 60 becomes 1970-01-01 00:01:00 UTC, shown in the machine's time zone.
        /// </summary>
        private static object ConvertDateTime(int time_t)
        {
            return new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddSeconds(time_t).ToLocalTime();
        }

        /// <summary>
        /// Gives the lost share of all packets as a whole percentage, truncated by integer
        /// division, and 0 when both counts are zero. For example, with 95 packets received and 5
        /// lost, the result is 500 / 100 = 5.
        /// </summary>
        internal static int CalculatePacketLoss(int numberPacketsReceived, int numberPacketsLost)
        {
            if ((numberPacketsLost + numberPacketsReceived) != 0)
            {
                // The multiplication comes before the division so the fraction is not truncated to
                // zero first. With 999 received and 1 lost, 100 / 1000 gives 0.
                return (100 * numberPacketsLost) / (numberPacketsLost + numberPacketsReceived);
            }
            return 0;
        }

        /// <summary>
        /// Returns the MLQKav value from a list of key=value pairs separated by ';'. Empty input, a
        /// missing key or the literal text "null" all give null.
        /// </summary>
        internal static float? ParseMOSData(string mosData)
        {
            try
            {
                if (!string.IsNullOrEmpty(mosData))
                {
                    Dictionary<string, string> mosDataDictionary = new Dictionary<string, string>();
                    // For example, "MLQK=3.9;MLQKav=4.1" splits into two pairs and the method
                    // returns 4.1. A part without '=' is ignored.
                    string[] mosDataArray = mosData.Split(';');
                    foreach (var tmpData in mosDataArray)
                    {
                        string[] dataArray = tmpData.Split('=');
                        if (dataArray.Length > 1)
                        {
                            // A key that appears twice makes Add throw, so the whole value gives
                            // null through the catch.
                            mosDataDictionary.Add(dataArray[0], dataArray[1]);
                        }
                    }

                    if (!mosDataDictionary.ContainsKey(@"MLQKav"))
                    {
                        return null;
                    }

                    if (mosDataDictionary[@"MLQKav"] == "null")
                    {
                        return null;
                    }
                    // Parsed with the invariant culture so the '.' decimal separator works
                    // whatever the machine's locale.
                    return (float)Convert.ToDouble(mosDataDictionary[@"MLQKav"], System.Globalization.CultureInfo.InvariantCulture);
                }
                return null;

            }
            catch(Exception ex)
            {
                // A parse error on the MLQKav value also ends here, so the caller stores no MOS
                // and the row is still kept.
                Logger.Log.Error("Exception occured while parsing MOS data",ex);
                return null;
            }

        }
    }
}
