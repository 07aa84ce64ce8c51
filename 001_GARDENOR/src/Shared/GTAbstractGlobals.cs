using System;
using NLog;
using Shared.Config;
using Shared.Themes;

namespace Shared
{
    /// <summary>
    /// Static state shared across the app. Subclasses fill in ConfigImpl, CmdArgsField and
    /// LogfileName through their protected access. Config stays null until ConfigImpl is set, and
    /// the theme and language code read it.
    /// </summary>
    public abstract class GTAbstractGlobals
    {
        /// <summary>
        /// Implementation of the config
        /// </summary>
        protected static Config.GTAbstractConfig ConfigImpl;

        /// <summary>
        /// Address of the webserver
        /// </summary>
        public static Uri BaseUri { get; set; }

        /// <summary>
        /// Created eagerly, so CmdArgs is not null at startup, but a subclass may replace it.
        /// </summary>
        protected static GTCmdArgHandler CmdArgsField = new GTCmdArgHandler();
        protected static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Current Units of the user
        /// </summary>
        public static GTUnitObservableCollection CurrentUnits { get; } =
            new GTUnitObservableCollection();

        /// <summary>
        /// The handling for all cmdargs  
        /// </summary>
        public static GTCmdArgHandler CmdArgs => CmdArgsField;

        /// <summary>
        /// Contains the whole config
        /// </summary>
        public static GTAbstractConfig Config => ConfigImpl;

        /// <summary>
        /// Marker for hotline mode 
        /// </summary>
        public static bool IsHotlineMode { get; set; }

        /// <summary>
        /// Logfile name
        /// </summary>
        public static string LogfileName { get; protected set; }

        /// <summary>
        /// The holder of the themes
        /// </summary>
        public static GTThemeSwitcher ThemeManager { get; set; }
    }
}
