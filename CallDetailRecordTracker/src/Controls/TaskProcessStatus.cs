/*
 * Status of a running task: None 0, Running 1, Warning 2, Ok 3.
 */
namespace CallDetailRecordTracker.Controls
{
    public enum TaskProcessStatus
    {
        None ,
        Running,
        Warning,
        Ok
    }
}
