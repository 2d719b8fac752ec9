using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace VoIPHelpersLib
{
    public static class CiscoCcmCdrCmrFileHelper
    {
        /// <summary>
        /// Get the File Sequence Number
        /// </summary>
        /// <param name="fileName">The File Name</param>
        /// <param name="sequenceNumber">The File Sequence Number</param>
        /// <returns>True if could have been parsed</returns>
        public static bool TryGetFileSequenceNumber(string fileName, out int sequenceNumber)
        {
            sequenceNumber = 0;
            try
            {
                sequenceNumber = GetFileSequenceNumber(fileName);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public static int GetFileSequenceNumber(string fileName)
        {
            string fileNum =
                Regex.Match(fileName, "_\\d*\\b").Value.Replace("_", "");
            return int.Parse(fileNum);
        }

        /// <summary>
        /// Get the File Date
        /// </summary>
        /// <param name="fileName">The file name</param>
        /// <param name="retentionDate">The file date</param>
        /// <returns>True if could be parsed</returns>
        public static bool TryGetFileDate(string fileName, out DateTime retentionDate)
        {
            retentionDate=DateTime.MinValue;
            try
            {
                //since there are different script versions I'm checking for the date according to the underscore
                //cdr_IVR-CUCM_01_201412012159
                string fileDate = fileName.Substring(fileName.LastIndexOf('_') - 12, 12);
                retentionDate = DateTime.ParseExact(fileDate, "yyyyMMddHHmm", CultureInfo.InvariantCulture);
                return (true);
            }
            catch (Exception)
            {
                return (false);
            }
        } 
        public static bool IsCdrFile(string fileName)
        {
            if (!fileName.ToUpper().StartsWith("CDR"))
                return false;
            return true;
        }

        public static bool IsCmrFile(string fileName)
        {
            if (!fileName.ToUpper().StartsWith("CMR"))
                return false;
            return true;
        }

        /// <summary>
        /// Get the CDR File Name Pattern
        /// </summary>
        /// <param name="clusterName">The Cluster Name</param>
        /// <param name="clusterNodeId">The Cluster Node ID</param>
        /// <returns></returns>
        public static string GetCdrFileNamePattern(string clusterName, int clusterNodeId)
        {
            return GetFileNamePattern(
                "cdr_{0}_{1}",
                clusterName,
                clusterNodeId);
        }
        /// <summary>
        /// Get the CMR File Name Pattern
        /// </summary>
        /// <param name="clusterName">The Cluster Name</param>
        /// <param name="clusterNodeId">The Cluster Node ID</param>
        /// <returns></returns>
        public static string GetCmrFileNamePattern(string clusterName, int clusterNodeId)
        {
            return GetFileNamePattern(
                "cmr_{0}_{1}",
                clusterName,
                clusterNodeId);
        }

        /// <summary>
        /// Loads file names pattern.
        /// </summary>
        /// <param name="pattern">The regex pattern.</param>
        /// <param name="clusterName">The name of the cluster.</param>
        /// <param name="clusterNodeId">The CallManagerus Integer Id.</param>
        /// <returns></returns>
        static string GetFileNamePattern(string pattern, string clusterName, int clusterNodeId)
        {
            string nodeId = clusterNodeId.ToString(CultureInfo.InvariantCulture);
            if (nodeId.Length == 1)
                nodeId = "0" + nodeId;

            var filteredClusterName = NormalizeClusterName(clusterName);

            return (string.Format(
                pattern,
                filteredClusterName,
                nodeId));
        }

        static string NormalizeClusterName(string clusterName)
        {
            var filters = Properties.Settings.Default.IgnoredCiscoCcmClusterNameChars.ToCharArray();
      

            StringBuilder builder = new StringBuilder();
            foreach (var c in clusterName)
            {
                if (!filters.Contains(c)) builder.Append(c);                 
            }
            return builder.ToString();
        }
    }
}
