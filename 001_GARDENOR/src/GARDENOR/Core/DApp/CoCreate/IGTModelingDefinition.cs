/*
 * Modeling definition that adds eight settable string properties to IGTCoCreateDefinition. Even
 * flag-like values such as Demomode are held as strings.
 */
namespace GARDENOR.Core.DApp.CoCreate {
   public interface IGTModelingDefinition : IGTCoCreateDefinition {
      string ConfigLang { get; set; }
      string Demomode { get; set; }
      string Description { get; set; }
      string InstallType { get; set; }
      string LicServer { get; set; }
      string PathName { get; set; }
      string SoftwareVersion { get; set; }
      string Title { get; set; }
   }
}
