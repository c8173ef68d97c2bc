/*
 * Defines the serializable preference tree: a root object holding a version number and five
 * sections of plain settings. Each section sets its own defaults and has a Clone that copies every
 * property into a new instance. The root's Clone clones each section, so the copy shares no
 * section object with the original.
 */
using System;

namespace TeltaTro.RasterEngine.UI.Preferences
{
    [Serializable]
    public class Preferences : ICloneable
    {
        /// <summary>
        /// The preference manager compares this with the shipped file's Version. A strictly larger
        /// shipped value overwrites the user's copy, so raising it is how new defaults reach
        /// existing users. A new instance starts at 0.
        /// </summary>
        public UInt64 Version
        {
            get;
            set;
        }
        public DisplayPreferences Display
        {
            get;
            set;
        }

        public GriddingPreference GriddingPreference
        {
            get;
            set;
        }

        public WindowsPreferences Windows
        {
            get;
            set;
        }
        public RasterFilesPreferences RasterFiles
        {
            get;
            set;
        }
        public ProcessingAndAnalysisPreferences ProcessingAndAnalysis
        {
            get;
            set;
        }

        /// <summary>
        /// Every section must be non-null here, because a null section makes its Clone call throw
        /// NullReferenceException.
        /// </summary>
        public object Clone()
        {
            return new Preferences
            {
                Version = Version,
                Display = Display.Clone() as DisplayPreferences,
                Windows = Windows.Clone() as WindowsPreferences,
                RasterFiles = RasterFiles.Clone() as RasterFilesPreferences,
                ProcessingAndAnalysis = ProcessingAndAnalysis.Clone() as ProcessingAndAnalysisPreferences,
                GriddingPreference = GriddingPreference.Clone() as GriddingPreference

            };
        }

        /// <summary>
        /// XmlSerializer calls this constructor before reading elements, so a section missing from
        /// the XML keeps the default built here instead of being null.
        /// </summary>
        public Preferences()
        {
            Version = 0;
            Display = new DisplayPreferences();
            Windows = new WindowsPreferences();
            RasterFiles = new RasterFilesPreferences();
            ProcessingAndAnalysis = new ProcessingAndAnalysisPreferences();
            GriddingPreference = new GriddingPreference();
        }
    }



    /// <summary>
    /// All four switches default to true in the constructor. Clone copies all four, including
    /// TaskManagerSequentialMode, which is declared after the constructor.
    /// </summary>
    [Serializable]
    public class DisplayPreferences : ICloneable
    {
        #region Properties

        /// <summary>
        /// Apply Enhancement changes automatically to the Map  
        /// </summary>
        public Boolean AutoApplyChanges
        {
            get;
            set;
        }

        /// <summary>
        /// Show the band units in each Pane
        /// </summary>
        public Boolean ShowBandUnit
        {
            get;
            set;
        }

        public Boolean ShowColorName
        {
            get;
            set;
        }

        #endregion

        #region ICloneable Members

        public object Clone()
        {
            return new DisplayPreferences
            {
                AutoApplyChanges = AutoApplyChanges,
                ShowBandUnit = ShowBandUnit,
                ShowColorName = ShowColorName,
                TaskManagerSequentialMode = TaskManagerSequentialMode
            };
        }
        #endregion

        #region Constructor

        public DisplayPreferences()
        {
            AutoApplyChanges = true;
            ShowBandUnit = true;
            ShowColorName = true;
            TaskManagerSequentialMode = true;
        }
        #endregion
        /// <summary>
        /// Progress indicator in will switch to spinner indicator when `TaskManagerSequentialMode` is turn on.
        /// </summary>
        public bool TaskManagerSequentialMode
        {
            get;
            set;
        }
    }



    [Serializable]
    public class GriddingPreference : ICloneable
    {
        #region Properties
        /// <summary>
        /// This class has no constructor, so the field initialisers (1024 and true) supply the
        /// defaults. A deserialised value replaces them.
        /// </summary>
        public UInt32 GriddingCacheSize
        {
            get
            {
                return _griddingCacheSize;
            }
            set
            {
                _griddingCacheSize = value;
            }
        }
        public Boolean GriddingUseAutoSize
        {
            get
            {
                return _griddingUseAutoSize;
            }
            set
            {
                _griddingUseAutoSize = value;
            }
        }

        /// <summary>
        /// Has no initialiser, so it stays null unless it is set or read from XML.
        /// </summary>
        public string GriddingTempDirectory
        {
            get;
            set;
        }

        #endregion
        #region ICloneable Members

        public object Clone()
        {
            return new GriddingPreference
            {
                GriddingCacheSize = GriddingCacheSize,
                GriddingUseAutoSize = GriddingUseAutoSize,
                GriddingTempDirectory = GriddingTempDirectory
            };
        }
        #endregion

        #region Fields
        private UInt32 _griddingCacheSize = 1024;
        private Boolean _griddingUseAutoSize = true;
        #endregion
    }

    /// <summary>
    /// XmlSerializer writes enum members by name, so renaming a member stops files saved under the
    /// old name from loading.
    /// </summary>
    [Serializable]
    public enum WindowMode
    {
        Docked,
        Floating
    };



    [Serializable]
    public class WindowsPreferences : ICloneable
    {
        #region Properties
        public WindowMode WindowMode
        {
            get;
            set;
        }

        public Boolean PreserveScale
        {
            get;
            set;
        }

        public Boolean RestrictDecimals
        {
            get;
            set;
        }

        /// <summary>
        /// Defaults to 5. No range check is made here, so any Int32, including a negative one,
        /// round-trips through XML.
        /// </summary>
        public Int32 DecimalPrecision
        {
            get;
            set;
        }
        #endregion
        #region ICloneable Members

        public object Clone()
        {
            return new WindowsPreferences
            {
                WindowMode = WindowMode,
                PreserveScale = PreserveScale,
                RestrictDecimals = RestrictDecimals,
                DecimalPrecision = DecimalPrecision
            };
        }
        #endregion

        #region Constructor

        public WindowsPreferences()
        {
            WindowMode = WindowMode.Docked;
            PreserveScale = true;
            RestrictDecimals = false;
            DecimalPrecision = 5;
        }
        #endregion
    }

    [Serializable]
    public enum TaskLog
    {
        Off,
        OutputFileFolder,
        CustomFolder
    };

    public enum OpenFileInto
    {
        NewMapper,
        CurrentMapper,
        Automatic,
        NoView
    }

    [Serializable]
    public class RasterFilesPreferences : ICloneable
    {
        #region Properties
        public String DefaultOutputFormat
        {
            get;
            set;
        }

        public Boolean DisplayRasterOnCompletion
        {
            get;
            set;
        }

        /// <summary>
        /// Path specified by the user in file | Options | Raster Settings Dialog
        /// </summary>
        public String TaskSaveLogPath
        {
            get;
            set;
        }

        public TaskLog TaskLogInto
        {
            get;
            set;
        }

        public OpenFileInto OpenFileInto
        {
            get;
            set;
        }
        #endregion
        #region ICloneable Members

        public object Clone()
        {
            return new RasterFilesPreferences
            {
                DefaultOutputFormat = DefaultOutputFormat,
                DisplayRasterOnCompletion = DisplayRasterOnCompletion,
                TaskLogInto = TaskLogInto,
                TaskSaveLogPath = TaskSaveLogPath,
                OpenFileInto = OpenFileInto
            };
        }
        #endregion

        #region Constructor
        /// <summary>
        /// Sets four of the five properties. TaskSaveLogPath stays null until the user or the XML
        /// supplies it.
        /// </summary>
        public RasterFilesPreferences()
        {
            DefaultOutputFormat = "MI_MRR";
            TaskLogInto = TaskLog.Off;
            DisplayRasterOnCompletion = true;
            OpenFileInto = OpenFileInto.Automatic;
        }
        #endregion
    }

    [Serializable]
    public class ProcessingAndAnalysisPreferences : ICloneable
    {
        #region Properties
        /// <summary>
        /// Defaults to 100. The property is unsigned, so a negative value in the XML makes
        /// deserialization throw instead of loading.
        /// </summary>
        public UInt32 SampleFrequency
        {
            get;
            set;
        }

        public Boolean UseParallelismInBatchMode
        {
            get;
            set;
        }

        #endregion

        #region ICloneable Members
        public object Clone()
        {
            return new ProcessingAndAnalysisPreferences
            {
                SampleFrequency = SampleFrequency,
                UseParallelismInBatchMode = UseParallelismInBatchMode
            };
        }

        #endregion

        #region Constructor
        public ProcessingAndAnalysisPreferences()
        {
            SampleFrequency = 100;
            UseParallelismInBatchMode = false;
        }
        #endregion
    }
}
