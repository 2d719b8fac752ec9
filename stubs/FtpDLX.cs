/*
 * Stand-in for the WeOnlyDo FtpDLX client component (WeOnlyDo.Client), which no package registry
 * here serves. It holds only the members that FTPMethodsHandler and the program call, and hands
 * the transfers on to FluentFTP (FTP, FTPS) and SSH.NET (SFTP). Every call blocks and throws on
 * failure. LicenseKey is kept and checked by nothing.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using FluentFTP;
using Renci.SshNet;

namespace WeOnlyDo.Client
{
    public enum Protocols { FTP, SFTPonSSH, FTPonSSLImplicit, FTPonSSL }

    public enum States { Disconnected, Idle }

    public enum DirItemTypes { File, Folder }

    public class DirItem
    {
        public DateTime ModificationTime { get; set; }
    }

    public class FtpLoopArgs : EventArgs
    {
        public DirItemTypes ItemType { get; set; }
        public string RemoteFile { get; set; }
        public Exception Error { get; set; }
    }

    public class FtpDLX : IDisposable
    {
        public delegate void LoopDelegate(object Sender, FtpLoopArgs Args);
        public delegate void AttributesDelegate(object Sender, DirItem Args);

        /// <summary>Raised for each item of a looped (recursive) transfer; no member here loops.</summary>
        public event LoopDelegate LoopItemEvent;
        public event AttributesDelegate AttributesEvent;

        private FtpClient _ftp;
        private SftpClient _sftp;

        public string LicenseKey { get; set; }
        public bool Passive { get; set; }
        public Protocols Protocol { get; set; }
        public bool Blocking { get; set; }
        public int Port { get; set; }
        public string ListItem { get; private set; }

        public States State
        {
            get
            {
                bool connected = _sftp != null ? _sftp.IsConnected : _ftp != null && _ftp.IsConnected;
                return connected ? States.Idle : States.Disconnected;
            }
        }

        public void Connect(string host, string user, string password)
        {
            Disconnect();
            if (Protocol == Protocols.SFTPonSSH)
            {
                _sftp = new SftpClient(host, Port, user, password);
                _sftp.Connect();
                return;
            }
            _ftp = new FtpClient(host, user, password, Port);
            _ftp.Config.DataConnectionType = Passive ? FtpDataConnectionType.AutoPassive : FtpDataConnectionType.AutoActive;
            _ftp.Config.EncryptionMode = Protocol == Protocols.FTPonSSLImplicit ? FtpEncryptionMode.Implicit
                : Protocol == Protocols.FTPonSSL ? FtpEncryptionMode.Explicit : FtpEncryptionMode.None;
            _ftp.Config.ValidateAnyCertificate = true;
            _ftp.Config.TimeConversion = FtpDate.UTC;
            _ftp.Connect();
        }

        /// <summary>Fills ListItem with the folder's entries, one a line, each ending with its name.</summary>
        public void ListDir(string path)
        {
            var lines = new StringBuilder();
            if (_sftp != null)
            {
                foreach (var f in _sftp.ListDirectory(path).Where(f => f.Name != "." && f.Name != ".."))
                    lines.Append(ListLine(f.IsDirectory, f.Length, f.LastWriteTimeUtc, f.Name));
            }
            else
            {
                foreach (var f in Ftp.GetListing(path))
                    lines.Append(ListLine(f.Type == FtpObjectType.Directory, f.Size, f.Modified, f.Name));
            }
            ListItem = lines.ToString();
        }

        private static string ListLine(bool folder, long size, DateTime modified, string name)
        {
            return string.Format("{0} {1} {2:yyyy-MM-dd HH:mm} {3}\r\n", folder ? "d" : "-", size, modified, name);
        }

        /// <summary>Raises AttributesEvent with the file's modification time in UTC.</summary>
        public void GetAttributes(string path)
        {
            var modified = _sftp != null ? _sftp.GetLastWriteTimeUtc(path) : DateTime.SpecifyKind(Ftp.GetModifiedTime(path), DateTimeKind.Utc);
            AttributesEvent?.Invoke(this, new DirItem { ModificationTime = modified });
        }

        public void GetFile(Stream stream, string path)
        {
            if (_sftp != null)
                _sftp.DownloadFile(path, stream);
            else if (!Ftp.DownloadStream(stream, path))
                throw new IOException("Cannot download " + path);
        }

        /// <summary>Throws when the folder does not exist.</summary>
        public void CheckDir(string path)
        {
            bool exists = _sftp != null ? _sftp.Exists(path) && _sftp.GetAttributes(path).IsDirectory : Ftp.DirectoryExists(path);
            if (!exists)
                throw new DirectoryNotFoundException("Folder not found: " + path);
        }

        public void Disconnect()
        {
            if (_sftp != null)
                _sftp.Dispose();
            if (_ftp != null)
                _ftp.Dispose();
            _sftp = null;
            _ftp = null;
        }

        public void Dispose()
        {
            Disconnect();
        }

        private FtpClient Ftp
        {
            get
            {
                if (_ftp == null)
                    throw new InvalidOperationException("Not connected");
                return _ftp;
            }
        }
    }
}
