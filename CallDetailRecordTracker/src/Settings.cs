/*
 * Wraps the generated user settings in a static, lazily loaded store that is read and written
 * through properties. Each accessor calls CheckLoadSettings, which loads the settings object once
 * and parses stored tab view times into a dictionary; setters change the object under a shared
 * lock. Passwords pass through per-user data protection and Base64, and Autostart is mirrored into
 * the current user's Run registry key. Changes reach disk only through SaveSettings, which
 * serializes the tab times back into TabDates, saves and re-parses.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using CallDetailRecordTracker.Controls;
using Microsoft.Win32;
using ValteMex.FreeTools.Logging;

namespace CallDetailRecordTracker
{
    //static in-memory class that holds all of our settings for ease of access
    public static class Settings
    {
        #region Constants

        private const string REG_VAL_NAME = "Contoso CallDetailRecordTracker";

        // "HKEY_CURRENT_USER\\Software\\Microsoft\\Windows\\CurrentVersion\\Run"
        private const string REG_RUN_KEY =
            @"Software\Microsoft\Windows\CurrentVersion\Run";

        #endregion

        private static Properties.AppSettings _settings;
        /// <summary>
        /// Shared by all accessors. Monitor locks are re-entrant per thread, and the nested path
        /// relies on this: CheckLoadSettings calls LoadSettings, which calls the Autostart setter,
        /// which calls CheckLoadSettings again, all under this lock.
        /// </summary>
        private static object _lock = new object();

        #region Scalar Settings

        public static string TimeFilter
        {
            get
            {
                CheckLoadSettings();
                return _settings.TimeFilter;
            }
            set
            {
                lock (_lock)
                {
                    CheckLoadSettings();
                    _settings.TimeFilter = value;
                }
            }
        }

        public static string FTPServer
        {
            get
            {
                CheckLoadSettings();
                return _settings.FTPServer;
            }
            set
            {
                lock (_lock)
                {
                    CheckLoadSettings();
                    _settings.FTPServer = value;
                }
            }
        }

        public static string Username
        {
            get
            {
                CheckLoadSettings();
                return _settings.Username;
            }
            set
            {
                lock (_lock)
                {
                    CheckLoadSettings();
                    _settings.Username = value;
                }
            }
        }

        /// <summary>
        /// The getter returns plain text, or an empty string when nothing is stored or decryption
        /// fails. The setter stores an empty string for null or empty input or when encryption
        /// fails.
        /// </summary>
        public static string Password
        {
            get
            {
                CheckLoadSettings();
                return DecryptData(_settings.Password);
            }
            set
            {
                lock (_lock)
                {
                    CheckLoadSettings();
                    _settings.Password = EncryptData(value);
                }
            }
        }

        public static string Folder
        {
            get
            {
                CheckLoadSettings();
                return _settings.Folder;
            }
            set
            {
                lock (_lock)
                {
                    CheckLoadSettings();
                    _settings.Folder = value;
                }
            }
        }

        public static string Port
        {
            get
            {
                CheckLoadSettings();
                return _settings.Port;
            }
            set
            {
                lock (_lock)
                {
                    CheckLoadSettings();
                    _settings.Port = value;
                }
            }
        }

        public static bool IsPassive
        {
            get
            {
                CheckLoadSettings();
                return _settings.IsPassive;
            }
            set
            {
                lock (_lock)
                {
                    CheckLoadSettings();
                    _settings.IsPassive = value;
                }
            }
        }

        public static int LoggingLevel
        {
            get
            {
                CheckLoadSettings();
                return _settings.LoggingLevel;
            }
            // Clamps to 0..5, so 7 becomes 5 and -2 becomes 0, and applies the clamped level to
            // the logger at once rather than on save.
            set
            {
                lock (_lock)
                {
                    CheckLoadSettings();
                    int level = Math.Max(value,0);
                    level = Math.Min(5, level);
                    _settings.LoggingLevel = level;
                    Logger.UpdateLevel(level);
                }
            }
        }

        public static int WindowX
        {
            get
            {
                CheckLoadSettings();
                return _settings.WindowX;
            }
            // Setting either coordinate also turns on RestoreWindowLoc, which has no setter here,
            // so once set it stays on.
            set
            {
                lock (_lock)
                {
                    CheckLoadSettings();
                    _settings.WindowX = value;
                    _settings.RestoreWindowLoc = true;
                }
            }
        }

        public static int WindowY
        {
            get
            {
                CheckLoadSettings();
                return _settings.WindowY;
            }
            set
            {
                lock (_lock)
                {
                    CheckLoadSettings();
                    _settings.WindowY = value;
                    _settings.RestoreWindowLoc = true;
                }
            }
        }

        public static bool RestoreWindowLoc
        {
            get
            {
                CheckLoadSettings();
                return _settings.RestoreWindowLoc;
            }
        }

        public static bool SoftwareGraphicsOverride
        {
            get
            {
                CheckLoadSettings();
                return _settings.SoftwareGraphicsOverride;
            }
            set
            {
                lock (_lock)
                {
                    CheckLoadSettings();
                    _settings.SoftwareGraphicsOverride = value;
                }
            }
        }

        public static bool ShowDebugWindowOnError
        {
            get
            {
                CheckLoadSettings();
                return _settings.ShowDebugWindowOnError;
            }
            set
            {
                lock (_lock)
                {
                    CheckLoadSettings();
                    _settings.ShowDebugWindowOnError = value;
                }
            }
        }

        public static bool Autostart
        {
            get
            {
                CheckLoadSettings();
                return _settings.Autostart;
            }
            set
            {
                lock (_lock)
                {
                    CheckLoadSettings();

                    // The Run key is updated before the stored flag, so if the registry step
                    // throws, the flag stays unchanged. True writes the quoted assembly path under
                    // REG_VAL_NAME. False deletes that value only when it is present, because
                    // deleting a missing value throws.
                    using (RegistryKey hkcu = Registry.CurrentUser.OpenSubKey(REG_RUN_KEY, true))
                    {
                        if (value)
                        {
                            hkcu.SetValue(REG_VAL_NAME, 
                                "\"" + typeof(Settings).Assembly.Location + "\"");
                        }
                        else
                        {
                            if (hkcu.GetValueNames().Contains(REG_VAL_NAME))
                            {
                                hkcu.DeleteValue(REG_VAL_NAME);
                            }
                        }
                    }
                    
                    _settings.Autostart = value;
                }
            }
        }

        public static bool HideScriptErrors
        {
            get
            {
                CheckLoadSettings();
                return _settings.HideScriptErrors;
            }
        }

        public static string Protocol
        {
            get
            {
                CheckLoadSettings();
                return _settings.ProtocolType;
            }
            set
            {
                lock (_lock)
                {
                    CheckLoadSettings();
                    _settings.ProtocolType = value;
                }
            }
        }

        #endregion

        #region Dictionary Settings

        /// <summary>
        /// Keys are trimmed, lowercased tab names. LoadSettings replaces the whole dictionary on
        /// every load and save.
        /// </summary>
        private static Dictionary<string, DateTime> _tabLastViewed =
            new Dictionary<string, DateTime>(StringComparer.CurrentCultureIgnoreCase);

        /// <summary>
        /// Returns DateTime.MinValue for a tab never marked. It does not call CheckLoadSettings, so
        /// stored times appear only after another accessor has loaded settings.
        /// </summary>
        public static DateTime DateTabLastViewed(string tabName)
        {
            DateTime result = DateTime.MinValue;

            lock (_lock)
            {
                if (_tabLastViewed.ContainsKey(tabName))
                {
                    result = _tabLastViewed[tabName];
                }
            }

            return result;
        }

        /// <summary>
        /// Records the current local time in memory only. " Calls " and "calls" share one entry,
        /// and null or blank names are ignored. The time reaches disk with the next SaveSettings.
        /// </summary>
        public static void MarkTabAsViewed(string tabName)
        {
            lock (_lock)
            {
                CheckLoadSettings();
                if (_tabLastViewed == null)
                {
                    _tabLastViewed = 
                        new Dictionary<string, DateTime>(StringComparer.CurrentCultureIgnoreCase);
                }

                string name = String.Empty;
                if (tabName != null)
                {
                    name = tabName.Trim().ToLowerInvariant();
                }

                if (name.Length > 0)
                {
                    _tabLastViewed[name] = DateTime.Now;
                }
            }
        }

        #endregion

        public static void CheckLoadSettings()
        {
            lock (_lock)
            {
                // Reload reads persisted user values before LoadSettings parses them. _settings is
                // assigned first, so the nested CheckLoadSettings calls made during LoadSettings
                // see it as loaded and do not recurse.
                if (_settings == null)
                {
                    
                    _settings = new Properties.AppSettings();
                    _settings.Reload();
                    LoadSettings();
                }
            }
        }

        private static void LoadSettings()
        {
            lock (_lock)
            {
                try
                {
                    // Re-applies the stored Autostart value so the Run registry entry matches the
                    // setting on every load and after every save.
                    Autostart = Autostart;

                    if (_settings.TabDates != null)
                    {
                        Dictionary<string, DateTime> d =
                            new Dictionary<string, DateTime>(StringComparer.CurrentCultureIgnoreCase);

                        // TabDates has the form name=time|name=time. A missing or unparsable time
                        // becomes DateTime.MinValue, a repeated name keeps its last value, and
                        // parts after a second '=' are ignored. An empty TabDates yields one entry
                        // with an empty key.
                        string[] sepData = _settings.TabDates.Trim().Split(new []{'|'});
                        foreach (string line in sepData)
                        {
                            string[] subLine = line.Trim().Split(new []{'='});

                            string key = String.Empty;
                            string val = String.Empty;

                            if (subLine.Length > 0 && subLine[0] != null)
                            {
                                key = subLine[0].Trim().ToLowerInvariant();
                            }

                            if (subLine.Length > 1 && subLine[1] != null)
                            {
                                val = subLine[1].Trim().ToLowerInvariant();
                            }

                            DateTime dt = DateTime.MinValue;
                            // Parsing with the current culture mirrors the default DateTime
                            // formatting in SaveSettings, so the round trip relies on the same
                            // culture at save and at load.
                            DateTime.TryParse(val, out dt);

                            d[key] = dt;
                        }

                        _tabLastViewed = d;
                    }

                }
                catch (Exception ex)
                {
                    // Any failure here, including one from the Autostart step, drops all tab times
                    // and leaves an empty dictionary rather than a partial one.
                    Logger.Log.Error(ex.Message);
                    _tabLastViewed = 
                        new Dictionary<string, DateTime>(StringComparer.CurrentCultureIgnoreCase);
                }
            }
        }

        /// <summary>
        /// Uses _settings without loading it, so an accessor must have loaded settings first. Two
        /// tabs serialize as "calls=&lt;time&gt;|errors=&lt;time&gt;", and the trailing '|' added
        /// by the loop is removed.
        /// </summary>
        public static void SaveSettings()
        {
            if (_tabLastViewed != null)
            {
                string settingsValue = String.Empty;
                foreach (KeyValuePair<string, DateTime> kvp in _tabLastViewed)
                {
                    settingsValue += kvp.Key.Trim().ToLowerInvariant() + "="
                        + kvp.Value + "|";
                }

                if (settingsValue.EndsWith("|"))
                {
                    settingsValue = settingsValue.TrimEnd('|');
                }

                _settings.TabDates = settingsValue;
            }

            _settings.Save();
            // Re-parsing rebuilds the dictionary from the saved text, so in-memory times drop to
            // that text's precision, and it re-syncs the Autostart registry entry.
            LoadSettings();
        }

        #region Member Methods

        // Credentials stored to disk are encrypted.

        private static string EncryptData(string data)
        {
            // Protects the UTF-8 bytes in CurrentUser scope, so only the same Windows user can
            // unprotect them, and Base64-encodes the result for a string setting. Null or empty
            // input, or any failure, yields an empty string.
            string result = String.Empty;

            if (!String.IsNullOrEmpty(data))
            {
                try
                {
                    byte[] plainBytes =
                        Encoding.UTF8.GetBytes(data);

                    byte[] encryptedBytes =
                        ProtectedData.Protect(plainBytes, null, DataProtectionScope.CurrentUser);

                    result = Convert.ToBase64String(encryptedBytes);
                }
                catch (CryptographicException e)
                {
                    Logger.Log.Error("Failed to encrypt password. Please make sure the registry key "
                         + "\"HKEY_CURRENT_USER\\Software\\Microsoft\\Windows\\CurrentVersion\\Explorer\\User Shell Folders\" "
                         + "contains valid value AppData.", e);
                }
                catch
                {
                    // Unexpected exception
                }
            }

            return result;
        }

        private static string DecryptData(string data)
        {
            // Reverses EncryptData. Text that is not Base64, or that another user protected,
            // fails, is logged, and yields an empty string.
            string result = string.Empty;

            if (!string.IsNullOrEmpty(data))
            {
                try
                {
                    byte[] encryptedBytes = Convert.FromBase64String(data);
                    byte[] plainBytes =
                        ProtectedData.Unprotect(encryptedBytes, null, DataProtectionScope.CurrentUser);

                    result = Encoding.UTF8.GetString(plainBytes);
                }
                catch (Exception e)
                {
                    Logger.Log.Error(e.Message);
                }
            }

            return result;
        }

        #endregion

    }
}
