/*
 * Contracts for text-entry helpers. One returns the text to append after a partial match; the
 * other lists suggestions for a typed pattern and accepts new items.
 */
#region

using System.Collections.Generic;

#endregion

namespace CallDetailRecordTracker.Interfaces
{
    public interface IAutoAppendDataProvider
    {
        string GetAppendText(string textPattern, string firstMatch);
    }

    public interface IAutoCompleteDataProvider
    {
        IEnumerable<string> GetItems(string textPattern);
        void AddItem(string item);
    }
}
