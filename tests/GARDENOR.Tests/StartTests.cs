using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;
using System.Text.RegularExpressions;
using System.Data.SQLite;
using System.Xml.Linq;
using GalaSoft.MvvmLight.Messaging;
using GARDENOR.Shared.DB;
using Shared;
using Shared.AppStatus;
using Shared.Enums.SUT;
using Shared.Messages;
using Shared.Util;
using Xunit;

namespace GARDENOR.Tests
{
    [Collection("sut.db")]
    public class StartTests
    {
        private const BindingFlags Private = BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.Instance;

        /// <summary>
        /// GTAppUtil keeps the first environment root it finds for the whole process, so these tests
        /// start in the environment DataBaseTests lays out (…/demo/software/GARDENOR.exe, the
        /// working folder in software below it, APPDATA in the test's temp folder).
        /// </summary>
        static StartTests()
        {
            RuntimeHelpers.RunClassConstructor(typeof(DataBaseTests).TypeHandle);
        }

        /// <summary>
        /// The command line as GTGlobals.Init hands it over: args[0] is the program, then the three
        /// accepted forms -key=value, /key value and a bare key.
        /// </summary>
        [Fact]
        public void CommandLine_ThreeForms_GiveTheKeysGTGlobalsReads()
        {
            var home = Environment.GetEnvironmentVariable("HOME");
            try
            {
                var args = new GTCmdArgHandler();
                args.CreateCommandLineArgs(new[]
                {
                    "GARDENOR.exe", "-gardenor:admin", "-p=Demo Project", "/gardenor:networkTimeout 5000", "gardenor:noSync"
                });

                Assert.Equal("gardenor:admin", args.GetCmdArg(GTCommandArgs.AdminGardenor));
                Assert.Equal("Demo Project", args.GetCmdArg(GTCommandArgs.Project));
                Assert.Equal("5000", args.GetCmdArg(GTCommandArgs.NetworkTimeout));
                Assert.Equal("gardenor:noSync", args.GetCmdArg(GTCommandArgs.NoSync));
                Assert.Equal(5000, GTFileUtil.Timeout);
                Assert.Equal("", args.GetCmdArg(GTCommandArgs.Worker));
                Assert.Equal(4, args.Count);
            }
            finally
            {
                Environment.SetEnvironmentVariable("HOME", home);
            }
        }

        /// <summary>
        /// The Configurator, the Starter and the headless worker get their run-mode statuses from
        /// App's configuration (ConfigureAdmin, ConfigureStarter, and the Gui or NoGui status that
        /// App.ConfigureApplication sends, beside language and theme, which need WPF) after
        /// GTGlobals' start, and from the run-mode check without a sync server
        /// (GTRunModeHelper.CheckRunMode), the voters deciding. The statuses go through a messenger
        /// of this test to a status handler of its own, so that the program's own handler keeps
        /// its states.
        /// </summary>
        [Theory]
        [InlineData("-gardenor:admin", "Admin Gui Local")]
        [InlineData("p=Demo", "Gui Local")]
        [InlineData("-gardenor:worker p=Demo", "NoGui Worker")]
        public void Start_CommandLine_GivesItsRunModeStatuses(string commandLine, string statuses)
        {
            GTGlobals.Init("", "");
            // App's statics (the GTDataBase instance among them) register with the program's own
            // messenger, before this test's takes its place.
            RuntimeHelpers.RunClassConstructor(typeof(App).TypeHandle);
            var args = GTGlobals.CmdArgs;
            var before = args.Keys.ToList();
            var messenger = Messenger.Default;
            Messenger.OverrideDefault(new Messenger());
            try
            {
                var handler = new GTAppStatusHandler();
                args.CreateCommandLineArgs(("GARDENOR.exe " + commandLine).Split(' '));
                var app = FormatterServices.GetUninitializedObject(typeof(App));
                typeof(App).GetMethod(args.ContainsKey("gardenor:admin") ? "ConfigureAdmin" : "ConfigureStarter", Private).Invoke(app, null);
                Messenger.Default.Send((GTAddAppStatus)typeof(App).GetMethod("UiStatus", Private).Invoke(null, null));
                GTRunModeHelper.CheckRunMode("", GTYesNo.No);

                Assert.Equal(statuses, string.Join(" ", handler.GetAppStati().Select(x => x.ToString()).OrderBy(x => x)));
            }
            finally
            {
                Messenger.OverrideDefault(messenger);
                foreach (var key in args.Keys.Except(before).ToList())
                    args.Remove(key);
            }
        }

        /// <summary>
        /// The environment root is the first folder above the working folder that holds
        /// software/GARDENOR.exe; GTGlobals' start names the environment and its log after it.
        /// </summary>
        [Fact]
        public void Start_FindsTheEnvironmentRoot_AboveTheWorkingFolder()
        {
            GTGlobals.Init("", "");
            Assert.Equal("demo", GTAppUtil.GetAppSystem());
            Assert.Equal("gardenor-starter-demo.log", GTGlobals.LogfileName);

            var root = Path.Combine(Path.GetTempPath(), "gardenor-start-" + Guid.NewGuid().ToString("N"), "studio");
            var below = Path.Combine(root, "userdata", "someone");
            Directory.CreateDirectory(below);
            Directory.CreateDirectory(Path.Combine(root, "software"));
            File.WriteAllText(Path.Combine(root, "software", "GARDENOR.exe"), "");

            Assert.Equal(Path.Combine(root, "configuration", "units"), GTAppUtil.GetUnitsFolder(below));
        }

        /// <summary>
        /// App.DoStartingDatabase, as OnStartup calls it, opens configuration/database/sut.db of the
        /// environment; when that file cannot be read, the user's sut.db.bak takes its place.
        /// </summary>
        [Fact]
        public void StartingDatabase_OpensSutDb_AndFallsBackToTheUsersBackup()
        {
            GTGlobals.Init("", "");
            var db = GTDataBase.GetInstance();
            var startingDatabase = typeof(App).GetMethod("DoStartingDatabase", Private);
            var sutDb = Path.Combine(GTAppUtil.GetDatabaseFolder(), "sut.db");
            var userFolder = typeof(App).Assembly.GetType("GARDENOR.Shared.Util.GTStageUtil").GetMethod("GetUserAppFolderWithStage", Private);
            var backup = Path.Combine((string)userFolder.Invoke(null, new object[] { true }), "sut.db.bak");
            DataBaseTests.MakeSutDb(Path.GetDirectoryName(sutDb));
            startingDatabase.Invoke(null, null);

            Assert.Equal(sutDb, db.DatabasePath);
            Assert.Equal(1L, db.GetSyncServer(1).IntId);

            DataBaseTests.MakeSutDb(Path.GetDirectoryName(backup), "sut.db.bak");
            File.WriteAllText(sutDb, "not a database");
            startingDatabase.Invoke(null, null);

            Assert.Equal(1L, db.GetSyncServer(1).IntId);
            Assert.Equal(File.ReadAllBytes(backup), File.ReadAllBytes(sutDb));
        }

        /// <summary>
        /// Every key the code hands to GTLangUtil.GetTranslation — directly, as a GTAskUserMessage
        /// title or text, as a menu item's LangKey or as a GTConfigArea — is in each language file
        /// the build places in i18N beside the program.
        /// </summary>
        [Fact]
        public void LanguageFiles_HoldEveryKeyTheCodeTranslates()
        {
            var src = AppDomain.CurrentDomain.BaseDirectory;
            while (!Directory.Exists(Path.Combine(src, "001_GARDENOR")))
                src = Path.GetDirectoryName(src);
            var code = string.Join("\n", Directory.GetFiles(Path.Combine(src, "001_GARDENOR", "src"), "*.cs", SearchOption.AllDirectories)
                .Where(x => !x.Contains(Path.DirectorySeparatorChar + "obj" + Path.DirectorySeparatorChar))
                .Select(File.ReadAllText));
            const string key = "\\$?\"([^\"]+)\"";
            var keys = Regex.Matches(code, @"GetTranslation\(\s*" + key + @"\s*[,)]").Cast<Match>()
                .Concat(Regex.Matches(code, @"new GTAskUserMessage\(\s*" + key + @"\s*,\s*" + key + @"\s*,").Cast<Match>())
                .Concat(Regex.Matches(code, @"LangKey\s*=\s*" + key).Cast<Match>())
                .Concat(Regex.Matches(code, @"new GTConfigArea\(\s*" + key + @"\s*\)").Cast<Match>())
                .SelectMany(m => m.Groups.Cast<Group>().Skip(1).Where(g => g.Success).Select(g => g.Value))
                .Distinct().ToList();

            Assert.True(keys.Count > 250, "found " + keys.Count + " keys");
            foreach (var lang in new[] { "de", "en", "fr", "it" })
            {
                var x = (XNamespace)"http://schemas.microsoft.com/winfx/2006/xaml";
                var texts = XDocument.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "i18N", $"lang.{lang}.xaml")).Root.Elements()
                    .ToDictionary(e => (string)e.Attribute(x + "Key"), e => e.Value);
                Assert.Equal("Loc-" + lang, texts["ResourceDictionaryName"]);
                Assert.Empty(keys.Where(k => !texts.ContainsKey(k)).Select(k => lang + ": " + k));
            }
        }
    }
}
