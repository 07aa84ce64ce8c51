/*
 * Drafting definition that adds three settable string properties to IGTCoCreateDefinition.
 */
namespace GARDENOR.Core.DApp.CoCreate {
   public interface IGTDraftingDefinition : IGTCoCreateDefinition {
      string Path { get; set; }
      string SoftwareVersion { get; set; }
      string Title { get; set; }
   }
}
