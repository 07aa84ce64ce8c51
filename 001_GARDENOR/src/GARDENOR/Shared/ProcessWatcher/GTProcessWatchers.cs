using Shared.AppStatus;

// ReSharper disable CommentTypo
namespace GARDENOR.Shared.ProcessWatcher
{
    // ReSharper disable once UnusedMember.Global // Used by reflection
    class GTCreoProcessWatcher : GTGenericProcessWatcher
    {
        /// <summary>
        /// Every class in this file is created only by reflection in GTProcessWatcherJob. The first
        /// argument is the process name without extension, the second the app state set while it
        /// runs. A new watcher needs only a subclass like these with a parameterless constructor.
        /// Renaming a class changes nothing, but changing the process string changes which tool is
        /// detected.
        /// </summary>
        public GTCreoProcessWatcher() : base("xtop", GTAppStates.XtopFound) { }
    }

    // ReSharper disable once UnusedMember.Global // Used by reflection
    class GTDraftingProcessWatcher : GTGenericProcessWatcher
    {
        public GTDraftingProcessWatcher() : base("me10f", GTAppStates.DraftingFound) { }
    }

    // ReSharper disable once UnusedMember.Global // Used by reflection
    class GTModelingProcessWatcher : GTGenericProcessWatcher
    {
        public GTModelingProcessWatcher() : base("SolidDesigner", GTAppStates.ModelingFound) { }
    }

    // ReSharper disable once UnusedMember.Global // Used by reflection
    class GTGeomagicDesignXProcessWatcher : GTGenericProcessWatcher
    {
        /// <summary>
        /// The state name is spelled as declared in GTAppStates.
        /// </summary>
        public GTGeomagicDesignXProcessWatcher() : base("RapidformMain", GTAppStates.GeomoagicFound) { }
    }

    // ReSharper disable once UnusedMember.Global // Used by reflection
    class GTIllustrateProcessWatcher : GTGenericProcessWatcher
    {
        public GTIllustrateProcessWatcher() : base("illustrate", GTAppStates.IllustrateFound) { }
    }

    // ReSharper disable once UnusedMember.Global // Used by reflection
    class GTKeyshotProcessWatcher : GTGenericProcessWatcher
    {
        public GTKeyshotProcessWatcher() : base("keyshot", GTAppStates.KeyshotFound) { }
    }

    // ReSharper disable once UnusedMember.Global // Used by reflection
    class GTKeyVrProcessWatcher : GTGenericProcessWatcher
    {
        public GTKeyVrProcessWatcher() : base("keyVR", GTAppStates.KeyVRFound) { }
    }

    // ReSharper disable once UnusedMember.Global // Used by reflection
    class GTMathcadProcessWatcher : GTGenericProcessWatcher
    {
        public GTMathcadProcessWatcher() : base("MathcadPrime", GTAppStates.MathcadFound) { }
    }

    // ReSharper disable once UnusedMember.Global // Used by reflection
    class GTSchematicsProcessWatcher : GTGenericProcessWatcher
    {
        public GTSchematicsProcessWatcher() : base("creoschematics", GTAppStates.SchematicsFound) { }
    }
}
