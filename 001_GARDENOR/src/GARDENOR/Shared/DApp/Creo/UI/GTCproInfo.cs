/*
 * Keeps a collection of configuration file entries, one per file path, and for each entry holds
 * its option counts, validation messages, toolkit entries and enabled state for display.
 * GTConfigProViewModel.Add builds a GTCproInfo and inserts it on the UI thread, while Get, Find
 * and Contains search the collection under a shared lock. Each GTCproInfo is filled through
 * AddEntry, AddFound, AddToolkit and the Set methods. Changing EnabledConfig pushes the new state
 * to the matching toolkits in the shared tkNames collection. For entries with licenses, it also
 * updates the project's CproFeatures map and revalidates the project.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using GARDENOR.Shared.DApp.Creo.App;
using GARDENOR.Shared.DApp.Creo.Definitions.ConfigValidation;
using Shared.Sync;
using GARDENOR.ViewModel;
using Shared.Extensions;
using Shared.ViewModel;
using GARDENOR.Core.DApp.Creo;
using GalaSoft.MvvmLight.Threading;

namespace GARDENOR.Shared.DApp.Creo.UI
{
    public class GTConfigProViewModel : ObservableCollection<GTCproInfo>
    {
        private readonly ObservableCollection<GTToolKitViewModel> _tkNames;
        private readonly object _lock = new object();

        public string Folder { get; set; }

        /// <summary>
        /// Returns the collection itself, so bindings can reach it through a property.
        /// </summary>
        public GTConfigProViewModel SelectableList => this;

        public GTConfigProViewModel(ObservableCollection<GTToolKitViewModel> tkNames)
        {
            _tkNames = tkNames;
        }

        /// <summary>
        /// Returns the existing entry when one with the same path, ignoring case, is already
        /// present. Otherwise the new entry is returned at once. When called off the UI thread, the
        /// dispatcher inserts it later, so until then Get and Contains do not find it.
        /// </summary>
        public GTCproInfo Add(GTCreoProject prj, string file, GTFileInfo fileInfo, GTCreoConfigFileCustomizationContext customizationContext)
        {
            // The duplicate check comes before the entity is built, because its constructor sets
            // IsActive on matching toolkits.
            if (this.Contains(file)) return Get(file);
            var entity = new GTCproInfo(prj, file, fileInfo, _tkNames, customizationContext);
            
            DispatcherHelper.CheckBeginInvokeOnUI(() =>
            {
                lock (_lock)
                {
                    // This is the one-argument base Collection Add, not a recursive call to this
                    // overload, so CollectionChanged is raised on the UI thread.
                    Add(entity);
                }
            });
            return entity;
        }

        public GTCproInfo Get(string file)
        {
            lock (_lock)
            {
                return this.FirstOrDefault(x => string.Equals(x.Cpro, file, StringComparison.OrdinalIgnoreCase));
            }
        }

        /// <summary>
        /// Matches on the exact, case-sensitive path plus equal last-write time and length, so an
        /// entry counts as found only if the file looks unchanged. First throws when nothing
        /// matches, and the catch turns that, or any other exception, into null.
        /// </summary>
        internal GTCproInfo Find(string cpro, FileInfo fileInfo)
        {
            lock (_lock)
            {
                try
                {
                    return this.First(x => x.Cpro == cpro &&
                                           fileInfo.LastWriteTimeUtc == x.FileInfo.LastWriteTimeUtc &&
                                           fileInfo.Length == x.FileInfo.Length);
                }
                catch
                {
                    return null;
                }
            }
        }
        private bool Contains(string file)
        {
            lock (_lock)
            {
                return this.Any(x => string.Equals(x.Cpro, file, StringComparison.OrdinalIgnoreCase));
            }
        }




    }

    /// <summary>
    /// Identity is the Cpro path compared ignoring case in Equals and GetHashCode, which is what
    /// makes an entry work as a key in the project's CproFeatures map.
    /// </summary>
    public sealed class GTCproInfo : GTBindableBaseNoValidation
    {
        /// <summary>
        /// Stays false until the end of the constructor, so the EnabledConfig assignment made there
        /// updates toolkits but never touches the project's license map.
        /// </summary>
        private readonly bool _init;
        /// <summary>
        /// The entry does not keep the project alive; once the project has been collected, license
        /// updates are skipped.
        /// </summary>
        private readonly WeakReference<GTCreoProject> _prj;
        private bool _enabledConfig;
        private bool _isReadOnly;
        public string[] Content { get; set; }
        public string Cpro { get; }
        public List<GTPtcConfigOption> CproEntry { get; set; }
        public string CproFileName { get; }
        public string CreoLicDisplayName { get; set; }
        public int DefaultCount { get; set; }
        public string DefaultList { get; set; }
        public bool DefaultSelection { get; set; }
        public List<string> DefaultValues { get; set; }
        public int DefLayer { get; set; }
        public string Description { get; set; }
        public string DisplayName { get; set; }

        public bool EnabledConfig
        {
            get => _enabledConfig;
            set
            {
                // Writes to a read-only entry are ignored. The constructor sets EnabledConfig
                // before IsReadOnly, so the initial value always applies.
                if(IsReadOnly) return;

                var changed = SetProperty(ref _enabledConfig, value);
                // CheckIsEnabled runs even when the value is unchanged, so toolkit IsActive flags
                // are refreshed on every accepted write; changed only gates the license update.
                CheckIsEnabled(changed);
            }
        }

        public int ErrorCount { get; set; }
        public string ErrorList { get; set; }
        public List<string> ErrorsKey { get; set; }
        public List<string> ErrorsValue { get; set; }
        public GTFileInfo FileInfo { get; }
        public int FixedPathsCount { get; set; }
        public bool HasLicenses { get; }

        public bool IsReadOnly
        {
            get => _isReadOnly;
            set => SetProperty(ref _isReadOnly, value);
        }

        public bool IsSelectable { get; set; }
        public string LicString { get; set; }
        public int LineCount { get; set; }
        public List<string> MapkeyCollision { get; private set; }

        /// <summary>
        /// Counts recorded abbreviations that are a prefix of some other, different recorded
        /// abbreviation. Example: ["a","ab","ab"] gives 1, because "a" prefixes "ab" and no
        /// different entry starts with "ab". With ["a","a","ab"] each "a" counts, giving 2. An
        /// entry whose check throws is skipped.
        /// </summary>
        public int MapKeyCollision
        {
            get
            {
                var count = 0;

                foreach (var s in this.MapkeyCollision)
                {

                    try
                    {
                        if (this.MapkeyCollision.Where(x => x.StartsWith(s) && x != s).ToArray().Length != 0) count++;
                    }
                    catch
                    {
                    }


                }

                return count;
            }
        }

        /// <summary>
        /// Incremented by AddFound or overwritten by SetFoundMapkeys; the overwrite leaves
        /// MapkeyCollision as it was.
        /// </summary>
        public int MapKeyCount { get; private set; }
        public int PathNotFoundCount { get; set; }
        public int Position { get; set; }
        public int ProtkDatCount { get; private set; }
        public ConcurrentBag<GTToolkitEntryViewModel> ProtkDatEntries { get; private set; }
        public int SearchPath { get; set; }
        public int SearchPathText { get; set; }
        public string SelectionName { get; set; }
        public ObservableCollection<GTToolKitViewModel> TkNames { get; private set; }

        public GTCproInfo(GTCreoProject prj, string cpro, GTFileInfo fileInfo, ObservableCollection<GTToolKitViewModel> tkNames, GTCreoConfigFileCustomizationContext customizationContext)
        {

            TkNames = tkNames;
            FileInfo = fileInfo;
            _prj = new WeakReference<GTCreoProject>(prj);

            IsSelectable = customizationContext.IsSelectable;
            HasLicenses = customizationContext.HasLicenses;

            Cpro = cpro;
            CreoLicDisplayName = customizationContext.CreoLicDisplayName;
            CproFileName = Path.GetFileName(cpro);

            // Non-selectable entries start enabled; selectable ones take the configured default.
            EnabledConfig = customizationContext.IsSelectable ? customizationContext.DefaultSelection : true;

            DisplayName = customizationContext.DisplayName.IsEmpty() ? CproFileName : customizationContext.DisplayName;
            // SelectionName falls back to DisplayName, which may itself already have fallen back
            // to the file name.
            SelectionName = customizationContext.SelectionName.IsEmpty() ? DisplayName : customizationContext.SelectionName;
            Description = customizationContext.Description.IsEmpty() ? CproFileName : customizationContext.Description;

            ProtkDatEntries = new ConcurrentBag<GTToolkitEntryViewModel>();
            MapkeyCollision = new List<string>();
            CproEntry = new List<GTPtcConfigOption>();

            ErrorList = string.Empty;
            DefaultList = string.Empty;
            ErrorsKey = new List<string>();
            ErrorsValue = new List<string>();
            DefaultValues = new List<string>();

            IsReadOnly = customizationContext.IsDisabled;

            _init = true;

            Position = customizationContext.Position;
            LicString = customizationContext.LicString;
        }

        /// <summary>
        /// Records one option. Default options are listed with their default value. Every result
        /// other than Ok raises ErrorCount, but only KeyNotFound and ValueNotFound add text.
        /// Example: key 'foo' with KeyNotFound and nearest key 'fob' appends "Config option 'foo'
        /// not known." and a 'Do you mean' line to ErrorList, and "'foo' \tDo you mean 'fob'" to
        /// ErrorsKey.
        /// </summary>
        public void AddEntry(GTPtcConfigOption option)
        {
            CproEntry.Add(option);

            if (option.IsDefaultOption)
            {
                DefaultValues.Add($"'{option.Key}' '{option.Value}'");

                DefaultCount++;
                DefaultList += $"Config option '{option.Key}' has default value '{option.DefaultOption}'\n";
            }

            if (option.Validation == GTConfigValidationResult.Ok) return;

            ErrorCount++;


            if (option.Validation == GTConfigValidationResult.KeyNotFound)
            {
                ErrorList += option.NearestKey.IsEmpty()
                    ? $"Config option '{option.Key}' not known.\n\n"
                    : $"Config option '{option.Key}' not known.\n\tDo you mean '{option.NearestKey}'\n\n";
                ErrorsKey.Add(option.NearestKey.IsEmpty()
                    ? $"'{option.Key}'"
                    : $"'{option.Key}' \tDo you mean '{option.NearestKey}'");
            }

            // Any other non-Ok result stops here after only being counted.
            if (option.Validation != GTConfigValidationResult.ValueNotFound) return;
            ErrorList += option.NearestValue.IsEmpty()
                ? $"Value '{option.Value}' for config option '{option.Key}' unknown.\n\n"
                : $"Value '{option.Value}' for config option '{option.Key}' unknown.\n\tDo you mean '{option.NearestValue}'\n\n";
            ErrorsValue.Add(option.NearestValue.IsEmpty()
                ? $"'{option.Value}' unknown for '{option.Key}'."
                : $"'{option.Value}' unknown for '{option.Key}'\tDo you mean '{option.NearestValue}'");
        }

        public void AddFileContent(string[] content)
        {
            Content = content;
        }

        /// <summary>
        /// The word is trimmed and compared ignoring case, and unknown words change nothing.
        /// mapkeyAbr is recorded only for mapkey.
        /// </summary>
        public void AddFound(string word, string mapkeyAbr)
        {
            if (word.Trim().Equals("protkdat", StringComparison.OrdinalIgnoreCase))
            {
                ProtkDatCount++;
            }
            else if (word.Trim().Equals("mapkey", StringComparison.OrdinalIgnoreCase))
            {
                MapKeyCount++;
                MapkeyCollision.Add(mapkeyAbr);
            }
            else if (word.Trim().Equals("def_layer", StringComparison.OrdinalIgnoreCase))
            {
                DefLayer++;
            }
            else if (word.Trim().Equals("search_path", StringComparison.OrdinalIgnoreCase))
            {
                SearchPath++;
            }
            else if (word.Trim().Equals("texture_search_path", StringComparison.OrdinalIgnoreCase))
            {
                SearchPathText++;
            }
        }

        public void AddToolkit(long contextId, string configPro, IEnumerable<char> take)
        {
            // The characters are joined and trimmed, so leading and trailing whitespace is dropped
            // from the stored value.
            var tkDat = string.Concat(take).Trim();
            ProtkDatEntries.Add(new GTToolkitEntryViewModel(configPro, tkDat));
        }

        public void AddToolkit(GTToolkitEntryViewModel entry)
        {
            ProtkDatEntries.Add(entry);
        }

        public override bool Equals(object obj)
        {
            if (obj == null) return false;
            if (ReferenceEquals(this, obj)) return true;
            // The type must match exactly before the Cpro paths are compared ignoring case.
            if (obj.GetType() != GetType()) return false;
            return Equals((GTCproInfo)obj);
        }

        public override int GetHashCode()
        {
            // Uses the same ignore-case comparer as Equals so that equal entries hash alike; a
            // null path hashes to 0.
            return Cpro != null ? StringComparer.OrdinalIgnoreCase.GetHashCode(Cpro) : 0;
        }

        public void SetFoundMapkeys(int count)
        {
            MapKeyCount = count;
        }

        public void SetFoundToolkit(int count)
        {
            ProtkDatCount = count;
        }

        /// <summary>
        /// Any exception restarts the whole method after 10 ms. The attempt with times 101
        /// rethrows, so there are at most 102 attempts and about one second of sleeping.
        /// </summary>
        private void CheckIsEnabled(bool changed, int times = 0)
        {
            try
            {
                //assign protk.dat to 
                var tks = TkNames.Where(tk => string.Equals(tk.ConfigProFile, Cpro));

                // Toolkits whose ConfigProFile equals this path exactly and case-sensitively
                // follow this entry's enabled state.
                foreach (var tk in tks)
                {
                    tk.IsActive = EnabledConfig;
                }

                // Only licensed entries whose state actually changed update the project.
                if (!HasLicenses || !changed) return;


                _prj.TryGetTarget(out var prj);
                if (_init && prj != null)
                {
                    // Disabling removes this entry from the project map, and enabling adds or
                    // replaces its license string. In both cases the project is then revalidated.
                    if (!EnabledConfig) prj.App.CproFeatures.Remove(this);
                    else if (prj.App.CproFeatures.ContainsKey(this))
                    {
                        prj.App.CproFeatures[this] = LicString;
                    }
                    else prj.App.CproFeatures.Add(this, LicString);

                    prj.ReValidateProject(false);
                }
            }
            catch
            {
                System.Threading.Thread.Sleep(10);
                if(times > 100) throw;
                CheckIsEnabled(changed, times + 1);
            }

        }

        /// <summary>
        /// Two null paths compare equal.
        /// </summary>
        private bool Equals(GTCproInfo other)
        {
            return string.Equals(Cpro, other.Cpro, StringComparison.OrdinalIgnoreCase);
        }



    }
}
