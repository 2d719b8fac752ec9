/*
 * Helpers for the borderless windows, which drag and size themselves, and for running work on a
 * control's dispatcher. Positions are in WPF units (1/96 inch).
 */
using System;
using System.Windows;
using System.Windows.Threading;

namespace CallDetailRecordTracker
{
    public static class WindowExtensions
    {
        /// <summary>The mouse cursor in screen coordinates.</summary>
        public static Point GetMousePosition(this Window window)
        {
            var cursor = System.Windows.Forms.Control.MousePosition;
            var source = PresentationSource.FromVisual(window);
            var point = new Point(cursor.X, cursor.Y);
            return source == null ? point : source.CompositionTarget.TransformFromDevice.Transform(point);
        }

        /// <summary>The window's new top-left, snapped to the work area's edges when within the distance.</summary>
        public static Point SnapToScreenEdge(this Window window, int distance, Point location)
        {
            Rect area = SystemParameters.WorkArea;
            if (Math.Abs(location.X - area.Left) <= distance)
                location.X = area.Left;
            else if (Math.Abs(area.Right - location.X - window.ActualWidth) <= distance)
                location.X = area.Right - window.ActualWidth;
            if (Math.Abs(location.Y - area.Top) <= distance)
                location.Y = area.Top;
            else if (Math.Abs(area.Bottom - location.Y - window.ActualHeight) <= distance)
                location.Y = area.Bottom - window.ActualHeight;
            return location;
        }

        /// <summary>The height of the work area from the window's top down.</summary>
        public static double GetAvailableScreenHeight(this Window window)
        {
            Rect area = SystemParameters.WorkArea;
            return Math.Max(0, area.Bottom - Math.Max(area.Top, window.Top));
        }

        public static DispatcherOperation BeginInvoke(this DispatcherObject control, Action action)
        {
            return control.Dispatcher.BeginInvoke(action);
        }
    }
}
