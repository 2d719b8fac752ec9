/*
 * An About window that shows the assembly version, opens a web page when its image is clicked and
 * closes on any other left click. When a setting asks for it, the window switches its own
 * rendering to software.
 */
#region

using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interop;

#endregion

namespace CallDetailRecordTracker
{
    /// <summary>
    /// Interaction logic for AboutWindow.xaml
    /// </summary>
    public partial class AboutWindow
    {
        public AboutWindow()
        {
            InitializeComponent();
            // Shows the four-part version from the running assembly's metadata, such as 1.2.0.0.
            txrVersion.Text = GetType().Assembly.GetName().Version.ToString();
        }

        void Image_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                Process.Start(@"http://www.valtemex.com/products/?CMP=PRD-X-SWI-PAFT-X-POP");
            }
            catch (Exception)
            {
            }
            // Marking the event handled stops it from bubbling up to the window, whose left-click
            // handler would otherwise close it.
            e.Handled = true;
        }

        private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            Close();
        }

        void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Runs on Loaded because the window needs an HwndSource before its CompositionTarget
            // can be set.
            if (Settings.SoftwareGraphicsOverride)
            {
                var source = (HwndSource)PresentationSource.FromVisual(this);
                var target = source.CompositionTarget;
                target.RenderMode = RenderMode.SoftwareOnly;
            }
        }

    }
}
