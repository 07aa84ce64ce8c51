using System;
using System.Collections.Generic;
using System.IO;
using GT_Material_Browser.Daten;
using GT_Material_Browser.Properties;
using Xunit;

namespace GT_Material_Browser.Tests
{
    /// <summary>
    /// Saving a material file and keeping the user's choices. Reading the files, the value checks
    /// and moving .mat files sit in GTStartPageViewModel, whose fields are WPF dialogs, so they do
    /// not load under Mono.
    /// </summary>
    public class MaterialFileTests
    {
        [Fact]
        public void Serialize_ChangedValue_IsWrittenWithModifiedOnAndBy_UnsetParameterLeftOut()
        {
            string folder = Path.Combine(Path.GetTempPath(), "mtl_" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            try
            {
                var file = new GTMtlFile("steel.mtl", "STEEL");
                var young = new GTParameter("PTC_YOUNG_MODULUS") { Type = "Real", Access = "Full" };
                young.SetValueWithoutChange("2.000000e+05 MPa");
                young.Value = "2.100000e+05 MPa";
                file.Parameter.Add(young.Name, young);
                file.Parameter.Add("SUPPLIER", new GTParameter("SUPPLIER") { Type = "String", Value = "ACME" });
                file.Parameter.Add("NOTE", new GTParameter("NOTE") { Type = "String" });

                file.Serialize(folder);

                string text = File.ReadAllText(Path.Combine(folder, "steel.mtl"));
                Assert.True(young.Changed);
                Assert.Contains("Name = STEEL", text);
                Assert.Contains("  Name = PTC_YOUNG_MODULUS\r\n  Type = Real\r\n  Default = 2.100000e+05 MPa\r\n  Access = Full", text.Replace(Environment.NewLine, "\r\n"));
                Assert.Contains("Default = 'ACME'", text);
                Assert.DoesNotContain("NOTE", text);
                Assert.Contains("Name = MAT_MODIFIED_ON\r\n  Type = String\r\n  Default = '" + DateTime.Today.ToString("yyyy-MM-dd") + "'", text.Replace(Environment.NewLine, "\r\n"));
                Assert.Contains("Name = MAT_MODIFIED_BY\r\n  Type = String\r\n  Default = '" + Environment.UserName + "'", text.Replace(Environment.NewLine, "\r\n"));
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }

        [Fact]
        public void TickingAParameter_IsReportedByTheList_SoItsColumnIsBuilt()
        {
            var list = new TrulyObservableCollection<GTListParameter> { new GTListParameter { Name = "TEMPERATURE" } };
            string changed = null;
            list.ItemPropertyChanged += (sender, e) => changed = ((GTListParameter)sender).Name + "." + e.PropertyName;

            list[0].Selected = true;

            Assert.Equal("TEMPERATURE.Selected", changed);
        }

        [Fact]
        public void UserSettings_PathSubfolderAndTickedParameters_AreKeptAcrossStarts()
        {
            // Under Mono user.config lies below XDG_DATA_HOME.
            string home = Path.Combine(Path.GetTempPath(), "gtmb_" + Guid.NewGuid().ToString("N"));
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", home);
            Settings.Default.PathSetting = "/data/materials";
            Settings.Default.SubfolderSetting = true;
            Settings.Default.ParameterSetting = new List<GTListParameter>
            {
                new GTListParameter { Name = "PTC_MASS_DENSITY", Type = "Real", Selected = true, Index = 2 }
            };
            Settings.Default.Save();

            Settings.Default.Reload();

            Assert.Equal("/data/materials", Settings.Default.PathSetting);
            Assert.True(Settings.Default.SubfolderSetting);
            var kept = Assert.Single(Settings.Default.ParameterSetting);
            Assert.Equal("PTC_MASS_DENSITY", kept.Name);
            Assert.True(kept.Selected);
            Assert.Equal(2, kept.Index);
            Assert.Single(Directory.GetFiles(home, "user.config", SearchOption.AllDirectories));
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", null);
            Directory.Delete(home, true);
        }
    }
}
