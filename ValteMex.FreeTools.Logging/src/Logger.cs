/*
 * Provides one shared log4net logger for the program and sets up log4net from the config file next
 * to the entry executable. Call InitLogger before logging so output follows that file, which
 * log4net then watches for changes. UpdateLevel overrides the root level at run time.
 */
using System;

namespace ValteMex.FreeTools.Logging
{
    public static class Logger
    {
        private static readonly log4net.ILog log =
            log4net.LogManager.GetLogger(typeof(Logger));

        private static string configPath;
        private static string ConfigPath
        {
            get
            {
                // Computed on first use and cached, so app.exe yields app.exe.config.
                if (string.IsNullOrEmpty(configPath))
                    configPath = System.Reflection.Assembly
                        .GetEntryAssembly()
                        .Location + ".config";
                return configPath;
            }
        }

        /// <summary>
        /// Log object
        /// </summary>
        public static log4net.ILog Log
        {
            get { return log; }
        }

        /// <summary>
        /// Initialize logging
        /// </summary>
        public static void InitLogger()
        {
            InitLogger(new System.IO.FileInfo(ConfigPath));
        }

        /// <summary>
        /// Initialize Logger
        /// </summary>
        private static void InitLogger(System.IO.FileInfo file)
        {
            // log4net re-reads this file whenever it changes on disk.
            log4net.Config.XmlConfigurator.ConfigureAndWatch(file);
        }

        /// <summary>
        /// Update logging level
        /// </summary>
        public static void UpdateLevel(int level)
        {
            try
            {
                var hierarchy = log4net.LogManager.GetRepository() as log4net.Repository.Hierarchy.Hierarchy;

                // Only a Hierarchy repository exposes Root, so with any other repository type the
                // level stays as it was and nothing is logged.
                if (hierarchy != null)
                {
                    hierarchy.Root.Level = GetLoggingLevel(level);
                    return;
                }
            }
            catch (Exception ex)
            {
                // Written at Debug, so this message shows only when Debug output is enabled.
                Log.Debug("Error occured during changing logging level." + ex.Message);
            }
        }

        /// <summary>
        /// get Appropered log4net level
        /// </summary>
        private static log4net.Core.Level GetLoggingLevel(int level)
        {
            // Any value outside 0–4, such as 7 or -1, falls through the switch and turns logging
            // off.
            log4net.Core.Level loglevel = log4net.Core.Level.Off;

            switch (level)
            {
                case 0:
                    loglevel = log4net.Core.Level.Off;
                    break;

                case 1:
                    loglevel = log4net.Core.Level.Error;
                    break;

                case 2:
                    loglevel = log4net.Core.Level.Warn;
                    break;

                case 3:
                    loglevel = log4net.Core.Level.Info;
                    break;

                case 4:
                    // Level 4 enables every level, Debug included.
                    loglevel = log4net.Core.Level.All;
                    break;
            }

            return loglevel;
        }
    }
}
