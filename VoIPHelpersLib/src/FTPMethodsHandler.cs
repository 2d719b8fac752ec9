/*
 * Lists, filters and downloads files from a remote FTP server through a WeOnlyDo FtpDLX component
 * that is run in blocking mode. GetFilesList fills Files with paths of entries whose names begin
 * with cdr or cmr, FilterOldFiles then keeps only those modified within TimeSpan, and LoadFileData
 * reads one file into a string. Several steps poll the component every 10 ms until it reports Idle
 * and reconnect whenever it reports Disconnected. The Canceled flag is shared by these loops and
 * by the list callback, so setting it stops work partway. Connection settings must be set before
 * the FtpDLX instance is created, because NewFtpInstance copies them into it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WeOnlyDo.Client;
using System.IO;
using System.Globalization;
using System.Threading;
using System.ComponentModel;
using ValteMex.FreeTools.Logging;


namespace VoIPHelpersLib
{
    /// <summary>
    /// Handling all ftp relative methods
    /// </summary>
    public class FTPMethodsHandler : IDisposable
    {

        /// <summary>
        /// Set to a new Guid by each constructor.
        /// </summary>
        public Guid ID;
        #region Properties

        private string _folderPath ;
        /// <summary>
        /// Shared between callback and loop: Ftp_AttributesEvent writes it during GetAttributes,
        /// and FilterOldFiles reads it straight after.
        /// </summary>
        private DateTime _currentFileTime;
        private const string FTP_LICENSE = "YOUR-FTP-LICENSE-KEY";
        public FtpDLX Ftp;
        public string CurrentFtpUrl { get; set; }
        public string FolderPath 
        {
            get { return _folderPath; }
            set { _folderPath = value; }
        }
        public String UserName { get; set; }
        public String Password { get; set; }
        public TimeSpan TimeSpan { get; set; }
        public Protocols Protocol { get; set; }
        public int Port { get; set; }
        public bool IsPassive { get; set; }
        private Boolean IsConnected { get; set; }
        public List<String> Folders { get; set; }
        public List<string> Files { get; set; }
        private bool _canceled = false;
        public bool IsBusy { get; set; }
        public bool Canceled { get { return _canceled; } set { _canceled = value; } }
        #endregion
        #region Functions
        /// <summary>
        /// Dependancy constructor for the class.
        /// The object need to be built with all dependancy from the beginning with the constructor in order to 
        /// avoid null errors when calling methods.
        /// this is the main constructor. 
        /// </summary>
        public FTPMethodsHandler()
        {
            // Uses the property defaults, so the component starts with Port 0 and Passive false
            // unless these are set and RefreshFtp is called.
            Ftp = NewFtpInstance();
            ID = Guid.NewGuid();
        }
        public FTPMethodsHandler(bool canceled, String username, String password,String folderPath, String currentFtpUrl,string port, bool passive,TimeSpan timeSpan, WeOnlyDo.Client.Protocols protocol)
        {
            Canceled = canceled;
            UserName = username;
            Password = password;
            FolderPath = folderPath;
            this.Protocol = protocol;
            CurrentFtpUrl = currentFtpUrl;
            // An empty or null port, or one that is not a number, falls back to 21.
            if (string.IsNullOrEmpty(port))
            {
                Port = 21;
            }
            else
            {
                int p = -1;
                if (int.TryParse(port, out p))
                {
                    if (p > 0)
                        Port = p;
                }
                else
                {
                    Port = 21;//set default port if no Port is entered
                }
            }
            IsPassive = passive;
            TimeSpan = timeSpan;

            // Created last, since NewFtpInstance reads IsPassive, Protocol and Port from the
            // properties assigned above.
            Ftp = NewFtpInstance();
            ID = Guid.NewGuid();
        }
        
        /// <summary>
        /// Creating new ftp class instance
        /// </summary>
        /// <returns></returns>
        public FtpDLX NewFtpInstance()
        {
            // Also resets Files and Folders, so every call, including those from RefreshFtp and
            // TestFtpCredentials, clears the lists held by this handler.
            Folders = new List<string>();
            Files = new List<string>();
            var ftp = new FtpDLX() { LicenseKey = FTP_LICENSE, Passive = IsPassive, Protocol = Protocol, Blocking = true, Port = Port  };
            // The callback checks Canceled and adds listed items to Folders and Files.
            ftp.LoopItemEvent += new FtpDLX.LoopDelegate(Ftp_LoopItemEvent);
            return ftp;
        }
        /// <summary>
        /// Refreshing ftp because sometime ftp stops working.
        /// </summary>
        public void RefreshFtp()
        { 
            //Reset ftp to make sure can be connected
            try
            {
                // A failed disconnect is only logged, so the old instance is still disposed and
                // replaced.
                Ftp.Disconnect();
            }
            catch (Exception ex)
            {
                Logger.Log.Info(ex);
            }
            Ftp.Dispose();
            Ftp = NewFtpInstance();

        }
        public void Connect()
        {
            try
            {
                 // Any failure is logged and rethrown as a generic exception, so callers lose the
                 // original exception type.
                 Ftp.Connect(CurrentFtpUrl,UserName,Password);
            }
            catch (Exception ex)
            {
                Logger.Log.Warn(ex);
                throw new Exception("Data can not be loaded due to server refuses connection");
            }
        }
        /// <summary>
        /// Getting file list
        /// </summary>
        public void GetFilesList()
        {
            Connect();
            // Cleared after connecting so a refused connection leaves the previous lists
            // untouched.
            Files.Clear();
            Folders.Clear();
            try
            {
                //Check for connecting state, if not connected for some reasone       
                //Check for FTP State
                while (Ftp.State != States.Idle)
                {
                    //If canceled
                    if (_canceled) break;
                    Logger.Log.InfoFormat("Component busy with: {0}", Ftp.State);
                    Thread.Sleep(10);
                    if (Ftp.State == States.Disconnected)
                    {
                        Connect();
                    }
                }
                // The trailing slash asks for the folder contents; an empty FolderPath lists "/".
                Ftp.ListDir(FolderPath + "/");
                //Get Files From String list
                //We search for the beginning of the file name: cdr | cmr
                var fileNames = Ftp.ListItem.Split(new string[] { "\r\n" }, int.MaxValue, StringSplitOptions.RemoveEmptyEntries).Select(row => row.Split(' '))
                    .Select(arr => arr.FirstOrDefault(s => s.Trim().StartsWith("cdr", true, CultureInfo.CurrentCulture) || s.Trim().StartsWith("cmr", true, CultureInfo.CurrentCulture))).Where(value => value != null);
                foreach (var item in fileNames)
                {
                    if (!string.IsNullOrEmpty(FolderPath))
                        Files.Add(string.Format("/{0}/{1}", FolderPath, item));
                    else
                        Files.Add(string.Format("/{0}", item));
                }
            }
            catch( Exception ex)
            {
                Logger.Log.Error(ex);
            }
        }

        private void Ftp_LoopErrorEvent(object Sender, FtpLoopArgs Args)
        {
            Logger.Log.Warn(Args.Error);
        }

        /// <summary>
        /// Filter old files based on delay difference 
        /// </summary>
        public void FilterOldFiles()
        {
            //new list to hold files that aren't older than the time span
            List<string> newFileList = new List<string>();

            Logger.Log.Info("Filteting old files: Started");
            // Subscribed here so GetAttributes reports each file's modification time through
            // _currentFileTime.
            Ftp.AttributesEvent += Ftp_AttributesEvent;
            try
            {
                foreach (string file in Files)
                {
                    if (_canceled)
                    {
                        // On cancel, Files keeps only the files already accepted, and the rest are
                        // dropped.
                        Files = newFileList;
                        return;
                    }
                    if (Ftp.State == States.Disconnected)
                    {
                        if (_canceled) break;
                            Connect();
                    }
                    try
                    {
                        Logger.Log.InfoFormat("Checking file: #{0} {1}/{2}", file, Files.IndexOf(file) + 1, Files.Count);
                        // Works only in blocking mode: the attributes event has to have fired
                        // before _currentFileTime is compared below.
                        Ftp.GetAttributes(file);
                        //Check for FTP State
                        while (Ftp.State != States.Idle)
                        {
                            Logger.Log.InfoFormat("Component busy with: {0}", Ftp.State);
                            Thread.Sleep(10);
                            if (Ftp.State == States.Disconnected)
                            {
                                Connect();
                            }
                        }
                        Logger.Log.InfoFormat("File Time:{0} DateTime with TimeZone-TimeSpan: {1} TimeSpan: {2}", _currentFileTime, TimeZoneInfo.ConvertTimeToUtc(DateTime.Now - TimeSpan), TimeSpan);
                        // The cutoff is local now minus TimeSpan, turned into UTC. With TimeSpan
                        // of 2 hours and a UTC clock at 12:00, the cutoff is 10:00, so a file
                        // modified at 11:00 is kept and one modified at 09:00 is dropped.
                        if (_currentFileTime > TimeZoneInfo.ConvertTimeToUtc(DateTime.Now - TimeSpan))
                            newFileList.Add(file);

                    }
                   catch( Exception ex )
                    {
                        // A file whose attributes cannot be read is logged and left out of the new
                        // list.
                        Logger.Log.Error(ex);
                    }
                }
                //Should return only avaliable files only
                Files = newFileList;

                Logger.Log.Info("Filteting old files: Ended");
            }
            catch(Exception ex)
            {
                Logger.Log.Error(ex);
            }
        }
        private void Ftp_AttributesEvent(object Sender, WeOnlyDo.Client.DirItem Args)
        {
            _currentFileTime = Args.ModificationTime;
        }

        public bool TestFtpCredentials(string server, string username, string password, string folder,string port,Protocols protocol)
        {
            FtpDLX ftp = null;
            try
            {
                ftp = NewFtpInstance();
                // Uses a separate component so the handler's own connection is not touched; a port
                // that is not a number throws and is rethrown below.
                ftp.Port = int.Parse(port);
                ftp.Protocol = protocol;
                ftp.Connect(server, username, password);

                // A connection that does not end in Idle counts as refused.
                if (ftp.State != States.Idle)
                {
                    throw new Exception("Connection refused by server, please check settings");
                }

                if (!string.IsNullOrEmpty(folder)) ftp.CheckDir(folder);
                return true;
            }
            catch( Exception ex)
            {
                Logger.Log.Info(ex);
                // The exception is logged and passed to the caller, so success is shown by true
                // and failure only by an exception.
                throw;
            }
            finally
            {
                if (ftp != null)
                    ftp.Dispose();
            }
        }
        /// <summary>
        /// Loads the content of a remote file
        /// </summary>
        /// <param name="filePath"></param>
        /// <returns></returns>
        public string LoadFileData(string filePath)
        {
            // An empty string is returned both when the run is canceled and when the download
            // fails, so callers cannot tell these apart from an empty file.
            if (Ftp.State == States.Disconnected)
                Connect();
            try
            {
                if (!Canceled)
                {
                    //Check for FTP State
                    while (Ftp.State != States.Idle)
                    {
                        if (_canceled)
                            break;
                        Logger.Log.InfoFormat("Component busy with: {0}", Ftp.State);
                        Thread.Sleep(10);
                        if (Ftp.State == States.Disconnected)
                        {
                            Connect();
                        }
                    }               
                    try
                    {
                        Logger.Log.Info(string.Format("Loading file: {0}", filePath));
                        var stream = new MemoryStream();
                        Ftp.GetFile(stream, filePath);
                        var reader = new StreamReader(stream);
                        // GetFile leaves the position at the end of the written data; without this
                        // rewind ReadToEnd would return nothing.
                        stream.Position = 0;//reset stream to first position to be readed from the beginning
                        return reader.ReadToEnd();
                    }
                    catch (Exception ex)
                    {
                        Logger.Log.Warn(ex);
                    }
                }
                return "";
            }
            catch (Exception ex)
            {
                Logger.Log.Error(ex);
                return String.Empty;
            }
        }

        void Ftp_LoopItemEvent(object Sender, FtpLoopArgs Args)
        {
            // Throwing from the loop callback is what stops a running listing once Canceled is
            // set.
            if(_canceled)
                throw new Exception("Getting files canceled by user");
            //add folders to list
            if (Args.ItemType == DirItemTypes.Folder)
                Folders.Add(Args.RemoteFile);
            if (Args.ItemType == DirItemTypes.File)
            {
                // Entries named "." and paths already in Files are skipped, so repeated callbacks
                // add each file only once.
                if (Path.GetFileName(Args.RemoteFile).Equals(".", StringComparison.InvariantCultureIgnoreCase) || Files.Contains(Args.RemoteFile))
                    return;
                Files.Add(Args.RemoteFile);
                Logger.Log.Info(Args.RemoteFile);
            }
            //Check for FTP State
            while (Ftp.State != States.Idle)
            {
                if (_canceled)
                    return;
                Logger.Log.InfoFormat("Component busy with: {0}", Ftp.State);
                Thread.Sleep(10);
                if (Ftp.State == States.Disconnected)
                {
                    Connect();
                }
            }
        }

        #endregion

        public void Dispose()
        {
            try
            {
                // A failed disconnect is logged as a warning so that the component is still
                // disposed.
                Ftp.Disconnect();
            }
            catch (Exception ex)
            {
                Logger.Log.Warn(ex);
            }

            Ftp.Dispose();
        }

    }
}
