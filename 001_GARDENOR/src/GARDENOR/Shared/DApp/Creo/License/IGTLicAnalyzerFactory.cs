/*
 * Factory whose CreateNewAnalyzer takes the same seven parameters as IGTLicAnalyzer.Init and
 * returns an analyzer.
 */
using System.Collections.Generic;
using GARDENOR.Shared.DApp.Creo.License.impl;

namespace GARDENOR.Shared.DApp.Creo.License {

   public interface IGTLicAnalyzerFactory {
      IGTLicAnalyzer CreateNewAnalyzer(List<string> baseLic, List<string> features, string pfPlStatusExe, Dictionary<string, string> licTranslate, string server, GTAbstractPtcLicenseContext context, System.Action<bool> callback);
   }
}
