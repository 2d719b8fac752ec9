/*
 * Offers earlier entries as suggestions while typing in a text box. Strings passed to AddText go
 * into a private in-memory list. Once the box has loaded outside the designer, it is attached to
 * its AutoCompleteManager, which reads that list through the data provider.
 */
using CallDetailRecordTracker.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;

namespace CallDetailRecordTracker.Controls
{
    public class AutoCompleteTextBox : TextBox
    {
        private AutoCompleteManager _acm;
        public AutoCompleteManager AutoCompleteManager { get { return _acm; } }

        public AutoCompleteTextBox()
        {
            this._acm = new AutoCompleteManager();
            this._acm.DataProvider = new AutoCompleteDataProvider();

            this.Loaded += new System.Windows.RoutedEventHandler(AutoCompleteTextBox_Loaded);

        }

        private void AutoCompleteTextBox_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            // Skipped in the designer, so the manager attaches only at run time.
            if (!System.ComponentModel.DesignerProperties.GetIsInDesignMode(this))
            {
                this._acm.AttachTextBox(this);
            }
        }

        public void AddText(string text)
        {
            if (!string.IsNullOrEmpty(text))
            {
                this._acm.DataProvider.AddItem(text);
            }
        }

        /// <summary>
        /// Items last only as long as this control. Matching is a case-sensitive prefix test: "Ab"
        /// matches "Abc" but not "abc", and an empty pattern returns every item.
        /// </summary>
        private class AutoCompleteDataProvider : IAutoCompleteDataProvider
        {
            List<string> _items = new List<string>();
            public IEnumerable<string> GetItems(string textPattern)
            {
                foreach (var item in _items)
                {
                    if (item.StartsWith(textPattern))
                    {
                        yield return item;
                    }
                }
            }

            public void AddItem(string item)
            {
                // Exact duplicates are ignored, so items stay in first-entry order.
                if (!_items.Contains(item))
                {
                    _items.Add(item);
                }
            }
        }
    }
}
