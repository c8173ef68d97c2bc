/*
 * Reads the stored preferences through PreferenceManager and prints each section's values. When a
 * command-line argument is given, it parses that argument as the window decimal precision, saves
 * the whole preferences object, and reads the stored value back.
 */
using System;
using TeltaTro.RasterEngine.UI.Preferences;

namespace PreferencesExample
{
    public static class Program
    {
        /// <summary>
        /// Prints the user settings folder and the preferences; given a number, saves it as the decimal precision.
        /// </summary>
        public static void Main(String[] args)
        {
            Console.WriteLine("Settings folder: " + PreferenceManager.GetUserSettingFolderPath());

            // Each section is fetched once into a local, so the print lines below only read from
            // these references.
            Preferences preferences = PreferenceManager.GetPreferences();
            DisplayPreferences display = preferences.Display;
            GriddingPreference gridding = preferences.GriddingPreference;
            WindowsPreferences windows = preferences.Windows;
            RasterFilesPreferences rasterFiles = preferences.RasterFiles;
            ProcessingAndAnalysisPreferences processing = preferences.ProcessingAndAnalysis;
            Console.WriteLine($"Version: {preferences.Version}");
            Console.WriteLine($"Display: AutoApplyChanges={display.AutoApplyChanges} ShowBandUnit={display.ShowBandUnit} ShowColorName={display.ShowColorName} TaskManagerSequentialMode={display.TaskManagerSequentialMode}");
            Console.WriteLine($"Gridding: GriddingCacheSize={gridding.GriddingCacheSize} GriddingUseAutoSize={gridding.GriddingUseAutoSize} GriddingTempDirectory={gridding.GriddingTempDirectory}");
            Console.WriteLine($"Windows: WindowMode={windows.WindowMode} PreserveScale={windows.PreserveScale} RestrictDecimals={windows.RestrictDecimals} DecimalPrecision={windows.DecimalPrecision}");
            Console.WriteLine($"RasterFiles: DefaultOutputFormat={rasterFiles.DefaultOutputFormat} DisplayRasterOnCompletion={rasterFiles.DisplayRasterOnCompletion} TaskSaveLogPath={rasterFiles.TaskSaveLogPath} TaskLogInto={rasterFiles.TaskLogInto} OpenFileInto={rasterFiles.OpenFileInto}");
            Console.WriteLine($"ProcessingAndAnalysis: SampleFrequency={processing.SampleFrequency} UseParallelismInBatchMode={processing.UseParallelismInBatchMode}");

            // With no arguments the program only reads, and nothing is written to the settings
            // file.
            if (args.Length > 0)
            {
                // Int32.Parse throws on text such as "abc" or on a number too large for an int, so
                // in those cases the save on the next line never runs.
                preferences.Windows.DecimalPrecision = Int32.Parse(args[0]);
                PreferenceManager.SetPreferences(preferences);
                // The value is fetched again from the manager rather than read from the local
                // object, so the output shows what a fresh load returns after the save; for
                // example, argument 4 prints 4 once the save has taken effect.
                Console.WriteLine("Saved DecimalPrecision: " + PreferenceManager.GetPreferences().Windows.DecimalPrecision);
            }
        }
    }
}
