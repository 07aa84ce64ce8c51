/*
 * Name is MathCad, while the process name is MathcadPrime.
 */
namespace GARDENOR.Shared.DApp.MathCad {
   public static class GTMathCadConsts {
      public const string Name = "MathCad";
      public const string ProcessName = "MathcadPrime";
   }
}
