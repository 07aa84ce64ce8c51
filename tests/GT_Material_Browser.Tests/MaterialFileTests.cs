using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using GT_Material_Browser.Daten;
using GT_Material_Browser.Properties;
using MahApps.Metro.Controls.Dialogs;
using RENNELIO.UI;
using RENNELIO.ViewModel;
using Xunit;

namespace GT_Material_Browser.Tests
{
    /// <summary>
    /// Loading, checking and saving material files through GTStartPageViewModel, on a folder made
    /// here, and keeping the chosen folder through GTStartPage's save at exit. The view model holds
    /// WPF dialogs and Application.Current in its fields: its lists are set, then the first dialog
    /// stops its constructor, and the tests call the methods that the page's commands and grid
    /// call. What it tells the user it reads from the application's resources, so a refusal ends
    /// there under Mono.
    /// </summary>
    public class MaterialFileTests : IDisposable
    {
        private static readonly string Home = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "home");
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "mtl_" + Guid.NewGuid().ToString("N"));
        private readonly GTStartPageViewModel _vm = (GTStartPageViewModel)FormatterServices.GetUninitializedObject(typeof(GTStartPageViewModel));

        static MaterialFileTests()
        {
            // Under Mono user.config lies below XDG_DATA_HOME, whose place the settings take on first
            // use, as the loading does.
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Home);
        }

        public MaterialFileTests()
        {
            Directory.CreateDirectory(_folder);
            File.WriteAllText(Path.Combine(_folder, "steel.mtl"), Mtl("STEEL", "{ Name = PTC_YOUNG_MODULUS\n Type = Real\n Default = 2.000000e+05 MPa\n Access = Full },\n"
                + "{ Name = SUPPLIER\n Type = String\n Default = 'ACME' }"));
            File.WriteAllText(Path.Combine(_folder, "brass.mtl"), Mtl("BRASS", "{ Name = PTC_YOUNG_MODULUS\n Type = Real\n Default = 1.000000e+05 MPa },\n"
                + "{ Name = LAYERS\n Type = Integer\n Default = 2 }"));
            File.WriteAllText(Path.Combine(_folder, "steel.mat"), "old");
            File.WriteAllText(Path.Combine(_folder, "eel.mat"), "old");
            Assert.IsType<NotSupportedException>(Assert.Throws<TargetInvocationException>(
                () => typeof(GTStartPageViewModel).GetConstructor(Type.EmptyTypes).Invoke(_vm, null)).InnerException);
            var app = typeof(GTStartPageViewModel).GetField("app", BindingFlags.Instance | BindingFlags.NonPublic);
            app.SetValue(_vm, FormatterServices.GetUninitializedObject(app.FieldType));
            _vm.OrdnerClickCommandText = _folder;
            Call("GetAllFiles", _folder);
        }

        public void Dispose() => Directory.Delete(_folder, true);

        private static string Mtl(string name, string parameters) =>
            "ND_RelParSet_K01 = {\nName = " + name + "\nPARAMETERS =\n" + parameters + "\n}\n";

        private GTMtlFile Material(string material) => _vm.mtl_files.Single(x => x.MaterialName == material);

        private void Call(string method, params object[] args) =>
            typeof(GTStartPageViewModel).GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(_vm, args);

        [Fact]
        public void GetAllFiles_FolderOfTwoMtlFiles_LoadsTheirParametersIntoEveryFile_AndMovesTheMatFileOfTheSameNameToOld()
        {
            Assert.Equal(new[] { "BRASS", "STEEL" }, _vm.mtl_files.Select(x => x.MaterialName).OrderBy(x => x));
            Assert.Equal(new[] { "LAYERS", "PTC_YOUNG_MODULUS", "SUPPLIER" }, _vm.OBS_parameter.Select(x => x.Name).OrderBy(x => x));
            Assert.Equal(("ACME", "2.000000e+05 MPa"), (Material("STEEL").Parameter["SUPPLIER"].Value, Material("STEEL").Parameter["PTC_YOUNG_MODULUS"].Value));
            // A parameter of the other file is added unset, marked red.
            Assert.Equal((null, "Red"), (Material("STEEL").Parameter["LAYERS"].Value, Material("STEEL").Parameter["LAYERS"].Unset));
            Assert.True(File.Exists(Path.Combine(_folder, "old", "steel._mat")));
            Assert.False(File.Exists(Path.Combine(_folder, "steel.mat")));
            Assert.True(File.Exists(Path.Combine(_folder, "eel.mat")));
        }

        [Fact]
        public void CheckValue_RealIsStoredInScientificFormWithItsUnit_WrongUnitAndNonIntegerAreRefused()
        {
            Assert.True(_vm.CheckValue(Material("STEEL"), "PTC_YOUNG_MODULUS", "210000 GPa"));
            Assert.Equal("2.100000e+05 GPa", Material("STEEL").Parameter["PTC_YOUNG_MODULUS"].Value);

            Assert.Throws<NotSupportedException>(() => _vm.CheckValue(Material("STEEL"), "PTC_YOUNG_MODULUS", "210000 kg"));
            Assert.Throws<NotSupportedException>(() => _vm.CheckValue(Material("BRASS"), "LAYERS", "2.5"));
            Assert.Equal(("2.100000e+05 GPa", "2"), (Material("STEEL").Parameter["PTC_YOUNG_MODULUS"].Value, Material("BRASS").Parameter["LAYERS"].Value));
        }

        [Fact]
        public void Save_ChangedValue_IsWrittenWithModifiedOnAndBy_UnsetParameterLeftOut_AndReadAgain()
        {
            // As the grid's binding sets a cell. Save_Click collects the changed files, then asks
            // through WPF; the answer yes runs SaveChanges.
            Material("STEEL").Parameter["SUPPLIER"].Value = "Foundry";
            Assert.IsType<NotSupportedException>(Assert.Throws<TargetInvocationException>(() => Call("Save_Click")).InnerException);
            Call("SaveChanges", MessageDialogResult.Affirmative);

            string text = File.ReadAllText(Path.Combine(_folder, "steel.mtl")).Replace(Environment.NewLine, "\r\n");
            Assert.Contains("  Name = PTC_YOUNG_MODULUS\r\n  Type = Real\r\n  Default = 2.000000e+05 MPa\r\n  Access = Full", text);
            Assert.Contains("Default = 'Foundry'", text);
            Assert.DoesNotContain("LAYERS", text);
            Assert.Contains("Name = MAT_MODIFIED_ON\r\n  Type = String\r\n  Default = '" + DateTime.Today.ToString("yyyy-MM-dd") + "'", text);
            Assert.Contains("Name = MAT_MODIFIED_BY\r\n  Type = String\r\n  Default = '" + Environment.UserName + "'", text);
            Assert.Equal("Foundry", Material("STEEL").Parameter["SUPPLIER"].Value);
            Assert.False(Material("STEEL").Parameter["SUPPLIER"].Changed);
        }

        [Fact]
        public void SubfolderSwitchAndReload_BeforeAnyFolderIsChosen_ReadNothing()
        {
            // A first start: no folder chosen and none saved.
            _vm.OrdnerClickCommandText = null;
            Call("SubFolder_Checked");
            Call("ReloadFiles", MessageDialogResult.Affirmative);

            Assert.True(_vm.Check);
            Assert.Empty(_vm.mtl_files);
        }

        [Fact]
        public void Save_AtExit_KeepsTheFolderAndTheSubfolderSwitch_ForTheNextStart()
        {
            // GTStartPage registers its Save for GTPreShutdownMessage once WPF has built it, and its
            // fields already hold WPF dialogs: Save runs on a page that holds the loaded view model.
            // With a parameter ticked it first orders the grid's columns, which WPF makes.
            var page = FormatterServices.GetUninitializedObject(typeof(GTStartPage));
            typeof(GTStartPage).GetField("sp", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(page, _vm);
            _vm.Check = true;
            typeof(GTStartPage).GetMethod("Save", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(page, new object[] { null });

            // As the next start reads them.
            Settings.Default.Reload();
            Assert.Equal((_folder, true), (Settings.Default.PathSetting, Settings.Default.SubfolderSetting));
            Assert.Single(Directory.GetFiles(Home, "user.config", SearchOption.AllDirectories));
            Directory.Delete(Home, true);
        }
    }
}
