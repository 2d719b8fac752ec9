/*
 * Integration tests of Controller.GetData against FTP and SFTP servers. TestData puts CDR and CMR
 * files in a server folder, and each test checks the sender and table that TableCreated reports.
 * Load subscribes, runs GetData on the test thread and requires exactly one event.
 */
using System;
using System.Data;
using System.Linq;
using VoIPHelpersLib;
using WeOnlyDo.Client;
using Xunit;

namespace CallDetailRecordTracker.Tests
{
    /// <summary>Against the local FTP and SFTP servers that tests/run.sh starts.</summary>
    public class ControllerTests
    {
        private static (object sender, DataTable table) Load(Controller controller)
        {
            (object, DataTable) result = (null, null);
            int events = 0;
            controller.TableCreated += (sender, e) => { result = (sender, e.Table); events++; };
            controller.GetData();
            // A second raise, such as a success after an error, fails the test here.
            Assert.Equal(1, events);
            return result;
        }

        private static Controller NewController(Protocols protocol, string folder, string password)
        {
            return new Controller(TestData.User, password, TestData.Host, TestData.Port(protocol), folder, true, TimeSpan.FromHours(1), protocol);
        }

        [Theory]
        [InlineData(Protocols.FTP)]
        [InlineData(Protocols.SFTPonSSH)]
        public void CallsAreLoadedWithTheirMos(Protocols protocol)
        {
            // Calls 101 and 102 come from the first CDR file and 104 from the second; 103 is
            // expected to fall outside the window. The CMR gives MOS only for 101 and 104, so 102
            // keeps DBNull.
            string folder = TestData.ServerFolder(protocol,
                ("cdr_C_01_201412012159_1", TestData.Cdr((101, 10), (102, 20), (103, 120))),
                ("cdr_C_01_201412012159_2", TestData.Cdr((104, 5))),
                ("cmr_C_01_201412012159_1", TestData.Cmr((101, "4.2000"), (104, "3.1000"))));
            var controller = NewController(protocol, folder, TestData.Password);

            var (sender, table) = Load(controller);

            // On success the controller itself is the sender; on failure it is the exception.
            Assert.Same(controller, sender);
            var mos = table.Rows.Cast<DataRow>().ToDictionary(r => (int)r["globalCallID_callId"], r => r["mos"]);
            Assert.Equal(new[] { 101, 102, 104 }, mos.Keys.OrderBy(k => k));
            Assert.Equal(4.2f, mos[101]);
            Assert.Equal(DBNull.Value, mos[102]);
            Assert.Equal(3.1f, mos[104]);
        }

        [Fact]
        public void AWrongPasswordIsReportedAsTheSender()
        {
            // The failed login happens inside GetData, which catches it and raises TableCreated
            // with the exception as sender and an empty table.
            var (sender, table) = Load(NewController(Protocols.FTP, TestData.ServerFolder(Protocols.FTP), "wrong"));

            Assert.IsAssignableFrom<Exception>(sender);
            Assert.Empty(table.Rows);
        }

        [Fact]
        public void ACanceledLoadRaisesOnlyTheCancel()
        {
            string folder = TestData.ServerFolder(Protocols.FTP, ("cdr_C_01_201412012159_1", TestData.Cdr((101, 10))));
            var controller = NewController(Protocols.FTP, folder, TestData.Password);
            var senders = new System.Collections.Generic.List<object>();
            controller.TableCreated += (sender, e) => senders.Add(sender);

            // With userCanceled true the cancel event is raised at once. GetData then finds
            // _canceled set at its first file and returns without raising TableCreated, so only
            // the OperationCanceledException arrives.
            controller.CancelGettingData(true);
            controller.GetData();

            Assert.IsType<OperationCanceledException>(Assert.Single(senders));
        }
    }
}
