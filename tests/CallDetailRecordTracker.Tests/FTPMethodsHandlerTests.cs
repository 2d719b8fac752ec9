/*
 * Integration tests that run FTPMethodsHandler against live FTP and SFTP servers, once for each
 * protocol through the Theory data. Each test gets a fresh, uniquely named server folder from
 * TestData, so tests share no files. The listing test calls GetFilesList, then FilterOldFiles,
 * then LoadFileData, which is the order the handler's Files list needs.
 */
using System;
using System.IO;
using System.Linq;
using VoIPHelpersLib;
using WeOnlyDo.Client;
using Xunit;

namespace CallDetailRecordTracker.Tests
{
    /// <summary>Against the local FTP and SFTP servers that tests/run.sh starts.</summary>
    public class FTPMethodsHandlerTests
    {
        /// <summary>
        /// A null password falls back to the test account's password; the one-hour span is what
        /// lets FilterOldFiles drop the file backdated by three hours below.
        /// </summary>
        private static FTPMethodsHandler Handler(Protocols protocol, string folder, string password = null)
        {
            return new FTPMethodsHandler(false, TestData.User, password ?? TestData.Password, folder, TestData.Host,
                TestData.Port(protocol), true, TimeSpan.FromHours(1), protocol);
        }

        [Theory]
        [InlineData(Protocols.FTP)]
        [InlineData(Protocols.SFTPonSSH)]
        public void CredentialsAreTested(Protocols protocol)
        {
            string folder = TestData.ServerFolder(protocol);
            using (var handler = new FTPMethodsHandler { IsPassive = true })
            {
                string port = TestData.Port(protocol);
                Assert.True(handler.TestFtpCredentials(TestData.Host, TestData.User, TestData.Password, folder, port, protocol));
                // A wrong password and a missing folder must both throw rather than return false.
                Assert.ThrowsAny<Exception>(() => handler.TestFtpCredentials(TestData.Host, TestData.User, "wrong", folder, port, protocol));
                Assert.ThrowsAny<Exception>(() => handler.TestFtpCredentials(TestData.Host, TestData.User, TestData.Password, folder + "missing", port, protocol));
            }
        }

        [Theory]
        [InlineData(Protocols.FTP)]
        [InlineData(Protocols.SFTPonSSH)]
        public void RecentCdrAndCmrFilesAreListedAndLoaded(Protocols protocol)
        {
            string folder = TestData.ServerFolder(protocol, ("cdr_C_01_201412012159_1", "new cdr"), ("cmr_C_01_201412012159_1", "new cmr"),
                ("cdr_C_01_201412012159_0", "old cdr"), ("notes.txt", "not a call file"));
            // On SFTP the server folder is an absolute path, so GetFileName recovers the generated
            // name for both protocols and points at the same folder on local disk.
            string local = Path.Combine(TestData.Env("CDR_TEST_HOME"), Path.GetFileName(folder));
            // Backdating this copy three hours puts it outside the handler's one-hour window.
            File.SetLastWriteTimeUtc(Path.Combine(local, "cdr_C_01_201412012159_0"), DateTime.UtcNow.AddHours(-3));

            using (var handler = Handler(protocol, folder))
            {
                handler.GetFilesList();
                // Four files were written, but notes.txt is not counted, so only call files are
                // listed.
                Assert.Equal(3, handler.Files.Count);
                handler.FilterOldFiles();

                // Sorting makes the check independent of the server's listing order.
                Assert.Equal(new[] { "cdr_C_01_201412012159_1", "cmr_C_01_201412012159_1" }, handler.Files.Select(Path.GetFileName).OrderBy(n => n));
                Assert.Equal("new cdr", handler.LoadFileData(handler.Files.First(f => f.EndsWith("cdr_C_01_201412012159_1"))));
            }
        }
    }
}
