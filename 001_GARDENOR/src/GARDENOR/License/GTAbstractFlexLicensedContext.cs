/*
 * Gives flex-licensed contexts an education gate: the check passes outright unless the app status
 * includes Education, and only in that case does its result depend on CheckEducationFunction.
 */
using GARDENOR.Shared.DApp.Generic.App;
using GARDENOR.Shared.Messages;
using GARDENOR.Shared.Util;
using F23.StringSimilarity;
using Shared.AppStatus;
using GARDENOR.Shared.DB;
using Shared.DB.Enums;
using Shared;
using Shared.DApp.Generic;
using Shared.License;
using GalaSoft.MvvmLight.Messaging;
using System;
using Shared.Util;
using NLog;
using Shared.Extensions;

namespace GARDENOR.License
{
	public abstract class GTAbstractFlexLicensedContext : GTAbstractLicenseContext, IGTHasFlexLicense
	{
		public bool CheckEducationLicenseContext() { return !GTGlobals.AppStatus.Contains(GTAppStates.Education) || CheckEducationFunction(); }
	}
}
