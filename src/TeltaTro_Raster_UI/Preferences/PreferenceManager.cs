/*
 * Keeps one process-wide cached copy of the preferences, backed by an XML file in the user's
 * application-data folder. On first use, a static initializer finds the shipped file and copies it
 * to the user folder if the user has no copy or the shipped Version is higher. GetPreferences and
 * SetPreferences share the cache and its timestamp under one lock, and both exchange only clones
 * with callers.
 */
using System;
using System.IO;
using System.Xml.Serialization;
using Microsoft.Win32;

namespace TeltaTro.RasterEngine.UI.Preferences
{
    public class PreferenceManager
    {
        /// <summary>
        /// Guards _preferences and _lastReadTime as a pair. Both public methods hold it for their
        /// whole body.
        /// </summary>
        private static readonly object Lockable = new object();

        /// <summary>
        /// Computed once, on first use of the class, and this may copy files. It is null when no
        /// shipped file is found.
        /// </summary>
        private static readonly String PreferencesFilePath = GetPreferencesFilePath();

        private static Preferences _preferences;
        /// <summary>
        /// Time of the last load or save. It must stay UTC because it is compared with the file's
        /// UTC write time.
        /// </summary>
        private static DateTime _lastReadTime;

        private const string FileName = "TeltaTroRasterUIPreferences.xml";

        /// <param name="path">File path</param>
        private static DateTime GetFileLastModifiedTime(string path)
        {
            return File.GetLastWriteTimeUtc(path);
        }

        /// <summary>
        /// 5.1 => 510
        /// </summary>
        private static string GetCurrentRasterVersion()
        {
            // This is the fixed version segment of the user folder path. Changing it points the
            // manager at a different folder, where earlier user copies are not found.
            return "400";
        }

        /// <summary>
        /// Returns with fallback the Value of an HKCU registry entry
        /// </summary>
        /// <param name="key">the registry key to find the entry for</param>
        /// <returns>Value of the registry or null if the registry was not found</returns>
        private static string GetRegistryEntry(string key)
        {
            string subKey = "Software\\TeltaTro\\TeltaTro\\Raster\\" + key;

            // Split the key and subkey.
            string registryKeySubstring = subKey.Substring(0, subKey.LastIndexOf('\\'));
            // For key "A\\B", this reads value "B" under the Raster key's subkey "A". A key
            // without a backslash reads a value directly under the Raster key.
            key = subKey.Substring(subKey.LastIndexOf('\\') + 1);

            RegistryKey hkcuKey = Registry.CurrentUser.OpenSubKey(registryKeySubstring);

            string retVal = null;
            if (hkcuKey != null)
                retVal = hkcuKey.GetValue(key) as string;

            // The machine-wide key is consulted only when the user value is absent or not a
            // string, since 'as string' turns other value types into null.
            if (retVal == null)
            {
                RegistryKey hklmKey = Registry.LocalMachine.OpenSubKey(registryKeySubstring);
                if (hklmKey != null)
                    retVal = hklmKey.GetValue(key) as string;
            }

            return retVal;
        }

        /// <summary>
        /// Get the User Setting Folder.
        /// </summary>
        /// <returns>User Setting Folder Path</returns>
        private static string GetUserSpecificDirectory()
        {
            return GetUserSettingFolderPath() + Path.DirectorySeparatorChar;
        }

        /// <summary>
        /// Reads the shipped file through a temporary GUID-named copy in the user folder, which is
        /// then deleted. Equal versions return false and keep the user's file.
        /// </summary>
        private static bool IsSystemFileNewer(string userFile, string systemFile)
        {
            Preferences userFilePrefs = ReadPreferences(userFile);

            string tempFile = GetUserSpecificDirectory() + Guid.NewGuid();
            File.Copy(systemFile, tempFile, true);

            Preferences systemPrefs = ReadPreferences(tempFile);
            File.Delete(tempFile);

            if (systemPrefs.Version > userFilePrefs.Version)
                return true;

            return false;
        }

        private static string GetPreferencesFilePath()
        {
            string fileLocation;
            //If the file exist in the bin, use that file first and copy 
            //it to the user folder. If it doesn't exist in the bin, 
            //there won't be any user settings at all for the current user.
            if (File.Exists(FileName))
                fileLocation = Path.GetFullPath(FileName);
            else
            {
                // Falls back to the application base directory when the file is not in the current
                // working directory.
                fileLocation = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, FileName);
                if (!File.Exists(fileLocation))
                    fileLocation = null;
            }

            if (fileLocation == null)
                return null;

            bool copyFile = false;
            // With no user file, the shipped file is copied. A user file at Version 2 is
            // overwritten by a shipped Version 3, while Version 3 against 3 is kept.
            string userPreferencesFile = GetUserSpecificDirectory() + FileName;
            if (File.Exists(userPreferencesFile))
            {
                if (IsSystemFileNewer(userPreferencesFile, fileLocation))
                    copyFile = true;
            }
            else
            {
                copyFile = true;
            }

            if (copyFile)
            {
                Directory.CreateDirectory(GetUserSpecificDirectory());
                File.Copy(fileLocation, userPreferencesFile, true);
            }

            return userPreferencesFile;
        }

        private static Preferences ReadPreferences(string path)
        {
            // A null path recomputes the location, which repeats the version check and any copy.
            if (path == null)
                path = GetPreferencesFilePath();

            var reader = new XmlSerializer(typeof(Preferences));
            var file = new FileStream(path, FileMode.Open);
            var current = (Preferences)reader.Deserialize(file);
            file.Close();
            return current;
        }

        public static Preferences GetPreferences()
        {
            lock (Lockable)
            {
                // Reloads on the first call, or when the file was written after the last load or
                // save, so edits made outside the process are picked up.
                if (_preferences == null || GetFileLastModifiedTime(PreferencesFilePath) > _lastReadTime)
                {
                    _preferences = ReadPreferences(PreferencesFilePath);
                    _lastReadTime = DateTime.UtcNow;
                }

                // Callers get a clone, so their changes persist only through SetPreferences.
                return _preferences.Clone() as Preferences;
            }
        }

        public static void SetPreferences(Preferences preferences)
        {
            lock (Lockable)
            {
                var serializer = new XmlSerializer(typeof(Preferences));
                // Overwrites the whole file. _lastReadTime is set after this write, so the next
                // GetPreferences does not reload what was just saved.
                var writer = new StreamWriter(Path.GetFullPath(PreferencesFilePath));
                serializer.Serialize(writer, preferences);
                writer.Close();

                // The cache keeps its own clone, so later changes to the argument do not reach it.
                _preferences = preferences.Clone() as Preferences;
                _lastReadTime = DateTime.UtcNow;
            }
        }

        #region Helper

        public static String GetUserSettingFolderPath()
        {
            // The folder is three levels under the roaming ApplicationData folder, with the
            // version segment last.
            string subDirectories = Path.Combine("TeltaTro", "Raster", GetCurrentRasterVersion());

            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), subDirectories);
        }

        #endregion
    }
}
