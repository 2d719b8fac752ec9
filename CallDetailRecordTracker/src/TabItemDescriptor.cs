/*
 * Tag of a tab item; IsDynamic marks the tabs made from the web manifest.
 */
namespace CallDetailRecordTracker
{
    public class TabItemDescriptor
    {
        public bool IsDynamic { get; set; }
    }
}
