/*
 * Display names and process names for the drafting and modeling applications. The process names
 * carry no file extension.
 */
namespace GARDENOR.Core.DApp.CoCreate {
   public static class GTCoCreateConsts {
      public const string DraftingName = "Creo Elements / Direct Drafting";
      public const string ModelingName = "Creo Elements / Direct Modeling";
      public const string DraftingProcessName = "me10f";
      public const string ModelingProcessName = "SolidDesigner";
   }
}
