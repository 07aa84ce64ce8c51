using System.Linq;
using GARDENOR.Shared.DApp.Creo.App;
using GARDENOR.Shared.DApp.Creo.Definitions.ConfigValidation;
using Xunit;

namespace GARDENOR.Tests
{
    public class AnalyzeTests
    {
        /// <summary>
        /// The duplicate-options page of the analyzer: only keys set more than once (any letter
        /// case) stay, grouped by key, each group in the order the config files are appended.
        /// </summary>
        [Fact]
        public void Duplication_KeepsOnlyKeysSetMoreThanOnce()
        {
            var options = new[]
            {
                new GTPtcConfigOption(1, "search_path", "a", "standard\\config.pro"),
                new GTPtcConfigOption(2, "display", "shade", "standard\\config.pro"),
                new GTPtcConfigOption(1, "Search_Path", "b", "project\\config.pro"),
                new GTPtcConfigOption(3, "allow_anatomic_features", "yes", "project\\config.pro")
            };

            var duplicates = new GTDuplicationViewModel(options);

            Assert.Equal(new[] { "a", "b" }, duplicates.Select(x => x.Value));
        }
    }
}
