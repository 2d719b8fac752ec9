/*
 * Shows an exception's message and stack traces, including every inner exception, in a modal
 * window that the user can drag by its header. The static ShowExceptionDialog is the entry point,
 * and it does nothing unless the ShowDebugWindowOnError setting is on. Dragging works as a small
 * state machine over the header's mouse events. A left press captures the mouse and stores the
 * grab offset, each move repositions the window while the flag is set, and release clears the flag
 * and caps the border's height.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Interop;

namespace CallDetailRecordTracker
{
    /// <summary>
    /// Interaction logic for ExceptionWindow.xaml
    /// </summary>
    public partial class ExceptionWindow : Window
    {
        #region Member Variables

        /// <summary>
        /// True only between a left press whose mouse capture succeeded and the next mouse-up on
        /// the header; mouse moves are ignored at all other times.
        /// </summary>
        private bool _movingWindow = false;
        /// <summary>
        /// Where the pointer sat inside the window at the press. It is subtracted from later
        /// pointer positions so the window keeps the same grab point instead of moving its corner
        /// to the cursor.
        /// </summary>
        private Point _movingOffset;
        
        #endregion


        #region Constructor/s

        public ExceptionWindow(Exception ex)
        {   

            InitializeComponent();

            string exceptionString = string.Empty;
            if ( ex != null )
            {                
                exceptionString = BuildExceptionString(ex);
            }

            if ( exceptionString == null ) exceptionString = string.Empty;
            exceptionString = exceptionString.Trim();

            // A null exception, or one whose message and traces are all blank, shows "Unknown
            // error." instead of an empty box.
            if ( exceptionString.Length <= 0 )
            {
                exceptionString = "Unknown error.";
            }

            txtDetail.Text = exceptionString;

        }

        #endregion

        #region Event Handlers

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        #endregion

        #region Private Helpers

        private string BuildExceptionString( Exception ex )
        {
            if (ex == null)
                return string.Empty;

            // The outer exception gives its message, one blank line, then its stack trace.
            string msg = string.Format("{0}{1}{1}{2}", ex.Message, Environment.NewLine, ex.StackTrace);

            Exception innerException = ex.InnerException;
            while ( innerException != null )
            {
                // Each inner exception starts after two blank lines, then gives its message, one
                // blank line and its stack trace. The loop follows the chain until InnerException
                // is null.
                msg += string.Format("{0}{0}{0}{1}{0}{0}{2}", Environment.NewLine, innerException.Message, innerException.StackTrace);
                innerException = innerException.InnerException;
            }

            return msg;
        }

        #endregion


        private void tbHeader_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton != System.Windows.Input.MouseButton.Left)
                return;

            // Capturing first keeps move and up events coming to the header even when the pointer
            // leaves it during a fast drag. If capture fails, no drag starts.
            if (tbHeader.CaptureMouse() == false)
                return;

            _movingWindow = true;
            _movingOffset = e.GetPosition(this);
        }

        private void tbHeader_MouseMove(object sender, MouseEventArgs e)
        {
            if (_movingWindow == false)
                return;

            // Subtracting the grab offset from the pointer position gives where the window's
            // top-left corner must go to keep the grab point under the pointer.
            var mousePosition = this.GetMousePosition();
            mousePosition.X -= _movingOffset.X;
            mousePosition.Y -= _movingOffset.Y;

            var newPos = this.SnapToScreenEdge(20, mousePosition);

            // Left and Top are written only when the snapped position differs from the current
            // one.
            if (newPos.X != this.Left || newPos.Y != this.Top)
            {
                this.Left = newPos.X;
                this.Top = newPos.Y;
            }

        }

        private void tbHeader_MouseUp(object sender, MouseButtonEventArgs e)
        {
            _movingWindow = false;
            tbHeader.ReleaseMouseCapture();

            // Resize to make sure deeper windows get scrollbars and fit on screen
            brdMain.MaxHeight = this.GetAvailableScreenHeight();

        }

        private void Window_Loaded(object sender, RoutedEventArgs args)
        {
            // User setting
            if (Settings.SoftwareGraphicsOverride == false)
                return;

            // Turn off hardware rendering in entire process
            HwndSource hwndSource =
                PresentationSource.FromVisual(this) as HwndSource;

            HwndTarget hwndTarget = hwndSource.CompositionTarget;
            hwndTarget.RenderMode = System.Windows.Interop.RenderMode.SoftwareOnly;
        }

        public static void ShowExceptionDialog(Exception ex)
        {

            // User setting
            if (Settings.ShowDebugWindowOnError == false)
                return;

            // ShowDialog blocks the caller until the user closes the window with the button.
            ExceptionWindow window = new ExceptionWindow(ex);
            window.ShowDialog();

        }
    }
}
