/*
 * Checks the preference manager against real files, comparing Preferences objects by their XML
 * serialization through the helpers in PreferencesTests. The Read and Write helpers use
 * XmlSerializer on the file directly, bypassing the manager, so each test can inspect or plant
 * file contents on its own. The last test swaps in fresh folders for XDG_CONFIG_HOME and the
 * current directory, and calls the private GetPreferencesFilePath through reflection.
 */
using System;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Xml.Serialization;
using TeltaTro.RasterEngine.UI.Preferences;
using Xunit;

namespace TeltaTro_Raster_UI.Tests
{
    /// <summary>
    /// The manager finds its file once per process: the tests of the public calls share one user settings
    /// folder in a temporary XDG_CONFIG_HOME, and those that change the file put the defaults back.
    /// </summary>
    public class PreferenceManagerTests
    {
        /// <summary>
        /// In the last test this name is also used as a relative path, which places the shipped
        /// copy in the current directory.
        /// </summary>
        private const String FileName = "TeltaTroRasterUIPreferences.xml";

        /// <summary>
        /// Static field initializers run before the static constructor body, so this folder already
        /// exists when the constructor assigns it to XDG_CONFIG_HOME.
        /// </summary>
        private static readonly String ConfigHome = NewFolder();

        static PreferenceManagerTests()
        {
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", ConfigHome);
            // Runs PreferenceManager's static initialization now, while XDG_CONFIG_HOME still
            // names ConfigHome, rather than in whichever test first touches the type.
            RuntimeHelpers.RunClassConstructor(typeof(PreferenceManager).TypeHandle);
        }

        private static String UserFile
        {
            // Recomputed on each access rather than stored, so it reflects whatever
            // GetUserSettingFolderPath returns at that moment.
            get { return Path.Combine(PreferenceManager.GetUserSettingFolderPath(), FileName); }
        }

        [Fact]
        public void FirstUseCopiesShippedDefaultsIntoUserFolder()
        {
            // The folder must lie under the temporary ConfigHome, and the first load must have
            // left a file there whose contents serialize the same as a default Preferences.
            Assert.StartsWith(ConfigHome, UserFile);
            Assert.True(File.Exists(UserFile));
            Assert.Equal(PreferencesTests.Xml(new Preferences()), PreferencesTests.Xml(PreferenceManager.GetPreferences()));
        }

        [Fact]
        public void SavedPreferencesAreWrittenAndCachedApart()
        {
            var saved = new Preferences();
            PreferencesTests.Change(saved);
            PreferenceManager.SetPreferences(saved);
            String expected = PreferencesTests.Xml(saved);
            // Reading the file directly shows that SetPreferences wrote it, independent of
            // anything the manager holds in memory.
            Assert.Equal(expected, PreferencesTests.Xml(Read(UserFile)));

            // Changing both the saved object and a fetched object afterwards must leave the next
            // GetPreferences unchanged, so the manager is expected to keep its own copy on save
            // and hand out separate copies on get.
            PreferencesTests.Change(saved);
            PreferencesTests.Change(PreferenceManager.GetPreferences());
            Assert.Equal(expected, PreferencesTests.Xml(PreferenceManager.GetPreferences()));

            PreferenceManager.SetPreferences(new Preferences());
        }

        [Fact]
        public void EditOfUserFileIsReadAgain()
        {
            // Loads once first, so the manager holds a cached copy that the file edit must then
            // replace.
            PreferenceManager.GetPreferences();
            var edited = new Preferences();
            PreferencesTests.Change(edited);
            Write(UserFile, edited);
            // Pushing the timestamp a minute ahead makes the edit look newer than that first load,
            // even when the write lands within the file system's time resolution of the load.
            File.SetLastWriteTimeUtc(UserFile, DateTime.UtcNow.AddMinutes(1));

            Assert.Equal(PreferencesTests.Xml(edited), PreferencesTests.Xml(PreferenceManager.GetPreferences()));

            PreferenceManager.SetPreferences(new Preferences());
        }

        [Fact]
        public void ShippedFileReplacesUserFileOnlyWhenItsVersionIsHigher()
        {
            // A fresh config home and a fresh current directory isolate this test; both are
            // restored in finally so the other tests keep using ConfigHome.
            String workingFolder = Directory.GetCurrentDirectory();
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", NewFolder());
            Directory.SetCurrentDirectory(NewFolder());
            try
            {
                // The method is private and static, hence the NonPublic flag here and the null
                // target and null arguments on Invoke.
                MethodInfo getPreferencesFilePath = typeof(PreferenceManager).GetMethod("GetPreferencesFilePath", BindingFlags.NonPublic | BindingFlags.Static);
                Directory.CreateDirectory(PreferenceManager.GetUserSettingFolderPath());
                Write(FileName, new Preferences { Version = 2 });

                // User version 1 against shipped version 2: the call must return the user path and
                // leave version 2 in the user file, meaning the shipped copy overwrote it.
                Write(UserFile, new Preferences { Version = 1 });
                Assert.Equal(UserFile, getPreferencesFilePath.Invoke(null, null));
                Assert.Equal(2UL, Read(UserFile).Version);

                // With equal versions the user file must stay as it is, shown by the precision 3,
                // set only on the user copy, surviving the call.
                var user = new Preferences { Version = 2 };
                user.Windows.DecimalPrecision = 3;
                Write(UserFile, user);
                getPreferencesFilePath.Invoke(null, null);
                Assert.Equal(3, Read(UserFile).Windows.DecimalPrecision);
            }
            finally
            {
                Directory.SetCurrentDirectory(workingFolder);
                Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", ConfigHome);
            }
        }

        #region Helpers

        private static String NewFolder()
        {
            // Creates a uniquely named folder under the system temporary directory and returns its
            // full path.
            return Directory.CreateTempSubdirectory().FullName;
        }

        private static Preferences Read(String path)
        {
            using (var reader = new StreamReader(path))
            {
                return (Preferences)new XmlSerializer(typeof(Preferences)).Deserialize(reader);
            }
        }

        private static void Write(String path, Preferences preferences)
        {
            // A StreamWriter opened on a path replaces any existing file, so Write always leaves
            // exactly the given preferences in it.
            using (var writer = new StreamWriter(path))
            {
                new XmlSerializer(typeof(Preferences)).Serialize(writer, preferences);
            }
        }

        #endregion
    }
}
