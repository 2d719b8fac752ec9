/*
 * Keeps one running instance per logon session, reports unhandled exceptions through a dialog, and
 * opens the bundled HTML guide or a website. OnStartup tries to create a session-local named
 * mutex. If the mutex already exists, the new process asks the first instance over IPC remoting to
 * bring its window forward and then shuts down. Only the first instance initializes logging and
 * serves ArgPasser on a channel named with the session id, so later instances in that session can
 * find it.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Ipc;
using System.Threading;
using System.Windows;
using System.Windows.Threading;
using Microsoft.Win32;
using ValteMex.FreeTools.Logging;
using WeOnlyDo.Client;

namespace CallDetailRecordTracker
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        #region Constants

        public const string ApplicationName = "Call Detail Record Tracker";

        #endregion

        /// <summary>
        /// Kept in a field so the mutex handle stays referenced for the life of the process; while
        /// it is open, later instances get createdNew as false.
        /// </summary>
        private Mutex _mutex;

        #region Static Members

        private static IEnumerable<string> _pendingServers = Enumerable.Empty<string>();
        private static readonly object _lock = new object();

        /// <summary>
        /// Default browser executable read from the registry by LaunchHelp. It stays empty if the
        /// lookup fails, and then every later call retries the lookup.
        /// </summary>
        private static string _activeBrowser = String.Empty;
        public static void LaunchHelp()
        {
            LaunchHelp(String.Empty);
        }

        /// <summary>
        /// Opens CDRTAdminGuide.htm from the assembly's folder, optionally at landingAnchor. The
        /// anchor is kept only when a browser executable is known, because that browser is then
        /// started with the file URL and anchor as one argument. Otherwise the plain file URL goes
        /// to PerformLaunch and the anchor is dropped. On any error, the plain URL is tried as a
        /// fallback if it was already built.
        /// </summary>
        public static void LaunchHelp(string landingAnchor)
        {
            string file = String.Empty;
            try
            {
                // FB 365241: Updated to open the help link in a new browser window instead of a tab
                if (_activeBrowser == String.Empty)
                {
                    RegistryKey urlAssociation = null;
                    try
                    {
                        urlAssociation = Registry.ClassesRoot.OpenSubKey(@"\http\shell\open\command\");

                        if (urlAssociation != null)
                        {
                            object val = urlAssociation.GetValue(null);

                            if (val != null)
                            {
                                string browserPath = val.ToString().ToLowerInvariant().Trim();
                                Logger.Log.DebugFormat("Browser string = '{0}'", browserPath);
                                browserPath = browserPath.Replace('"'.ToString(), "");
                                
                                Logger.Log.DebugFormat("Browser string = '{0}'", browserPath);

                                // Cuts the command line after the last ".exe", so
                                // c:\apps\browser.exe -url %1 becomes c:\apps\browser.exe;
                                // lowercasing above lets this also match .EXE.
                                if (!browserPath.EndsWith(".exe"))
                                {
                                    browserPath = browserPath.Substring(0, browserPath.LastIndexOf(".exe") + 4);
                                }
                                
                                Logger.Log.DebugFormat("Browser string = '{0}'", browserPath);
                                _activeBrowser = browserPath;
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        Logger.Log.Error(e.Message, e);
                    }
                    finally
                    {
                        if (urlAssociation != null)
                        {
                            urlAssociation.Close();
                        }
                    }
                }

                file = Path.GetDirectoryName(
                    typeof(App).Assembly.Location);
                file = Path.Combine(file, "CDRTAdminGuide.htm");
                file = "file:///" + file.Replace("\\", "/");

                // Null becomes empty, spaces are trimmed and a missing '#' is added, so " setup "
                // becomes "#setup" while "#setup" is kept as is.
                if (landingAnchor == null)
                {
                    landingAnchor = String.Empty;
                }

                landingAnchor = landingAnchor.Trim();
                if (landingAnchor.Length > 0 && !landingAnchor.StartsWith("#"))
                {
                    landingAnchor = "#" + landingAnchor;
                }

                if (landingAnchor.Length > 0 && _activeBrowser.EndsWith(
                    ".exe", StringComparison.InvariantCultureIgnoreCase))
                {
                    Process p = new Process();
                    p.StartInfo.FileName = "\"" + _activeBrowser + "\"";
                    p.StartInfo.Arguments = "\"" + file + landingAnchor + "\"";
                    // FB 383539             ^^^      Must enclose path and anchor since likely contain spaces
                    Logger.Log.DebugFormat("Filename='{0}', arguments='{1}'", 
                        p.StartInfo.FileName, p.StartInfo.Arguments);
                    p.Start();
                }
                else
                {
                    PerformLaunch(file);
                }
            }
            catch (Exception e)
            {
                Logger.Log.Error(e.Message, e);
                if (file != null && file.Trim().Length > 0)
                {
                    PerformLaunch(file);
                }
            }

        }

        // security permits prohibit full trust caller from starting 
        // processes passed in as a string parameter for security reasons.
        public static void PerformLaunch(string request)
        {
            try
            {
                // A single-string Process.Start goes through the shell, so URLs and documents open
                // in their registered handler; failures are logged, never thrown to the caller.
                Process.Start(request);
            }
            catch (Exception e)
            {
                Logger.Log.Error(e.Message, e);
            }
        }

        public static void LaunchValteMexWebsite()
        {
            PerformLaunch("www.contoso.example");
        }

        #endregion

        protected override void OnStartup(StartupEventArgs e)
        {
            System.Windows.Forms.Application.EnableVisualStyles();
            AppDomain.CurrentDomain.UnhandledException += 
                CurrentDomain_UnhandledException;
            Current.DispatcherUnhandledException +=
                Current_DispatcherUnhandledException;

            // Any failure while creating the mutex counts as another instance already running,
            // which sends this process down the shutdown path.
            bool createdNew = true;
            try
            {
                // startup only one instance
                _mutex = new Mutex(false, MutexName, out createdNew);
            }
            catch
            {
                createdNew = false;
            }

            if (!createdNew)
            {
                // Shutdown sits in finally so the second process exits whether or not activation
                // worked, and the return keeps it away from logging, channel setup and
                // base.OnStartup.
                try
                {
                    try
                    {
                        // GetObject only builds a proxy, and the first instance is contacted when
                        // ActivateWindow is called, so an unreachable server fails there and
                        // reaches the catch below.
                        ArgPasser ap = Activator.GetObject(
                            typeof(ArgPasser), String.Format(
                                "ipc://{0}/ArgPasser", ChannelName)) as ArgPasser;
                        ap.ActivateWindow();
                    }
                    catch (Exception)
                    {
                        // connection refused etc.: show message box
                        MessageBox.Show(String.Format(
                            "Only one instance of {0} per session is allowed.", ApplicationName), 
                            ApplicationName, MessageBoxButton.OK, MessageBoxImage.Information);
                    }
                }
                finally
                {
                    // shut down second instance
                    Shutdown();
                }

                // exit the method
                return;
            }

            Logger.InitLogger();
            IpcChannel ipc = new IpcChannel(ChannelName);
            ChannelServices.RegisterChannel(ipc, false);
            RemotingConfiguration.RegisterWellKnownServiceType(
                typeof(ArgPasser), "ArgPasser", WellKnownObjectMode.Singleton);
            ipc.StartListening(null);

            base.OnStartup(e);
        }

        /// <summary>
        /// e.Handled is left false, so WPF's default handling of the exception still follows the
        /// dialog.
        /// </summary>
        private void Current_DispatcherUnhandledException(object sender,
            DispatcherUnhandledExceptionEventArgs e)
        {
            if (e != null)
            {
                ShowUnhandledException(e.Exception);
            }
        }

        private void CurrentDomain_UnhandledException(object sender, 
            UnhandledExceptionEventArgs e)
        {
            // ExceptionObject need not be an Exception, so ex can be null when it reaches the
            // dialog.
            Exception ex = e.ExceptionObject as Exception;
            ShowUnhandledException(ex);

            if (e.IsTerminating)
            {
                MessageBox.Show(String.Format(
                    "Contoso {0} has encountered an error and must close. We are sorry for the inconvenience.",
                    ApplicationName), ApplicationName, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private static void ShowUnhandledException(Exception ex)
        {
            ExceptionWindow.ShowExceptionDialog(ex);
        }

        #region Static Methods

        /// <summary>
        /// The Local\ prefix scopes the mutex to the logon session, which matches ChannelName's use
        /// of the session id, so instances in different sessions run independently.
        /// </summary>
        private static string MutexName
        {
            get { return "Local\\Contoso_CallDetailRecordTracker_Mutex"; }
        }

        private static string ChannelName
        {
            get
            {
                return String.Format("Contoso_CallDetailRecordTracker_{0}_Channel", 
                    Process.GetCurrentProcess().SessionId);
            }
        }

        #endregion

        #region Inner Classes

        // REF: http://www.codeproject.com/Articles/21926/Creating-a-Single-Instance-Application-in-C
        private class ArgPasser : MarshalByRefObject
        {
            /// <summary>
            /// A later instance calls this over IPC, but it runs in the first instance on a
            /// remoting thread, so the window work is queued to the UI dispatcher. BeginInvoke
            /// returns at once, so the caller does not wait. Nothing happens if the application,
            /// its dispatcher or its main window is missing.
            /// </summary>
            public void ActivateWindow()
            {
                if (Application.Current == null)
                {
                    return;
                }

                Dispatcher disp = Application.Current.Dispatcher;
                if (disp == null)
                {
                    return;
                }

                disp.BeginInvoke(new Action(() =>
                    {
                        Window win = Current.MainWindow;
                        if (Application.Current.MainWindow == null)
                        {
                            return;
                        }

                        // somebody might have minimized the app
                        // unminimize it
                        try
                        {
                            // Restores a hidden or minimized window before Activate; errors from
                            // these two setters are swallowed so Activate still runs.
                            win.Visibility = Visibility.Visible;
                            win.WindowState = WindowState.Normal;
                        }
                        catch
                        {
                            // suppress to maintain safety
                        }

                        // disregarding foreground lock timeout
                        win.Activate();
                    }));
            }
        }

        #endregion
    }
}
