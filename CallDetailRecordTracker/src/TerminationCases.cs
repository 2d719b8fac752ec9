/*
 * Termination-cause filter choices. All takes 0, so each code member stores its displayed code
 * plus one, and Separator and UserInput sit after the largest code.
 */
using System.ComponentModel;

namespace CallDetailRecordTracker
{
    public enum TerminationCases
    {
        [Description(@"- All -")]
        All,
        [Description(@"(0) - No Error")] 
        NoError,
        [Description(@"(1) - Unallocated (unassigned) number")] 
        Unallocated,
        /// <summary>
        /// Displayed code 17 is stored as 18; subtract one to get the cause, for example 41 from
        /// TemporaryFailure's 42.
        /// </summary>
        [Description(@"(17) - User busy")] 
        Busy = 18,
        [Description(@"(41) - Temporary failure")] 
        TemporaryFailure = 42,
        [Description(@"(53) - Service operation violated")] 
        OperationViolated = 54,
        [Description(@"(102) - National use")] 
        National = 103,

        /// <summary>
        /// 393216 is 0x60000 and 83886081 is 0x05000001, the same values as
        /// VoipCallTerminationCause.CallSplit and NotFound, each again stored plus one.
        /// </summary>
        [Description(@"(393216) - Call Split")] // 0x60000
        Split = 393216 + 1,
        [Description(@"(83886081) - Not found")] // 83886081
        NotFound = 83886081 + 1,
        [Description(@"(1073741842) - Temporary Unavailable")] // 1073741842
        TemporaryUnavailable = 1073741842 + 1,

        /// <summary>
        /// 1073741844 is one above TemporaryUnavailable, so UserInput follows as 1073741845.
        /// </summary>
        [Description(@"Separator")]
        Separator = 1073741844,
        [Description(@"Enter codes separeted by commas...")]
        UserInput
    }
}
