/*
 * Attached property for a ScrollViewer: False takes away its top and bottom border.
 */
using System.Windows;
using System.Windows.Controls;

namespace CallDetailRecordTracker
{
    public static class ScrollViewerHelper
    {
        /// <summary>
        /// Defaults to true, so the callback first runs when a ScrollViewer is set to false.
        /// </summary>
        public static readonly DependencyProperty DisplayHorizontalBordersProperty =
            DependencyProperty.RegisterAttached("DisplayHorizontalBorders", typeof(bool), typeof(ScrollViewerHelper),
                new PropertyMetadata(true, OnDisplayHorizontalBordersChanged));

        public static bool GetDisplayHorizontalBorders(DependencyObject obj)
        {
            return (bool)obj.GetValue(DisplayHorizontalBordersProperty);
        }

        public static void SetDisplayHorizontalBorders(DependencyObject obj, bool value)
        {
            obj.SetValue(DisplayHorizontalBordersProperty, value);
        }

        private static void OnDisplayHorizontalBordersChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var scrollViewer = d as ScrollViewer;
            // True returns without touching the border.
            if (scrollViewer == null || (bool)e.NewValue)
                return;
            Thickness border = scrollViewer.BorderThickness;
            // Left and right keep their widths, so a border of 1,1,1,1 becomes 1,0,1,0.
            scrollViewer.BorderThickness = new Thickness(border.Left, 0, border.Right, 0);
        }
    }
}
