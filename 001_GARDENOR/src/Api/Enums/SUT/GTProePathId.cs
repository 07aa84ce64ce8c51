/*
 * Chooses where a project's application comes from: either a given path or a named release.
 * GTDeprecationType marks Highest through Creo1 as deprecated. Only Creo2 to Creo8 carry a
 * GTAppDefinition, which names the definition class for that release.
 */
using Shared.Enums.Attributes;

namespace Api.Enums.SUT {
   public enum GTProePathId {
      /// <summary>
      /// Path is 0 and Creo8 is 13. Deprecated members keep their place, since removing one would
      /// renumber every member after it.
      /// </summary>
      [GTDeprecationType(false), GTDisplayName("Creo_Project_Given_Path")] Path,
      [GTDeprecationType(true), GTDisplayName("Highest Version")] Highest,
      [GTDeprecationType(true), GTDisplayName("Wildfire 2")] Wf2,
      [GTDeprecationType(true), GTDisplayName("Wildfire 3")] Wf3,
      [GTDeprecationType(true), GTDisplayName("Wildfire 4")] Wf4,
      [GTDeprecationType(true), GTDisplayName("Wildfire 5")] Wf5,
      [GTDeprecationType(true), GTDisplayName("Creo 1.0")] Creo1,
      /// <summary>
      /// The deprecated members use spaced, plain display texts, while Path and these releases
      /// share the Creo_Project_ key prefix.
      /// </summary>
      [GTAppDefinition(typeof(GARDENOR.Core.DApp.Creo.GTCreo2Definition)), GTDeprecationType(false), GTDisplayName("Creo_Project_Creo_2")] Creo2,
      [GTAppDefinition(typeof(GARDENOR.Core.DApp.Creo.GTCreo3Definition)), GTDeprecationType(false), GTDisplayName("Creo_Project_Creo_3")] Creo3,
      [GTAppDefinition(typeof(GARDENOR.Core.DApp.Creo.GTCreo4Definition)), GTDeprecationType(false), GTDisplayName("Creo_Project_Creo_4")] Creo4,
      [GTAppDefinition(typeof(GARDENOR.Core.DApp.Creo.GTCreo5Definition)), GTDeprecationType(false), GTDisplayName("Creo_Project_Creo_5")] Creo5,
      [GTAppDefinition(typeof(GARDENOR.Core.DApp.Creo.GTCreo6Definition)), GTDeprecationType(false), GTDisplayName("Creo_Project_Creo_6")] Creo6,
      [GTAppDefinition(typeof(GARDENOR.Core.DApp.Creo.GTCreo7Definition)), GTDeprecationType(false), GTDisplayName("Creo_Project_Creo_7")] Creo7,
      [GTAppDefinition(typeof(GARDENOR.Core.DApp.Creo.GTCreo8Definition)), GTDeprecationType(false), GTDisplayName("Creo_Project_Creo_8")] Creo8
   }
}
