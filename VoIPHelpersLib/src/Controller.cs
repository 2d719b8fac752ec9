using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using ValteMex.FreeTools.Logging;
using WeOnlyDo.Client;

namespace VoIPHelpersLib
{
    /// <summary>
    /// Loads the calls of the time window from the server into one table: the rows of every CDR file,
    /// each with the MOS of the CMR row of the same call.
    /// </summary>
    public class Controller
    {
        private readonly FTPMethodsHandler _ftpMethodsHandler;
        private readonly TimeSpan _timeSpan;
        private volatile bool _canceled;

        public event EventHandler<DataTableEventArgs> TableCreated;

        public Controller(string username, string password, string host, string port, string folder, bool passive, TimeSpan timeSpan, Protocols protocol)
        {
            _timeSpan = timeSpan;
            _ftpMethodsHandler = new FTPMethodsHandler(false, username, password, folder, host, port, passive, timeSpan, protocol);
        }

        /// <summary>
        /// Raises TableCreated once with the calls, or with the exception as sender when loading fails;
        /// nothing after a cancel.
        /// </summary>
        public void GetData()
        {
            try
            {
                _ftpMethodsHandler.GetFilesList();
                _ftpMethodsHandler.FilterOldFiles();
                var reader = new CdrCmrCsvFileReader();
                var calls = new DataTable("VoipCDRs");
                var mosByCallId = new Dictionary<int, object>();
                foreach (string file in _ftpMethodsHandler.Files)
                {
                    if (_canceled)
                        return;
                    string name = Path.GetFileName(file);
                    DataTable table = reader.LoadCsvFile(name, _ftpMethodsHandler.LoadFileData(file), 0,
                        _ftpMethodsHandler.Files.Count, _timeSpan, _ftpMethodsHandler.ID).Table;
                    if (CiscoCcmCdrCmrFileHelper.IsCdrFile(name))
                        calls.Merge(table, false, MissingSchemaAction.Add);
                    else if (CiscoCcmCdrCmrFileHelper.IsCmrFile(name))
                        foreach (DataRow row in table.Rows)
                            if (row["globalCallID_callId"] is int callId && row["mos"] != DBNull.Value)
                                mosByCallId[callId] = row["mos"];
                }
                calls.Columns.Add("mos", typeof(float));
                foreach (DataRow row in calls.Rows)
                    if (row["globalCallID_callId"] is int callId && mosByCallId.TryGetValue(callId, out object mos))
                        row["mos"] = mos;
                if (!_canceled)
                    TableCreated?.Invoke(this, new DataTableEventArgs(calls, string.Empty, _ftpMethodsHandler.ID));
            }
            catch (Exception ex)
            {
                Logger.Log.Error(ex);
                if (!_canceled)
                    TableCreated?.Invoke(ex, new DataTableEventArgs(new DataTable(), string.Empty, _ftpMethodsHandler.ID));
            }
            finally
            {
                _ftpMethodsHandler.Dispose();
            }
        }

        /// <summary>
        /// Stops the load; when the user canceled it, tells the window at once.
        /// </summary>
        public void CancelGettingData(bool userCanceled)
        {
            _canceled = true;
            _ftpMethodsHandler.Canceled = true;
            if (userCanceled)
                TableCreated?.Invoke(new OperationCanceledException("Loading the calls was canceled."),
                    new DataTableEventArgs(new DataTable(), string.Empty, _ftpMethodsHandler.ID));
        }
    }
}
