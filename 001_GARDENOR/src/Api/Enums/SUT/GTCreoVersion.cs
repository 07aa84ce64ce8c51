/*
 * Lists the release levels a project can target, each tagged with a GTDisplayName text. Highest
 * has an empty display text, and every other member shows its own name.
 */
using Api.Enums.SUT;
using Shared.Enums.Attributes;

namespace Api.Enums.SUT {
   public enum GTCreoVersion {
      /// <summary>
      /// Highest comes first, so it is 0 and the type's default. F000 is 1, M010 is 2, and so on up
      /// to M250 at 26, so inserting a member shifts every later value.
      /// </summary>
      [GTDisplayName("")] Highest,
      [GTDisplayName("F000")] F000,
      [GTDisplayName("M010")] M010,
      [GTDisplayName("M020")] M020,
      [GTDisplayName("M030")] M030,
      [GTDisplayName("M040")] M040,
      [GTDisplayName("M050")] M050,
      [GTDisplayName("M060")] M060,
      [GTDisplayName("M070")] M070,
      [GTDisplayName("M080")] M080,
      [GTDisplayName("M090")] M090,
      [GTDisplayName("M100")] M100,
      [GTDisplayName("M110")] M110,
      [GTDisplayName("M120")] M120,
      [GTDisplayName("M130")] M130,
      [GTDisplayName("M140")] M140,
      [GTDisplayName("M150")] M150,
      [GTDisplayName("M160")] M160,
      [GTDisplayName("M170")] M170,
      [GTDisplayName("M180")] M180,
      [GTDisplayName("M190")] M190,
      [GTDisplayName("M200")] M200,
      [GTDisplayName("M210")] M210,
      [GTDisplayName("M220")] M220,
      [GTDisplayName("M230")] M230,
      [GTDisplayName("M240")] M240,
      [GTDisplayName("M250")] M250
   }
}
