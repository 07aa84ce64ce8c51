/*
 * Twenty-one config source kinds numbered 0 to 20 in order. Names ending in Sup or Md form
 * parallel sets, and Selectable_All follows the three page members.
 */
namespace GARDENOR.Shared.DApp.Creo {
   public enum GTConfigProType {
      Global,
      Searchmode,
      Project,
      ProjectSearchmode,
      GlobalSup,
      SearchmodeSup,
      ProjectSup,
      ProjectSearchmodeSup,
      User,
      UnitSearchmode,
      UserSearchmode,
      Unit,
      UserFolder,
      Selectable_Page1,
      Selectable_Page2,
      Selectable_Page3,
      Selectable_All,
      GlobalMd,
      SearchmodeMd,
      ProjectMd,
      ProjectSearchmodeMd
   }
}
