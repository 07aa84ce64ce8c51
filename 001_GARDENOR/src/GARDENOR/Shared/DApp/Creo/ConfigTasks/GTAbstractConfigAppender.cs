/*
 * Collects configuration files from the standard folder, the project folder, unit and user folders
 * and their SEARCHMODE subfolders, and parses each one into view models and analysis records. It
 * then appends them in a fixed order into one target file. Derived classes supply the two filters
 * passed to the constructor and set TargetConfigFile. SearchAndAnalyze fills the per-group file
 * lists through SearchConfigFiles, which also grows the project's tag list from file name
 * suffixes, and then analyses each group. WriteConfigFile later reads the same lists, so it relies
 * on an earlier search. SearchExcludeFiles fills the prefixes used to comment out copied lines,
 * and $NAME references are resolved through the app's settings while lines are copied.
 */
using Ganss.Text;
using NLog;
using CreoApp.DApp.Creo;
using GARDENOR.Core.DApp.Creo;
using GARDENOR.Core.DApp.Creo.ConfigTasks;
using Api.Enums.SUT;
using GARDENOR.Shared.Config.Model;
using GARDENOR.Shared.DApp.Creo.App;
using GARDENOR.Shared.DApp.Creo.Definitions.ConfigValidation;
using GARDENOR.Shared.DApp.Creo.UI;
using GARDENOR.Shared.DB;
using GARDENOR.Shared.DB.DTO;
using Shared.DApp.Generic;
using Shared.Extensions;
using Shared.Util;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;

namespace GARDENOR.Shared.DApp.Creo.ConfigTasks
{
    /// <summary>
    /// Holds the per-group file lists as instance state shared by the search, analysis and write
    /// steps; each new search overwrites the lists of the groups it searches.
    /// </summary>
    internal abstract class GTAbstractConfigAppender : GTGenericCreoTask
    {
        /// <summary>
        /// Name of the subfolder searched for search-mode files, and also the upper-case marker
        /// AppendConfigs looks for in a path to skip exclusion handling.
        /// </summary>
        private const string Searchmode = "SEARCHMODE";
        /// <summary>
        /// Path that WriteConfigFile appends to; it is not assigned in this class, and
        /// WriteConfigFile only logs and returns while it is null.
        /// </summary>
        protected string TargetConfigFile;
        /// <summary>
        /// Prefixes read from exclude.txt files; ReadExcludeFile only adds, so entries accumulate
        /// across calls to SearchExcludeFiles.
        /// </summary>
        private readonly List<string> _excludeList = new List<string>();
        /// <summary>
        /// Keywords searched in each analysed file's non-comment text; the trailing spaces are part
        /// of the match, so "mapkey " needs a space after the word.
        /// </summary>
        private readonly string[] _keywords = { "mapkey ", "protkdat", "display", "def_layer", "search_path ", "texture_search_path" };
        /// <summary>
        /// Decides, per full path and tag list, whether a file belongs to a search result; supplied
        /// by the derived class.
        /// </summary>
        private readonly Func<string, CreoApp.DApp.Creo.GTTagList, bool> _whereClause;
        /// <summary>
        /// Decides, per file name, whether that file's dotted suffixes are harvested as tags in
        /// SearchConfigFiles.
        /// </summary>
        private readonly Func<string, bool> _searchTags;
        /// <summary>
        /// The two unit lists are readonly and are cleared and refilled in place, while the other
        /// lists are replaced on each search.
        /// </summary>
        private readonly List<string> _unitConfigFiles = new List<string>();
        private readonly List<string> _unitSearchmodeConfigFiles = new List<string>();
        private List<string> _globalConfigFiles = new List<string>();
        private List<string> _prjSearchmodeFiles = new List<string>();
        private List<string> _projectConfigFiles = new List<string>();
        private List<string> _searchmodeFiles = new List<string>();
        /// <summary>
        /// Set by SearchAndAnalyze from the system environment's user config dir and file; until
        /// then it is empty, and WriteConfigFile then appends nothing from it.
        /// </summary>
        private string _userConfigFile = string.Empty;
        private List<string> _userConfigFiles = new List<string>();
        private List<string> _userSearchmodeConfigFiles = new List<string>();

        protected GTAbstractConfigAppender(Func<string, CreoApp.DApp.Creo.GTTagList, bool> whereClause,
            Func<string, bool> searchTags)
        {
            _whereClause = whereClause;
            _searchTags = searchTags;
        }

        /// <summary>
        /// Splits the name on dots and ignores the first segment. A single suffix equal to fileType
        /// passes regardless of tags. Otherwise the last suffix must equal fileType and every
        /// earlier suffix must be enabled in tagList, e.g. "config.abc.pro" with "pro" passes only
        /// when tag "abc" is enabled. The name needs at least one dot, since Last() throws on an
        /// empty sequence.
        /// </summary>
        protected static bool ContainsAppendix(string path, string fileType, CreoApp.DApp.Creo.GTTagList tagList)
        {
            var appendices = path.Split('.').Skip(1).ToArray();

            if (appendices.Length == 1 && string.Equals(appendices.First(), fileType, StringComparison.OrdinalIgnoreCase))
                return true;

            return string.Equals(appendices.Last(), fileType, StringComparison.OrdinalIgnoreCase)
                && appendices.Take(appendices.Count() - 1).All(tagList.IsEnabled);
        }

        /// <summary>
        /// Runs the search, then analyses each group with a GTConfigProType picked by isConfigPro.
        /// Search-mode groups run only when the project's search mode is Yes, unit groups only when
        /// units are used, and user groups only with the advanced extension licence. When
        /// isConfigPro is false, unit groups are analysed as SearchmodeMd and user groups as
        /// ProjectSearchmodeMd.
        /// </summary>
        protected void SearchAndAnalyze(IGTBasicProject<GTCreoProjectDto, GTTblSystemEnvDto, GTCreoLicenseContext> prj,
            GTCreoApp app, ConcurrentBag<string> logMessages, string projectDir, bool isConfigPro)
        {
            if (GTFileUtil.DirectoryExists(projectDir))
            {
                SearchConfigFiles(prj as GTCreoProject, projectDir);

                AnalyzeCpros(_globalConfigFiles, app, isConfigPro ? GTConfigProType.Global : GTConfigProType.GlobalMd, logMessages, prj);

                if (prj.Prj.TbxSearchMode == GTTbxSearchMode.Yes)
                {
                    AnalyzeCpros(_searchmodeFiles, app, isConfigPro ? GTConfigProType.Searchmode : GTConfigProType.SearchmodeMd, logMessages, prj);
                    AnalyzeCpros(_prjSearchmodeFiles, app, isConfigPro ? GTConfigProType.ProjectSearchmode : GTConfigProType.ProjectSearchmodeMd, logMessages, prj);

                    if (GTGlobals.UseUnits())
                        AnalyzeCpros(_unitSearchmodeConfigFiles, app, isConfigPro ? GTConfigProType.UnitSearchmode : GTConfigProType.SearchmodeMd, logMessages, prj);

                    if (GTGlobals.HasAdvExtLic)
                        AnalyzeCpros(_userSearchmodeConfigFiles, app, isConfigPro ? GTConfigProType.UserSearchmode : GTConfigProType.ProjectSearchmodeMd, logMessages, prj);
                }

                AnalyzeCpros(_projectConfigFiles, app, isConfigPro ? GTConfigProType.Project : GTConfigProType.ProjectMd, logMessages, prj);

                if (GTGlobals.UseUnits())
                    AnalyzeCpros(_unitConfigFiles, app, isConfigPro ? GTConfigProType.Unit : GTConfigProType.SearchmodeMd, logMessages, prj);

                if (GTGlobals.HasAdvExtLic)
                    AnalyzeCpros(_userConfigFiles, app, isConfigPro ? GTConfigProType.User : GTConfigProType.ProjectSearchmodeMd, logMessages, prj);

                // Both parts are resolved through the app; when both are empty, Path.Combine
                // yields an empty string and the single user config file is skipped.
                _userConfigFile = Path.Combine(app.ResolveSetting(prj.SysEnv.UserConfigDir ?? string.Empty),
                    app.ResolveSetting(prj.SysEnv.UserConfigPro ?? string.Empty));

                // The user config file is analysed as its own one-element group of type User, and
                // only on config.pro runs.
                if (!_userConfigFile.IsEmpty() && File.Exists(_userConfigFile) & isConfigPro)
                {
                    var userConfigFile = new List<string>(1) { _userConfigFile };
                    AnalyzeCpros(userConfigFile, app, GTConfigProType.User, logMessages, prj);
                }

                // Runs once, after every group above has been analysed.
                if (isConfigPro)
                {
                    app.FillPagedSelectables();
                    (prj as GTCreoProject)?.Model?.ReValidate();
                }

            }
            else
            {
                logMessages.Add("\tERROR: Project dir " + projectDir + " not found");
            }

            // Runs whether or not the project folder exists, reporting into the same log messages.
            GTFileUtil.HasWriteAccessToFile(TargetConfigFile, logMessages);
        }

        /// <summary>
        /// Fills every group list from its folder. The standard folder is searched first. Each
        /// search adds new file-name tags to the project's shared tag list, so a tag found in an
        /// earlier folder already counts when later folders are filtered. A group whose condition
        /// is off keeps the list from the previous search.
        /// </summary>
        protected void SearchConfigFiles(GTCreoProject prj, string projectDir)
        {
            _globalConfigFiles = SearchConfigFiles(GTAppUtil.GetStandardFolder(), prj.TagList);

            if (prj.Prj.TbxSearchMode == GTTbxSearchMode.Yes)
            {
                _searchmodeFiles = SearchConfigFiles(Path.Combine(GTAppUtil.GetStandardFolder(), Searchmode), prj.TagList);
                _prjSearchmodeFiles = SearchConfigFiles(Path.Combine(projectDir, Searchmode), prj.TagList);

                if (GTGlobals.UseUnits())
                {
                    // Cleared first because several unit folders add into this one list.
                    _unitSearchmodeConfigFiles.Clear();
                    foreach (var unitFolder in GTAppUtil.GetCurrentUnitFolders())
                    {
                        _unitSearchmodeConfigFiles.AddRange(SearchConfigFiles(Path.Combine(unitFolder, Searchmode), prj.TagList));
                    }
                }

                if (GTGlobals.HasAdvExtLic)
                    _userSearchmodeConfigFiles = SearchConfigFiles(Path.Combine(GTAppUtil.GetCurrentUserFolder(), Searchmode), prj.TagList);
            }

            if (GTGlobals.UseUnits())
            {
                _unitConfigFiles.Clear();
                foreach (var unitFolder in GTAppUtil.GetCurrentUnitFolders())
                {
                    _unitConfigFiles.AddRange(SearchConfigFiles(unitFolder, prj.TagList));
                }
            }

            if (GTGlobals.HasAdvExtLic)
                _userConfigFiles = SearchConfigFiles(GTAppUtil.GetCurrentUserFolder(), prj.TagList);

            _projectConfigFiles = SearchConfigFiles(projectDir, prj.TagList);
        }

        /// <summary>
        /// Lists the directory's files that pass the where filter, using a newly constructed tag
        /// list instead of the project's. Results are sorted by the file name after the last
        /// backslash. Any exception, such as a missing folder, gives an empty list.
        /// </summary>
        protected List<string> SearchConfigFilesByPattern(string dir, string searchPattern)
        {
            List<string> result;

            try
            {
                result = new List<string>(Directory.EnumerateFiles(dir)
                    .Where(x => _whereClause(x, new CreoApp.DApp.Creo.GTTagList()))
                    .OrderBy(x => x.Substring(x.LastIndexOf("\\", StringComparison.Ordinal) + 1)));
            }
            catch
            {
                result = new List<string>(0);
            }

            return result;
        }

        /// <summary>
        /// Collects exclude prefixes from exclude.txt in the standard and project folders, and in
        /// search mode also from their SEARCHMODE subfolders. It must run before WriteConfigFile
        /// for the prefixes to take effect on copied lines.
        /// </summary>
        protected void SearchExcludeFiles(IGTBasicProject<GTCreoProjectDto, GTTblSystemEnvDto, GTCreoLicenseContext> prj)
        {
            var projectDir = GTAppUtil.GetProjectFolder(prj.Prj.TxtApplprojectdir);
            var stdFolder = GTAppUtil.GetStandardFolder();

            ReadExcludeFile(stdFolder);
            ReadExcludeFile(projectDir);

            if (prj.Prj.TbxSearchMode != GTTbxSearchMode.Yes) return;

            var prjDir = Path.Combine(projectDir, Searchmode);
            var stdDir = Path.Combine(stdFolder, Searchmode);

            ReadExcludeFile(prjDir);
            ReadExcludeFile(stdDir);
        }

        /// <summary>
        /// A file matches when its name starts with plain "config", or with the user group, user,
        /// computer group or machine specific prefix, and its suffixes pass ContainsAppendix for
        /// fileType. Because &amp;&amp; binds tighter than ||, each prefix is paired with its own
        /// suffix test. When no group is found, the null-conditional makes the group part null and
        /// the prefix becomes "UG__config" or "CG__config".
        /// </summary>
        protected static bool TypedSearchFunction(string path, CreoApp.DApp.Creo.GTTagList tagList, string fileType)
        {
            var fileName = Path.GetFileName(path);
            return fileName.StartsWith("config", StringComparison.OrdinalIgnoreCase) && ContainsAppendix(fileName, fileType, tagList)
                || fileName.StartsWith("UG_" + GTDataBase.GetInstance().GetUserGroupForCurrentUser()?.TxtUserGroupName.RemoveSpecialCharacters() + "_config", StringComparison.OrdinalIgnoreCase) && ContainsAppendix(fileName, fileType, tagList)
                || fileName.StartsWith("U_" + Environment.UserName + "_config", StringComparison.OrdinalIgnoreCase) && ContainsAppendix(fileName, fileType, tagList)
                || fileName.StartsWith("CG_" + GTDataBase.GetInstance().GetComputerGroupForCurrentMachine()?.TxtComputerGroupName.RemoveSpecialCharacters() + "_config", StringComparison.OrdinalIgnoreCase) && ContainsAppendix(fileName, fileType, tagList)
                || fileName.StartsWith("C_" + Environment.MachineName + "_config", StringComparison.OrdinalIgnoreCase) && ContainsAppendix(fileName, fileType, tagList);
        }

        /// <summary>
        /// Appends the groups to TargetConfigFile in a fixed order: global, search mode, unit, unit
        /// search mode, project, project search mode, user folder, user search mode. Later files
        /// therefore appear later in the target. Any exception is logged and ends writing, leaving
        /// whatever was already appended.
        /// </summary>
        protected void WriteConfigFile(IGTBasicProject<GTCreoProjectDto, GTTblSystemEnvDto, GTCreoLicenseContext> prj, GTCreoApp app, bool isConfigPro)
        {
            Stream output = null;

            if (TargetConfigFile == null)
            {
                Logger.Info("Path not valid {0}", TargetConfigFile);
                return;
            }

            try
            {
                // Append mode keeps the existing content, and FileShare.None blocks other access
                // while writing.
                output = new FileStream(TargetConfigFile, FileMode.Append, FileAccess.Write, FileShare.None);

                // AutoFlush is needed because raw bytes are written straight to output between
                // writer calls; flushing each WriteLine keeps text and bytes in order. A UTF-8 BOM
                // is written only when the target is empty, since StreamWriter skips the preamble
                // for a stream not at position 0.
                using (var s = new StreamWriter(output, new UTF8Encoding(true)) { AutoFlush = true })
                {
                    AppendConfigs(_globalConfigFiles, GTConfigProType.Global, app, output, s);

                    if (prj.Prj.TbxSearchMode == GTTbxSearchMode.Yes)
                        AppendConfigs(_searchmodeFiles, GTConfigProType.Searchmode, app, output, s);

                    if (GTGlobals.UseUnits())
                    {
                        AppendConfigs(_unitConfigFiles, GTConfigProType.Unit, app, output, s);
                        if (prj.Prj.TbxSearchMode == GTTbxSearchMode.Yes)
                            AppendConfigs(_unitSearchmodeConfigFiles, GTConfigProType.UnitSearchmode, app, output, s);
                    }

                    AppendConfigs(_projectConfigFiles, GTConfigProType.Project, app, output, s);

                    if (prj.Prj.TbxSearchMode == GTTbxSearchMode.Yes)
                        AppendConfigs(_prjSearchmodeFiles, GTConfigProType.ProjectSearchmode, app, output, s);

                    if (GTGlobals.HasAdvExtLic)
                    {
                        AppendConfigs(_userConfigFiles, GTConfigProType.UserFolder, app, output, s);
                        if (prj.Prj.TbxSearchMode == GTTbxSearchMode.Yes)
                            AppendConfigs(_userSearchmodeConfigFiles, GTConfigProType.UserSearchmode, app, output, s);
                    }

                    // Added only for NoNoregister search mode on config.pro runs; WriteByte(10)
                    // ends the block with a bare line feed.
                    if (prj.Prj.TbxSearchMode == GTTbxSearchMode.NoNoregister & isConfigPro)
                    {
                        s.WriteLine(@"!--------------- windchill no register ---------------");
                        s.WriteLine(@"dm_remember_server no");
                        output.WriteByte(10);
                    }

                    // Returning here still disposes the writer through using; the user config file
                    // is copied only on config.pro runs and only if it exists.
                    if (!File.Exists(_userConfigFile) || !isConfigPro) return;

                    Logger.Debug("Appending {0} to {1}", _userConfigFile, TargetConfigFile);

                    using (var @in = File.OpenRead(_userConfigFile))
                    {
                        s.WriteLine(@"!--------------- " + _userConfigFile + " ---------------");
                        // Copied as raw bytes, without encoding conversion, exclusion or $
                        // resolution.
                        @in.CopyTo(output);
                        output.WriteByte(10);
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
            }
            finally
            {
                // Also releases the stream when the writer could not be created; disposing it
                // again after the writer closed it has no effect.
                output?.Dispose();
            }
        }

        /// <summary>
        /// Returns the current list instances in the order global, search mode, unit, unit search
        /// mode, project, project search mode, user, user search mode. A later search refills the
        /// unit lists in place but replaces the others, so a result kept from earlier only follows
        /// the unit groups.
        /// </summary>
        public List<List<string>> GetConfigs()
        {
            var resultList = new List<List<string>>(8)
                {_globalConfigFiles, _searchmodeFiles, _unitConfigFiles, _unitSearchmodeConfigFiles, _projectConfigFiles, _prjSearchmodeFiles, _userConfigFiles, _userSearchmodeConfigFiles};
            return resultList;
        }

        /// <summary>
        /// Acts only on protkdat matches. It takes the text from the match to the end of its line,
        /// drops the 8-character keyword and rewrites each $NAME as %NAME%. NAME ends before the
        /// next backslash, else before the next slash, else at the end. For example, "protkdat
        /// $TK_HOME\text\protk.dat" becomes "%TK_HOME%\text\protk.dat" before the toolkit is
        /// registered for the context.
        /// </summary>
        private static void AddProtkDatEntry(long contextId, string cpro, string cproEntry, WordMatch value,
            GTCreoApp app, IGTBasicProject<GTCreoProjectDto, GTTblSystemEnvDto, GTCreoLicenseContext> prj)
        {
            if (value.Word != "protkdat") return;

            // Length up to the next line feed; when none follows, IndexOf gives -1, the length is
            // negative and the rest of the text is taken.
            var newLineChar = cproEntry.IndexOf('\n', value.Index) - value.Index;
            var protkDatCpro = newLineChar > 0
                ? cproEntry.Substring(value.Index, newLineChar)
                : cproEntry.Substring(value.Index);

            //resolve env variables '$XYZ' in toolKit to '%XYZ%' so getEnv in Creo can resolve them and default toolKit files are not referenced
            var protkdatSubstring = protkDatCpro.Trim().Substring(8).Trim();
            while (protkdatSubstring.IndexOf('$') >= 0)
            {
                var firstDollarChar = protkdatSubstring.IndexOf('$');
                var idx = protkdatSubstring.IndexOf('\\', firstDollarChar) - firstDollarChar - 1;
                if (idx > 0)
                {
                    var envVarName = protkdatSubstring.Substring(firstDollarChar + 1, idx);
                    // Replace rewrites every occurrence of $NAME at once, and the loop ends when
                    // no $ is left.
                    protkdatSubstring = protkdatSubstring.Replace("$" + envVarName, "%" + envVarName + "%");
                    continue;
                }

                idx = protkdatSubstring.IndexOf('/', firstDollarChar) - firstDollarChar - 1;
                if (idx > 0)
                {
                    var envVarName2 = protkdatSubstring.Substring(firstDollarChar + 1, idx);
                    protkdatSubstring = protkdatSubstring.Replace("$" + envVarName2, "%" + envVarName2 + "%");
                    continue;
                }

                var rest = protkdatSubstring.Substring(firstDollarChar + 1);
                protkdatSubstring = protkdatSubstring.Replace("$" + rest, "%" + rest + "%");
            }

            //convert again in case ENV VARS has SUT ENV with $ or if a %var% is targeted to another unresolved env var
            app.TkInfoModel.AddToolkit(contextId, cpro, GTCreoApp.ResolveSutEnvSetting(protkdatSubstring, prj));
        }

        /// <summary>
        /// Looks up each file's analysis context in the global config and analyses the files one
        /// after another in list order.
        /// </summary>
        private void AnalyzeCpros(IReadOnlyCollection<string> fileList, GTCreoApp app, GTConfigProType type, ConcurrentBag<string> logMessages, 
            IGTBasicProject<GTCreoProjectDto, GTTblSystemEnvDto, GTCreoLicenseContext> prj)
        {
            if (fileList.Count == 0)
            {
                // An empty group is reported only when the gardenor:debug argument is set.
                if (!GTGlobals.CmdArgs.ContainsKey("gardenor:debug")) return;
                logMessages.Add("No " + type.ToString().ToLower() + " config.pro found.");
                return;
            }

            foreach (var cpro in fileList)
            {
                var context = GTGlobals.GardenorConfig.SearchAnalysisContext(cpro);
                var fileInfo = new FileInfo(cpro);
                
                AnalyzeNewOrChangedCproFile(app, prj, cpro, context, fileInfo, type);
            }
        }

        /// <summary>
        /// Writes each file under a "!--- path ---" header, line by line, and ends it with a bare
        /// line feed. A file is skipped when its view model has EnabledConfig false. A missing view
        /// model does not skip the file, because null compared with false is false.
        /// </summary>
        private void AppendConfigs(IReadOnlyCollection<string> fileList, GTConfigProType type, GTCreoApp app, Stream output, StreamWriter s)
        {
            if (fileList == null) return;

            foreach (var cpro in fileList)
            {
                var gtcfg = app.GetCproViewModelForConfigFile(type, cpro);
                if (gtcfg?.EnabledConfig == false)
                {
                    Logger.Info("Config disabled by user {0}", cpro);
                    continue;
                }

                if (cpro == null)
                    continue;

                Logger.Info("Appending {0} to {1}", cpro, TargetConfigFile);

                // Any path containing SEARCHMODE in upper case, directory part included, marks a
                // search-mode file, and its lines are never commented out by the exclude list.
                var isMdConfig = cpro.ToUpper().Contains(Searchmode);

                // UTF-8 is chosen when the whole file decodes strictly, else Encoding.Default, so
                // files that are not valid UTF-8 are read with the system default encoding
                // instead.
                var encoding = GetFileTextFromUtf8WithoutBomOrAnsiEncoding(cpro);
                using (var reader = new StreamReader(cpro, encoding))
                {
                    s.WriteLine(@"!--------------- " + cpro + @" ---------------");

                    while (reader.ReadLine() is string l)
                    {
                        var line = l;
                        // Excluded lines are kept in the output but turned into comments by
                        // prefixing "! ".
                        if (!isMdConfig && l.Trim().StartsWith(_excludeList))
                            line = @"! " + l;

                        // The line is encoded with the source encoding and converted back through
                        // UTF-8 bytes before its $ references are resolved and it is written.
                        var @byte = encoding.GetBytes(line);

                        var converted = Encoding.Convert(encoding, Encoding.UTF8, @byte);
                        var utf8L = Encoding.UTF8.GetString(converted);

                        s.WriteLine(TryResolveSetting(utf8L, app));
                    }

                    output.WriteByte(10);
                }
            }
        }

        /// <summary>
        /// Adds the trimmed, non-empty lines of dir's exclude.txt that do not start with "!"; a
        /// missing file or any read error adds nothing.
        /// </summary>
        private void ReadExcludeFile(string dir)
        {
            string excludeFilePath = Path.Combine(dir, "exclude.txt");

            try
            {
                if (!File.Exists(excludeFilePath)) return;

                _excludeList.AddRange(File.ReadAllLines(excludeFilePath).Select(x => x.Trim())
                    .Where(x => !x.IsEmpty() && !x.StartsWith("!")).ToList());
            }
            catch
            {
            }
        }

        /// <summary>
        /// Skips files that app.FindCpro returns an entry for, given this path, file info and type.
        /// Otherwise it reads the lines, applies "! gardenor_key = value" comment options and
        /// creates and registers a view model. It then parses the options into the view model,
        /// records keyword findings and toolkits, updates the analysis context and starts option
        /// validation in the background.
        /// </summary>
        private void AnalyzeNewOrChangedCproFile(GTCreoApp app, IGTBasicProject<GTCreoProjectDto, GTTblSystemEnvDto, GTCreoLicenseContext> prj, 
            string cpro, GTCreoPrjAnalysis context, FileInfo fileInfo, GTConfigProType type)
        {
            if (app.FindCpro(cpro, fileInfo, type) != null)
                return;

            var cproContent = GTFileUtil.ReadNonBlocking(cpro);
            
            // Only lines whose first character is "!" and that contain gardenor_ count as options;
            // whitespace before the "!" disqualifies a line.
            var gardenorConfigOptions = cproContent
                    .Where(x => x.StartsWith("!") && x.Contains("gardenor_"))
                    .Select(x => x.TrimStart('!').Trim());

            var configFileCustomizationContext = new GTCreoConfigFileCustomizationContext();

            if (GTGlobals.HasAdvExtLic)
            {
                // Options take effect only with the advanced extension licence. Each option splits
                // on "=" with empty parts dropped, so a value containing "=" gives three parts and
                // the line is ignored. Keys are matched trimmed and in lower case.
                foreach (var splitted in gardenorConfigOptions.Select(config => config.Split(new char[] { '=' }, StringSplitOptions.RemoveEmptyEntries)).Where(splitted => splitted.Length == 2))
                {
                    switch (splitted[0].Trim().ToLower())
                    {
                        case "gardenor_display_name":
                            configFileCustomizationContext.DisplayName = splitted[1].Trim();
                            break;
                        case "gardenor_selection_name":
                            configFileCustomizationContext.SelectionName = splitted[1].Trim();
                            break;
                        case "gardenor_selection_default":
                            // "true", "1" or "yes" in any case give true; any other value gives
                            // false.
                            configFileCustomizationContext.DefaultSelection =
                                splitted[1].Trim().Equals("true", StringComparison.OrdinalIgnoreCase) ||
                                splitted[1].Trim().Equals("1", StringComparison.OrdinalIgnoreCase) ||
                                splitted[1].Trim().Equals("yes", StringComparison.OrdinalIgnoreCase);
                            break;
                        case "gardenor_is_selectable":
                            configFileCustomizationContext.IsSelectable =
                                splitted[1].Trim().Equals("true", StringComparison.OrdinalIgnoreCase) ||
                                splitted[1].Trim().Equals("1", StringComparison.OrdinalIgnoreCase) ||
                                splitted[1].Trim().Equals("yes", StringComparison.OrdinalIgnoreCase);
                            break;
                        case "gardenor_description":
                            configFileCustomizationContext.Description = splitted[1].Trim();
                            break;
                        case "gardenor_auto_activate_base_lic":
                            configFileCustomizationContext.AutoActivateBaseLic = splitted[1].Trim();
                            break;
                        case "gardenor_is_read_only_base_lic":
                            configFileCustomizationContext.IsReadOnlyBaseLic = splitted[1].Trim();
                            break;
                        case "gardenor_requires_base_lic":
                            configFileCustomizationContext.RequiresBaseLic = splitted[1].Trim();
                            break;
                        case "gardenor_creo_lic_display_name":
                            configFileCustomizationContext.CreoLicDisplayName = splitted[1].Trim();
                            break;
                        case "gardenor_creo_lic":
                            configFileCustomizationContext.LicString = splitted[1].Trim();
                            configFileCustomizationContext.HasLicenses = true;
                            break;
                        case "gardenor_selectable_pos":
                            // The position must be a positive integer; zero, negatives or
                            // unparsable text place the entry last through int.MaxValue.
                            int.TryParse(splitted[1].Trim(), out int pos);
                            configFileCustomizationContext.Position = pos > 0 ? pos : int.MaxValue;
                            break;
                    }
                }
            }

            // AUTO ACTIVATE BASE_LIC_01 ; BASE_LIC_1 BASE_LIC_2; ....
            if (!configFileCustomizationContext.AutoActivateBaseLic.IsEmpty())
            {
                // Groups are split on "," or ";", and names within a group on spaces. Any group
                // whose every name is in app.BaseLics sets DefaultSelection. For example, "A B; C"
                // with base licences A and B selects by default, while with only A it also needs
                // C.
                var activationMatrix = configFileCustomizationContext.AutoActivateBaseLic.Split(new char[] { ',', ';' }, StringSplitOptions.RemoveEmptyEntries);

                foreach (var activationKeys in activationMatrix)
                {
                    var baseLicArr = activationKeys.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                    var activeBaseLics = baseLicArr.Count(lic => app.BaseLics.Contains(lic));
                    // The activeBaseLics > 0 test keeps a group of only spaces, which has no
                    // names, from counting as fully held.
                    if (activeBaseLics > 0 && baseLicArr.Length == activeBaseLics)
                        configFileCustomizationContext.DefaultSelection = true;
                }
            }

            // Uses the same group rule: a fully held group disables the entry as read-only.
            if (!configFileCustomizationContext.IsReadOnlyBaseLic.IsEmpty())
            {
                var matrix = configFileCustomizationContext.IsReadOnlyBaseLic
                    .Split(new char[] { ',', ';' }, StringSplitOptions.RemoveEmptyEntries);

                var containsLicense = false;
                foreach (var licList in matrix)
                {
                    var licArr = licList.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                    var containsLicCount = licArr.Count(lic => app.BaseLics.Contains(lic));
                    if (containsLicCount > 0 && licArr.Length == containsLicCount)
                    {
                        containsLicense = true;
                        break;
                    }
                }
                if (containsLicense)
                    configFileCustomizationContext.IsDisabled = true;
            }

            // REQUIRES BASE_LIC_01 ; BASE_LIC_1 BASE_LIC_2; ....
            if (!configFileCustomizationContext.RequiresBaseLic.IsEmpty())
            {
                // When no group is fully held, the entry is disabled and not selected by default;
                // because this runs after the auto-activate step, it overrides a default selection
                // set there.
                var matrix = configFileCustomizationContext.RequiresBaseLic
                    .Split(new char[] { ',', ';' }, StringSplitOptions.RemoveEmptyEntries);

                var containsLicense = false;
                foreach (var licList in matrix)
                {
                    var licArr = licList.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                    var containsLicCount = licArr.Count(lic => app.BaseLics.Contains(lic));
                    if (containsLicCount > 0 && licArr.Length == containsLicCount)
                    {
                        containsLicense = true;
                        break;
                    }
                }
                if (!containsLicense)
                {
                    configFileCustomizationContext.DefaultSelection = false;
                    configFileCustomizationContext.IsDisabled = true;
                }

            }

            // The view model must exist before features, selection and entries are added to it.
            var viewModel = app.AddToConfigViewModel(prj as GTCreoProject, type, cpro, configFileCustomizationContext);

            if (configFileCustomizationContext.HasLicenses)
                app.AddFeatures(configFileCustomizationContext.LicString, viewModel);

            if (viewModel.IsSelectable)
                app.AddToSelectableConfigProViewModel(viewModel);

            viewModel.AddFileContent(cproContent);

            // foundLines is the 1-based number of the current line; lineCount holds the first line
            // number of a multi-line block being collected in sb.
            var foundLines = 1;
            var sb = new StringBuilder();
            var lineCount = 0;

            var mapKeyOptions = new List<GTPtcConfigOption>();
            try
            {
                foreach (var s in cproContent)
                {
                    if (s.Trim().StartsWith("!") || s.IsEmpty())
                    {
                        foundLines++;
                        continue;
                    }

                    //ignore commands like mapkeys
                    if (s.Trim().StartsWith("mapkey", StringComparison.OrdinalIgnoreCase) ||
                        s.Trim().StartsWith("~", StringComparison.OrdinalIgnoreCase) ||
                        s.Trim().StartsWith("%", StringComparison.OrdinalIgnoreCase) ||
                        s.Trim().StartsWith("@", StringComparison.OrdinalIgnoreCase) ||
                        s.Trim().StartsWith("file", StringComparison.OrdinalIgnoreCase) ||
                        s.Trim().StartsWith("`", StringComparison.OrdinalIgnoreCase))
                    {
                        lineCount = lineCount == 0 ? foundLines : lineCount;

                        if (s.Trim().EndsWith(";"))
                        {
                            viewModel.AddEntry(new GTPtcConfigOption(lineCount, "mapkey", sb.Append(s).Append("\n").ToString(), cpro));
                            lineCount = 0;
                            sb = new StringBuilder();
                        }
                        else
                        {
                            sb.Append(s).Append("\n");
                        }

                        foundLines++;
                        continue;
                    }
                    
                    // Splits on any whitespace. The first token is the option name, and the value
                    // is kept only when there are exactly two tokens, so "opt a b" gets an empty
                    // value. These options are also kept for background validation.
                    var splitArray = s.Split(new char[0], StringSplitOptions.RemoveEmptyEntries);
                    var entryOption = splitArray[0];
                    var optionValue = splitArray.Length == 2 ? splitArray[1] : string.Empty;
                    var mapKeyOption = new GTPtcConfigOption(foundLines, entryOption, optionValue, cpro);
                    mapKeyOptions.Add(mapKeyOption);
                    viewModel.AddEntry(mapKeyOption);

                    foundLines++;
                }
            }
            catch (Exception ex)
            {
                // An exception stops the parsing of the remaining lines; entries already added
                // stay in the view model.
                Logger.Error(ex);
            }

            // Number of lines processed, since foundLines starts one ahead.
            viewModel.LineCount = foundLines - 1;

            // Rereads the file and joins its trimmed non-comment lines with line feeds, so keyword
            // matches skip comments and protkdat values end at a line feed.
            var combinedContent = string.Join("\n", File.ReadAllLines(cpro).Select(x => x.Trim()).Where(x => !x.StartsWith("!")));

            // The Ganss.Text Contains call yields every case-insensitive occurrence of any
            // keyword, with its word and index.
            var findings = combinedContent.Contains(CharComparer.OrdinalIgnoreCase, _keywords);
            foreach (var wordMatch in findings)
            {
                try
                {
                    // The value starts 7 characters after the match start and runs to the next
                    // space, which fits "mapkey " and "display"; e.g. "mapkey ab @x" gives "ab".
                    // When no space follows, the length is negative and the value is empty.
                    // Out-of-range offsets throw and are logged for that match only.
                    var length = combinedContent.IndexOf(" ", wordMatch.Index + 7, StringComparison.Ordinal) - wordMatch.Index - 7;
                    viewModel.AddFound(wordMatch.Word,
                        length < 0 ? string.Empty : combinedContent.Substring(wordMatch.Index + 7, length));
                    AddProtkDatEntry(context.Id, cpro, combinedContent, wordMatch, app, prj);
                }
                catch (Exception ex)
                {
                    Logger.Error(ex);
                }
            }


            // Records the analysed file's path, size and UTC write time in the context, next to
            // the map key and toolkit counts taken from the view model.
            context.Path = cpro;
            context.Length = fileInfo.Length;
            context.Time = fileInfo.LastWriteTimeUtc.ToString();

            context.CountMapKeys = viewModel.MapKeyCount;
            context.CountToolKits = viewModel.ProtkDatCount;

            // Validation runs on a thread-pool task that is not awaited, so this method returns
            // before it finishes; when there is no validation context for the app version,
            // validation is skipped.
            Task.Run(() =>
            {
                var confVal = GTConfigValidationHolder.Instance.GetOrCreateValidationContext(app.AppDefinition.VersionForValidation());
                if (confVal == null)
                    return;

                foreach (var mkOption in mapKeyOptions)
                {
                    confVal.CheckOption(mkOption);
                }
            });
        }

        /// <summary>
        /// Decodes the whole file with a UTF-8 decoder whose fallback throws on invalid bytes.
        /// Success, which includes pure ASCII, returns UTF-8, and a DecoderFallbackException
        /// returns Encoding.Default. The decoded characters are only collected in sb.
        /// </summary>
        private static Encoding GetFileTextFromUtf8WithoutBomOrAnsiEncoding(string inputFileName) { 
            var sb = new StringBuilder();

            var byteArray = File.ReadAllBytes(inputFileName);

            var decoder = Encoding.UTF8.GetDecoder();
            decoder.Fallback = new DecoderExceptionFallback();

            Encoding encoding;
            try
            {
                var charArr = new char[decoder.GetCharCount(byteArray, 0, byteArray.Length, true)];
                decoder.GetChars(byteArray, 0, byteArray.Length, charArr, 0);
                Array.ForEach(charArr, c => sb.Append(c));
                encoding = Encoding.UTF8;
            }
            catch (DecoderFallbackException)
            {
                encoding = Encoding.Default;
            }

            return encoding;
        }

        /// <summary>
        /// First harvests tags: for files whose names pass _searchTags and contain a dot, every
        /// dotted segment after the first becomes a tag. Tags already known, "pro" and "sup" are
        /// dropped, and the rest are added to tagList, e.g. "config.abc.pro" adds "abc". Files
        /// passing _whereClause with the grown tagList are then returned, sorted by the name after
        /// the last backslash. Any exception, such as a missing folder, gives an empty list.
        /// </summary>
        private List<string> SearchConfigFiles(string dir, CreoApp.DApp.Creo.GTTagList tagList)
        {
            List<string> result;

            try
            {
                var tags = Directory.EnumerateFiles(dir)
                    .Where(x => _searchTags(Path.GetFileName(x)) && Path.GetFileName(x).Split('.').Length > 1)
                    .SelectMany(x => x.Substring(x.LastIndexOf("\\", StringComparison.Ordinal) + 1).Split('.').Skip(1))
                    .ToList();

                tags.RemoveAll(tagList.Contains);
                tags.RemoveAll(x => string.Equals(x, "pro", StringComparison.OrdinalIgnoreCase)
                    || string.Equals(x, "sup", StringComparison.OrdinalIgnoreCase));
                // This changes the caller's tag list for every later search, not only for this
                // folder.
                tagList.AddRange(tags);

                result = new List<string>(Directory.EnumerateFiles(dir)
                    .Where(x => _whereClause(x, tagList))
                    .OrderBy(x => x.Substring(x.LastIndexOf("\\", StringComparison.Ordinal) + 1)));
            }
            catch
            {
                result = new List<string>(0);
            }

            return result;
        }

        /// <summary>
        /// Handles names ending in _ESCAPED. When %NAME% does not resolve, the name is upper-cased
        /// with every _ESCAPED removed and tried again. If that resolves, the original name is
        /// mapped to the value in app.AdditionalEnv, e.g. an unresolved FOO_ESCAPED with FOO set to
        /// C:\x adds FOO_ESCAPED with C:\x.
        /// </summary>
        private static void CheckEnvIsSet(string extracted, GTCreoApp app)
        {
            var result = app.ResolveSetting("%" + extracted + "%");

            // An unchanged result means the setting did not resolve, so the fallback below is
            // tried.
            if (!string.Equals(result, "%" + extracted + "%")) return;

            var endIndex = extracted.ToUpper().Replace("_ESCAPED", "");

            var result2 = app.ResolveSetting("%" + endIndex + "%");

            if (string.Equals(result2, "%" + endIndex + "%")) return;

            app.AdditionalEnv.Add(extracted, result2);
        }

        /// <summary>
        /// Replaces $NAME references in one line with app settings. NAME ends before the next
        /// backslash, else before the next slash, else at the line end, so "x $A y" yields the name
        /// "A y". The loop stops at the first name that does not resolve or ends in _ESCAPED,
        /// leaving that reference and any later ones unchanged.
        /// </summary>
        private static string TryResolveSetting(string utf8L, GTCreoApp app)
        {
            var oldLine = utf8L;
            var lastIdx = -1;

            var idx = 0;
            while (oldLine.IndexOf('$', idx) >= 0)
            {
                // Stops when the scan lands on the same $ as the previous round, so a replacement
                // that leaves a $ at the same spot cannot loop forever.
                if (lastIdx == oldLine.IndexOf('$', idx))
                    break;

                lastIdx = oldLine.IndexOf('$', idx);
                var nIdx = oldLine.IndexOf('\\', lastIdx) - lastIdx - 1;

                nIdx = nIdx <= 0 ? oldLine.IndexOf('/', lastIdx) - lastIdx - 1 : nIdx;

                var extracted = nIdx <= 0 ? oldLine.Substring(lastIdx + 1) : oldLine.Substring(lastIdx + 1, nIdx);

                if (extracted.EndsWith("_ESCAPED", StringComparison.OrdinalIgnoreCase))
                {
                    CheckEnvIsSet(extracted, app);
                    break;
                }

                var result = app.ResolveSetting("%" + extracted + "%");

                if (string.Equals(result, "%" + extracted + "%"))
                {
                    break;
                }

                // A value that differs from the name restarts the scan at 0, since the substituted
                // text may itself contain $ references.
                if (!string.Equals(result, extracted, StringComparison.Ordinal))
                {
                    idx = 0;
                }
                else
                {
                    idx = lastIdx + 1;
                    if (idx > oldLine.Length)
                        break;
                }

                // Replace substitutes every occurrence of $NAME in the line at once.
                oldLine = oldLine.Replace("$" + extracted, result);
            }

            return oldLine;
        }

        

        /// <summary>
        /// Static, so one logger is shared by all instances and derived classes for the info, debug
        /// and error messages written here.
        /// </summary>
        protected static readonly Logger Logger = LogManager.GetCurrentClassLogger();
    }
}
