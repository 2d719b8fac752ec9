/*
 * The title-bar buttons of a borderless window: About opens the About window; Help, Minimize and
 * Close raise their events for the window to handle. OffsetWithWindowBorder moves the buttons in
 * by the width of a window border.
 */
using System.Windows;
using System.Windows.Controls;

namespace CallDetailRecordTracker.Controls
{
    public partial class MainWindowControls : UserControl
    {
        private bool _offsetWithWindowBorder;

        public event RoutedEventHandler HelpClicked;
        public event RoutedEventHandler MinimizeClicked;
        public event RoutedEventHandler CloseClicked;

        public MainWindowControls()
        {
            InitializeComponent();
        }

        public bool OffsetWithWindowBorder
        {
            get { return _offsetWithWindowBorder; }
            set
            {
                _offsetWithWindowBorder = value;
                pnlButtons.Margin = value ? SystemParameters.WindowResizeBorderThickness : new Thickness(0);
            }
        }

        private void btnAbout_Click(object sender, RoutedEventArgs e)
        {
            new AboutWindow { Owner = Window.GetWindow(this) }.ShowDialog();
        }

        private void btnHelp_Click(object sender, RoutedEventArgs e)
        {
            HelpClicked?.Invoke(this, e);
        }

        private void btnMinimize_Click(object sender, RoutedEventArgs e)
        {
            MinimizeClicked?.Invoke(this, e);
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            CloseClicked?.Invoke(this, e);
        }
    }
}
