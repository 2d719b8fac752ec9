/*
 * Transfer protocol choices shown by their Description; EnumExtension.GetProtocolValue turns each
 * one into a WeOnlyDo protocol constant.
 */
using System.ComponentModel;

namespace CallDetailRecordTracker
{
    public enum ProtocolOptions
    {
        [Description(@"FTP")]
        FTP, 
        [Description(@"SFTP")]
        SFTP,
        [Description(@"FTPS implicit")]
        FTPimplicit,
        [Description(@"FTPS with data")]
        FTPWithData
    }
}
