/*
 * Shows a task description next to one of three 16-pixel icons. StatusToVisibleConverter picks
 * LoadingImage, WarnImage or OkImage for Status values 1, 2 and 3. On each arrange, the wrapping
 * description is given the width left beside the icon column.
 */
using System.Windows;
using System.Windows.Controls;

namespace CallDetailRecordTracker.Controls
{
    /// <summary>
    /// Interaction logic for TaskProgressControl.xaml
    /// </summary>
    public partial class TaskProgressControl
    {
        public static readonly DependencyProperty TaskDescriptionProperty = DependencyProperty.Register("TaskDescription", typeof (string), typeof (TaskProgressControl));

        public static readonly DependencyProperty StatusProperty =
            DependencyProperty.Register("Status", typeof (TaskProcessStatus), typeof (TaskProgressControl));

        #region public properties

        public string TaskDescription
        {
            get { return (string)GetValue(TaskDescriptionProperty); }
            // The text block is updated only from this CLR setter; XAML or a binding sets the
            // dependency property directly and skips this line.
            set { SetValue(TaskDescriptionProperty, value); tbTaskDestription.Text = TaskDescription;}
        }

        protected override Size ArrangeOverride(Size arrangeBounds)
        {
            Size result = base.ArrangeOverride(arrangeBounds);

            try
            {
                if (arrangeBounds.Width > 0)
                {
                    // Status 0 gives the text the full width. Otherwise the icon width, left
                    // margin and scroll bar width are subtracted. Example: 300 - 16 - 5 - 17 = 262
                    // when ScrollWidth is 17.
                    tbTaskDestription.Width = (Status == TaskProcessStatus.None)  ? arrangeBounds.Width 
                        : (arrangeBounds.Width -  LoadingImage.Width - tbTaskDestription.Margin.Left - SystemParameters.ScrollWidth);
                } 

                // Resets the scroll position after every arrange. Any exception in this block is
                // ignored and the base arrange size is still returned.
                scrollViewer.ScrollToTop();
                InvalidateVisual();
                tbTaskDestription.InvalidateVisual();
            }
            catch { }

            return result;
        }

        public TaskProcessStatus Status
        {
            get { return (TaskProcessStatus)GetValue(StatusProperty); }
            set { SetValue(StatusProperty, value); }

        }

     #endregion

        public TaskProgressControl()
        {
            InitializeComponent();
        }

    }
}
