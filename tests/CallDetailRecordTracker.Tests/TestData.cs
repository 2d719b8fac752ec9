using System;
using System.IO;
using System.Linq;
using WeOnlyDo.Client;

namespace CallDetailRecordTracker.Tests
{
    /// <summary>CDR and CMR file text as Cisco writes it, and folders on the local test servers.</summary>
    static class TestData
    {
        public static string Cdr(params (int callId, int minutesAgo)[] calls)
        {
            return "\"cdrRecordType\",\"globalCallID_callId\",\"origIpAddr\",\"callingPartyNumber\",\"origCause_value\"," +
                   "\"destIpAddr\",\"finalCalledPartyNumber\",\"destCause_value\",\"lastRedirectRedirectReason\",\"dateTimeConnect\",\"dateTimeDisconnect\"\r\n" +
                   "INTEGER,INTEGER,INTEGER,VARCHAR(50),INTEGER,INTEGER,VARCHAR(50),INTEGER,INTEGER,INTEGER,INTEGER\r\n" +
                   string.Concat(calls.Select(c => string.Format("1,{0},16777343,\"1001\",16,33554559,\"2002\",0,0,{1},{2}\r\n",
                       c.callId, Seconds(c.minutesAgo + 2), Seconds(c.minutesAgo))));
        }

        public static string Cmr(params (int callId, string mos)[] calls)
        {
            return "\"cdrRecordType\",\"globalCallID_callId\",\"numberPacketsReceived\",\"numberPacketsLost\",\"varVQMetrics\"\r\n" +
                   "INTEGER,INTEGER,INTEGER,INTEGER,VARCHAR(600)\r\n" +
                   string.Concat(calls.Select(c => string.Format("2,{0},90,10,\"MLQK=4.0000;MLQKav={1};MLQKmn=3.0000\"\r\n", c.callId, c.mos)));
        }

        /// <summary>Seconds since 1970 in UTC of the time so many minutes ago, as Cisco writes them.</summary>
        private static int Seconds(int minutesAgo)
        {
            return (int)(DateTime.UtcNow.AddMinutes(-minutesAgo) - new DateTime(1970, 1, 1)).TotalSeconds;
        }

        public static string Env(string name)
        {
            return Environment.GetEnvironmentVariable(name) ?? throw new InvalidOperationException(name + " is not set: run tests/run.sh");
        }

        public static string Host => Env("CDR_TEST_HOST");
        public static string User => Env("CDR_TEST_USER");
        public static string Password => Env("CDR_TEST_PASSWORD");
        public static string Port(Protocols protocol) => Env(protocol == Protocols.SFTPonSSH ? "CDR_TEST_SFTP_PORT" : "CDR_TEST_FTP_PORT");

        /// <summary>
        /// Makes a new folder in the test account's home with the given files, and returns it as the
        /// server takes it: relative to the login root on FTP, absolute on SFTP.
        /// </summary>
        public static string ServerFolder(Protocols protocol, params (string name, string text)[] files)
        {
            string name = "calls" + Guid.NewGuid().ToString("N");
            string local = Path.Combine(Env("CDR_TEST_HOME"), name);
            Directory.CreateDirectory(local);
            foreach (var file in files)
                File.WriteAllText(Path.Combine(local, file.name), file.text);
            return protocol == Protocols.SFTPonSSH ? local : name;
        }
    }
}
