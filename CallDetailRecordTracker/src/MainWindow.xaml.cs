/*
 * Hosts the main window that collects server connection settings, tests them on a
 * BackgroundWorker, then downloads call detail records on a separate thread through Controller and
 * shows them in a grid. The grid can be filtered by time, endpoint, quality, failure and
 * termination cause. A successful test started from Save stores the settings, replaces any running
 * Controller and subscribes controller_TableCreated, which turns each DataRow into a CDRWrapper in
 * CDRData. Filtering always works from _oldCDRData, a snapshot of the last full load, by
 * intersecting the results of the six Filter methods; the snapshot is cleared only before a new
 * load. Separately, a manifest loaded by WebBug on a pool thread adds web tabs, share and
 * advertising content, and a window hook records why the window is closing.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Forms;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Navigation;
using System.Windows.Threading;
using CallDetailRecordTracker.Controls;
using ValteMex.FreeTools.Logging;
using VoIPHelpersLib;
using Application = System.Windows.Application;
using Brushes = System.Windows.Media.Brushes;
using Color = System.Windows.Media.Color;
using ColorConverter = System.Windows.Media.ColorConverter;
using DataGrid = System.Windows.Controls.DataGrid;
using HorizontalAlignment = System.Windows.HorizontalAlignment;
using Image = System.Windows.Controls.Image;
using MessageBox = System.Windows.MessageBox;
using MouseEventArgs = System.Windows.Input.MouseEventArgs;
using Orientation = System.Windows.Controls.Orientation;
using Point = System.Windows.Point;
using Size = System.Windows.Size;
using TabControl = System.Windows.Controls.TabControl;
using TextBox = System.Windows.Controls.TextBox;

namespace CallDetailRecordTracker
{
	public partial class MainWindow : Window
	{
		#region Constants...
		private const string DefaultChartLocation = "100,100,948,485";
		#endregion

		#region Consts...
		public static readonly string[] WizardHeaders = new string[] { "Enter Device Information", "Select Interface", "Bandwidth Monitor Configured" };
		#endregion

		#region Static Variables...
		private static readonly Dictionary<string, Icon> _icons = new Dictionary<string, System.Drawing.Icon>();
		#endregion

		#region Protected Variables...
		/// <summary>
		/// Unfiltered copy of the last loaded records, taken the first time Filter runs. Every
		/// filter reads from it instead of CDRData, so repeated searches don't narrow the previous
		/// result. It is set to null before each new load, so the next search snapshots the fresh
		/// data.
		/// </summary>
		private ObservableCollection<CDRWrapper> _oldCDRData;
		/// <summary>
		/// True between a left press on the title text (with successful mouse capture) and the
		/// release; windowHeader_MouseMove ignores input otherwise.
		/// </summary>
		private bool _movingWindow;
		/// <summary>
		/// Pointer position relative to the window at the press. It is subtracted from later
		/// pointer positions so the window keeps the same grab point.
		/// </summary>
		private Point _movingOffset;
		/// <summary>
		/// Target of the rate action. CreateTabsFromManifest replaces it with the manifest's rate
		/// URL when that action has a title.
		/// </summary>
		private string swlogoLink = "http://www.vendor.example";
        #endregion

		#region Private Variables...
		private bool _closing;
		/// <summary>
		/// Stays at its default (CloseReason.None) unless WndProc sees a session end or a system
		/// close command. OnClosing sends share counts for every reason except UserClosing.
		/// </summary>
		private CloseReason _closeReason;
		/// <summary>
		/// Set by any settings text, selection or check change. While it is true, a tab change
		/// reloads the stored settings and discards the edits.
		/// </summary>
		private bool _editingSettings;
		/// <summary>
		/// Raised during LoadSettings so the tab selection handler doesn't cancel edits in the
		/// middle of a load.
		/// </summary>
		private bool _loadingSettings;
		private IAsyncResult _testHandle;
		private MethodInvoker _discoveryCancel;
		private int _wizardPage;
		private bool _running;
		/// <summary>
		/// True when the test was started from Save or reload rather than from Test. Only then does
		/// a successful test save the settings and start a data load.
		/// </summary>
		private bool _nextPressed;
		/// <summary>
		/// Set when a test or data load is canceled. A true value makes the next Save run a fresh
		/// test and load even if no setting changed.
		/// </summary>
		private bool _canceled;
		private TimeFilterOptions _timeFilter = TimeFilterOptions.All;
		/// <summary>
		/// Current data download. It is canceled before being replaced and when the window starts
		/// closing.
		/// </summary>
		private Controller _controller;
		private CallQuality _qualityFilter;
		private CallFilterOptions _callFilterOrigin;
		private CallFilterOptions _callFilterDestination;
		private TerminationCases _callTerminationFilter;
		/// <summary>
		/// Set by the reload button so btnSaveSettings_Click takes the test-and-load path even when
		/// settings are unchanged; that path clears it at once.
		/// </summary>
		private bool _reloadRequest;
	    private readonly Color _lightRed = (Color)ColorConverter.ConvertFromString("#FACECF");
		private readonly Color _lightGreen = (Color)ColorConverter.ConvertFromString("#daf7cb");
		/// <summary>
		/// Collection bound to the grid. controller_TableCreated clears and fills it, while Filter
		/// replaces it with a new instance holding the filtered rows.
		/// </summary>
		public ObservableCollection<CDRWrapper> CDRData = new ObservableCollection<CDRWrapper>();

        #endregion

        #region Constructor...
        public MainWindow()
		{
            try
            {
                this.InitializeComponent();
            }
            catch (Exception ex)
            {
                // A failure here is reported in a dialog and construction continues.
                ExceptionWindow.ShowExceptionDialog(ex);
            }
			
			this.RestoreLocation();

			// Only a stored server name counts as configured. Without one, the window opens on the
			// settings tab (index 1) with every data view hidden and the configure prompt shown.
			if (this.IsSettingEntered())
			{
				this.tcTabs.SelectedIndex = 0;
				this.startOptions.Visibility = Visibility.Visible;
			    
			}
		    else
		    {
                
                this.tcTabs.SelectedIndex = 1;
                configureBeforeStart.Visibility = Visibility.Visible;
                filtersGrid.Visibility = Visibility.Collapsed;
                mainGridView.Visibility = Visibility.Collapsed;
                gridViewUnderborder.Visibility = Visibility.Collapsed;
                NoDataGrid.Visibility = Visibility.Collapsed;
                proggressBar.Visibility = Visibility.Collapsed;
                ConnectionExceptionGrid.Visibility = Visibility.Collapsed;
                proggressBarSettings.Visibility = Visibility.Collapsed;
            }


		    // These are Windows Forms DateTimePicker controls: dates use the short format, and
		    // times use a custom format with up/down spin buttons.
		    startDate.Format = DateTimePickerFormat.Short;
			startTime.Format = DateTimePickerFormat.Custom;
            
            if (DateTimeFormatInfo.CurrentInfo != null)
		    {
                try
                {
                    // Drops the seconds part of the culture's long time pattern, so "HH:mm:ss"
                    // becomes "HH:mm" and "h:mm:ss tt" becomes "h:mm tt". FilterTime only uses
                    // hours and minutes.
                    startTime.CustomFormat = DateTimeFormatInfo.CurrentInfo.LongTimePattern.Replace(":ss", String.Empty);
                    endTime.CustomFormat = DateTimeFormatInfo.CurrentInfo.LongTimePattern.Replace(":ss", String.Empty);
                }
                catch (Exception ex)
                {
                    Logger.Log.Debug(ex);
                }
		        
		    }
		    else
		    {
                endTime.CustomFormat = Thread.CurrentThread.CurrentCulture.DateTimeFormat.ShortTimePattern;
			    startTime.CustomFormat = Thread.CurrentThread.CurrentCulture.DateTimeFormat.ShortTimePattern;
		    }
			startTime.ShowUpDown = true;

			endDate.Format = DateTimePickerFormat.Short;
			endTime.Format = DateTimePickerFormat.Custom;
			endTime.ShowUpDown = true;

			// Moving each filter combo box from no selection to its first entry fires its
			// SelectionChanged handler, which initializes the matching filter state and the
			// related inputs.
			this.timeFilter.SelectedIndex = 0;
			this.cbTerminationCases.SelectedIndex = 0;
			this.cbCallQuality.SelectedIndex = 0;
			this.cbCallOrigin.SelectedIndex = 0;
			this.cbCallDestination.SelectedIndex = 0;

			SetTimeRange();
			GridViewSort.SortEnded += GridViewSort_SortEnded;
			GridViewSort.SortStarted += GridViewSort_SortStarted;
		}

		/// <summary>
		/// Limits both date pickers to the span from now minus the stored time window up to now,
		/// and preselects that full range. With a 12-hour window at 14:00, the start becomes 02:00
		/// and the end 14:00. Any exception, such as an unknown stored filter name, stops the
		/// update at that point and is only logged.
		/// </summary>
		private void SetTimeRange()
		{
			try
			{
				var d = GetUserDefinedTimeSpan();
				this.startDate.MaxDate = DateTime.Now;
				this.startDate.MinDate = DateTime.Now.Add(-d);
				this.endDate.MaxDate = DateTime.Now;
				this.endDate.MinDate = DateTime.Now.Add(-d);
				this.endTime.Value = DateTime.Now;
				this.startTime.Value = DateTime.Now.Add(-d);
				this.startDate.Value = this.startDate.MinDate;
				this.endDate.Value = this.endDate.MaxDate;
			}
			catch (Exception ex)
			{
				Logger.Log.Info(ex);
			}
		}

		/// <summary>
		/// Reads the stored time filter name, using Last12Hours when it is empty, and converts it
		/// to a span with GetTimeFilter. Enum.Parse throws on a name that isn't a TimeValues
		/// member.
		/// </summary>
		private TimeSpan GetUserDefinedTimeSpan()
		{
			TimeValues filter;
			if (string.IsNullOrEmpty(Settings.TimeFilter))
				filter = TimeValues.Last12Hours;
			else
				filter = (TimeValues) Enum.Parse(typeof (TimeValues), Settings.TimeFilter);
			return filter.GetTimeFilter();
		}
		#endregion

		#region Public Methods...
		/// <summary>
		/// Loads the web manifest on a thread pool thread so startup doesn't wait for it. It then
		/// returns to the UI thread through the dispatcher to read the manifest and build the extra
		/// tabs, because those touch WPF controls. The load is skipped when a manifest is already
		/// present.
		/// </summary>
		protected override void OnInitialized(EventArgs e)
		{
			base.OnInitialized(e);
			if (!WebBug.HasManifest)
			{
				ThreadPool.QueueUserWorkItem((state) =>
				{
					WebBug.Initialize();
					this.Dispatcher.Invoke(
								new System.Action(() =>
								{
									if (WebBug.HasManifest)
									{
										WebBug.LoadManifestData();
										this.CreateTabsFromManifest();
									}
								}));
				});
			}

		}

		/// <summary>
		/// Stores the window position only when the window isn't minimized, since a minimized
		/// window reports off-screen coordinates. Settings are then saved, and a save failure is
		/// only logged.
		/// </summary>
		protected override void OnClosed(EventArgs e)
		{
			if (WindowState != WindowState.Minimized)
			{
				Settings.WindowX = (int)Left;
				Settings.WindowY = (int)Top;
			}
			try
			{
				Settings.SaveSettings();
			}
			catch (Exception ex)
			{
				Logger.Log.Error("Cannot save settings", ex);
			}

			Logger.Log.Debug("Close App -----------------------------------");
			base.OnClosed(e);
			try
			{
				// Ends the process outright after the base close. This also stops foreground
				// threads, such as a download still running in Controller.GetData.
				var p = Process.GetCurrentProcess();
				p.Kill();
			}
			catch (Exception ex)
			{
				Logger.Log.Info(ex);
			}
		}
		#endregion

		#region Methods...
		/// <summary>
		/// Shows, restores and activates the window; a window hidden from the taskbar is made
		/// visible first.
		/// </summary>
		public void ActivateWindow()
		{
			if (!ShowInTaskbar)
				Visibility = Visibility.Visible;

			Activate();
			Show();
			this.WindowState = WindowState.Normal;

			this.BringIntoView();
		}

		/// <summary>
		/// Uses the stored coordinates only when RestoreWindowLoc is set; otherwise it places the
		/// window at 200,200.
		/// </summary>
		private void RestoreLocation()
		{
			if (Settings.RestoreWindowLoc)
			{
				Left = Settings.WindowX;
				Top = Settings.WindowY;
			}
			else
			{
				Left = 200;
				Top = 200;
			}
		}

		private void MainWindowControls_CloseClicked(object sender, RoutedEventArgs e)
		{
			Close();
		}

		private void MainWindowControls_HelpClicked(object sender, RoutedEventArgs e)
		{
			App.LaunchHelp();
		}

		private void MainWindowControls_MinimizeClicked(object sender, RoutedEventArgs e)
		{
			this.WindowState = WindowState.Minimized;
		}

		#region Moving the Window
		/// <summary>
		/// Starts a drag from the title text on a left press. Capturing the mouse keeps MouseMove
		/// arriving after the pointer leaves the text, and no drag starts if capture fails.
		/// </summary>
		private void windowHeader_MouseDown(object sender, MouseButtonEventArgs e)
		{
			if (e.ChangedButton != MouseButton.Left)
				return;
			if (!this.tbWindowTitle.CaptureMouse())
				return;

			_movingWindow = true;
			_movingOffset = e.GetPosition(this);
		}

		/// <summary>
		/// Moves the window so the grabbed point stays under the pointer. With a grab offset of
		/// (30,10) and a pointer position of (500,300), the candidate top-left is (470,290).
		/// SnapToScreenEdge with a threshold of 20 may adjust it before it is applied.
		/// </summary>
		private void windowHeader_MouseMove(object sender, MouseEventArgs e)
		{
			if (!_movingWindow)
				return;

			Point mousePosition = this.GetMousePosition();

			mousePosition.X -= this._movingOffset.X;
			mousePosition.Y -= this._movingOffset.Y;

			Point newLocation = this.SnapToScreenEdge(20, mousePosition);

			if (newLocation.X != this.Left || newLocation.Y != this.Top)
			{
				this.Left = newLocation.X;
				this.Top = newLocation.Y;
			}
		}

		/// <summary>
		/// Ends the drag and releases the capture taken in windowHeader_MouseDown.
		/// </summary>
		private void windowHeader_MouseUp(object sender, MouseButtonEventArgs e)
		{
			_movingWindow = false;
			this.tbWindowTitle.ReleaseMouseCapture();
		}
		#endregion

		/// <summary>
		/// Builds a tab header as a StackPanel holding the text and an optional badge image, and
		/// stores the text in the panel's Tag so tcTabs_SelectionChanged can recover it. When the
		/// badge isn't shown, the image is Hidden rather than Collapsed, so it still takes its
		/// space and the header keeps its size. TextRelation picks the order and orientation.
		/// ImageRightOfText and any unlisted value share one horizontal layout, with the image
		/// pulled onto the text's lower right.
		/// </summary>
		private UIElement GetTabItemHeader(string text, bool showNewImage, BitmapImage newImage, WebBug.TextRelation textRelation)
		{
			StackPanel sp = new StackPanel() { Tag = text };
			Image img = new Image();
			TextBlock tb = new TextBlock();

			tb.Text = text;
			sp.Margin = new Thickness(-2);
			sp.Orientation = Orientation.Vertical;
            tb.VerticalAlignment = VerticalAlignment.Center;
		    tb.HorizontalAlignment = HorizontalAlignment.Center;
			img.Stretch = Stretch.None;
			img.SnapsToDevicePixels = true;
			img.Source = newImage;
			img.Visibility = showNewImage ? System.Windows.Visibility.Visible : System.Windows.Visibility.Hidden;
			if (newImage != null)
			{
				if (textRelation == WebBug.TextRelation.ImageRightOfText)
				{
					sp.Orientation = Orientation.Horizontal;
					tb.Margin = new Thickness(20, 0, 0, 0);
					img.Margin = new Thickness(-2, 0, 0, 5);
					img.VerticalAlignment = System.Windows.VerticalAlignment.Bottom;
					img.HorizontalAlignment = System.Windows.HorizontalAlignment.Right;
					sp.Children.Add(tb);
					sp.Children.Add(img);
				}
				else if (textRelation == WebBug.TextRelation.ImageLeftOfText)
				{
					sp.Children.Add(tb);
					sp.Children.Add(img);
				}
				else if (textRelation == WebBug.TextRelation.Overlay)
				{
					sp.Orientation = Orientation.Vertical;
					sp.Children.Add(img);
					sp.Children.Add(tb);
				}
				else if (textRelation == WebBug.TextRelation.ImageBelowText)
				{
					sp.Orientation = Orientation.Vertical;
					sp.Children.Add(tb);
					sp.Children.Add(img);
				}
				else
				{
					sp.Orientation = Orientation.Horizontal;
					tb.Margin = new Thickness(20, 0, 0, 0);
					img.Margin = new Thickness(-2, 0, 0, 5);
					img.VerticalAlignment = System.Windows.VerticalAlignment.Bottom;
					img.HorizontalAlignment = System.Windows.HorizontalAlignment.Right;
					sp.Children.Add(tb);
					sp.Children.Add(img);
				}
			}
			else
			{
				// Without an image the same horizontal layout is used, with a larger negative
				// margin pulling the empty image further over the text.
				sp.Orientation = Orientation.Horizontal;
				tb.Margin = new Thickness(20, 0, 0, 0);
				img.Margin = new Thickness(-23, 0, 0, 8);
				img.VerticalAlignment = System.Windows.VerticalAlignment.Bottom;
				img.HorizontalAlignment = System.Windows.HorizontalAlignment.Right;
				sp.Children.Add(tb);
				sp.Children.Add(img);
			}

			return sp;
		}

		#region EventHandlers...
		/// <summary>
		/// Settings are loaded first. The value-change handlers fire while the controls are filled
		/// and set _editingSettings, so it is reset afterwards. The window hook and the style
		/// change need the native handle, which exists once the window has loaded.
		/// </summary>
		private void Window_Loaded(object sender, RoutedEventArgs args)
		{
			this._editingSettings = false;
			this.LoadSettings();

			this._editingSettings = false;

			HwndSource source = PresentationSource.FromDependencyObject(this) as HwndSource;
			source.AddHook(this.WndProc);
			this.DisableMaximizeButton();

			// Switches this window's rendering to software only when the stored override is set.
			if (Settings.SoftwareGraphicsOverride)
			{
				// find HwndSource object
				HwndSource source2 = PresentationSource.FromVisual(this) as HwndSource;

				// get HwndTarget object
				HwndTarget target = source2.CompositionTarget;
				target.RenderMode = System.Windows.Interop.RenderMode.SoftwareOnly;
			}
			Logger.Log.Debug("Application started--------------------------");
		}

		/// <summary>
		/// Closes every other application window before the base handling. Share counts are then
		/// sent unless the close came from the system close command.
		/// </summary>
		protected override void OnClosing(CancelEventArgs e)
		{
			this._closing = true;
			this.CloseInternal();

			if (this._closeReason != CloseReason.UserClosing)
				WebBug.SendShareCounts();

			base.OnClosing(e);
		}

		private void Window_Help_Executed(object sender, ExecutedRoutedEventArgs e)
		{
			App.LaunchHelp();
		}

		private void Image_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
		{
			const string HomepageUrl = "http://www.vendor.example/";
			App.PerformLaunch(HomepageUrl);
		}

		/// <summary>
		/// SelectionChanged bubbles up from selectors inside the tabs, such as the filter combo
		/// boxes, so only events raised by tcTabs itself are handled.
		/// </summary>
		private void tcTabs_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
		{
			TabControl tc = sender as TabControl;
			if (tc == null || tc.Name != "tcTabs")
				return;

			if (sender != e.OriginalSource)
				return;

			string tabHeaderText = string.Empty;
			TabItem addedItem = this.GetTabItemFromList(e.AddedItems);
			TabItemDescriptor desc = null;

			if (addedItem != null)
				desc = addedItem.Tag as TabItemDescriptor;

			// For a manifest tab, the header is rebuilt without the new badge. The tab is then
			// recorded as viewed under its trimmed lower-case text, so " News " is stored as
			// "news".
			if (desc != null && desc.IsDynamic)
			{
				var sp = addedItem.Header as StackPanel;
				if (sp != null)
				{
					// Tag holds the original text set by GetTabItemHeader; otherwise the last
					// TextBlock among the children supplies it.
					if (sp.Tag != null && sp.Tag is string)
					{
						tabHeaderText = sp.Tag.ToString();
					}
					else
					{
						foreach (UIElement uie in sp.Children)
						{
							var tb = uie as TextBlock;
							if (tb != null)
								tabHeaderText = tb.Text;
						}
					}
					if (tabHeaderText.Trim().Length > 0)
						addedItem.Header = GetTabItemHeader(tabHeaderText, false, null, WebBug.TextRelation.Overlay);
				}
				else
					tabHeaderText = addedItem.Header.ToString();

				string tabKey = tabHeaderText.Trim().ToLowerInvariant();

				if (tabKey.Length > 0)
					Settings.MarkTabAsViewed(tabKey);
			}

            // Shows the active gear image only while the settings tab is selected.
            if (tcTabs.SelectedItem != null)
            {
                string imgref;
                if (((TabItem)(tcTabs.SelectedItem)).Name == "tiSettings")
                {
                    imgref = "pack://application:,,,/CallDetailRecordTracker;component/Images/gear2.png";
                    imgSettingsGear.Source = new BitmapImage(new Uri(imgref));
                }
                else
                {
                    imgref = "pack://application:,,,/CallDetailRecordTracker;component/Images/gear_inactive.png";
                    imgSettingsGear.Source = new BitmapImage(new Uri(imgref));
                }     
                // Any tab change with unsaved edits reloads the stored settings, so edits not
                // confirmed by Save are dropped. This is skipped while LoadSettings is running.
                if (this.IsInitialized && this._editingSettings && !this._loadingSettings)
                    this.CancelSettingsChanges();
            }
		}

		/// <summary>
		/// Returns the first TabItem among the added items, or null for a null list or when there
		/// is none.
		/// </summary>
		private TabItem GetTabItemFromList(System.Collections.IList list)
		{
			if (list == null)
				return null;

			foreach (object item in list)
			{
				var tabItem = item as System.Windows.Controls.TabItem;
				if (tabItem != null)
					return tabItem;
			}
			return null;
		}

		/// <summary>
		/// Opens the link target through App.PerformLaunch; events without a URI are ignored.
		/// </summary>
		private void Hyperlink_RequestNavigate(object sender, System.Windows.Navigation.RequestNavigateEventArgs e)
		{
			if (e == null)
				return;
			if (e.Uri == null)
				return;

			App.PerformLaunch(e.Uri.ToString());
		}

		/// <summary>
		/// Clears the maximize-box bit in the native window style, removing the maximize option. It
		/// needs the window handle, so it runs from Window_Loaded.
		/// </summary>
		private void DisableMaximizeButton()
		{
			var helper = new WindowInteropHelper(this);
			var hwnd = helper.Handle;
			var val = (int)NativeMethods.GetWindowLongPtr(hwnd, NativeMethods.GWL_STYLE);
			NativeMethods.SetWindowLongPtr(hwnd, NativeMethods.GWL_STYLE, val & ~NativeMethods.WS_MAXIMIZEBOX);
		}

        /// <summary>
        /// Each share link passes its share kind to WebBug.PerformShareAction.
        /// </summary>
        private void textUpdateFacebook_MouseUp(object sender, MouseButtonEventArgs e)
        {
            WebBug.PerformShareAction("facebook");
        }

        private void textTweet_MouseUp(object sender, MouseButtonEventArgs e)
        {
            WebBug.PerformShareAction("twitter");
        }

        private void textEmail_MouseUp(object sender, MouseButtonEventArgs e)
        {
            WebBug.PerformShareAction("email");
        }

        /// <summary>
        /// Opens the vendor site in the default handler; a launch failure is logged.
        /// </summary>
        private void imgSwLogo_MouseUp(object sender, MouseButtonEventArgs e)
        {
            try
            {
                Process.Start("http://www.vendor.example");
            }
            catch (Exception ex)
            {
                Logger.Log.Error("Failed to start http://www.vendor.example: ", ex);
            }
        }

        /// <summary>
        /// Opens swlogoLink, which the manifest may have replaced; a launch failure is logged.
        /// </summary>
        private void RateAndReviewClick()
        {
            try
            {
                Process.Start(swlogoLink);
            }
            catch (Exception ex)
            {
                Logger.Log.Error("Failed to start" + swlogoLink + ": " + ex);
            }
        }

        private void textReview_MouseUp(object sender, MouseButtonEventArgs e)
        {
            RateAndReviewClick();
        }



		private void tcTabs_MouseUp(object sender, MouseButtonEventArgs e)
		{
			if (tcTabs.SelectedItem != null)
			{
				TabItemDescriptor desc = ((TabItem)tcTabs.SelectedItem).Tag as TabItemDescriptor;

				if (desc != null && desc.IsDynamic) // We have clicked on a dynamic tab
				{
					// We do this to ensure focus is set to the tab control itself - otherwise the 
					// interacting and clicking of links on the web page will cause flicking of the 
					// displayed tab control. This is a wpf bug whereby the hover is never redrawn 
					// namely because the tabs never loose focus
					tcTabs.Focus();
				}
			}
		} 
		#endregion

		#region Window Messages
		/// <summary>
		/// Records why the window is closing before OnClosing runs. A session query or session end
		/// marks a shutdown, and a system close command marks a user close. handled is never set
		/// and zero is returned, so every message still gets its normal processing.
		/// </summary>
		private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
		{
			switch (msg)
			{
				case (int)NativeMethods.WindowsMessage.WM_ENDSESSION:
				case (int)NativeMethods.WindowsMessage.WM_QUERYENDSESSION:
					this._closeReason = CloseReason.WindowsShutDown;
					break;

				// The low four bits of wParam are used internally by the system, so they are
				// masked off before comparing with SC_CLOSE.
				case (int)NativeMethods.WindowsMessage.WM_SYSCOMMAND:
					// See if they are closin the window instead of minizming it
					if (((ushort)(int)wParam & 0xFFF0) == NativeMethods.SC_CLOSE) 
						this._closeReason = CloseReason.UserClosing;
					break;
			}

			return IntPtr.Zero;
		}
        
        #endregion

		#region Private Methods...
		/// <summary>
		/// Closes every application window except this one.
		/// </summary>
		private void CloseInternal()
		{
			foreach (Window w in Application.Current.Windows)
				if (this != w)
					w.Close();
		}

		/// <summary>
		/// Runs on the UI thread once the manifest is loaded. The share panel is shown when the
		/// manifest offers a titled rate action or any of the three known share kinds. The method
		/// also loads the advertising page and inserts one web tab per manifest tab item. Without a
		/// manifest, the logo tooltip and rate link fall back to the vendor site.
		/// </summary>
		private void CreateTabsFromManifest()
		{
			if (WebBug.HasManifest)
			{
				if (WebBug.ActionItems.ContainsKey("ratethis"))
				{
					WebBug.WebAction wa = WebBug.ActionItems["ratethis"];
					// An empty title hides the share panel, though a share item checked below can
					// show it again.
					if (!String.IsNullOrEmpty(wa.Title))
					{
						swlogoLink = wa.Url;
                        shareContent.RateLink = swlogoLink;
					    shareContent.Visibility = System.Windows.Visibility.Visible;
					}
					else
					{
                        shareContent.Visibility = System.Windows.Visibility.Collapsed;
					}
				}

				var sharelist = WebBug.ShareItems;
				if (sharelist.Count > 0 && ( sharelist.ContainsKey("facebook") || sharelist.ContainsKey("twitter") || sharelist.ContainsKey("email")))
				{
                    shareContent.Visibility = System.Windows.Visibility.Visible;
				}
				// Places the share panel below the tabs: a 126 offset plus 44 per manifest tab, so
				// three tabs give a top margin of 258.
				shareContent.Margin = new Thickness(10, (126 + WebBug.TabItems.Count * 44), 0, 0);
				
				if (WebBug.ActionItems.ContainsKey("ad_main"))
				{
					WebBug.WebAction wa = WebBug.ActionItems["ad_main"];
					if (!String.IsNullOrEmpty(wa.Url))
					{
					    // The ad stays hidden while a page is navigating and appears once it has
					    // finished loading.
					    adControl.webContent.wbBrowser.Navigated += (o, s) =>
					    {
					        adControl.Visibility = Visibility.Hidden;
					    };
                        adControl.webContent.wbBrowser.LoadCompleted += (o, s) =>
                        {
                            adControl.Visibility = Visibility.Visible;
                        };
						adControl.webContent.LoadUrl(wa.Url);
					}
				}

				var dpDesc = DependencyPropertyDescriptor.FromProperty(TabItem.IsSelectedProperty, typeof(TabItem));
				var nw = WebBug.GetImage("tabheadernew");
				foreach (var kp in WebBug.TabItems)
				{
					var item = new TabItem();
					// The new badge appears only when the manifest item changed after the tab was
					// last viewed and the manifest supplies a badge image.
					if (kp.Value.LastUpdated > Settings.DateTabLastViewed(kp.Key) && nw != null && nw.Image != null)
						item.Header = this.GetTabItemHeader(kp.Key, true, nw.Image, nw.TextRelation);
					else
						item.Header = this.GetTabItemHeader(kp.Key, false, null, WebBug.TextRelation.Overlay);

					var url = new Uri(kp.Value.Url, UriKind.Absolute);
					var webContent = new WebContentControl();

					// Content loads lazily. The handler fires on the first change of IsSelected,
					// removes itself and loads the URL, so each page is fetched once. It is
					// declared before assignment so the lambda can refer to itself.
					EventHandler handler = null;
					handler = new EventHandler((o, e) =>
					{
						dpDesc.RemoveValueChanged(item, handler);
						webContent.LoadUrl(url.ToString());
					});

					item.Content = webContent;
					// Ctrl+click also opens the tab's page in the default external handler.
					item.PreviewMouseLeftButtonDown += (o, e) =>
					{
						if ((Keyboard.Modifiers & ModifierKeys.Control) == 0)
							return;

						System.Diagnostics.Process.Start(url.ToString());
					};

					item.Tag = new TabItemDescriptor { IsDynamic = true };
					item.FocusVisualStyle = null;

					// Each tab is inserted at index 2, ahead of the one inserted before it.
					// Manifest tabs A, B, C therefore appear as C, B, A after the first two tabs.
					tcTabs.Items.Insert(2, item);
					dpDesc.AddValueChanged(item, handler);
				}
			}
            else
			{
			    imgSwLogo.ToolTip = "www.vendor.example";
				swlogoLink = "http://www.vendor.example";
			    shareContent.RateLink = swlogoLink;
			}
		}

		/// <summary>
		/// Walks up the visual tree from visual and reports whether it or any ancestor has exactly
		/// the given type; derived types don't match.
		/// </summary>
		private bool IsVisualChildOfType(DependencyObject visual, Type type)
		{
			while (visual != null && visual.GetType() != type)
				visual = VisualTreeHelper.GetParent(visual);
			return (visual != null);
		}

		#region Settings
		/// <summary>
		/// Pushes the username, port and host text into their bound sources, which runs the binding
		/// validation, and fails if any of them has an error. All three are updated without
		/// short-circuiting, so every invalid field shows its error at once.
		/// </summary>
		private bool ValidateUserInput()
		{
		    var err = false;
			tbUsername.GetBindingExpression(TextBox.TextProperty).UpdateSource();
            var be = BindingOperations.GetBindingExpression(tbUsername, TextBox.TextProperty);
            err = be.HasError;
			
		    tbPort.GetBindingExpression(TextBox.TextProperty).UpdateSource();
		    be = BindingOperations.GetBindingExpression(tbPort, TextBox.TextProperty);
            bool portErr = be.HasError;

            tbHostname.GetBindingExpression(TextBox.TextProperty).UpdateSource();
            be = BindingOperations.GetBindingExpression(tbHostname, TextBox.TextProperty);
            bool hostErr = be.HasError;

		    return (!hostErr && !err && !portErr);
		}

		/// <summary>
		/// Runs a connection test followed by a data load when settings changed, a previous run was
		/// canceled, a reload was requested, or no records are loaded. Otherwise it just saves and
		/// shows the data tab. A click while the button reads Testing cancels the running test:
		/// TestFtpCredentials finds the Test button showing Cancel and only raises _canceled.
		/// </summary>
		private void btnSaveSettings_Click(object sender, RoutedEventArgs e)
		{
			if (this.IsSettingsChanged() || _canceled || _reloadRequest || CDRData.Count == 0)
			{
				_reloadRequest = false;
				if (!this.ValidateUserInput())
					return;

				// _nextPressed tells worker_RunWorkerCompleted to save and start a load after a
				// successful test.
				_nextPressed = true;
				_canceled = false;
				if (btnSaveSettings.Content.Equals("Testing"))
				{
					btnSaveSettings.Content = "Canceling...";
					btnSaveSettings.IsEnabled = false;
					TestFtpCredentials();
				}
				else
				{
					imgConnectionProgress.Visibility = Visibility.Visible;
					startOptions.Visibility = Visibility.Collapsed;
					btnSaveSettings.Content = "Testing";
					TestFtpCredentials();
				}
			}
			else
			{
				this.SaveSettings();
				tcTabs.SelectedIndex = 0;
			}
		}

		private void btnCancelSettings_Click(object sender, RoutedEventArgs e)
		{
			this.CancelSettingsChanges();
		}

		/// <summary>
		/// Fills the settings controls from Settings. _loadingSettings stays raised throughout, so
		/// the tab handler ignores the resulting change events. Stored enum names are parsed with
		/// Enum.Parse, and a bad name is logged and replaced by the default. This relies on each
		/// combo index matching the enum value.
		/// </summary>
		private void LoadSettings()
		{
			this._loadingSettings = true;

			// TraceLevel members run from 0 to 4 in order, so each item's index equals its value;
			// SaveSettings relies on this when it stores SelectedIndex.
			var items = Enum.GetValues(typeof(TraceLevel));
			cbLoggingLevel.Items.Clear();
			foreach (var item in items)
			{
				cbLoggingLevel.Items.Add(item);
			}
			Settings.CheckLoadSettings();

			tbHostname.Text = Settings.FTPServer;
			tbUsername.Text = Settings.Username;
			tbPassword.Password = Settings.Password;
			tbFolder.Text = Settings.Folder;

			if (string.IsNullOrEmpty(Settings.TimeFilter))
			{
				cbTime.SelectedIndex = (int)TimeValues.Last12Hours;
			}
			else
			{
				try
				{
					cbTime.SelectedIndex = (int)Enum.Parse(typeof(TimeValues), Settings.TimeFilter);
				}
				catch (Exception ex)
				{
					Logger.Log.Error(ex);
					cbTime.SelectedIndex = (int)TimeValues.Last12Hours;
				}
			}

			if (string.IsNullOrEmpty(Settings.Protocol))
			{
				cbProtocol.SelectedIndex = (int)ProtocolOptions.SFTP;
			}
			else
			{
				try
				{
					cbProtocol.SelectedIndex = (int)Enum.Parse(typeof(ProtocolOptions), Settings.Protocol);
				}
				catch (Exception ex)
				{
                    Logger.Log.Error(ex);
					cbProtocol.SelectedIndex = (int)ProtocolOptions.SFTP;
				}
			}

			// Passive mode and port are assigned after the protocol selection because
			// cbProtocol_SelectionChanged overwrites both with the protocol's defaults.
			cbPassive.IsChecked = Settings.IsPassive;
			tbPort.Text = Settings.Port;

			this.cbLoggingLevel.SelectedItem = (TraceLevel)Settings.LoggingLevel;
			Logger.UpdateLevel(Settings.LoggingLevel);

			cboShowException.IsChecked = Settings.ShowDebugWindowOnError;
			cboOverrideGraphicAcceleration.IsChecked = Settings.SoftwareGraphicsOverride;


			this._loadingSettings = false;
			Logger.Log.Debug("Settings loaded");
		}

		/// <summary>
		/// Copies every control value into Settings and persists it. Protocol and time filter are
		/// stored as enum member names, and the logging level as the combo index.
		/// </summary>
		private void SaveSettings()
		{
			Settings.LoggingLevel = this.cbLoggingLevel.SelectedIndex;
			Settings.ShowDebugWindowOnError = (bool)cboShowException.IsChecked;
			Settings.SoftwareGraphicsOverride = (bool)cboOverrideGraphicAcceleration.IsChecked;

			Settings.FTPServer = tbHostname.Text;
			Settings.Username = tbUsername.Text;
			Settings.Folder = tbFolder.Text;
			Settings.Port = tbPort.Text;
			Settings.Protocol = ((EnumerationExtension.EnumerationMember) cbProtocol.SelectedItem).Value.ToString();
			Settings.Password = tbPassword.Password;
			Settings.IsPassive = cbPassive.IsChecked.Value;
			Settings.TimeFilter = ((EnumerationExtension.EnumerationMember)cbTime.SelectedItem).Value.ToString();

			Settings.SaveSettings();
			Logger.Log.Debug("Settings saved");

			this._editingSettings = false;
		}

		/// <summary>
		/// Discards edits by reloading the stored values and hides the last test result.
		/// </summary>
		private void CancelSettingsChanges()
		{
			this.TestConnectionProcess.Visibility = Visibility.Collapsed;
			this.LoadSettings();

			this._editingSettings = false;
		}

		/// <summary>
		/// Resets the connection fields to blank values, port 21, passive mode and the 12-hour
		/// window.
		/// </summary>
		private void ClearSettings()
		{
			tbHostname.Text = String.Empty;
			tbPassword.Password = String.Empty;
			tbFolder.Text = String.Empty;
			tbPort.Text = "21";
			cbPassive.IsChecked = true;
			cbTime.SelectedIndex = (int)TimeValues.Last12Hours;
			tbUsername.Text = String.Empty;
		}
		#endregion

		#region Value Change Events
		/// <summary>
		/// These three handlers mark the settings as edited. They also fire while LoadSettings
		/// fills the controls, which is why callers reset _editingSettings afterwards.
		/// </summary>
		private void txtSettings_TextChanged(object sender, TextChangedEventArgs e)
		{
			this._editingSettings = true;
		}

		private void cbSettings_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			this._editingSettings = true;
		}

		private void cboSettings_Checked(object sender, RoutedEventArgs e)
		{
			this._editingSettings = true;
		}
		#endregion

		#region Background Threads

		#region Background Thread "testing the server connection"
		/// <summary>
		/// Called on the UI thread, so the dispatcher call runs at once. If the Test button already
		/// reads Cancel, a test is running; this call then only sets _canceled and returns, and the
		/// running worker's completion restores the form. Otherwise the form is locked, the running
		/// state is shown, and a BackgroundWorker performs the test.
		/// </summary>
		private void TestFtpCredentials()
		{
			this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
			{
				this.DisableControls();

				this.RunningState();
				this._canceled = false;

				if (btnConnection.Content.Equals("Cancel"))
				{
					this.btnConnection.IsEnabled = false;
					this.btnConnection.Content = "Canceling...";
					this._canceled = true;
				}
				else
				{
					this.TestConnectionProcess.Visibility = Visibility.Visible;
					this.okImage.Visibility = Visibility.Collapsed;
					this.stopImage.Visibility = Visibility.Collapsed;
					this.btnConnection.Content = "Cancel";
				}
			}));
			if (this._canceled)
				return;
			var worker = new BackgroundWorker();
			worker.DoWork += new DoWorkEventHandler(worker_DoWork);
			worker.RunWorkerCompleted +=
				new RunWorkerCompletedEventHandler(worker_RunWorkerCompleted);
			worker.RunWorkerAsync();
		}


		/// <summary>
		/// Tests the connection without saving or loading, because _nextPressed is cleared.
		/// </summary>
		private void btnConnection_Click(object sender, RoutedEventArgs e)
		{
			if (!ValidateUserInput())
				return;
			this._nextPressed = false;
			TestFtpCredentials();
		}

		/// <summary>
		/// Unlocks the form, resets the button captions and then acts on the outcome. A canceled
		/// run restores the start view. A true result shows success; when the test came from Save,
		/// it also stores the settings, drops the filter snapshot, cancels any earlier Controller
		/// and starts a new one on its own thread with the values in the controls. False shows
		/// failure. A null result, left by a worker exception, changes nothing more, because
		/// worker_DoWork already showed the error.
		/// </summary>
		private void worker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
		{
			this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
			{
				try
				{
					btnConnection.Content = "Test";
					btnConnection.IsEnabled = true;
					this.btnSaveSettings.IsEnabled = true;
					btnSaveSettings.Content = "Save";
					EnableControls();
					if (_canceled)
					{
						this.TestConnectionProcess.Visibility = Visibility.Collapsed;
						this.proggressBar.Visibility = Visibility.Collapsed;
						this.proggressBarSettings.Visibility = Visibility.Collapsed;
						this.startOptions.Visibility = Visibility.Visible;
						return;
					}
					if (e.Result != null)
					{
						if ((bool)e.Result)
						{
							this.OkState();
							if (this._nextPressed)
							{
								this._nextPressed = false;
								SaveSettings();
								this._oldCDRData = null;
								// Empty stored names default to the 12-hour window and plain FTP.
								TimeValues filter;
								if (string.IsNullOrEmpty(Settings.TimeFilter))
									filter = TimeValues.Last12Hours;
								else
									filter = (TimeValues)Enum.Parse(typeof(TimeValues), Settings.TimeFilter);

								ProtocolOptions protocol;
								if (String.IsNullOrEmpty(Settings.Protocol))
								{
									protocol = ProtocolOptions.FTP;
								}
								else
								{
									protocol = (ProtocolOptions)Enum.Parse(typeof(ProtocolOptions), Settings.Protocol);
								}
								if (_controller != null)
									_controller.CancelGettingData(false);

								_controller = new Controller(tbUsername.Text, tbPassword.Password, tbHostname.Text,
																		tbPort.Text, tbFolder.Text, cbPassive.IsChecked.Value,
																		filter.GetTimeFilter(),
																		protocol.GetProtocolValue());
								// Subscribed before the thread starts, so the table event can't be
								// raised without a listener.
								_controller.TableCreated += controller_TableCreated;
								var thread = new Thread(_controller.GetData);
								thread.Start();

								this.proggressBar.Visibility = Visibility.Visible;
								this.NoDataGrid.Visibility = Visibility.Collapsed;
								this.ConnectionExceptionGrid.Visibility = Visibility.Collapsed;
								this.configureBeforeStart.Visibility = Visibility.Collapsed;
								this.mainGridView.Visibility = Visibility.Collapsed;
								this.gridViewUnderborder.Visibility = Visibility.Collapsed;
								this.filtersGrid.Visibility = Visibility.Collapsed;

								this.proggressBarSettings.Visibility = Visibility.Visible;
								this.btnProggressCancel.IsEnabled = true;
								this.btnProggressCancelSettings.IsEnabled = true;
								this.btnProggressCancel.Content = "Cancel";
								this.btnProggressCancelSettings.Content = "Cancel";
							}
						}
						else
						{
							this.ErrorState(string.Empty);
						}
					}
				}
				catch (Exception ex)
				{
					this.ErrorState(ex.Message);
					Logger.Log.Warn(ex);
				}
			}));
		}


		/// <summary>
		/// Runs on a worker thread. Control values are read through a synchronous dispatcher call
		/// at Send priority because the controls belong to the UI thread. The handler is disposed
		/// whatever the test returns, and a dispose failure is only logged.
		/// </summary>
		private void worker_DoWork(object sender, DoWorkEventArgs e)
		{
			try
			{
				var ftpMethodsHandler = new FTPMethodsHandler();
				ProtocolOptions protocol = ProtocolOptions.FTP;
				string hostname = string.Empty;
				string username = string.Empty;
				string password = string.Empty;
				string port = string.Empty;
				string folder = string.Empty;

				this.Dispatcher.Invoke(DispatcherPriority.Send, new Action(() =>
				{

					ftpMethodsHandler.IsPassive = cbPassive.IsChecked.Value;
					// The protocol combo holds EnumerationMember items; the member value is turned
					// into its name and parsed back to ProtocolOptions.
					protocol = (ProtocolOptions)Enum.Parse(typeof(ProtocolOptions), ((EnumerationExtension.EnumerationMember) cbProtocol.SelectedItem).Value.ToString());
					hostname = tbHostname.Text;
					username = tbUsername.Text;
					password = tbPassword.Password;
					port = tbPort.Text;
					folder = tbFolder.Text;
				}));
				try
				{
					e.Result = ftpMethodsHandler.TestFtpCredentials(hostname, username,
																	password, folder, port,
																	protocol.GetProtocolValue());
				}
				finally
				{
					try
					{
						ftpMethodsHandler.Dispose();
					}
					catch (Exception ex)
					{
						Logger.Log.Error(ex);
					}
				}
				
			}
			catch (Exception ex)
			{
				// On failure e.Result stays null. If a data load's progress bar is showing, the
				// connection error panel replaces the data views and shows the message. The test
				// result area shows the failure either way.
				Logger.Log.WarnFormat("Failed credential test:{0}", ex.Message);
				Logger.Log.Warn(ex);
				this.Dispatcher.Invoke(DispatcherPriority.Send, new Action(() =>
					{
						if (proggressBar.Visibility == Visibility.Visible)
						{								
							proggressBar.Visibility = Visibility.Collapsed;
							proggressBarSettings.Visibility = Visibility.Collapsed;
							ConnectionExceptionGrid.Visibility = Visibility.Visible;
							mainGridView.Visibility = Visibility.Collapsed;
							gridViewUnderborder.Visibility = Visibility.Collapsed;
							NoDataGrid.Visibility = Visibility.Collapsed;
							configureBeforeStart.Visibility = Visibility.Collapsed;
							filtersGrid.Visibility = Visibility.Collapsed;

							connectionMsg.Text = ex.Message;


						}

						this.ErrorState(ex.Message);
						EnableControls();
					}));
			}
		}
		#endregion

		#region Changing status images state

		/// <summary>
		/// Green success look for the test result area.
		/// </summary>
		private void OkState()
		{
			TestConnectionProcess.Background = new SolidColorBrush(this._lightGreen);
			TestConnectionProcess.BorderBrush = Brushes.DarkGreen;
			TestConnectionProcess.Visibility = Visibility.Visible;
			okImage.Visibility = Visibility.Visible;
			stopImage.Visibility = Visibility.Collapsed;
			TestConnectionProcess.ToolTip = null;
			imgConnectionProgress.Visibility = Visibility.Collapsed;
			txtResult.Text = "Test Successful!";
			txtResult.Foreground = Brushes.DarkGreen;
		}

		/// <summary>
		/// Red failure look; toolTipText, which may be empty, becomes the tooltip.
		/// </summary>
		private void ErrorState(string toolTipText)
		{
			TestConnectionProcess.Background = new SolidColorBrush(this._lightRed);
			TestConnectionProcess.BorderBrush = Brushes.Red;
			TestConnectionProcess.ToolTip = toolTipText;

			TestConnectionProcess.Visibility = Visibility.Visible;
			okImage.Visibility = Visibility.Collapsed;
			txtResult.Text = "Test failed!";
			txtResult.Foreground = Brushes.DarkRed;
			stopImage.Visibility = Visibility.Visible;
			imgConnectionProgress.Visibility = Visibility.Collapsed;
		}

		/// <summary>
		/// Neutral look with the progress image while a test runs.
		/// </summary>
		private void RunningState()
		{
			TestConnectionProcess.Background = Brushes.Transparent;
			TestConnectionProcess.BorderBrush = Brushes.Transparent;
			TestConnectionProcess.Visibility = Visibility.Visible;
			TestConnectionProcess.ToolTip = null;
			imgConnectionProgress.Visibility = Visibility.Visible;
			txtResult.Foreground = Brushes.Black;
			txtResult.Text = "Running...";
		}
		#endregion

		/// <summary>
		/// Raised from the Controller's thread, so all work goes through the dispatcher. An
		/// Exception sender shows the connection error panel and stops there when the table is
		/// empty; otherwise the rows are processed as usual and the panel is hidden again. Each row
		/// becomes a CDRWrapper. A row with a missing column or a connect or disconnect time that
		/// doesn't parse is logged and skipped. An empty table shows the no-data view.
		/// </summary>
		private void controller_TableCreated(object sender, DataTableEventArgs e)
		{
			this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
				{
					if (sender is Exception)
					{
						proggressBar.Visibility = Visibility.Collapsed;
						proggressBarSettings.Visibility = Visibility.Collapsed;
						connectionMsg.Text=(sender as Exception).Message;
						ConnectionExceptionGrid.Visibility=Visibility.Visible;
						if (e.Table.Rows.Count==0)
                            return;
					}
					// Clears whichever collection CDRData currently holds; after a search this is
					// the filtered copy, not _oldCDRData.
					CDRData.Clear();
					if (e.Table.Rows.Count == 0)
					{
						mainGridView.Visibility = Visibility.Collapsed;
						gridViewUnderborder.Visibility = Visibility.Collapsed;
						this.NoDataGrid.Visibility = Visibility.Visible;
						proggressBar.Visibility = Visibility.Collapsed;
						configureBeforeStart.Visibility = Visibility.Collapsed;
						filtersGrid.Visibility = Visibility.Collapsed;

						proggressBarSettings.Visibility = Visibility.Collapsed;

						this.ConnectionExceptionGrid.Visibility = Visibility.Collapsed;
						this.tcTabs.SelectedIndex = 0;
						return;

					}
					DataTable table = e.Table;
					foreach (DataRow dataRow in table.Rows)
					{
						try
						{
							var cdr = new CDRWrapper()
							{
								OriginIP = dataRow["origIpAddr"].ToString(),
								DestIP = dataRow["destIpAddr"].ToString(),
								Code = dataRow["origCause_value"].ToString(),
								DestCode = dataRow["destCause_value"].ToString(),
								MOS = dataRow["mos"].ToString(),
								DestPhone = dataRow["finalCalledPartyNumber"].ToString(),
								OriginPhone = dataRow["callingPartyNumber"].ToString(),
								RedirectReason = dataRow["lastRedirectRedirectReason"].ToString(),
								StartDate = DateTime.Parse(dataRow["dateTimeConnect"].ToString()),
								EndDate = DateTime.Parse(dataRow["dateTimeDisconnect"].ToString())
							};
							CDRData.Add(cdr);
						}
						catch (Exception ex)
						{
							Logger.Log.Error(ex);
						}

					}
					
					
						proggressBar.Visibility = Visibility.Collapsed;
						mainGridView.Visibility = Visibility.Visible;
                        gridViewUnderborder.Visibility = Visibility.Visible;
                        filtersGrid.Visibility = Visibility.Visible;
						this.NoDataGrid.Visibility = Visibility.Collapsed;
						this.ConnectionExceptionGrid.Visibility = Visibility.Collapsed;
						configureBeforeStart.Visibility = Visibility.Collapsed;

						this.proggressBarSettings.Visibility = Visibility.Collapsed;


					// Resets the date pickers' limits to the stored window relative to the current
					// time.
					SetTimeRange();

					this.tcTabs.SelectedIndex = 0;
                    // The grid source is assigned in a later dispatcher call made from another
                    // thread, so it runs after this callback has finished. Items[0] throws when
                    // every row was skipped, and that is logged. The counter uses group
                    // separators, for example 12,345 in an English culture.
                    new Thread(() =>
					{
					    this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
					    {
					        mainGridView.ItemsSource = CDRData;
					        try
					        {
					            mainGridView.ScrollIntoView(mainGridView.Items[0]);
					        }
					        catch (Exception ex)
					        {
					            Logger.Log.Warn(ex);

					        }

					        tbCounter.Text = CDRData.Count.ToString("n0", NumberFormatInfo.CurrentInfo);
					    }));
					
                    }).Start();
				}));
		}
		#endregion
		#region Private methods
		/// <summary>
		/// Locks the connection fields and buttons while a test runs.
		/// </summary>
		public void DisableControls()
		{
			tbHostname.IsEnabled = false;
			tbFolder.IsEnabled = false;
			btnSaveSettings.IsEnabled = false;
			tbPassword.IsEnabled = false;
			tbPort.IsEnabled = false;
			tbUsername.IsEnabled = false;
			cbPassive.IsEnabled = false;
			btnCancelSettings.IsEnabled = false;
			cbTime.IsEnabled = false;
			cbProtocol.IsEnabled = false;


		}

        /// <summary>
        /// Only the stored server name decides whether setup is done.
        /// </summary>
        public bool IsSettingEntered()
        {
            return !String.IsNullOrEmpty(Settings.FTPServer);
        }

		/// <summary>
		/// Unlocks the fields; passive mode stays disabled while SFTP is selected.
		/// </summary>
		public void EnableControls()
		{
			tbHostname.IsEnabled = true;
			tbFolder.IsEnabled = true;
			btnSaveSettings.IsEnabled = true;
			tbPassword.IsEnabled = true;
			tbPort.IsEnabled = true;
			tbUsername.IsEnabled = true;
            cbProtocol.IsEnabled = true;
			cbPassive.IsEnabled = (ProtocolOptions)((EnumerationExtension.EnumerationMember)cbProtocol.SelectedItem).Value != ProtocolOptions.SFTP;
			btnCancelSettings.IsEnabled = true;
			cbTime.IsEnabled = true;
		}
		#endregion


		/// <summary>
		/// Switches to the settings tab.
		/// </summary>
		private void Button_Click(object sender, RoutedEventArgs e)
		{
			this.tcTabs.SelectedIndex = 1;
		}

		/// <summary>
		/// Asks the running Controller to stop and sets _canceled, so the next Save starts a full
		/// test and load again.
		/// </summary>
		private void btnProggressCancelSettings_Click(object sender, RoutedEventArgs e)
		{
			this._canceled = true;
			this.btnProggressCancel.IsEnabled = false;
			this.btnProggressCancelSettings.IsEnabled = false;
			this.btnProggressCancel.Content = "Canceling...";
			this.btnProggressCancelSettings.Content = "Canceling...";
			Logger.Log.Info("Canceling in proccess");
			if (_controller!=null)
				_controller.CancelGettingData(true);
		}

		/// <summary>
		/// Forces the test-and-load path through btnSaveSettings_Click. Showing the progress bars
		/// first lets a failing test reveal the connection error panel. Null arguments are passed
		/// because that handler doesn't read them.
		/// </summary>
		private void reloadCalls_Click(object sender, RoutedEventArgs e)
		{
			_reloadRequest = true;
			this.proggressBar.Visibility = Visibility.Visible;
			this.proggressBarSettings.Visibility = Visibility.Visible;
			this.btnSaveSettings_Click(null,null);
		}

		/// <summary>
		/// Stores the time filter and shows the date and time pickers only for Between.
		/// </summary>
		private void timeFilter_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			_timeFilter = (TimeFilterOptions) ((EnumerationExtension.EnumerationMember) timeFilter.SelectedItem).Value;
			betweenStackPanel.Visibility = _timeFilter == TimeFilterOptions.Between ? Visibility.Visible : Visibility.Collapsed;
		}

		/// <summary>
		/// Before starting the search, checks only that both MOS bounds parse as numbers. The
		/// search indicator stays visible until Filter finishes.
		/// </summary>
		private void btnSearch_Click(object sender, RoutedEventArgs e)
		{
			var q = (CallQuality) ((EnumerationExtension.EnumerationMember) cbCallQuality.SelectedItem).Value;
			if (q == CallQuality.Between)
			{
				double d1 = 0;
				double d2 = 0;
				if (!Double.TryParse(firstTb.Text, out d1) || !Double.TryParse(secondTb.Text, out d2))
				{
					MessageBox.Show("Invalid MOS value, both fileds should have 0-5 values!", "Invalid input",MessageBoxButton.OK,MessageBoxImage.Asterisk);
					return;
				}
			}
			SearchingProcessGrid.Visibility=Visibility.Visible;
			new Thread(Filter).Start();
		}

		/// <summary>
		/// Started on a new thread, but the whole body runs on the UI thread through the dispatcher
		/// because it reads controls and replaces the grid source. Each filter selects from the
		/// same snapshot, so the same CDRWrapper instances meet in Intersect. Intersect keeps items
		/// of the first sequence that occur in all the others and drops duplicates. CDRData becomes
		/// a new collection of the result, so the snapshot keeps the full data.
		/// </summary>
		private void Filter()
		{
			this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
			{
				// The snapshot is taken once per load, since _oldCDRData is cleared only before a
				// new load.
				if (_oldCDRData == null)
					_oldCDRData = new ObservableCollection<CDRWrapper>(CDRData);
				var timeCollection = FilterTime();
				var callOriginCollection = FilterCall(true);
				var callDestinationCollection = FilterCall(false);
				var qualityCollection = FilterQuality();
				var failedCollection = FilterFailed();
				var terminationCollection = FilterTermination();
				var res1 = callOriginCollection.Intersect(callDestinationCollection.Intersect(qualityCollection.Intersect(timeCollection.Intersect(failedCollection))));
				var results = res1.Intersect(terminationCollection);
				
				CDRData = new ObservableCollection<CDRWrapper>(results);
				mainGridView.ItemsSource = CDRData;
                try
                {
                    mainGridView.ScrollIntoView(mainGridView.Items[0]);
                }
                catch (Exception ex)
                {
                    Logger.Log.Warn(ex);
                }
				
				tbCounter.Text = CDRData.Count.ToString("n0", NumberFormatInfo.CurrentInfo);
				SearchingProcessGrid.Visibility = Visibility.Collapsed;
			}));
		}

		/// <summary>
		/// All returns the whole snapshot. A listed cause keeps rows whose origin or destination
		/// cause code equals the member's value minus one, as text; a member with value 17 matches
		/// code "16". UserInput splits the combo's text on commas and trims each part, so "16, 17"
		/// keeps rows with either code on either side.
		/// </summary>
		private ObservableCollection<CDRWrapper> FilterTermination()
		{
			if (_callTerminationFilter == TerminationCases.All)
				return _oldCDRData ?? CDRData;
			var result = new ObservableCollection<CDRWrapper>();
			var tcode = ((int)_callTerminationFilter - 1).ToString();
			var oldData = _oldCDRData ?? CDRData;
			if (_callTerminationFilter != TerminationCases.UserInput)
			{
				foreach (var cdr in oldData)
				{
					if (cdr.Code.Equals(tcode) || cdr.DestCode.Equals(tcode))
						result.Add(cdr);
				}
				return result;
			}
			var str = cbTerminationCases.Text.Split(',').ToList();
			str = str.Select(it => it.Trim()).ToList();
			foreach (var cdr in oldData)
			{
				if (str.Contains(cdr.Code) || str.Contains(cdr.DestCode))
					result.Add(cdr);
			}
			return result;
			
		}

		/// <summary>
		/// When the checkbox is ticked, keeps rows whose Status reads failed in any letter case;
		/// otherwise returns the whole snapshot.
		/// </summary>
		private ObservableCollection<CDRWrapper> FilterFailed()
		{
			if (chbFailed.IsChecked.Value)
			{
				var result = new ObservableCollection<CDRWrapper>();
				var oldData = _oldCDRData ?? CDRData;
				foreach (var cdr in oldData)
				{
					if (cdr.Status.Equals("failed", StringComparison.InvariantCultureIgnoreCase))
						result.Add(cdr);
				}
				return result;
			}
			return _oldCDRData ?? CDRData;
		}

		/// <summary>
		/// All returns the whole snapshot, and any option other than Between returns nothing. For
		/// Between, the date pickers give the days and the time pickers the hours and minutes, with
		/// seconds dropped. A call passes only if it starts after the start moment and ends before
		/// the end moment, so a call starting exactly at the start time is excluded.
		/// </summary>
		private ObservableCollection<CDRWrapper> FilterTime()
		{
			if (_timeFilter == TimeFilterOptions.All)
				return _oldCDRData ?? CDRData;
			var oldData = _oldCDRData ?? CDRData;
			var result = new ObservableCollection<CDRWrapper>();
			if ((TimeFilterOptions)((EnumerationExtension.EnumerationMember) timeFilter.SelectedItem).Value !=
			    TimeFilterOptions.Between) return result;
			// Only TimeOfDay of these values is used; the fixed date part is discarded.
			var sTime = new DateTime(1999, 1, 1, this.startTime.Value.TimeOfDay.Hours,this.startTime.Value.TimeOfDay.Minutes,0,0);
			var eTime = new DateTime(1999, 1, 1, this.endTime.Value.TimeOfDay.Hours,this.endTime.Value.TimeOfDay.Minutes,0,0);

			var startDateTime = this.startDate.Value.Date.Add(sTime.TimeOfDay);
			var endDateTime = this.endDate.Value.Date.Add(eTime.TimeOfDay);
			result = new ObservableCollection<CDRWrapper>(oldData.Where(it => it.StartDate > startDateTime && it.EndDate < endDateTime));

			return result;
		}

		/// <summary>
		/// Reads the origin or destination option from its combo box. All returns the snapshot.
		/// IPAddress and Phone keep rows whose field equals the text box value ignoring case, with
		/// no partial matching. Any other option returns nothing.
		/// </summary>
		private ObservableCollection<CDRWrapper> FilterCall(bool isOrigin)
		{
			var oldData = _oldCDRData ?? CDRData;
			var filter = isOrigin
				? (CallFilterOptions) ((EnumerationExtension.EnumerationMember) cbCallOrigin.SelectedItem).Value
				: (CallFilterOptions) ((EnumerationExtension.EnumerationMember) cbCallDestination.SelectedItem).Value;
			switch (filter)
			{

				case CallFilterOptions.All:
					return _oldCDRData ?? CDRData;
				case CallFilterOptions.IPAddress:
					return isOrigin
						? new ObservableCollection<CDRWrapper>(
							oldData.Where(
								it => it.OriginIP.Equals(this.tbOrigin.Text, StringComparison.InvariantCultureIgnoreCase)))
						: new ObservableCollection<CDRWrapper>(
							oldData.Where(
								it => it.DestIP.Equals(this.tbDestination.Text, StringComparison.InvariantCultureIgnoreCase)));
				case CallFilterOptions.Phone:
					return isOrigin
						? new ObservableCollection<CDRWrapper>(
							oldData.Where(
								it => it.OriginPhone.Equals(this.tbOrigin.Text, StringComparison.InvariantCultureIgnoreCase)))
						: new ObservableCollection<CDRWrapper>(
							oldData.Where(
								it => it.DestPhone.Equals(this.tbDestination.Text, StringComparison.InvariantCultureIgnoreCase)));

				default:
					return new ObservableCollection<CDRWrapper>();
			}
		}

		/// <summary>
		/// Buckets calls by MOS parsed from text with the current culture. Critical is 3.5 or less,
		/// Warning is above 3.5 up to 3.75 (3.6 is Warning, 3.5 Critical), and Between includes
		/// both bounds. Rows with empty or non-numeric MOS drop out of these, and Unknown keeps
		/// only the empty ones. Between with unparseable bounds returns all rows, and a lower bound
		/// above the upper returns none.
		/// </summary>
		private ObservableCollection<CDRWrapper> FilterQuality()
		{
			var quality = (CallQuality) ((EnumerationExtension.EnumerationMember) cbCallQuality.SelectedItem).Value;
			var oldData = _oldCDRData ?? CDRData;
			var result = new ObservableCollection<CDRWrapper>();
			double mos;
			switch (quality)
			{
				case CallQuality.Critical:
					foreach (var cdrWrapper in oldData.Where(cdrWrapper => !String.IsNullOrEmpty(cdrWrapper.MOS)))
					{
						if (Double.TryParse(cdrWrapper.MOS, out mos))
							if (mos <= 3.5)
								result.Add(cdrWrapper);
					}

					break;
				case CallQuality.Warning:
					foreach (var cdrWrapper in oldData.Where(cdrWrapper => !String.IsNullOrEmpty(cdrWrapper.MOS)))
					{
						if (Double.TryParse(cdrWrapper.MOS, out mos))
							if (mos > 3.5 && mos <= 3.75)
								result.Add(cdrWrapper);
					}
					break;
				case CallQuality.Between:
					double min = 0;
					double max = 0;
					if (!Double.TryParse(firstTb.Text, out min) || !Double.TryParse(secondTb.Text, out max))
					{
						return _oldCDRData ?? CDRData;
					}
					foreach (var cdrWrapper in oldData.Where(cdrWrapper => !String.IsNullOrEmpty(cdrWrapper.MOS)))
					{
						if (Double.TryParse(cdrWrapper.MOS, out mos))
							if (mos >= min && mos <= max)
								result.Add(cdrWrapper);
					}

					break;
				case CallQuality.Unknown:
				    return new ObservableCollection<CDRWrapper>(oldData.Where(cdrWrapper => String.IsNullOrEmpty(cdrWrapper.MOS)));
				case CallQuality.All:
					return _oldCDRData ?? CDRData;
			}
			return result;
		}

		/// <summary>
		/// Stores the quality option and shows the MOS range fields only for Between.
		/// </summary>
		private void cbCallQuality_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			_qualityFilter = (CallQuality) ((EnumerationExtension.EnumerationMember) cbCallQuality.SelectedItem).Value;
			qualityBetween.Visibility = _qualityFilter == CallQuality.Between ? Visibility.Visible : Visibility.Collapsed;
		}

		/// <summary>
		/// Each endpoint text box is usable only when a specific origin or destination filter is
		/// chosen.
		/// </summary>
		private void cbCallOrigin_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			_callFilterOrigin = (CallFilterOptions) ((EnumerationExtension.EnumerationMember) cbCallOrigin.SelectedItem).Value;
			tbOrigin.IsEnabled = _callFilterOrigin != CallFilterOptions.All;
		}

		private void cbCallDestination_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			_callFilterDestination = (CallFilterOptions)((EnumerationExtension.EnumerationMember)cbCallDestination.SelectedItem).Value;
			tbDestination.IsEnabled = _callFilterDestination != CallFilterOptions.All;
		}

		/// <summary>
		/// A null selection keeps the previous filter value. UserInput makes the combo editable so
		/// codes can be typed, and the template is applied at once so the editable text area exists
		/// before its text is cleared.
		/// </summary>
		private void cbTerminationCases_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			if (cbTerminationCases.SelectedItem != null)
			{
				_callTerminationFilter = (TerminationCases)((EnumerationExtension.EnumerationMember)cbTerminationCases.SelectedItem).Value;
			}

			if (_callTerminationFilter == TerminationCases.UserInput)
			{
				cbTerminationCases.IsEditable = true;
				cbTerminationCases.ApplyTemplate();
                cbTerminationCases.Text=String.Empty;
			}
			else
			{
				cbTerminationCases.IsEditable = false;
			}
			
		}

		/// <summary>
		/// Stops any running download when the window starts closing.
		/// </summary>
		private void window_Closing(object sender, CancelEventArgs e)
		{
			if (this._controller != null)
				this._controller.CancelGettingData(false);
		}

		/// <summary>
		/// Compares each connection control with its stored value. A stored null counts as changed,
		/// because Equals(null) returns false.
		/// </summary>
		private bool IsSettingsChanged()
		{
			var protocol = ((EnumerationExtension.EnumerationMember)cbProtocol.SelectedItem).Value.ToString();
			var filter = ((EnumerationExtension.EnumerationMember)cbTime.SelectedItem).Value.ToString();

			return (
						!tbHostname.Text.Equals(Settings.FTPServer) ||
						!tbUsername.Text.Equals(Settings.Username) ||
						!tbPassword.Password.Equals(Settings.Password) ||
						!tbPort.Text.Equals(Settings.Port) ||
						cbPassive.IsChecked != Settings.IsPassive ||
						!tbFolder.Text.Equals(Settings.Folder) ||
						!protocol.Equals(Settings.Protocol) ||
						!filter.Equals(Settings.TimeFilter)
					);
		}

        /// <summary>
        /// Shows the sorting indicator when a grid sort starts; SortEnded hides it through the
        /// dispatcher.
        /// </summary>
        private void GridViewSort_SortStarted(object sender, EventArgs e)
        {
            this.SortingProcessGrid.Visibility=Visibility.Visible;
        }

        private void GridViewSort_SortEnded(object sender, EventArgs e)
        {
            this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
                {
                    this.SortingProcessGrid.Visibility = Visibility.Collapsed;
                }));
        }

		/// <summary>
		/// Fills in the protocol's default port: 22 for SFTP, 990 for FTPimplicit, otherwise 21.
		/// Passive mode is switched off and locked for SFTP and switched on for the others,
		/// replacing any typed port or passive choice.
		/// </summary>
		private void cbProtocol_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			ProtocolOptions opt = (ProtocolOptions) ((EnumerationExtension.EnumerationMember) cbProtocol.SelectedItem).Value;
			tbPort.Text = opt == ProtocolOptions.SFTP ? "22" : opt == ProtocolOptions.FTPimplicit ? "990" : "21";
		    if (opt == ProtocolOptions.SFTP)
		    {
		        cbPassive.IsEnabled = false;
		        cbPassive.IsChecked = false;
		    }
		    else
		    {
                cbPassive.IsEnabled = true;
		        cbPassive.IsChecked = true;
		    }
		}
		#endregion
		#endregion
	}
}
