/*
 * Attached behaviour that sorts a ListView's GridView when a column header is clicked: AutoSort on
 * the ListView turns it on, PropertyName on each column names the item property to sort by, and a
 * second click on the same column reverses the order. SortStarted is raised before and SortEnded
 * after each sort.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace CallDetailRecordTracker
{
    /// <summary>
    /// The sort itself lives in each ListView's Items.SortDescriptions. The two events are static,
    /// so every subscriber hears the sorts of every ListView that uses this class.
    /// </summary>
    public static class GridViewSort
    {
        public static event EventHandler SortStarted;
        public static event EventHandler SortEnded;

        /// <summary>
        /// Defaults to false, and only changes reach OnAutoSortChanged.
        /// </summary>
        public static readonly DependencyProperty AutoSortProperty =
            DependencyProperty.RegisterAttached("AutoSort", typeof(bool), typeof(GridViewSort),
                new PropertyMetadata(false, OnAutoSortChanged));

        /// <summary>
        /// Set on a GridViewColumn; ColumnHeader_Click reads it through header.Column.
        /// </summary>
        public static readonly DependencyProperty PropertyNameProperty =
            DependencyProperty.RegisterAttached("PropertyName", typeof(string), typeof(GridViewSort));

        public static bool GetAutoSort(DependencyObject obj)
        {
            return (bool)obj.GetValue(AutoSortProperty);
        }

        public static void SetAutoSort(DependencyObject obj, bool value)
        {
            obj.SetValue(AutoSortProperty, value);
        }

        public static string GetPropertyName(DependencyObject obj)
        {
            return (string)obj.GetValue(PropertyNameProperty);
        }

        public static void SetPropertyName(DependencyObject obj, string value)
        {
            obj.SetValue(PropertyNameProperty, value);
        }

        private static void OnAutoSortChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var listView = d as ListView;
            if (listView == null)
                return;
            // Each call makes a new delegate, but delegates to the same static method compare
            // equal, so RemoveHandler takes off the one AddHandler put on.
            var handler = new RoutedEventHandler(ColumnHeader_Click);
            if ((bool)e.NewValue)
                listView.AddHandler(GridViewColumnHeader.ClickEvent, handler);
            else
                listView.RemoveHandler(GridViewColumnHeader.ClickEvent, handler);
        }

        private static void ColumnHeader_Click(object sender, RoutedEventArgs e)
        {
            var listView = (ListView)sender;
            // The ListView is the sender, and the clicked header is the OriginalSource. A header
            // with no Column, such as the filler after the last column, or a column without
            // PropertyName, does not sort.
            var header = e.OriginalSource as GridViewColumnHeader;
            string propertyName = header == null || header.Column == null ? null : GetPropertyName(header.Column);
            if (string.IsNullOrEmpty(propertyName))
                return;

            // Raised at once on the click; the sort runs later at Background priority.
            SortStarted?.Invoke(listView, EventArgs.Empty);
            // Sorts after the dispatcher has shown what SortStarted changed.
            listView.Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() =>
            {
                var sorts = listView.Items.SortDescriptions;
                // Only a column that is already the first sort key and ascending flips to
                // descending. Every other click sorts ascending, so three clicks on one column
                // give ascending, descending, ascending.
                var direction = sorts.Count > 0 && sorts[0].PropertyName == propertyName && sorts[0].Direction == ListSortDirection.Ascending
                    ? ListSortDirection.Descending
                    : ListSortDirection.Ascending;
                // DeferRefresh makes the Clear and Add one refresh of the view instead of two.
                using (listView.Items.DeferRefresh())
                {
                    // Clear drops any other sort keys, so only one column sorts at a time.
                    sorts.Clear();
                    sorts.Add(new SortDescription(propertyName, direction));
                }
                SortEnded?.Invoke(listView, EventArgs.Empty);
            }));
        }
    }
}
