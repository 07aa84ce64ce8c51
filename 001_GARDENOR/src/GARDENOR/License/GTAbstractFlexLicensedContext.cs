using GARDENOR.Shared.DApp.Generic.App;
using GARDENOR.Shared.DB.Master.GTModels;
using GARDENOR.Shared.Messages;
using GARDENOR.Shared.Util;
using F23.StringSimilarity;
using Shared.AppStatus;
using GARDENOR.Shared.DB;
using GARDENOR.Shared.DB.Enums;
using GARDENOR.UI.Common.Converter;
using Shared;
using Shared.DApp.Generic;
using Shared.License;
using GalaSoft.MvvmLight.Messaging;
using System;
using AhoCorasick;
using Shared.Util;
using NLog;
using GARDENOR.Shared.Extensions;
using Shared.Component;

namespace GARDENOR.License
{
	public abstract class GTAbstractFlexLicensedContext : GTAbstractLicenseContext, IGTHasFlexLicense
	{
		/// <summary>
		/// True outside the Education state. Inside it, the result depends only on
		/// CheckEducationFunction.
		/// </summary>
		public bool CheckEducationLicenseContext() { return !GTGlobals.AppStatus.Contains(GTAppStates.Education) || CheckEducationFunction(); }
	}
}
