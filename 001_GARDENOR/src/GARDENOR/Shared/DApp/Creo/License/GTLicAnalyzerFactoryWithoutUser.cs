/*
 * Factory for GTLicAnalyzerWithoutUser analyzers, returned already initialized with the request
 * data, for contexts that do not record which users hold licenses.
 */
using System;
using System.Collections.Generic;
using GARDENOR.Shared.DApp.Creo.License.impl;

namespace GARDENOR.Shared.DApp.Creo.License
{
    public class GTLicAnalyzerFactoryWithoutUser : IGTLicAnalyzerFactory
    {
        public IGTLicAnalyzer CreateNewAnalyzer(List<string> baseLic, List<string> features, string pfPlStatusExe, Dictionary<string, string> licTranslate, string server,
            GTAbstractPtcLicenseContext context, Action<bool> callback)
        {
            // Init is called before returning because Do reads the fields it sets.
            IGTLicAnalyzer analyzer = new GTLicAnalyzerWithoutUser();
            analyzer.Init(baseLic, features, pfPlStatusExe, licTranslate, server, context, callback);
            return analyzer;
        }
    }
}
