/*
 * Pairs a plain Name with a Sort value held as a dependency property, so bindings see changes to
 * Sort but not to Name; Sort defaults to 0.
 */
using System.Windows;

namespace CallDetailRecordTracker
{
    public class ColumnHeaderInfo : DependencyObject
    {
        public string Name { get; set; }
        public int Sort
        {
            get { return (int)GetValue(SortProperty); }
            set { SetValue(SortProperty, value); }
        }
        public static readonly DependencyProperty SortProperty = DependencyProperty.Register("Sort", typeof(int), typeof(ColumnHeaderInfo), new UIPropertyMetadata(0));
    }
}
