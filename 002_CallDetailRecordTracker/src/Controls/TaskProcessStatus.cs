/*
 * Status of a running task: None 0, Running 1, Warning 2, and Ok fixed at 4, so 3 has no member.
 */
namespace CallDetailRecordTracker.Controls
{
    public enum TaskProcessStatus
    {
        None ,
        Running,
        Warning,
        Ok = 4
    }
}
