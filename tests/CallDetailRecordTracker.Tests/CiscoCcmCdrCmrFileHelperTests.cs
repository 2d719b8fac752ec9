/*
 * Tests of how CiscoCcmCdrCmrFileHelper reads file names: the CDR or CMR kind from the prefix, the
 * sequence number and date from the underscore-separated parts, and the name patterns built from a
 * cluster name and node number.
 */
using System;
using VoIPHelpersLib;
using Xunit;

namespace CallDetailRecordTracker.Tests
{
    public class CiscoCcmCdrCmrFileHelperTests
    {
        [Fact]
        public void FileNameGivesKindSequenceAndDate()
        {
            // The cluster part has a hyphen but no underscore, so the last two parts stay the date
            // 201412012159 and the sequence 5.
            const string name = "cdr_IVR-CUCM_01_201412012159_5";
            Assert.True(CiscoCcmCdrCmrFileHelper.IsCdrFile(name));
            Assert.False(CiscoCcmCdrCmrFileHelper.IsCmrFile(name));
            // The prefix check ignores case.
            Assert.True(CiscoCcmCdrCmrFileHelper.IsCmrFile("CMR_x"));

            Assert.True(CiscoCcmCdrCmrFileHelper.TryGetFileSequenceNumber(name, out int sequence));
            Assert.Equal(5, sequence);
            Assert.True(CiscoCcmCdrCmrFileHelper.TryGetFileDate(name, out DateTime date));
            Assert.Equal(new DateTime(2014, 12, 1, 21, 59, 0), date);
        }

        [Fact]
        public void UnreadableNamesAreRefused()
        {
            Assert.False(CiscoCcmCdrCmrFileHelper.TryGetFileSequenceNumber("cdr", out _));
            Assert.False(CiscoCcmCdrCmrFileHelper.TryGetFileDate("cdr_x_1", out DateTime date));
            // A failed TryGetFileDate leaves the date at DateTime.MinValue.
            Assert.Equal(DateTime.MinValue, date);
        }

        [Fact]
        public void NamePatternsPadTheNodeAndDropUnderscores()
        {
            // Underscores are dropped from the cluster name and the node is padded to two digits,
            // so My_Cluster and 1 give cdr_MyCluster_01.
            Assert.Equal("cdr_MyCluster_01", CiscoCcmCdrCmrFileHelper.GetCdrFileNamePattern("My_Cluster", 1));
            Assert.Equal("cmr_MyCluster_12", CiscoCcmCdrCmrFileHelper.GetCmrFileNamePattern("MyCluster", 12));
        }
    }
}
