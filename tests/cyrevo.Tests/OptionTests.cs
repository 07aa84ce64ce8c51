using System;
using System.Data.SQLite;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using cyrevo.UI;
using RENNELIO;
using Xunit;
using static RENNELIO.UI.GTStartPage;

namespace cyrevo.Tests
{
    /// <summary>
    /// The layered options, loaded through GTStartPage's ReFresh and LoadLayers, on a database and a
    /// user layer made here. LoadLayers begins with GTConfigHandler.StdPathGen, which builds a
    /// GTSettingsMenu (a WPF UserControl) to read its De box: under Mono the loading ends there,
    /// after the database and the program's folders and version, before the language texts, the
    /// environment variables and the cfg files of the layers, so the database names the user
    /// layer. GTConfEditor reads and colours its fields through WPF controls and runs only inside
    /// WPF.
    /// </summary>
    public class OptionTests : IDisposable
    {
        private static readonly string Bin = AppDomain.CurrentDomain.BaseDirectory;
        private readonly string _root = Path.Combine(Bin, "gtcu");
        // A Windows path, as the layer options hold them; MONO_IOMAP maps it for the disk.
        private string User => _root + @"\user";

        static OptionTests()
        {
            // ReadDb looks beside the entry assembly, which the test host lacks: cyrevo's own start
            // sets it, and its WPF Main stops at the first WPF call.
            Assert.Throws<NotSupportedException>(() => AppDomain.CurrentDomain.ExecuteAssembly(Path.Combine(Bin, "cyrevo.exe")));
            Environment.SetEnvironmentVariable("appdata", Path.Combine(Bin, "appdata"));
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(Bin, "appdata"));
            GTGlobals.Config.Set("lang", "en-US");
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", null);
            Directory.CreateDirectory(Path.Combine(Bin, "..", "text"));
            File.WriteAllText(Path.Combine(Bin, "..", "text", "version.txt"), "gt_version_string=2.5\r\n");
        }

        public OptionTests()
        {
            Directory.CreateDirectory(User);
            File.Delete(Path.Combine(Bin, "gt_cfg_optionen.sqlite"));
            using (var con = new SQLiteConnection("URI=file:" + Path.Combine(Bin, "gt_cfg_optionen.sqlite")))
            {
                con.Open();
                using (var cmd = new SQLiteCommand(File.ReadAllText(Path.Combine(Bin, "gt_cfg_optionen.sql"))
                    + "UPDATE gtdaoptionen SET Default_Values = @user WHERE GtfCoption = 'gt_conf_user';", con))
                {
                    cmd.Parameters.AddWithValue("@user", User);
                    cmd.ExecuteNonQuery();
                }
            }
            ConfigOptions.Collection.Clear();
            GTLog.LogCreate();
        }

        public void Dispose() => Directory.Delete(_root, true);

        private static GTConfigOption Option(string name) => ConfigOptions.Collection.Single(x => x.Name == name);

        [Fact]
        public void ReFresh_ReadsTheOptionsAgainFromTheDatabase_AndSetsTheProgramsFoldersAndVersion()
        {
            GT_CU_SQLiteReader.ReadDb();
            GTConfigHandler.FillConfig("gt_show_license_dialog", "false", "gt_main.cfg", "user");

            Assert.Throws<NotSupportedException>(() => ReFresh(true));
            // As GT_CU_SQLiteReader's answer to a language change.
            GT_CU_SQLiteReader.ReadDb();

            var licence = Option("gt_show_license_dialog");
            Assert.Equal(("true", "default"), (licence.Value, Assert.Single(licence.HistoryVal).Item3));
            string bin = Path.GetDirectoryName(Path.Combine(Bin, "cyrevo.exe"));
            Assert.Equal(bin, Option("gt_binpath").Value);
            Assert.Equal(Path.GetFullPath(Path.Combine(bin, "..", "text")), Option("gt_textpath").Value);
            Assert.Equal(Path.GetFullPath(Path.Combine(bin, "..", "conf")), Option("gt_conf_app").Value);
            Assert.Equal("2.5", Option("gt_version_string").Value);
        }

        [Fact]
        public void Save_ValueSetOnTheUserLayer_IsWrittenToItsGtMainCfg_AndTheOldFilesAreZipped()
        {
            File.WriteAllText(Path.Combine(User, "gt_main.cfg"), "gt_show_license_dialog=true\r\n");
            File.WriteAllText(Path.Combine(User, "gt_library.cfg"), "gtl_use_lib=true\r\n");
            Assert.Throws<NotSupportedException>(() => ReFresh(true));
            // GTConfEditor's ConfSaver: the history with the editor's entry, then the value in effect.
            var history = GTConfigHandler.CfgHistReader("gt_show_license_dialog");
            history.Add(Tuple.Create("false", "ConfEditor", "user"));
            GTConfigHandler.CfgHistAdder("gt_show_license_dialog", history);
            GTConfigHandler.FillConfig("gt_show_license_dialog", "false", "user");

            // GTSaveDialog is a WPF UserControl: its fields are set, then UserControl() stops the
            // constructor before ChangeObsAll, run here. Save_Click writes every layer, then stops
            // where it opens the next dialog.
            var dialog = FormatterServices.GetUninitializedObject(typeof(GTSaveDialog));
            Assert.IsType<NotSupportedException>(Assert.Throws<TargetInvocationException>(
                () => typeof(GTSaveDialog).GetConstructor(Type.EmptyTypes).Invoke(dialog, null)).InnerException);
            Call(dialog, "ChangeObsAll");
            Assert.IsType<NotSupportedException>(Assert.Throws<TargetInvocationException>(() => Call(dialog, "Save_Click", null, null)).InnerException);

            Assert.Contains("gt_show_license_dialog=false\r\n", File.ReadAllText(Path.Combine(User, "gt_main.cfg")));
            Assert.False(File.Exists(Path.Combine(User, "gt_library.cfg")));
            using (var zip = ZipFile.OpenRead(Assert.Single(Directory.GetFiles(User, "gt_old_cfg_*.zip"))))
                Assert.Equal(new[] { "gt_library.cfg", "gt_main.cfg" }, zip.Entries.Select(x => x.Name).OrderBy(x => x));
        }

        [Fact]
        public void PathChecker_OptionsNamedInPercentSigns_AreExpanded_NestedOnesToo()
        {
            GT_CU_SQLiteReader.ReadDb();
            GTConfigHandler.FillConfig("gt_resource_folder", @"C:\Res", "gt_main.cfg", "app");
            GTConfigHandler.FillConfig("gt_conf_project", @"%gt_resource_folder%\Projects", "gt_main.cfg", "app");
            GTConfigHandler.FillConfig("gt_conf_user", @"%GT_CONF_PROJECT%\Users\Me", "gt_main.cfg", "app");

            Assert.Equal(@"c:\res\projects\users\me", GTPathBuilder.PathChecker("gt_conf_user"));

            // Two names in one path whose values both name gt_resource_folder.
            GTConfigHandler.FillConfig("gt_conf_unit", @"%gt_resource_folder%\Units", "gt_main.cfg", "app");
            GTConfigHandler.FillConfig("gt_conf_user", @"%gt_conf_project%\%gt_conf_unit%", "gt_main.cfg", "app");
            Assert.Equal(@"c:\res\projects\c:\res\units", GTPathBuilder.PathChecker("gt_conf_user"));
        }

        [Fact]
        public void CheckRegExp_ValueOutsideTheDatabasePattern_IsRefused()
        {
            GT_CU_SQLiteReader.ReadDb();

            Assert.True(Option("gt_show_license_dialog").CheckRegExp("false"));
            Assert.False(Option("gt_show_license_dialog").CheckRegExp("maybe"));
        }

        private static void Call(object target, string method, params object[] args) =>
            target.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(target, args);
    }
}
