/*
 * Unit tests for classes that need no servers or WPF: CDRWrapper's status and IP text, Settings
 * persistence with an encrypted password, the enum extensions for time windows, protocols and
 * descriptions, and Logger's level mapping. Settings and the log4net root level are static state,
 * so these tests change values that other code in the same process also sees.
 */
using System;
using System.Configuration;
using System.Reflection;
using ValteMex.FreeTools.Logging;
using WeOnlyDo.Client;
using Xunit;

namespace CallDetailRecordTracker.Tests
{
    /// <summary>The program's classes that run without WPF.</summary>
    public class ProgramTests
    {
        [Fact]
        public void CallStatusNeedsBothCodesToBeNormal()
        {
            var call = new CDRWrapper { OriginIP = "16777343", DestIP = null, Code = "16", DestCode = "0" };
            Assert.Equal("Success", call.Status);
            Assert.Equal("127.0.0.1", call.OriginIP);
            Assert.Equal("0.0.0.0", call.DestIP);

            // Cause 16 with destination cause 0 counts as success, but 17 on either side makes the
            // call fail.
            Assert.Equal("Failed", new CDRWrapper { Code = "16", DestCode = "17" }.Status);
            Assert.Equal("Failed", new CDRWrapper { Code = "41", DestCode = "16" }.Status);
        }

        [Fact]
        public void SettingsAreSavedWithTheirPasswordEncrypted()
        {
            Settings.FTPServer = "cdr.server.test";
            Settings.Password = "Secret-Pass-1";
            Settings.Protocol = ProtocolOptions.SFTP.ToString();
            Settings.SaveSettings();

            // Clearing the private static store forces CheckLoadSettings to reload from saved
            // settings instead of reusing memory.
            var field = typeof(Settings).GetField("_settings", BindingFlags.NonPublic | BindingFlags.Static);
            field.SetValue(null, null);
            Settings.CheckLoadSettings();
            string stored = (string)((ApplicationSettingsBase)field.GetValue(null))["Password"];
            Assert.NotEmpty(stored);
            // The raw stored value must not hold the plain password, yet the Settings.Password
            // property returns it decrypted.
            Assert.DoesNotContain("Secret-Pass-1", stored);
            Assert.Equal("cdr.server.test", Settings.FTPServer);
            Assert.Equal("Secret-Pass-1", Settings.Password);
            Assert.Equal("SFTP", Settings.Protocol);
        }

        [Fact]
        public void EnumsMapToTimeWindowsProtocolsAndText()
        {
            Assert.Equal(TimeSpan.FromMinutes(15), TimeValues.Last15.GetTimeFilter());
            Assert.Equal(TimeSpan.FromHours(12), TimeValues.Last12Hours.GetTimeFilter());
            Assert.Equal(TimeSpan.FromDays(2), TimeValues.Last2Day.GetTimeFilter());

            Assert.Equal(Protocols.FTP, ProtocolOptions.FTP.GetProtocolValue());
            Assert.Equal(Protocols.SFTPonSSH, ProtocolOptions.SFTP.GetProtocolValue());
            Assert.Equal(Protocols.FTPonSSLImplicit, ProtocolOptions.FTPimplicit.GetProtocolValue());
            // FTPWithData maps to explicit FTP over SSL, while FTPimplicit maps to the implicit
            // variant.
            Assert.Equal(Protocols.FTPonSSL, ProtocolOptions.FTPWithData.GetProtocolValue());

            Assert.Equal("- All -", TimeFilterOptions.All.GetDescription());
        }

        [Fact]
        public void LoggingLevelSetsTheRootLevel()
        {
            // The repository is looked up by Logger's assembly so that it is the one Logger
            // changes.
            var hierarchy = (log4net.Repository.Hierarchy.Hierarchy)log4net.LogManager.GetRepository(typeof(Logger).Assembly);
            Logger.UpdateLevel(3);
            Assert.Equal(log4net.Core.Level.Info, hierarchy.Root.Level);
            // Setting LoggingLevel alone changes the root level, without a call to UpdateLevel.
            Settings.LoggingLevel = 1;
            Assert.Equal(log4net.Core.Level.Error, hierarchy.Root.Level);
            Logger.UpdateLevel(0);
            Assert.Equal(log4net.Core.Level.Off, hierarchy.Root.Level);
        }
    }
}
