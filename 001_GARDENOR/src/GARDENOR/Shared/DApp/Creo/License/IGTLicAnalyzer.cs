/*
 * Init takes base licenses, features, a status executable path, a translation map, a server, a
 * context and a bool callback. Do takes no arguments and returns nothing.
 */
using System.Collections.Generic;
using GARDENOR.Shared.DApp.Creo.License.impl;

namespace GARDENOR.Shared.DApp.Creo.License {

    public interface IGTLicAnalyzer {
        void Do();
		void Init(List<string> baseLic, List<string> features, string pfPlStatusExe, Dictionary<string, string> licTranslate, string server, GTAbstractPtcLicenseContext context, System.Action<bool> callback);
	}
}
