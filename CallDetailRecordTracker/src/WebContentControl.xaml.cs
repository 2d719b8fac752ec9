/*
 * Shows a remote page in an embedded browser, with a spinner while loading and a reload panel on
 * failure. LoadUrl fetches the HTML asynchronously, and HandleResponse moves back to the UI thread
 * and passes the HTML to the browser as a string. LoadCompleted then reveals the browser. The
 * _loading flag lets only that string navigation through; every later navigation is cancelled and
 * sent outside the control.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Navigation;

namespace CallDetailRecordTracker
{
    /// <summary>
    /// Interaction logic for WebContentControl.xaml
    /// </summary>
    public partial class WebContentControl : System.Windows.Controls.UserControl
    {
        string _url;
        /// <summary>
        /// True from NavigateToString until LoadCompleted; while it is set, Navigating does not
        /// cancel.
        /// </summary>
        private bool _loading;
        private bool _scriptDisabled = false;
        public WebContentControl()
        {
            this.InitializeComponent();
        }

        public void LoadUrl(string url)
        {
            // Saved before the request so that Reload can retry even after a failure.
            _url = url;

            try
            {
                var req = System.Net.HttpWebRequest.Create(url) as HttpWebRequest;
                
                // The cast gives null for schemes whose request is not an HttpWebRequest, such as
                // file.
                if (req == null)
                {
                    this.DisplayError();
                    return;
                }
                // Runs on a worker thread. A WebException still carries the server's response for
                // statuses such as 404, so that response is passed on and rejected by the status
                // check.
                AsyncCallback callback = x =>
                {
                    HttpWebResponse response;
                    try
                    {
                        response = req.EndGetResponse(x) as HttpWebResponse;
                    }
                    catch (WebException eex)
                    {
                        response = eex.Response as HttpWebResponse;
                    }
                    catch (Exception)
                    {
                        response = null;
                    }
                    this.HandleResponse(response);
                };
                req.BeginGetResponse(callback, null);
            }
            catch (Exception)
            {
                this.DisplayError();
            }
        }


        private void btnReload_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            this.stkNotFound.Visibility = System.Windows.Visibility.Hidden;
            this.stkLoading.Visibility = System.Windows.Visibility.Visible;
            this.wbBrowser.Visibility = System.Windows.Visibility.Hidden;


            // The half-second wait runs off the UI thread, so the spinner stays responsive before
            // LoadUrl runs again.
            ThreadPool.QueueUserWorkItem(x =>
            {
                Thread.Sleep(TimeSpan.FromSeconds(0.5));
                this.BeginInvoke(() =>
                {
                    LoadUrl(_url);
                });
            });
        }

        private void HandleResponse(HttpWebResponse response)
        {
            // The response arrives on a worker thread, so the call re-queues itself on the
            // dispatcher before touching any control.
            if (!this.Dispatcher.CheckAccess())
            {
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    this.HandleResponse(response);
                }));
                return;
            }
            if (response != null && response.StatusCode == System.Net.HttpStatusCode.OK)
            {
                var sr = new StreamReader(response.GetResponseStream());
                var str = sr.ReadToEnd();
                str = str.Replace("target=\"_blank\"", string.Empty);
                // Must be set before NavigateToString raises Navigating; otherwise the handler
                // would cancel the page's own load.
                _loading = true;
                this.wbBrowser.NavigateToString(str);
            }
            else
            {
                this.DisplayError();
            }
            if (response != null)
                response.Close();
        }

        private void DisplayError()
        {
            this.stkLoading.Visibility = System.Windows.Visibility.Hidden;
            this.wbBrowser.Visibility = System.Windows.Visibility.Hidden;
            this.stkNotFound.Visibility = System.Windows.Visibility.Visible;
            // Stretches the message panel across all three rows and resets its row to 0, so it
            // centers in the whole control. LoadCompleted puts it back in row 2.
            Grid.SetRowSpan(this.stkNotFound, 3);
            this.stkNotFound.ClearValue(Grid.RowProperty);
        }

        private void wbBrowser_LoadCompleted(object sender, NavigationEventArgs e)
        {
            this._loading = false;
            this.stkNotFound.Visibility = System.Windows.Visibility.Hidden;
            this.stkLoading.Visibility = System.Windows.Visibility.Hidden;
            this.wbBrowser.Visibility = System.Windows.Visibility.Visible;
            Grid.SetRowSpan(this.wbBrowser, 3);
            this.stkNotFound.ClearValue(Grid.RowSpanProperty);
            Grid.SetRow(this.stkNotFound, 2);
        }
        private void wbBrowser_Navigating(object sender, NavigatingCancelEventArgs e)
        {
            DisableScriptsError();
            if (this._loading)
            {
                return;
            }
            // Cancels every navigation not started by HandleResponse. Absolute http, https and
            // mailto targets go to Process.Start; all other targets are dropped.
            e.Cancel = true;
            var uri = e.Uri;
            if (uri == null || !uri.IsAbsoluteUri
                || (uri.Scheme != Uri.UriSchemeHttp
                    && uri.Scheme != Uri.UriSchemeHttps
                    && uri.Scheme != Uri.UriSchemeMailto))
            {
                return;
            }
            try
            {
                Process.Start(uri.AbsoluteUri);
            }
            catch (Exception)
            {
            }
        }

        private void wbBrowser_Navigated(object sender, NavigationEventArgs e)
        {
            DisableScriptsError();
        }

        private void DisableScriptsError()
        {
            if (!_scriptDisabled)
            {
                // Reaches the browser's private ActiveX field and sets Silent to true. Success is
                // recorded only once that works, so a missing field or object means the attempt
                // repeats on the next navigation.
                if (Settings.HideScriptErrors)
                {
                    try
                    {
                        var fi = typeof(System.Windows.Controls.WebBrowser).GetField("_axIWebBrowser2", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
                        if (fi == null) return;
                        object browser = fi.GetValue(this.wbBrowser);
                        if (browser == null) return;

                        browser.GetType().InvokeMember("Silent", System.Reflection.BindingFlags.SetProperty, null, browser, new object[] { true });
                        _scriptDisabled = true;
                    }
                    catch (Exception ex)
                    {
                        ValteMex.FreeTools.Logging.Logger.Log.Error(ex.Message);
                    }
                }
            }
        }

        private void wbBrowser_PreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            // Blocks F5 and Ctrl+R (with no other modifier), so the browser cannot refresh.
            e.Handled = e.Key == Key.F5 || (e.Key == Key.R && e.KeyboardDevice.Modifiers == ModifierKeys.Control);
        }
    }
}
