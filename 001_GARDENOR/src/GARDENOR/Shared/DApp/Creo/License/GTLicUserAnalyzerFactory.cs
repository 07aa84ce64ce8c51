/*
 * Factory for GTLicUserAnalyzer analyzers, which also record the users holding each license; each
 * is initialized with the request data before it is returned.
 */
using System;
using System.Collections.Generic;
using GARDENOR.Shared.DApp.Creo.License.impl;

namespace GARDENOR.Shared.DApp.Creo.License
{
    public class GTLicUserAnalyzerFactory : IGTLicAnalyzerFactory
    {
        public IGTLicAnalyzer CreateNewAnalyzer(List<string> baseLic, List<string> features, string pfPlStatusExe, Dictionary<string, string> licTranslate, string server,
            GTAbstractPtcLicenseContext context, Action<bool> callback)
        {
            IGTLicAnalyzer analyzer = new GTLicUserAnalyzer();
            // Init must run before Do, which reads the fields it sets.
            analyzer.Init(baseLic, features, pfPlStatusExe, licTranslate, server, context, callback);
            return analyzer;
        }
    }
}
