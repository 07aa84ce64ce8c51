/*
 * Discovers installed modeling releases in the Windows registry and answers path and version
 * questions for the current Definition. CreateDefinition checks both registry roots for the key
 * built from RegVersion and reads CurrentVersion there. It then opens the key for that version,
 * copies seven install values into a new definition of Definition's runtime type, and keeps it
 * only if its executable exists. Any failure inside one root, such as a missing key or value, is
 * swallowed and that root is skipped. The remaining overrides derive results from
 * Definition.SoftwareVersion and Definition.PathName.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Win32;
using Shared.DApp.Generic;
using Shared.Util;

namespace GARDENOR.Core.DApp.CoCreate
{
	public class GTModelingStrategy : GTAbstractCoCreateStrategy<GTAbstractModelingAppDefinition>
	{
		public GTModelingStrategy(string regVersion) : base(regVersion)
		{
		}

		/// <summary>
		/// Native and WOW6432Node roots, so installations registered under either the 64-bit or
		/// 32-bit registry view are found.
		/// </summary>
		private readonly string[] _loc = {
			                                 @"SOFTWARE\CoCreate\SolidDesigner\",
			                                 @"SOFTWARE\WOW6432Node\CoCreate\SolidDesigner\"
		                                 };

		protected override void CreateDefinition(List<IGTAppDefinition> list)
		{
			foreach(string l in _loc)
			{
				// Everything in the body sits in the try, so a null key or a missing value throws
				// and is silently skipped by the empty catch.
				try
				{
					string key = l+RegVersion;
					RegistryKey result = GTRegistryReaderUtil.ReadLocalMachine(key);
					if (result == null)
						continue;
					string currentVersion = result.GetValue("CurrentVersion").ToString();

					// Opens the key named by the CurrentVersion value, not by RegVersion; each of
					// the seven values below must exist or ToString on null throws.
					RegistryKey p = GTRegistryReaderUtil.ReadLocalMachine(l+currentVersion);
					string configlang = p.GetValue("ConfigLang").ToString();
					string demomode = p.GetValue("DEMOMODE").ToString();
					string description = p.GetValue("Description").ToString();
					string licserver = p.GetValue("LicenseServer").ToString();
					string pathname = p.GetValue("PathName").ToString();
					string softwaretype = p.GetValue("SoftwareType").ToString();
					string title = p.GetValue("Title").ToString();

					// Requires Definition's type to have a parameterless constructor and to
					// implement IGTModelingDefinition.
					IGTModelingDefinition definition = (IGTModelingDefinition) Activator.CreateInstance(Definition.GetType());
					definition.ConfigLang = configlang;
					definition.Demomode = demomode;
					definition.Description = description;
					definition.LicServer = licserver;
					definition.PathName = pathname;
					definition.InstallType = softwaretype;
					definition.Title = title;
					definition.SoftwareVersion = currentVersion;

					// A definition whose executable file is absent is dropped even when all
					// registry values were read.
					if (File.Exists(definition.GetExecFile()))
						list.Add(definition);
				}
				catch
				{
				}
			}
		}

		public override long ConvertToComparableVersion(string version)
		{
			string[] version_parts = version.Split('.');
			return int.Parse(version_parts[0])*10000
			     + int.Parse(version_parts[1])*1000
			     + int.Parse(version_parts[2])*100
			     + int.Parse(version_parts[3])*10;
		}

		public override long GetComparableVersion()
		{
			return ConvertToComparableVersion(Definition.SoftwareVersion);
		}

		public override string GetExecFile()
		{
			return Path.Combine(GetExecutionDir(), Definition.Exe);
		}

		public override string GetExecutionDir()
		{
			// Chooses binNT when that folder exists, otherwise binx64 without checking that it
			// exists.
			return GTFileUtil.DirectoryExists(Path.Combine(Definition.PathName, "binNT")) ? Path.Combine(Definition.PathName, "binNT") : Path.Combine(Definition.PathName, "binx64");
		}

		public override string GetInstallDir()
		{
			return Definition.PathName;
		}

		public override string GetRelease()
		{
			return Definition.SoftwareVersion?.Substring(0, 4);
		}

		public override string GetVersion()
		{
			// Same result as GetRelease.
			return Definition.SoftwareVersion?.Substring(0, 4);
		}
	}
}
